/*
 * Holds an effect's numbers from data plus values set at run time. The copy constructor copies
 * every field from another Effect, so its numbers can change without touching the origin's.
 * prefab, sprite and cOwner still refer to the same objects. A null origin leaves all defaults.
 */
using UnityEngine;

// SkillEffect, EquipEffect, TileEffect, PosionEffect의 공통 효과 수치.
[System.Serializable]
public class Effect
{
	public Stet.StetType stetType;
	public float value;
	public float rate;
	public float increase;
	public float decrease;
	public float probability;
	public float seconds;
	public int count;
	public float distance;
	public float power;
	public float casting;
	public Object prefab;
	public Particle.ParticleType targetParticle;
	public EnumClass.EffectSound targetEffectSound;

	// 실행 중에 정해지는 값.
	[System.NonSerialized] public Sprite sprite;
	[System.NonSerialized] public float rateD;		// 대상 수로 나눈 비율
	public GameCharacter cOwner { get; set; }

	public Effect(Effect origin)
	{
		if(origin == null)
			return;

		stetType = origin.stetType;
		value = origin.value;
		rate = origin.rate;
		// A rateD of 0 falls back to rate, so copying a data effect with rate 0.3 gives rateD 0.3.
		rateD = origin.rateD != 0 ? origin.rateD : origin.rate;
		increase = origin.increase;
		decrease = origin.decrease;
		probability = origin.probability;
		seconds = origin.seconds;
		count = origin.count;
		distance = origin.distance;
		power = origin.power;
		casting = origin.casting;
		prefab = origin.prefab;
		targetParticle = origin.targetParticle;
		targetEffectSound = origin.targetEffectSound;
		sprite = origin.sprite;
		cOwner = origin.cOwner;
	}
}
