/*
 * A runtime skill built from a SkillInfo template: it copies the template's timing, motion and
 * targeting settings and keeps its effect list. InitSkillEffects must run before activation so
 * every effect knows its owner and any golem is made in advance off-screen. ActivateDirect then
 * walks the effect list, either summoning the golem or sending each effect to targets chosen by
 * ActivateSkillEffect. Projectile skills instead spawn a projectile through the owner, bound back
 * to this skill. Target lists come from PlayManager and depend on whether the owner is a hero or a
 * monster.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Skill : Item
{
	public enum CancelInterruptType
	{
		None,
		PhysDamage,
		MagDamage,
		AnyDamage
	}
	
	public enum ApplyType
	{
		Direct,
		Projectile
	}

	public enum ActiveCondition {
		Immediately,		// 즉시 사용
		ExistTarget,		// 스킬 사용자의 타겟이 존재할 때
		ExistEnemy			// 적이 존재할 때
	}

	private ApplyType applyType;
	private ActiveCondition activeCondition;

	private UnityEngine.Object projectilePrefab;

	private float coolTime;
	private float castingTime;

	private string motion = string.Empty;
	private CancelInterruptType cancelInterruptType;
	private Particle.ParticleType motionParticle;
	private EnumClass.EffectSound motionSound;
	private float motionParticleDelay;

	/// <summary>
	/// This is the same list object as the SkillInfo given to the constructor, so per-use writes
	/// such as rateD also show through that SkillInfo.
	/// </summary>
	private List<SkillEffect> skillEffectList;

	private Projectile projectile;
	/// <summary>
	/// Created once by InitSkillEffects and reused for every summon; it stays null if no
	/// SummonGolem effect has a prefab.
	/// </summary>
	private GameGolem golem;

	/// <summary>
	/// Copies the template's values field by field; only the effect list is shared by reference.
	/// </summary>
	public Skill(SkillInfo skillInfo)
	{
		keyword = skillInfo.keyword;
		itemType = Item.ItemType.Skill;
		usableClass = skillInfo.usableClass;
		profileSprite = skillInfo.profileSprite;

		applyType = skillInfo.applyType;
		activeCondition = skillInfo.activeCondition;
		projectilePrefab = skillInfo.projectile;
		coolTime = skillInfo.coolTime;
		castingTime = skillInfo.castingTime;
		cancelInterruptType = skillInfo.cancelType;
		motion = skillInfo.motion;
		motionParticle = skillInfo.motionParticle;
		motionParticleDelay = skillInfo.motionParticleDelay;
		motionSound = skillInfo.motionSound;

		skillEffectList = skillInfo.cSkillEffectList;
	}

	public ApplyType cApplyType {
		get {
			return applyType;
		}
	}

	public ActiveCondition cActiveCondition {
		get {
			return activeCondition;
		}
	}

	public UnityEngine.Object cProjectilePrefab {
		get {
			return projectilePrefab;
		}
	}

	/// <summary>
	/// Cool time is the only setting with a setter, so it can change after construction.
	/// </summary>
	public float cCoolTime {
		get {
			return coolTime;
		}
		set {
			coolTime = value;
		}
	}

	public float cCastingTime {
		get {
			return castingTime;
		}
	}

	public CancelInterruptType cCancelInterruptType {
		get {
			return cancelInterruptType;
		}
	}

	public string cMotion {
		get {
			return motion;
		}
	}

	public Particle.ParticleType cMotionParticle {
		get {
			return motionParticle;
		}
	}

	public EnumClass.EffectSound cMotionSound {
		get {
			return motionSound;
		}
	}

	public float cMotionParticleDelay {
		get {
			return motionParticleDelay;
		}
	}

	public List<SkillEffect> cSkillEffectList {
		get {
			return skillEffectList;
		}
	}

	public Projectile cProjectile { 
		get {
			return projectile;
		}
		set {
			projectile = value;
		}
	}

	public GameGolem cGolem {
		get {
			return golem;
		}
	}

	/// <summary>
	/// Must run before ActivateDirect: it stamps the owner and skill icon on every effect and
	/// prepares the golem. The effect list must be non-null here.
	/// </summary>
	public void InitSkillEffects()
	{
		foreach( SkillEffect skillEffect in skillEffectList)
		{
			skillEffect.cOwner = owner;
			skillEffect.sprite = profileSprite;

			if(skillEffect.effectType == SkillEffect.EffectType.SummonGolem)
			{
				if(skillEffect.prefab == null)
					continue;

				// Only the first call instantiates the golem, so its stat scale (from rate) and
				// usable time (from seconds) are fixed by that effect. Later calls just rebind the
				// owner and run Initialize again.
				if( golem == null )
				{
					GameObject obj = (GameObject)GameObject.Instantiate(skillEffect.prefab);
					golem = obj.GetComponent<GameGolem>();
					// Parked far away at (-1000, 100, 0) and inactive until ActivateDirect moves
					// it beside the owner.
					golem.transform.position = new Vector3(-1000f, 100f, 0f);
					golem.cStetScale = skillEffect.rate;
					golem.cUsableTime = skillEffect.seconds;
					golem.gameObject.SetActive(false);
				}

				golem.cOwner = owner;
				golem.Initialize();
			}
		}
	}

	/// <summary>
	/// Runs the effects in list order: SummonGolem is handled here, and every other type goes to
	/// ActivateSkillEffect. A null or empty list does nothing.
	/// </summary>
	public void ActivateDirect()
	{
		if(skillEffectList == null)
			return;
		
		if(skillEffectList.Count == 0)
			return;

		foreach( SkillEffect se in skillEffectList)
		{
			if(se.effectType == SkillEffect.EffectType.SummonGolem)
			{
				// No summon happens if no golem was made or if it is already reserved for
				// destruction.
				if(golem == null)
					continue;

				if(golem.cDestroyReserveed == true)
					continue;

				// Opponents are turned onto the golem before it appears. A hero owner enables
				// physics on every live monster in its line and pushes each at x velocity 100; a
				// monster owner does the same to that line's hero at x velocity -100.
				if(owner.cModel.cEgoType == Character.EgoType.Hero)
				{
					List<GameCharacter> monList = PlayManager.SP.GetLiveMonsterList(owner.cLineIndex);
					foreach( GameCharacter mon in monList)
					{
						mon.SetEnablePhysics(true);
						mon.cPhysicsBody.velocity = new Vector3(100f, 0f, 0f);
						mon.cTarget = golem;
					}
				}
				else if(owner.cModel.cEgoType == Character.EgoType.Monster)
				{
					GameCharacter hero = PlayManager.SP.GetLiveHeroInLine(owner.cLineIndex);
					hero.SetEnablePhysics(true);
					hero.cPhysicsBody.velocity = new Vector3(-100f, 0f, 0f);
					hero.cTarget = golem;
				}

				// The spawn offset depends on the side: +8 x, +10 z facing 135° for a hero, and +5
				// x, +10 z facing -135° for a monster. For example, a hero at (2, 0, 0) summons at
				// (10, 0, 10).
				Vector3 summonPos = owner.transform.position;
				if(owner.cModel.cEgoType == Character.EgoType.Hero)
				{
					summonPos.x += 8f;
					summonPos.z += 10f;
					golem.cAnchor.transform.localRotation = Quaternion.Euler(0f, 135f, 0f);
				}
				else if(owner.cModel.cEgoType == Character.EgoType.Monster)
				{
					summonPos.x += 5f;
					summonPos.z += 10f;
					golem.cAnchor.transform.localRotation = Quaternion.Euler(0f, -135f, 0f);
				}

				// Position is set before activation and Summon, so the golem becomes active at the
				// summon spot, not at its parked spot.
				golem.transform.position = summonPos;
				golem.gameObject.SetActive(true);

				golem.Summon();
			}
			else
			{
				ActivateSkillEffect( se );
			}
		}
	}

	/// <summary>
	/// Picks targets by se.targetType relative to the owner's side: for a hero, colleagues are live
	/// heroes and enemies are all live monsters, and the reverse for a monster. An owner of neither
	/// type leaves the list null, and the effect is dropped.
	/// </summary>
	private void ActivateSkillEffect(SkillEffect se)
	{
		if(se == null)
			return;

		// Only Revive sets needDead. Most branches pass it to the PlayManager queries, but the
		// splash and per-line branches always ask for live characters.
		bool needDead = false;
		if(se.effectType == SkillEffect.EffectType.Revive)
			needDead = true;

		if(se.targetType == SkillEffect.TargetType.AllColleagues)
		{
			List<GameCharacter> colleagueList = null;
			
			if(owner.cModel.cEgoType == Character.EgoType.Hero)
			{
				colleagueList = PlayManager.SP.GetLiveHeroList(needDead);
			}
			else if(owner.cModel.cEgoType == Character.EgoType.Monster)
			{
				colleagueList = PlayManager.SP.GetAllLiveMonsterList(needDead);
			}
			
			if(colleagueList == null)
				return;
			
			if(colleagueList.Count == 0)
				return;
			
			foreach( GameCharacter gc in colleagueList )
			{
				gc.cEffector.ActivateSkillEffect(se);
			}
		}
		else if(se.targetType == SkillEffect.TargetType.AllEnemys)
		{
			List<GameCharacter> enemyList = null;
			if(owner.cModel.cEgoType == Character.EgoType.Hero)
			{
				enemyList = PlayManager.SP.GetAllLiveMonsterList(needDead);
			}
			else if(owner.cModel.cEgoType == Character.EgoType.Monster)
			{
				enemyList = PlayManager.SP.GetLiveHeroList(needDead);
			}
			
			if(enemyList == null)
				return;

			if(enemyList.Count == 0)
				return;

			if(se.effectType == SkillEffect.EffectType.PhysicalAttack
			   || se.effectType == SkillEffect.EffectType.MagicalAttack)
			{
				// Attack damage is split across all enemies as rateD = rate / count, so rate 300
				// over 4 enemies gives 75 each. The count check above rules out zero.
				se.rateD = se.rate / enemyList.Count;
			}

			foreach( GameCharacter gc in enemyList )
			{
				gc.cEffector.ActivateSkillEffect(se);
			}
		}
		else if(se.targetType == SkillEffect.TargetType.AttackTarget)
		{
			if(owner.cTarget != null)
			{
				// Bounds takes a full size, so the box spans splashRectHorizontal on x, 30 on y
				// and splashRectVertical on z around the target; for example, 10 by 6 covers x ±5
				// and z ±3. Every enemy inside is hit, the target included when it is in that
				// list.
				if(se.splashType == SkillEffect.SplashType.Rectangle)
				{
					Bounds bound = new Bounds( owner.cTarget.transform.position, new Vector3(se.splashRectHorizontal, 30f, se.splashRectVertical) );
				
					List<GameCharacter> enemyList = null;
					if(owner.cModel.cEgoType == Character.EgoType.Hero)
					{
						enemyList = PlayManager.SP.GetAllLiveMonsterList(false);
					}
					else if(owner.cModel.cEgoType == Character.EgoType.Monster)
					{
						enemyList = PlayManager.SP.GetLiveHeroList(false);
					}
				
					if(enemyList == null)
						return;

					if(enemyList.Count == 0)
						return;

					foreach( GameCharacter gc in enemyList )
					{
						if( bound.Contains(gc.transform.position) == true )
						{	
							gc.cEffector.ActivateSkillEffect(se);
						}
					}
				}
				else
				{
					// Any other splash type, Line included, hits only the current target.
					owner.cTarget.cEffector.ActivateSkillEffect(se);
				}
			}
			else
			{
				// #FIX 2014.09.02 : 2014.08.19 패치를 통해 도발이펙트가 추가된 후로 타겟이 없는 상태에서 파티클이
				// 생성되지 않는 버그가 있어, 타겟이 없을 때 이펙트를 생성하도록 대처
				// ##FIX 2014.09.02 : 회복 관련 이펙트는 여전히 타겟이 없을 때 처리되면 안되므로
				// ParticleSetting을 확인하고 Field 라면 스폰
				ParticleSetting particleSetting = ParticleManager.instance.GetParticleSetting(se.targetParticle);
				if(particleSetting != null)
					if(particleSetting.spawnType == Particle.ParticleSpawnType.Field) {
						ParticleManager.instance.ShowParticle(owner, se.targetParticle, 0f, 0f);			
					}
			}
		}
		else if(se.targetType == SkillEffect.TargetType.ColleagueExceptSelf)
		{
			List<GameCharacter> colleagueList = null;
			
			if(owner.cModel.cEgoType == Character.EgoType.Hero)
			{
				colleagueList = PlayManager.SP.GetLiveHeroList(needDead);
			}
			else if(owner.cModel.cEgoType == Character.EgoType.Monster)
			{
				colleagueList = PlayManager.SP.GetAllLiveMonsterList(needDead);
			}
			
			if(colleagueList == null)
				return;
			
			if(colleagueList.Count == 0)
				return;
			
			foreach( GameCharacter gc in colleagueList )
			{
				// The reference comparison removes only the owner from the colleague list.
				if( gc != owner )
				{
					gc.cEffector.ActivateSkillEffect(se);
				}
			}
		}
		else if(se.targetType == SkillEffect.TargetType.Self)
		{
			owner.cEffector.ActivateSkillEffect(se);
		}
		// 특정 특성을 가진 아군에게 효과
		//
		// 특성의 구분과 기준은 다음과 같다.
		// 1. ID에 따른 구분				 (특정인물)
		// 2. 직업타입에 따른 구분			 (전사, 탱커...)
		// 3. 공격타입(원거리/밀리)에 따른 구분
		// 4. 데미지타입(물리/마법)에 따른 구분
		// 5. 스텟과 역할군의 상관관계에 따른 구분
		// 5-1. 체력(HP)가 제일 많거나, 가장 적은 사람
		// 5-2. 물리공격력(PA)가 제일 많거나, 가장 적은 사람
		// 5-3. 물리방어력(PD)가 제일 많거나 가장 적은 사람
		// 5-4. 마법공격력(MA)가 제일 많거나, 가장 적은 사람
		// 5-5. 마법방어력(MD)가 제일 많거나, 가장 적은 사람
		// 5-6. 이동속도(MS)가 제일 빠르거나 가장 느린 사람
		// 5-7. 사정거리(AR)가 제일 길거나, 가장 짧은 사람
		// 5-8. 공격속도(AS)가 제일 빠르거나, 가장 느린 사람
		// 5-9. 방어율(EV)가 제일 높거나, 가장 낮은 사
		else if(se.targetType == SkillEffect.TargetType.SpecialOptColleague)
		{
			List<GameCharacter> colleagueList = null;
			
			if(owner.cModel.cEgoType == Character.EgoType.Hero)
			{
				colleagueList = PlayManager.SP.GetLiveHeroList(needDead);
			}
			else if(owner.cModel.cEgoType == Character.EgoType.Monster)
			{
				colleagueList = PlayManager.SP.GetAllLiveMonsterList(needDead);
			}
			
			if(colleagueList == null)
				return;
			
			if(colleagueList.Count == 0)
				return;

			ActivateForSpecialOption( se, colleagueList );
		}
		// 특정 특성을 가진 적에게 효과
		// ActivateForSpecialOption과 기능 개요는 같다.
		else if(se.targetType == SkillEffect.TargetType.SpecialOptEnemy)
		{
			List<GameCharacter> enemyList = null;
			if(owner.cModel.cEgoType == Character.EgoType.Hero)
			{
				enemyList = PlayManager.SP.GetAllLiveMonsterList(needDead);
			}
			else if(owner.cModel.cEgoType == Character.EgoType.Monster)
			{
				enemyList = PlayManager.SP.GetLiveHeroList(needDead);
			}
			
			if(enemyList == null)
				return;
			
			if(enemyList.Count == 0)
				return;
			
			ActivateForSpecialOption( se, enemyList );
		}
		// 각 라인에서 체력이 가장 높은 적에게만 효과
		// 즉, 최대 5명에게 부여되는 효과
		else if(se.targetType == SkillEffect.TargetType.LinesHighestHPEnemy)
		{
			if(owner.cModel.cEgoType == Character.EgoType.Hero)
			{
				for(int i=0; i<5; i++)
				{
					List<GameCharacter> monList = PlayManager.SP.GetLiveMonsterList(i);
					
					if(monList.Count == 0)
						continue;
					
					float currentMaxHP = 0f;
					GameCharacter highestHPChar = null;
					
					foreach( GameCharacter mon in monList )
					{
						if(currentMaxHP < mon.cHpGauge.cCurHP)
						{
							currentMaxHP = mon.cHpGauge.cCurHP;
							highestHPChar = mon;
						}
					}
					
					if(highestHPChar != null)
					{
						highestHPChar.cEffector.ActivateSkillEffect(se);
					}
				}
			}
			else if(owner.cModel.cEgoType == Character.EgoType.Monster)
			{
				List<GameCharacter> heroList = PlayManager.SP.GetLiveHeroList(false);
				
				for(int i=0; i<heroList.Count; i++)
				{
					heroList[i].cEffector.ActivateSkillEffect(se);
				}
			}
		}
		// 상대편 목록의 첫 번째 대상에게 효과
		// 타겟타입이 전체일 경우 GameCharacter 대신 Character 클래스를 활용해도 무관해 보이나,
		// 해당 효과가 데미지 계산할 때 계수에 대한 체크가 없어 보수적으로 GameCharacter 클래스 사용
		else if(se.targetType == SkillEffect.TargetType.Anyone)
		{
			// Despite its name, this list holds the opposing side, and only its first entry
			// receives the effect.
			List<GameCharacter> colleagueList = null;
			
			if(owner.cModel.cEgoType == Character.EgoType.Hero)
			{
				colleagueList = PlayManager.SP.GetAllLiveMonsterList(needDead);
			}
			else if(owner.cModel.cEgoType == Character.EgoType.Monster)
			{
				colleagueList = PlayManager.SP.GetLiveHeroList(needDead);
			}
			
			if(colleagueList == null)
				return;
			
			if(colleagueList.Count == 0)
				return;
			
			colleagueList[0].cEffector.ActivateSkillEffect(se);
		}
	}
	
	/// <summary>
	/// HighestStet and LowesStet each pick one target by specipicStetType. Every other
	/// TargetSpecipic hits each target whose attack type, deal type, keyword or role type equals
	/// the effect's filter.
	/// </summary>
	private void ActivateForSpecialOption(SkillEffect se, List<GameCharacter> targetList)
	{
		if(targetList == null)
			return;
		
		if(targetList.Count == 0)
			return;
		
		if(se.targetSpecipic == SkillEffect.TargetSpecipic.HighestStet)
		{
			GameCharacter gc = null;
			// Starting at -1 lets the first target with a stat of 0 or more become the pick, and
			// the strict < keeps the earliest of equal values.
			float value = -1f;
			
			foreach( GameCharacter gc1 in targetList )
			{
				float stetValue = gc1.cModel.cStet.GetValue(se.specipicStetType);
				if( value < stetValue )
				{
					gc = gc1;
					value = stetValue;
				}
			}
			
			if(gc != null)
			{
				gc.cEffector.ActivateSkillEffect(se);
			}
		}
		else if(se.targetSpecipic == SkillEffect.TargetSpecipic.LowesStet)
		{
			GameCharacter gc = null;
			// 1e10 is the starting ceiling: the first stat below it becomes the pick, and the
			// strict > keeps the earliest of equal values.
			float value = 10000000000f;
			
			foreach( GameCharacter gc1 in targetList )
			{
				float stetValue = gc1.cModel.cStet.GetValue(se.specipicStetType);
				if( value > stetValue )
				{
					gc = gc1;
					value = stetValue;
				}
			}
			
			if(gc != null)
			{
				gc.cEffector.ActivateSkillEffect(se);
			}
		}
		else
		{
			foreach( GameCharacter gc in targetList)
			{
				if(se.targetSpecipic == SkillEffect.TargetSpecipic.AttackType)
				{
					if(gc.cModel.cAttackType == se.specipicAttackType)
					{
						gc.cEffector.ActivateSkillEffect(se);
					}
				}
				else if(se.targetSpecipic == SkillEffect.TargetSpecipic.DealType)
				{
					if(gc.cModel.cDealType == se.specipicDealType)
					{
						gc.cEffector.ActivateSkillEffect(se);
					}
				}
				else if(se.targetSpecipic == SkillEffect.TargetSpecipic.ID)
				{
					if(gc.cModel.cKeyword == se.specipicID)
					{
						gc.cEffector.ActivateSkillEffect(se);
					}
				}
				else if(se.targetSpecipic == SkillEffect.TargetSpecipic.RoleType)
				{
					if(gc.cModel.cRoleType == se.specipicRoleType)
					{
						gc.cEffector.ActivateSkillEffect(se);
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps at most one projectile in this field. The old one is destroyed, and a new one is made
	/// through the owner and bound to this skill. It is placed at the weapon point, else the
	/// projectile spawner, else the owner, and then activated.
	/// </summary>
	public void ActivateProjectile()
	{
		if(projectile != null)
		{
			GameObject.Destroy( projectile.gameObject );
			projectile = null;
		}
		
		projectile = owner.MakeProjectile(projectilePrefab);
		
		// If the owner makes no projectile, the field stays null and nothing is shown.
		if(projectile == null)
			return;
		
		projectile.SetOwnerSkill(this);
		
		if(owner.cWeaponPoint != null)
		{
			projectile.transform.position = owner.cWeaponPoint.position;
		}
		else if(owner.cProtectileSpawner != null)
		{
			projectile.transform.position = owner.cProtectileSpawner.position;
		}
		else
		{
			projectile.transform.position = owner.transform.position;
		}
		projectile.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Only hides the projectile; it stays referenced and is destroyed by the next
	/// ActivateProjectile.
	/// </summary>
	public void UnactivateProjectile()
	{
		if(projectile != null)
		{
			projectile.gameObject.SetActive(false);
		}
	}
}
