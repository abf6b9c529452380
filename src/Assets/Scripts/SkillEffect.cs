/*
 * Serializable data for one skill effect: what it does, how often it fires, whom it targets, the
 * filters used by special-option targeting, and the splash box size. The copy constructor copies
 * every field declared here after the base Effect copy, so each SkillInfo copy owns separate
 * effect objects.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SkillEffect : Effect
{
	public enum EffectType
	{
		UpStetValue,
		UpStetRate,
		DownStetValue,
		DownStetRate,
		Reflect,
		ReduceDamage,
		PhysicalAttack,
		MagicalAttack,
		AddDamage,
		Die,
		Faint,
		Freeze,
		ThrowDown,
		FastCool,
		Push,
		RepeatAttack,
		ThroghProjectile,
		FastSkillCool,
		Concentrating,
		Shield,
		CancelBuff,
		CancelDebuff,
		MakeShort,
		RecoverHP,
		Revive,
		SlowMove,
		SlowCool,
		FastMove,
		SummonGolem,
		ShieldAttack
	}

	public enum PeriodType
	{
		OnceImmediately,
		OnceAffterSec,
		DuringSec,
		// spYp : y초 주기로 x초동안 판정
		// type p 로 통합해도 될 것 같으나 추후 데미지 연장 버그로 인한
		// 추가 종료 버그를 방지하고자 type을 분리
		DuringSecEach
	}

	/// <summary>
	/// Unity serializes enums by their integer value, so these explicit numbers keep saved data
	/// pointing at the same target type.
	/// </summary>
	public enum TargetType
	{
		Self				= 0,
		AttackTarget		= 1,
		AllColleagues		= 2,
		AllEnemys			= 3,
		SpecialOptColleague	= 4,
		SpecialOptEnemy		= 5,
		ColleagueExceptSelf	= 6,
		LinesHighestHPEnemy	= 7,
		Anyone				= 8
	}

	/// <summary>
	/// Selects which specipic field ActivateForSpecialOption compares. ID matches specipicID
	/// against the character keyword, while HighestStet and LowesStet rank by specipicStetType.
	/// </summary>
	public enum TargetSpecipic
	{
		ID,
		RoleType,
		AttackType,
		DealType,
		HighestStet,
		LowesStet
	}
	
	/// <summary>
	/// Only Rectangle widens the hit area in Skill; None and Line both hit just the attack target.
	/// </summary>
	public enum SplashType
	{
		None,
		Rectangle,
		Line
	}
	
	public enum BuffType
	{
		Buff,
		Debuff
	}
	
	public BuffType buffType;
	
	public EffectType	effectType;
	public PeriodType	periodType;
	public float		periodSecondX;
	public float		periodSecondY;
	
	public TargetType	targetType;
	public TargetSpecipic targetSpecipic;
	public string		specipicID = string.Empty;
	public	Character.RoleType specipicRoleType;
	public	Character.AttackType specipicAttackType;
	public	Character.DealType specipicDealType;
	public	Stet.StetType specipicStetType;
	
	public SplashType splashType;
	/// <summary>
	/// These are full box sizes on x and z around the target; Skill fixes the y size at 30.
	/// </summary>
	public float splashRectHorizontal;
	public float splashRectVertical;

	/// <summary>
	/// With no origin, the fields keep their defaults, as SkillEffectSkin uses.
	/// </summary>
	public SkillEffect(SkillEffect origin = null) : base(origin)
	{
		if(origin == null)
			return;

		buffType = origin.buffType;
		periodType = origin.periodType;
		periodSecondX = origin.periodSecondX;
		periodSecondY = origin.periodSecondY;
		targetType = origin.targetType;
		targetSpecipic = origin.targetSpecipic;
		specipicID = origin.specipicID;
		specipicRoleType = origin.specipicRoleType;
		specipicAttackType = origin.specipicAttackType;
		specipicDealType = origin.specipicDealType;
		specipicStetType = origin.specipicStetType;
		splashType = origin.splashType;
		splashRectHorizontal = origin.splashRectHorizontal;
		splashRectVertical = origin.splashRectVertical;
		effectType = origin.effectType;
	}
}
