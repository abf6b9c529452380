/*
 * Serializable skill template from which Skill objects are built. The copy constructor copies each
 * setting and deep-copies the effect list with a new SkillEffect per entry, so edits to the copy's
 * effects leave the origin's untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class SkillInfo : ItemInfo
{
	public Skill.ApplyType applyType;
	public Skill.ActiveCondition activeCondition;
	public UnityEngine.Object projectile;

	public float coolTime;

	public float castingTime;

	public string motion = string.Empty;
	public Skill.CancelInterruptType cancelType;
	public Particle.ParticleType motionParticle;
	public float motionParticleDelay;
	public EnumClass.EffectSound motionSound;
	
	/// <summary>
	/// Filled through cSkillEffectList; the copy constructor needs the origin's list to be
	/// non-null.
	/// </summary>
	private List<SkillEffect> skillEffectList;
	
	public SkillInfo(SkillInfo origin) : base(origin)
	{
		applyType = origin.applyType;
		activeCondition = origin.activeCondition;
		projectile = origin.projectile;
		usableClass = origin.usableClass;
		coolTime = origin.coolTime;
		castingTime = origin.castingTime;
		cancelType = origin.cancelType;
		motion = origin.motion;
		motionParticle = origin.motionParticle;
		motionParticleDelay = origin.motionParticleDelay;
		motionSound = origin.motionSound;

		skillEffectList = new List<SkillEffect>();
		foreach( SkillEffect skillEffect in origin.skillEffectList )
		{
			skillEffectList.Add( new SkillEffect(skillEffect) );
		}
	}
	
	public List<SkillEffect> cSkillEffectList {
		get {
			return skillEffectList;
		}
		set {
			skillEffectList = value;
		}
	}
}
