/*
 * Shared base for heroes and monsters in a lane battle: it holds a character's data model,
 * equipment, skill, gauges and physics parts, and drives the character each frame and through
 * coroutines. Initialize wires equipment and gauges, and StartMovement turns on movement,
 * regeneration, targeting and the AttackEnemy coroutine. Update then runs a state machine whose
 * transitions come from the subclass's CheckState and Forward. Attacks reach a target through
 * SetDamage, which rolls a hit type, computes and adjusts damage, and passes the result to
 * SetDirectDamage to subtract HP. Removal runs ReserveDestroy and the Destroy coroutine; revival
 * runs PrepareRevive, ReserveRevive and the Revive coroutine, which re-registers the character
 * with PlayManager.
 */
using System.Collections;
using UnityEngine;

public abstract class GameCharacter : GameMovement
{
    /// <summary>
    /// Outcome of one incoming attack. None also marks an attack that was ignored: a null attacker,
    /// a dead or traveling target, or adjusted damage that fell to zero or below.
    /// </summary>
    public enum HitType
    {
        None,
        Hit,
        Critical,
        Avoid,
        Block
    }

    /// <summary>
    /// Behaviour state read every frame by UpdateMovement. Its numeric order indexes stateHash, so
    /// adding or reordering members needs a matching change there.
    /// </summary>
    public enum State
    {
        Idle,
        Walk,
        Attack,
        Skill,
        Hit,
        Stun,
        Fall,
        Dead,
        Travel,
        RepeatAttack
    }

    /// <summary>
    /// Set by CheckAchievementForAttack on every SetDamage(GameCharacter) call that gets past the
    /// early returns. It holds the attacker's GameObject name and the rolled hit type.
    /// </summary>
    [HideInInspector]
    public string lastAttacker = string.Empty;
    [HideInInspector]
    public HitType lastHitType = HitType.Hit;

    //모델.
    protected Character model;
    //무기.
    protected Weapon weapon;
    //갑옷.
    protected Armor armor;
    //스킬.
    protected Skill skill;
    //물약.
    protected Posion posion;
    //아웃핏.
    protected WeaponSlot weaponSlot;
    protected FaceSlot faceSlot;

    /// <summary>
    /// Current enemy. It is set from outside through cTarget and cleared by StopTargeting. While it
    /// is null, ranged shots aim at the opposing side's start position on this lane.
    /// </summary>
    protected GameCharacter target;
    
    protected bool targetable;
    /// <summary>
    /// Written from many places: the subclass's CheckState, stun, fall, skill, repeat attack and
    /// the recovery coroutine. Travel blocks damage and crowd control, and Dead keeps
    /// RecoverCrowdControl from resetting to Idle.
    /// </summary>
    protected State currState;
    protected HPGauge hpGauge;
    protected ItemGauge itemGauge;

    //충돌체.
    [SerializeField]
    protected BoxCollider trigger;

    /// <summary>
    /// Its constraints and kinematic flag are rewritten by SetEnablePhysics whenever movement is
    /// toggled.
    /// </summary>
    [SerializeField]
    protected Rigidbody physicsBody;

    /// <summary>
    /// Switched between solid and trigger by SetEnablePhysics. InitCapsuleCollider temporarily
    /// shrinks its radius.
    /// </summary>
    [SerializeField]
    protected CapsuleCollider physicsCollider;

    [SerializeField]
    protected Transform projectileSpawner;
    /// <summary>
    /// Anchor passed to GaugeView when the HP and item gauges are created.
    /// </summary>
    [SerializeField]
    protected Transform gaugePoint;
    /// <summary>
    /// Other characters' projectiles aim here while this character is their target.
    /// </summary>
    [SerializeField]
    protected Transform hitPoint;
    [SerializeField]
    protected Transform middlePoint;
    [SerializeField]
    protected Transform topPoint;
    /// <summary>
    /// InitWeapon may replace it with the WeaponPoint transform found on the equipped weapon
    /// object.
    /// </summary>
    [SerializeField]
    protected Transform weaponPoint;

    /// <summary>
    /// Holds the buff and debuff numbers read during combat. The attack coroutines read it without
    /// a null check, while SetDamage checks it.
    /// </summary>
    [SerializeField]
    protected Effector effector;

    /// <summary>
    /// Stops ReserveDestroy from running twice. It is set there and cleared only at the end of the
    /// Destroy coroutine, after the character is hidden.
    /// </summary>
    protected bool destroyReserved = false;

    protected float moveSpeed;
    /// <summary>
    /// Gate for HPRegen. StartMovement and Revive turn it on, ReserveDestroy turns it off, and
    /// SetRegeonable sets it directly.
    /// </summary>
    protected bool regeonable = false;

    /// <summary>
    /// Maps each State, by enum index, to the integer written to the animator's "State" parameter.
    /// Travel reuses Walk's value 1 and RepeatAttack maps to 20; State.Dead (index 7) sends 7.
    /// </summary>
    protected static int[] stateHash = { 0, 1, 2, 3, 4, 5, 6, 7, 1, 20 };

    public Character cModel
    {
        get
        {
            return model;
        }
        set
        {
            model = value;
        }
    }
    public Weapon cWeapon
    {
        get
        {
            return weapon;
        }
        set
        {
            weapon = value;
        }
    }
    public Armor cArmor
    {
        get
        {
            return armor;
        }
        set
        {
            armor = value;
        }
    }
    public Skill cSkill
    {
        get
        {
            return skill;
        }
        set
        {
            skill = value;
        }
    }
    public Posion cPosion
    {
        get
        {
            return posion;
        }
        set
        {
            posion = value;
        }
    }
    public WeaponSlot cWeaponSlot
    {
        get
        {
            return weaponSlot;
        }
    }

    public FaceSlot cFaceSlot
    {
        get
        {
            return faceSlot;
        }
    }

    public GameCharacter cTarget
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
        }
    }
    
    public State cState
    {
        get
        {
            return currState;
        }
        set
        {
            currState = value;
        }
    }
    
    public ItemGauge cItemGauge
    {
        get
        {
            return itemGauge;
        }
    }

    public HPGauge cHpGauge
    {
        get
        {
            return hpGauge;
        }
    }

    public Effector cEffector
    {
        get
        {
            return effector;
        }
    }

    public Rigidbody cPhysicsBody
    {
        get
        {
            return physicsBody;
        }
    }
    public BoxCollider cTrigger
    {
        get
        {
            return trigger;
        }
    }

    public Transform cProtectileSpawner
    {
        get
        {
            return projectileSpawner;
        }
    }

    public Transform cMiddlePoint
    {
        get
        {
            return middlePoint;
        }
    }

    public Transform cTopPoint
    {
        get
        {
            return topPoint;
        }
    }

    public Transform cWeaponPoint
    {
        get
        {
            return weaponPoint;
        }
    }

    /// <summary>
    /// True from ReserveDestroy until the Destroy coroutine finishes fading the character out.
    /// </summary>
    public bool cDestroyReserveed
    {
        get
        {
            return destroyReserved;
        }
    }

    /// <summary>
    /// model must be set before this runs, because InitCollider's SetEnablePhysics reads
    /// model.cEgoType. The equipment steps may create the item gauge at gaugePoint, and InitSkill
    /// always ends with ResetItemGauge, so every initialised character gets an item gauge.
    /// </summary>
    public virtual void Initialize()
    {
        InitCollider();
        InitHPGauge();
        InitWeapon();
        InitArmor();
        InitSkill();
    }

    protected void InitCollider()
    {
        SetEnablePhysics(true);
    }

    /// <summary>
    /// Coroutine that shrinks the capsule to 0.01 and waits half a second. It then grows the radius
    /// by 0.5 units per second back to the saved value, clamping the last step. A radius of 0.5
    /// takes about 0.98 s to regrow after the wait. It does nothing when there is no capsule.
    /// </summary>
    protected IEnumerator InitCapsuleCollider()
    {
        if (physicsCollider != null)
        {
            float rad = physicsCollider.radius; 
            physicsCollider.radius = 0.01f;
            yield return new WaitForSeconds(0.5f);
            while (physicsCollider.radius < rad)
            {
                physicsCollider.radius += Time.deltaTime * 0.5f;
                if (rad < physicsCollider.radius)
                {
                    physicsCollider.radius = rad;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Creates the HP gauge once, then initialises it from the model's MaxHP. Only non-boss
    /// monsters pass their gaugeCount as the second argument; heroes, bosses and other kinds pass
    /// 1. ReserveRevive calls this again for item revivals.
    /// </summary>
    protected void InitHPGauge()
    {
        if (model == null)
        {
            return;
        }

        if (hpGauge == null)
        {
            hpGauge = GaugeView.SP.MakeHpGauge(this, gaugePoint);
        }

        if (hpGauge == null)
        {
            return;
        }

        if (model.cEgoType == Character.EgoType.Hero)
        {
            hpGauge.InitGage(model.cStet.GetValue(Stet.StetType.MaxHP), 1);
        }
        else if (model.cEgoType == Character.EgoType.Monster)
        {
            // The cast assumes every model whose EgoType is Monster is a Monster instance.
            Monster monster = (Monster)model;
            if (monster.classType == Monster.ClassType.Boss)
            {
                hpGauge.InitGage(model.cStet.GetValue(Stet.StetType.MaxHP), 1);
            }
            else
            {
                hpGauge.InitGage(model.cStet.GetValue(Stet.StetType.MaxHP), monster.gaugeCount);
            }
        }
        else
        {
            hpGauge.InitGage(model.cStet.GetValue(Stet.StetType.MaxHP), 1);
        }
    }

    /// <summary>
    /// Binds the weapon to this owner and sets up its equip effects. A monster carrying a weapon
    /// whose usable class is not Monster gets its item gauge reset. If the weapon slot's object has
    /// a WeaponPoint with a transform, that transform becomes weaponPoint. model must be set
    /// whenever a weapon is present.
    /// </summary>
    protected void InitWeapon()
    {
        if (weapon != null)
        {
            weapon.cOwner = this;
            weapon.InitEquipEffects();
            if (model.cEgoType == Character.EgoType.Monster)
            {
                if (weapon.cUsableClass != Item.UsableClass.Monster)
                {
                    ResetItemGauge();
                }
            }

            if (weaponSlot != null)
            {
                GameObject weaponObject = weaponSlot.GetWeapon();
                if (weaponObject != null)
                {
                    WeaponPoint wp = weaponObject.GetComponent<WeaponPoint>();
                    if (wp != null)
                    {
                        if (wp.weaponPoint != null)
                        {
                            weaponPoint = wp.weaponPoint;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same binding as InitWeapon, for armour, without the weapon point lookup.
    /// </summary>
    protected void InitArmor()
    {
        if (armor != null)
        {
            armor.cOwner = this;
            armor.InitEquipEffects();

            if (model.cEgoType == Character.EgoType.Monster)
            {
                if (armor.cUsableClass != Item.UsableClass.Monster)
                {
                    ResetItemGauge();
                }
            }
        }
    }

    /// <summary>
    /// Calls ResetItemGauge even when there is no skill, so after Initialize the item gauge exists
    /// and reflects current items.
    /// </summary>
    protected void InitSkill()
    {
        if (skill != null)
        {
            skill.cOwner = this;
            skill.InitSkillEffects();
        }

        ResetItemGauge();
    }

    /// <summary>
    /// Creates the item gauge lazily, on the Left side for heroes and the Right side for everyone
    /// else, and links it to this character. Every call, including the first, then runs
    /// ResetLinkedCharacterItem.
    /// </summary>
    protected void ResetItemGauge()
    {
        if (itemGauge == null)
        {
            GaugeView.ItemGaugeType igt = GaugeView.ItemGaugeType.Right;
            if (model.cEgoType == Character.EgoType.Hero)
            {
                igt = GaugeView.ItemGaugeType.Left;
            }
            itemGauge = GaugeView.SP.MakeItemGauge(gaugePoint, igt);
            itemGauge.SetLinkedCharacter(this);
        }

        itemGauge.ResetLinkedCharacterItem();
    }
    

    /// <summary>
    /// While moveable is false, both the state machine and regeneration pause, so
    /// SetMoveable(false) halts the character's per-frame behaviour.
    /// </summary>
    protected virtual void Update()
    {
        if (moveable == false)
        {
            return;
        }

        UpdateMovement();
        HPRegen();
    }

    /// <summary>
    /// Returns the face to normal only once the animator's base layer is actually in the Idle
    /// state. A face set during a hit or attack therefore stays until that animation ends.
    /// </summary>
    protected virtual void Idle()
    {
        if (faceSlot == null)
        {
            return;
        }

        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            this.ChangeFace(FaceSlot.FaceType.Nomal);
        }
    }

    /// <summary>
    /// Hook for subclasses; the base class does nothing while traveling.
    /// </summary>
    protected virtual void Travel() 
    {
    }

    /// <summary>
    /// Per-frame step in four parts. The subclass's CheckState picks currState and the matching
    /// behaviour runs. Horizontal velocity is zeroed outside the lane's span, and finally the
    /// state's animator integer is pushed.
    /// </summary>
    protected void UpdateMovement()
    {
        CheckState();

        if (currState == State.Idle)
        {
            Idle();
        }
        else if (currState == State.Walk)
        {
            Forward();
        }
        else if (currState == State.Travel)
        {
            Travel();
        }
        else if (currState == State.Attack && target != null)
        {
            LookAtSmooth(target.transform.position);
        }

        // The bounds check runs only while moving sideways. Any character whose x is beyond the
        // monster start x, or short of the hero start x, loses all velocity that frame.
        if (physicsBody.velocity.x != 0.0f)
        {
            if (PlayManager.SP.GetMonsterStartPosition(lineIndex).x < transform.position.x ||
                transform.position.x < PlayManager.SP.GetHeroStartPosition(lineIndex).x)
            {
                physicsBody.velocity = Vector3.zero;
            }
        }

        // Sent every frame, even when the state has not changed.
        SetAnimationInteager(stateHash[(int)currState]);
    }

    /// <summary>
    /// Adds MaxHP × HPRegen × the game timer's delta each frame, only while HP is above 0 and below
    /// max. For example, MaxHP 1000, HPRegen 0.01 and a 0.02 s delta add 0.2 HP. HP of exactly 0
    /// counts as dead and never regenerates.
    /// </summary>
    protected void HPRegen()
    {
        if (regeonable == false)
        {
            return;
        }

        if (0 < hpGauge.cCurHP && hpGauge.cCurHP < hpGauge.cMaxHP)
        {
            float value = model.cStet.GetAdjustValue(Stet.StetType.MaxHP) * model.cStet.GetAdjustValue(Stet.StetType.HPRegen) * GameTimer.cDeltaTime;
            hpGauge.AddHP(value);
        }
    }

    /// <summary>
    /// Plays the same state name on the weapon slot's animator, when present, before the body
    /// animator.
    /// </summary>
    public virtual void PlayAnimation(string stateName)
    {
        if (weaponSlot != null)
        {
            weaponSlot.PlayWeaponAnimator(stateName);
        }
        animator.Play(stateName);
    }

    /// <summary>
    /// Also applies the speed to a visible skill golem and to the weapon animator. The attack
    /// coroutines treat a body animator speed below 0.1 as paused.
    /// </summary>
    public virtual void SetAnimationSpeed(float speed)
    {
        if (skill != null && skill.cGolem != null && skill.cGolem.cVisible)
        {
            skill.cGolem.SetAnimationSpeed(speed);
        }
        if (weaponSlot != null)
        {
            weaponSlot.SetSpeedWeaponAnimator(speed);
        }
        animator.speed = speed;
    }

    /// <summary>
    /// Writes the animator "State" integer on both weapon and body. UpdateMovement feeds it through
    /// stateHash.
    /// </summary>
    public virtual void SetAnimationInteager(int value)
    {
        if (weaponSlot != null)
        {
            weaponSlot.SetIntegerWeaponAnimator(value);
        }
        animator.SetInteger("State", value);
    }

    /// <summary>
    /// Final HP subtraction, also used directly for reflected damage. Zero damage is ignored, as is
    /// any damage while in Travel or Skill state. If another character of the same side is the
    /// concentrating one, the whole damage goes to it instead. Damage is clamped to current HP, so
    /// HP never goes negative.
    /// </summary>
    public void SetDirectDamage(float damage, bool hitMotion = true)
    {
        if (damage == 0)
        {
            return;
        }

        if (currState == State.Travel || currState == State.Skill)
        {
            return;
        }

        if (cModel.cEgoType == Character.EgoType.Hero)
        {
            if (PlayManager.SP.cConcentratingHero != null && PlayManager.SP.cConcentratingHero != this)
            {
                // The forwarded call uses the default hitMotion, so the receiver shows its hit
                // reaction even when this call passed false.
                PlayManager.SP.cConcentratingHero.SetDirectDamage(damage);
                return;
            }
        }
        else if (cModel.cEgoType == Character.EgoType.Monster)
        {
            if (PlayManager.SP.cConcentratingMonster != null && PlayManager.SP.cConcentratingMonster != this)
            {
                PlayManager.SP.cConcentratingMonster.SetDirectDamage(damage);
                return;
            }
        }

        // Monsters play Hit only while alive and not in Stun, Fall or RepeatAttack, so those
        // animations are not interrupted. Heroes only change face.
        if (hitMotion)
        {
            if (model.cEgoType == Character.EgoType.Monster)
            {
                if (hpGauge.cCurHP != 0 && currState != State.Stun &&
                    currState != State.Fall && currState != State.RepeatAttack)
                {
                    PlayAnimation("Hit");
                }
            }
            else if (model.cEgoType == Character.EgoType.Hero)
            {
                ChangeFace(FaceSlot.FaceType.Hit);
            }
        }

        // With 30 HP left, 50 damage subtracts 30.
        if (hpGauge.cCurHP < damage)
        {
            damage = hpGauge.cCurHP;
        }

        hpGauge.SubHP(damage);
    }

    /// <summary>
    /// Resolves one normal attack. It rolls a hit type by the attacker's deal type and computes
    /// base damage unless the attack was avoided or blocked. A critical doubles it. Then come
    /// weapon and armour adjustments, the attacker's offence rate, this character's defence rate
    /// and flat shield. SetDirectDamage applies the rest.
    /// </summary>
    public HitType SetDamage(GameCharacter attacker)
    {
        if (attacker == null)
        {
            return HitType.None;
        }

        if (hpGauge.cCurHP == 0)
        {
            return HitType.None;
        }

        if (currState == State.Travel)
        {
            return HitType.None;
        }

        // A deal type that is neither Physical nor Magical leaves ht at None and damage at 0, so
        // only the achievement check runs.
        float adjustDamage = 0.0f;
        HitType ht = HitType.None;

        if (attacker.cModel.cDealType == Character.DealType.Physical)
        {
            ht = GetPhysicsHitType(attacker.cModel);

            if (ht == HitType.Avoid || ht == HitType.Block)
            {
                //피해가 없으므로 끝낸다.
            }
            else
            {
                adjustDamage = CalculatePhysDamage(attacker.cModel);

                if (attacker.cModel.cAttackType == Character.AttackType.Short)
                {
                    Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_damage_melee);
                }
                else if (attacker.cModel.cAttackType == Character.AttackType.Long)
                {
                    Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_damage_range);
                }
            }
        }
        else if (attacker.cModel.cDealType == Character.DealType.Magical)
        {
            ht = GetMagicalHitType(attacker.cModel);

            if (ht == HitType.Avoid || ht == HitType.Block)
            {
                //피해가 없으므로 끝낸다.
            }
            else
            {
                adjustDamage = CalculateMagDamage(attacker.cModel);
                Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_damage_magic);
            }
        }

        // Criticals double damage before equipment and buffs adjust it. Avoid and Block only show
        // feedback, since their damage stays 0.
        if (ht == HitType.Critical)
        {
            adjustDamage = adjustDamage * 2.0f;
            Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_damage_critical);
        }
        else if (ht == HitType.Avoid)
        {
            FloatingTextManager.SP.ShowFloatingTextToWorld(transform.position,
                Singleton<DataManager>.instance.GetVaule("ingame_label5"));
        }
        else if (ht == HitType.Block)
        {
            Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_damage_shield);
            Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ch_shield, 1, EnumClass.SoundChannel.Nomal);
            FloatingTextManager.SP.ShowFloatingTextToWorld(transform.position,
                Singleton<DataManager>.instance.GetVaule("ingame_label6"));
        }

        // Weapon and armour effects, reflection and the attack sound all happen only when base
        // damage was dealt.
        if (adjustDamage != 0)
        {
            if (attacker.cWeapon != null)
            {
                attacker.cWeapon.ActivateEffect(this);
                adjustDamage += attacker.cWeapon.AdjustDamage(this, adjustDamage);
            }

            if (armor != null)
            {
                armor.ActivateEffect(attacker);
                adjustDamage += armor.AdjustDamage(attacker, adjustDamage, false);
            }

            if (attacker.effector != null)
            {
                if (attacker.cEffector.offenceDamageUpRate != 0.0f)
                {
                    // Rates are whole percentages. A rate of 20 on 150 damage adds (int)30; the
                    // cast truncates only the added part.
                    adjustDamage += (int)(adjustDamage * 0.01f * attacker.cEffector.offenceDamageUpRate);
                }
            }

            if (effector != null)
            {
                if (effector.defenceDamageDownRate != 0.0f)
                {
                    // Defence rate and shield apply after the offence bonus. For example, 180
                    // damage at rate 25 loses (int)45, then a shield of 50 removes 50, leaving 85.
                    adjustDamage -= (int)(adjustDamage * 0.01f * effector.defenceDamageDownRate);
                }

                if (effector.shieldValue != 0.0f)
                {
                    adjustDamage -= (int)effector.shieldValue;
                }
            }

            // Damage reduced to zero or below returns None here. This skips reflection, the sound
            // and the achievement check.
            if (adjustDamage <= 0.0f)
            {
                return HitType.None;
            }

            SetDirectDamage(adjustDamage);

            //반사를 한다.
            if (effector != null)
            {
                if (effector.reflectRate != 0)
                {
                    // Reflection uses the reduced damage: 85 with reflectRate 10 sends 8.5 back to
                    // the attacker without a hit motion.
                    attacker.SetDirectDamage(adjustDamage * 0.01f * effector.reflectRate, false);
                    Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_buff_reflect);
                }
            }

            // The sound depends on the attacking hero's class. Thief reuses Warrior's sound, and
            // any other class plays nothing.
            if (attacker.cModel.cEgoType == Character.EgoType.Hero)
            {
                Hero.ClassType ct = ((Hero)attacker.cModel).cClassType;
                EnumClass.EffectSound effectSound = EnumClass.EffectSound.None;
                if (ct == Hero.ClassType.Warrior)
                {
                    effectSound = EnumClass.EffectSound.pc_001_atk;
                }
                else if (ct == Hero.ClassType.Wizard)
                {
                    effectSound = EnumClass.EffectSound.pc_002_atk;
                }
                else if (ct == Hero.ClassType.Druid)
                {
                    effectSound = EnumClass.EffectSound.pc_003_atk;
                }
                else if (ct == Hero.ClassType.Thief)
                {
                    effectSound = EnumClass.EffectSound.pc_001_atk;
                }
                else if (ct == Hero.ClassType.Archer)
                {
                    effectSound = EnumClass.EffectSound.pc_005_atk;
                }

                if (effectSound != EnumClass.EffectSound.None)
                {
                    Singleton<SoundManager>.instance.PlaySound(effectSound, 1, EnumClass.SoundChannel.Nomal);
                }
            }
        }

        // Runs for avoided and blocked attacks too, recording the outcome.
        CheckAchievementForAttack(attacker, ht);

        return ht;
    }

    /// <summary>
    /// Skill-effect version of SetDamage, with no hit roll, no critical and no weapon step. Armour,
    /// defence rate, shield and reflection work as in the attack version, and armour receives true
    /// as its last argument. Effects that are not attack types deal nothing but still return Hit.
    /// </summary>
    public HitType SetDamage(SkillEffect se)
    {
        if (se == null)
        {
            return HitType.None;
        }

        if (hpGauge.cCurHP == 0)
        {
            return HitType.None;
        }

        if (currState == State.Travel)
        {
            return HitType.None;
        }

        float adjustDamage = 0.0f;
        if (se.effectType == SkillEffect.EffectType.PhysicalAttack)
        {
            adjustDamage = CalculatePhysDamage(se);
        }
        else if (se.effectType == SkillEffect.EffectType.MagicalAttack)
        {
            adjustDamage = CalculateMagDamage(se);
        }

        if (adjustDamage != 0)
        {
            if (armor != null)
            {
                armor.ActivateEffect(se.cOwner);
                adjustDamage += armor.AdjustDamage(se.cOwner, adjustDamage, true);
            }

            if (effector != null)
            {
                if (effector.defenceDamageDownRate != 0.0f)
                {
                    adjustDamage -= (int)(adjustDamage * 0.01f * effector.defenceDamageDownRate);
                }

                if (effector.shieldValue != 0.0f)
                {
                    adjustDamage -= (int)effector.shieldValue;
                }
            }

            if (adjustDamage <= 0.0f)
            {
                return HitType.None;
            }

            SetDirectDamage(adjustDamage);

            //반사를 한다.
            if (effector != null)
            {
                if (effector.reflectRate != 0)
                {
                    se.cOwner.SetDirectDamage(adjustDamage * 0.01f * effector.reflectRate, false);
                    Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_buff_reflect);
                }
            }
        }
        // Reached both after damage and when the effect dealt none. Only damage reduced to zero or
        // below returns None.
        return HitType.Hit;
    }

    /// <summary>
    /// Rolls in a fixed order: avoid, then block, then critical, otherwise a plain hit. Each later
    /// roll happens only when the earlier ones fail. A missing HP gauge gives None.
    /// </summary>
    public HitType GetPhysicsHitType(Character attacker)
    {
        if (attacker == null)
        {
            return HitType.None;
        }

        if (hpGauge == null)
        {
            return HitType.None;
        }

        HitType ht = HitType.None;

        if (IsPhysAttackAvoided(attacker))
        {
            ht = HitType.Avoid;
        }
        else if (IsPhysAttackBlocked(attacker))
        {
            ht = HitType.Block;
        }
        else if (IsPhysAttackCritical(attacker))
        {
            ht = HitType.Critical;
        }
        else
        {
            ht = HitType.Hit;
        }

        return ht;
    }

    /// <summary>
    /// Same order as the physical roll, using the magical miss, hit-rate and critical stats. Block
    /// uses the same Block stat.
    /// </summary>
    public HitType GetMagicalHitType(Character attacker)
    {
        if (attacker == null)
        {
            return HitType.None;
        }

        if (hpGauge == null)
        {
            return HitType.None;
        }

        HitType ht = HitType.None;

        if (IsMagAttackAvoided(attacker))
        {
            ht = HitType.Avoid;
        }
        else if (IsMagAttackBlocked(attacker))
        {
            ht = HitType.Block;
        }
        else if (IsMagAttackCritical(attacker))
        {
            ht = HitType.Critical;
        }
        else
        {
            ht = HitType.Hit;
        }

        return ht;
    }

    /// <summary>
    /// Counts only when this character is a hero. A Wizard hit by a magical dealer and a Thief that
    /// avoided the attack each raise their achievement counter.
    /// </summary>
    void CheckAchievementForAttack(GameCharacter attacker, HitType hitType)
    {
        lastAttacker = attacker.gameObject.name;
        lastHitType = hitType;

        bool isHero = model.cEgoType == Character.EgoType.Hero ? true : false;
        if (isHero)
        {
            Hero.ClassType classType = ((Hero)model).cClassType;
            if (classType == Hero.ClassType.Wizard)
            {
                if (attacker.cModel.cDealType == Character.DealType.Magical)
                {
                    PlayManager.SP.AddAchievementCount(EnumClass.AchievementType.wizardSufferMagAtk);
                }
            }
            else if (classType == Hero.ClassType.Thief)
            {
                if (hitType == HitType.Avoid)
                {
                    PlayManager.SP.AddAchievementCount(EnumClass.AchievementType.ThiefAvoidAtk);
                }
            }
        }
    }

    /// <summary>
    /// Avoid chance is the defender's PhysMiss minus the attacker's PhysHitRate, divided by the
    /// defender's level; 30 − 10 at level 4 gives 5.
    /// </summary>
    bool IsPhysAttackAvoided(Character atkModel)
    {
        float rate = model.cStet.GetAdjustValue(Stet.StetType.PhysMiss) - atkModel.cStet.GetAdjustValue(Stet.StetType.PhysHitRate);
        rate = rate / model.cLevel;
        return CommonMath.RandomIsUnderProbability(rate);
    }

    /// <summary>
    /// Block chance is just the defender's Block stat; the attacker and levels play no part.
    /// </summary>
    bool IsPhysAttackBlocked(Character atkModel)
    {
        float rate = model.cStet.GetAdjustValue(Stet.StetType.Block);
        return CommonMath.RandomIsUnderProbability(rate);
    }

    /// <summary>
    /// Critical chance is the attacker's PhysCrt minus the defender's PhysMiss, divided by the
    /// attacker's level. A higher miss stat therefore both raises avoidance and lowers incoming
    /// criticals.
    /// </summary>
    bool IsPhysAttackCritical(Character atkModel)
    {
        float rate = atkModel.cStet.GetAdjustValue(Stet.StetType.PhysCrt) - model.cStet.GetAdjustValue(Stet.StetType.PhysMiss);
        rate = rate / atkModel.cLevel;
        return CommonMath.RandomIsUnderProbability(rate);
    }

    bool IsMagAttackAvoided(Character atkModel)
    {
        float rate = model.cStet.GetAdjustValue(Stet.StetType.MagMiss) - atkModel.cStet.GetAdjustValue(Stet.StetType.MagHitRate);
        rate = rate / model.cLevel;
        return CommonMath.RandomIsUnderProbability(rate);
    }

    bool IsMagAttackBlocked(Character atkModel)
    {
        float rate = model.cStet.GetAdjustValue(Stet.StetType.Block);
        return CommonMath.RandomIsUnderProbability(rate);
    }

    bool IsMagAttackCritical(Character atkModel)
    {
        float rate = atkModel.cStet.GetAdjustValue(Stet.StetType.MagCrt) - model.cStet.GetAdjustValue(Stet.StetType.MagMiss);
        rate = rate / atkModel.cLevel;
        return CommonMath.RandomIsUnderProbability(rate);
    }

    /// <summary>
    /// Base damage is attack minus defence, scaled by 1000 / (1000 + level gap − penetration),
    /// where the gap is defender level minus attacker level. For example, attack 120, defence 20, a
    /// defender 5 levels higher and penetration 25 give 100 × 1000/980 ≈ 102.04.
    /// </summary>
    float CalculatePhysDamage(Character atkModel)
    {
        int level = model.cLevel - atkModel.cLevel;
        float buffC = 1000.0f;

        float damage = atkModel.cStet.GetAdjustValue(Stet.StetType.PhysAtk) - model.cStet.GetAdjustValue(Stet.StetType.PhysDef);
        damage *= buffC / (buffC + level - atkModel.cStet.GetAdjustValue(Stet.StetType.PhysPen));
        // The floor of 1 means a landed hit always carries at least 1 into the equipment and buff
        // steps.
        if (damage < 1)
        {
            damage = 1;
        }
        return damage;
    }

    /// <summary>
    /// Magical counterpart, using MagAtk, MagDef and MagPen with the same 1000 constant.
    /// </summary>
    float CalculateMagDamage(Character atkModel)
    {
        float level = model.cLevel - atkModel.cLevel;
        float buffC = 1000.0f;

        float damage = atkModel.cStet.GetAdjustValue(Stet.StetType.MagAtk) - model.cStet.GetAdjustValue(Stet.StetType.MagDef);
        damage *= buffC / (buffC + level - atkModel.cStet.GetAdjustValue(Stet.StetType.MagPen));
        if (damage < 1)
        {
            damage = 1;
        }
        return damage;
    }

    /// <summary>
    /// Takes the skill owner's stat named by the effect's stetType, times rateD percent, minus
    /// PhysDef, with 100 as the constant. For example, stat 200 at rateD 150 gives 300, minus
    /// defence 50 is 250. A 2-level gap and 12 penetration then give 250 × 100/90 ≈ 277.78.
    /// </summary>
    float CalculatePhysDamage(SkillEffect atkSkillEffect)
    {
        float level = model.cLevel - atkSkillEffect.cOwner.cModel.cLevel;
        float buffC = 100.0f;
        float damage =
            (atkSkillEffect.cOwner.cModel.cStet.GetAdjustValue(atkSkillEffect.stetType) * 0.01f * atkSkillEffect.rateD) -
            model.cStet.GetAdjustValue(Stet.StetType.PhysDef);
        damage *= buffC / (buffC + level - atkSkillEffect.cOwner.cModel.cStet.GetAdjustValue(Stet.StetType.PhysPen));
        if (damage < 1)
        {
            damage = 1;
        }
        return damage;
    }

    /// <summary>
    /// Magical counterpart of the skill formula, using MagDef and MagPen with the same 100
    /// constant.
    /// </summary>
    float CalculateMagDamage(SkillEffect atkSkillEffect)
    {
        float level = model.cLevel - atkSkillEffect.cOwner.cModel.cLevel;
        float buffC = 100.0f;
        float damage =
            (atkSkillEffect.cOwner.cModel.cStet.GetAdjustValue(atkSkillEffect.stetType) * 0.01f * atkSkillEffect.rateD) -
            model.cStet.GetAdjustValue(Stet.StetType.MagDef);
        damage *= buffC / (buffC + level - atkSkillEffect.cOwner.cModel.cStet.GetAdjustValue(Stet.StetType.MagPen));
        if (damage < 1)
        {
            damage = 1;
        }
        return damage;
    }

    /// <summary>
    /// Enters the Skill state, where SetDirectDamage ignores all damage, and resets animation speed
    /// to 1. It plays the skill motion, plus an optional particle timed by casting time and delay,
    /// and an optional sound. PrepareRestartSkillCool returns the state to Idle.
    /// </summary>
    public void StartSkillAnimation()
    {
        currState = State.Skill;
        SetAnimationSpeed(1.0f);

        PlayAnimation(skill.cMotion);
        if (skill.cMotionParticle != Particle.ParticleType.None)
        {
            Singleton<ParticleManager>.instance.ShowParticle(this, skill.cMotionParticle, skill.cCastingTime, skill.cMotionParticleDelay);
        }
        if (skill.cMotionSound != EnumClass.EffectSound.None)
        {
            Singleton<SoundManager>.instance.PlaySound(skill.cMotionSound, 1, EnumClass.SoundChannel.Skill);
        }

        ChangeFace(FaceSlot.FaceType.Battle, true);
    }

    /// <summary>
    /// Started by string name so that StopAttackEnemy can stop it by the same name.
    /// </summary>
    protected void StartAttackEnemy()
    {
        StartCoroutine("AttackEnemy");
    }

    protected void StopAttackEnemy()
    {
        StopCoroutine("AttackEnemy");
    }

    /// <summary>
    /// Activates the skill's projectile, then aims it at the target's hit point, or at the opposing
    /// lane start when there is no target. It fires after the skill's casting time. Nothing is shot
    /// if the skill has no projectile after activation.
    /// </summary>
    public void ShootSkillProjectile()
    {
        skill.ActivateProjectile();

        if (skill.cProjectile == null)
        {
            return;
        }

        Vector3 targerPosition = Vector3.zero;
        if (target != null)
        {
            targerPosition = target.hitPoint.position;
        }
        else if (model.cEgoType == Character.EgoType.Hero)
        {
            targerPosition = PlayManager.SP.GetMonsterStartPosition(lineIndex);
        }
        else if (model.cEgoType == Character.EgoType.Monster)
        {
            targerPosition = PlayManager.SP.GetHeroStartPosition(lineIndex);
        }
        skill.cProjectile.ReserveShoot(
             targerPosition,
             skill.cCastingTime);
    }

    /// <summary>
    /// Leaves Skill for Idle and lets subclasses clear their own skill state through
    /// RessetSkillSetting.
    /// </summary>
    public void PrepareRestartSkillCool()
    {
        currState = State.Idle;
        RessetSkillSetting();
    }

    protected virtual void RessetSkillSetting()
    {
    }

    /// <summary>
    /// Endless attack loop started by StartMovement and Revive. In Attack it waits the adjusted
    /// cooldown, any pause and a monster's Hit animation. If the character is not fainted and still
    /// has a target in Attack, it plays an attack animation and waits the adjusted cast time. It
    /// then damages the target (melee) or fires a projectile (ranged). Re-checks follow each wait,
    /// since state, target or faint count can change.
    /// </summary>
    protected IEnumerator AttackEnemy()
    {
        while (true)  
        {
            // Yields every frame before testing moveable, so the outer loop never spins without
            // yielding while the character is paused.
            yield return null;
            while (moveable == true)
            {
                yield return null;
                if (currState == State.Attack)
                {
                    // For example, a 1.5 s cooldown with coolSlowValue 0.3 and coolFastValue 0.5
                    // waits 1.3 s.
                    yield return new WaitForSeconds(model.cAttackCool + effector.coolSlowValue - effector.coolFastValue);

                    while (moveable == false)
                    {
                        yield return null;
                    }

                    if (model.cEgoType == Character.EgoType.Monster)
                    {
                        while (animator.GetCurrentAnimatorStateInfo(0).IsName("Hit"))
                        {
                            yield return null;
                        }
                    }

                    // A nonzero faintingCount skips the swing; it is checked again before damage
                    // or a shot.
                    if (effector.faintingCount == 0)
                    {
                        string animName = "Attack1";
                        if (model.cEgoType == Character.EgoType.Hero)
                        {
                            // Random.Range(0, 10) returns 0 to 9, so values 6 to 9 pick Attack2, a
                            // 40% chance for heroes. Monsters always use Attack1.
                            if (Random.Range(0, 10) > 5)
                            {
                                animName = "Attack2";
                            }
                        }

                        if (target != null && currState == State.Attack)
                        {
                            PlayAnimation(animName);
                            ChangeFace(FaceSlot.FaceType.Battle);

                            yield return new WaitForSeconds(model.cAttackCasting + effector.castingSlowValue - effector.castingFastValue);

                            while (moveable == false)
                            {
                                yield return null;
                            }

                            // State is checked again after casting, so a stun, fall or skill that
                            // starts during the wind-up cancels the blow.
                            if (currState == State.Attack)
                            {
                                if (model.cAttackType == Character.AttackType.Short)
                                {
                                    if (target != null)
                                    {
                                        if (effector.faintingCount == 0)
                                        {
                                            target.SetDamage(this);
                                        }
                                    }
                                }
                                else if (model.cAttackType == Character.AttackType.Long)
                                {
                                    if (target != null)
                                    {
                                        if (effector.faintingCount == 0)
                                        {
                                            ReserveShootProjectile(0.0f);
                                        }
                                    }
                                    else
                                    {
                                        // A ranged attacker whose target was lost during casting
                                        // still fires, aimed at the opposing lane start.
                                        ReserveShootProjectile(0.0f);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Performs count quick attacks at double animation speed. Each strike follows a 0.2 s pause
    /// and the effector's repeatAttackCasting, and waits whenever animator speed is below 0.1.
    /// After the last strike it restores speed 1 and schedules Idle. Each round writes the
    /// remaining count to the effector. A Dead state ends the loop early.
    /// </summary>
    protected IEnumerator AttackEnemyRepeat(int count)
    {
        int repeatCount = count;
        yield return new WaitForSeconds(0.1f);

        while (animator.speed < 0.1f)
        {
            yield return null;
        }

        SetAnimationSpeed(2.0f);
        string animName = "Attack1";
        while (0 < repeatCount)
        {
            if (currState == State.Dead)
            {
                break;
            }

            PlayAnimation(animName);
            ChangeFace(FaceSlot.FaceType.Battle, true);
            yield return new WaitForSeconds(0.2f);

            while (animator.speed < 0.1f)
            {
                yield return null;
            }
            yield return new WaitForSeconds(effector.repeatAttackCasting);

            while (animator.speed < 0.1f)
            {
                yield return null;
            }
            if (model.cAttackType == Character.AttackType.Short)
            {
                if (target != null)
                {
                    if (effector.faintingCount == 0)
                    {
                        target.SetDamage(this);
                    }
                }
            }
            else if (model.cAttackType == Character.AttackType.Long)
            {
                if (target != null)
                {
                    if (effector.faintingCount == 0)
                    {
                        ReserveShootProjectile(0.0f);
                    }
                }
                else
                {
                    ReserveShootProjectile(0.0f);
                }
            }

            repeatCount--;

            if (repeatCount < 0)
            {
                repeatCount = 0;
            }

            // On the last strike, RecoverCrowdControl sets Idle after 0.5 s unless the state
            // became Travel or Dead. This coroutine waits the same 0.5 s before writing 0 to the
            // effector.
            if (repeatCount == 0)
            {
                SetAnimationSpeed(1.0f);
                StartRecoverCrowdControl(0.5f);
                yield return new WaitForSeconds(0.5f);
            }

            effector.repeatAttackCount = repeatCount;
        }
    }

    /// <summary>
    /// Chooses a prefab: the effector's through-projectile object while throughProjectileCount is
    /// above 0, otherwise the weapon's prefab, falling back to the model's projectile in each case.
    /// The projectile starts at zero scale at the spawner plus its offset. It is activated and told
    /// to shoot at the target's hit point, or the opposing lane start, after waitTime.
    /// </summary>
    public void ReserveShootProjectile(float waitTime)
    {
        Projectile projectile = null;
        if (0 < effector.throughProjectileCount)
        {
            if (effector.throughProjectileObject != null)
            {
                projectile = MakeProjectile(effector.throughProjectileObject);
            }
            else
            {
                projectile = MakeProjectile(cModel.cProjectile);
            }
        }
        else if (weapon != null)
        {
            if (weapon.projectilePrefab != null)
            {
                projectile = MakeProjectile(weapon.projectilePrefab);
            }
            else
            {
                projectile = MakeProjectile(cModel.cProjectile);
            }
        }
        else
        {
            projectile = MakeProjectile(cModel.cProjectile);
        }

        if (projectile == null)
        {
            return;
        }

        projectile.transform.localScale = new Vector3(0, 0, 0);
        projectile.transform.position = projectileSpawner.position;
        projectile.transform.position += (projectile.positionOffset);
        projectile.gameObject.SetActive(true);
        Vector3 targerPosition = Vector3.zero;
        if (target != null)
        {
            targerPosition = target.hitPoint.position;
        }
        else if (model.cEgoType == Character.EgoType.Hero)
        {
            targerPosition = PlayManager.SP.GetMonsterStartPosition(lineIndex);
        }
        else if (model.cEgoType == Character.EgoType.Monster)
        {
            targerPosition = PlayManager.SP.GetHeroStartPosition(lineIndex);
        }
        projectile.ReserveShoot(targerPosition, waitTime);
    }

    /// <summary>
    /// Instantiates the prefab inactive, parked at x = -1000, binds it to this owner and parents it
    /// under PlayManager's projectiles transform. The prefab must carry a Projectile component. A
    /// null prefab returns null, which ReserveShootProjectile treats as no shot.
    /// </summary>
    public Projectile MakeProjectile(Object obj)
    {
        if (obj == null)
        {
            return null;
        }

        GameObject go = (GameObject)Instantiate(obj);
        go.SetActive(false);
        go.transform.position = new Vector3(-1000, 0, 0);
        Projectile p = go.GetComponent<Projectile>();
        p.SetOwner(this);
        p.transform.SetParent(PlayManager.SP.projectiles);
        return p;
    }

    /// <summary>
    /// Puts the character into play: Idle state, movement and physics on, regeneration on, effector
    /// (owned by this) and HP gauge updating, targetable, and the AttackEnemy loop running.
    /// </summary>
    public virtual void StartMovement()
    {
        currState = State.Idle;
        SetMoveable(true);
        regeonable = true;

        if (effector != null)
        {
            effector.cOwner = this;
            effector.StartUpdate();
        }
        if (hpGauge != null)
        {
            hpGauge.StartUpdate();
        }

        StartTargeting();
        StartAttackEnemy();
    }

    public void SetTargetable(bool enable)
    {
        if (enable == true)
        {
            targetable = true;
        }
        else
        {
            targetable = false;
        }
    }

    protected void StartTargeting()
    {
        SetTargetable(true);
    }

    /// <summary>
    /// Also forgets the current target, so pending attack checks in the coroutines see null.
    /// </summary>
    protected void StopTargeting()
    {
        SetTargetable(false);
        target = null;
    }

    /// <summary>
    /// Takes the character out of play once. It stops the attack loop and targeting, parks the HP
    /// gauge off-screen, and disables movement and regeneration. It records a kill for monsters,
    /// stops the effector and deactivates the skill projectile. Heroes and monsters leave
    /// PlayManager's live list with a death effect, then Destroy starts. destroyReserved blocks
    /// repeat calls until Destroy finishes.
    /// </summary>
    protected void ReserveDestroy()
    {
        if (destroyReserved == true)
        {
            return;
        }

        //AttackEnemy 코루틴 중지.
        StopAttackEnemy();
        //타겟팅 중지.
        StopTargeting();

        hpGauge.transform.localPosition = new Vector3(-1000, 0, 0);
        SetMoveable(false);
        regeonable = false;

        destroyReserved = true;

        if (model.cEgoType == Character.EgoType.Monster)
        {
            PlayManager.SP.CheckAchievementForKill(this);
        }

        if (effector != null)
        {
            effector.StopUpdate();
        }

        if (skill != null)
        {
            skill.UnactivateProjectile();
        }

        if (model.cEgoType == Character.EgoType.Hero || model.cEgoType == Character.EgoType.Monster)
        {
            PlayManager.SP.DeleteLiveCharacter(this);
            Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_dead);
        }

        StartCoroutine(Destroy());

        if (model.cEgoType == Character.EgoType.Hero)
        {
            Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ch_hero_down, 1, EnumClass.SoundChannel.Nomal);
        }
    }

    /// <summary>
    /// For heroes and monsters, waits until the animator is in Die and that clip reaches normalized
    /// time 0.99; Die is not played here. It then fades the material out, if there is one, until
    /// alpha is 0.01 or below. Finally it deactivates the object, parks it at x = -1000 and clears
    /// destroyReserved.
    /// </summary>
    IEnumerator Destroy()
    {
        if (model.cEgoType == Character.EgoType.Hero || model.cEgoType == Character.EgoType.Monster)
        {
            while (animator.GetCurrentAnimatorStateInfo(0).IsName("Die") == false)
            {
                yield return null;
            }

            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.99f)
            {
                yield return null;
            }
        }

        CharacterMaterial cm = GetComponent<CharacterMaterial>();
        if (cm != null)
        {
            cm.StartFadeOut();
        }

        while (cm != null && 0.01f < cm.GetAlpha())
        {
            yield return null;
        }

        gameObject.SetActive(false);
        transform.position = new Vector3(-1000, 0, 0);
        destroyReserved = false;
    }

    /// <summary>
    /// Unity starts coroutines only on active GameObjects, so this reactivation must come before
    /// ReserveRevive starts Revive. HP, position and registration are left to ReserveRevive and
    /// Revive.
    /// </summary>
    public void PrepareRevive()
    {
        gameObject.SetActive(true);
        if (effector != null)
        {
            effector.StartUpdate();
        }
    }

    /// <summary>
    /// An item revival re-initialises the gauge from MaxHP through InitHPGauge and sets its alpha
    /// to the minimum. Any other revival adds regeonHP. It then destroys every child Particle and
    /// starts Revive.
    /// </summary>
    public void ReserveRevive(bool item, float regeonHP = 0)  
    {
        if (item == true)
        {
            InitHPGauge();
            hpGauge.SetHpGaugeAlphaMin();
        }
        else
        {
            hpGauge.AddHP(regeonHP);
        }

        Particle[] particles = gameObject.GetComponentsInChildren<Particle>();
        for (int i = particles.Length - 1; 0 <= i; i--)
        {
            particles[i].Destroy();
        }

        StartCoroutine(Revive());
    }

    /// <summary>
    /// Waits PlayManager's revive time, then keeps waiting while the game timer is stopped. A hero
    /// stays Idle until no live lane monster is left of the start x plus 1, then is counted,
    /// registered and placed. A monster takes a random lane, giving up on -1, then is registered
    /// with replace and placed. Both regain movement, regeneration, targeting, attacks, updates, a
    /// revive effect and a fade-in.
    /// </summary>
    IEnumerator Revive()
    {
        yield return new WaitForSeconds(PlayManager.SP.characterReviveTime);
        
        while (GameTimer.SP.cStopped == true)
        {
            yield return null;
        }

        if (model.cEgoType == Character.EgoType.Hero)
        {
            bool monsterCheck = true;
            while (monsterCheck)
            {
                //플레이어 기준 왼쪽에 몬스터가 있으면 플레이어 부활안시킴.
                System.Collections.Generic.List<GameCharacter> monsterList = PlayManager.SP.GetLiveMonsterList(lineIndex);
                GameCharacter leftMonster = monsterList.Find(
                delegate (GameCharacter obj)
                {
                    return obj.transform.position.x < PlayManager.SP.GetHeroStartPosition(0).x + 1.0f;
                }
                );

                if (leftMonster == null)
                {
                    monsterCheck = false;
                }

                currState = State.Idle;
                PlayAnimation("Idle");
                yield return 0.1f;
            }

            PlayManager.SP.cHeroCount = PlayManager.SP.cHeroCount + 1;
            PlayManager.SP.RegisterLiveHero(this);
            transform.position = PlayManager.SP.GetHeroStartPosition(lineIndex);
        }
        else if (model.cEgoType == Character.EgoType.Monster)
        {
            lineIndex = PlayManager.SP.GetRandomLineIndex();
            if (lineIndex == -1)
            {
                yield break;
            }

            PlayManager.SP.cMonsterCount = PlayManager.SP.cMonsterCount + 1;
            PlayManager.SP.RegisterLiveMonster(this, PlayManager.PlaceType.replace);
            transform.position = PlayManager.SP.GetMonsterStartPosition(lineIndex);
        }

        SetMoveable(true);
        regeonable = true;
        StartTargeting();
        StartAttackEnemy();

        if (effector != null)
        {
            effector.StartUpdate();
        }

        hpGauge.StartUpdate();

        Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_buff_revive);

        CharacterMaterial cm = GetComponent<CharacterMaterial>();
        if (cm != null)
        {
            cm.StartFadeIn();
        }
    }

    /// <summary>
    /// Passes the flag to a visible skill golem and to visible armour and weapon spirits. It then
    /// switches physics to match, so a paused character also becomes a kinematic trigger.
    /// </summary>
    public void SetMoveable(bool enable)
    {
        moveable = enable;

        if (skill != null)
        {
            if (skill.cGolem != null && skill.cGolem.cVisible)
            {
                skill.cGolem.cMoveable = moveable;
            }
        }

        if (armor != null)
        {
            if (armor.cSpirit != null && armor.cSpirit.cVisible)
            {
                armor.cSpirit.SetMoveable(moveable);
            }
        }

        if (weapon != null)
        {
            if (weapon.cSpirit != null && weapon.cSpirit.cVisible)
            {
                weapon.cSpirit.SetMoveable(moveable);
            }
        }

        SetEnablePhysics(enable);
    }

    public void SetRegeonable(bool enable)
    {
        regeonable = enable;
    }

    /// <summary>
    /// Enabled monsters are dynamic bodies with rotation and height locked, so forces can still
    /// move them along the ground. Enabled heroes are kinematic with more axes frozen, so the
    /// physics engine never moves them. Disabling freezes everything, makes the body kinematic and
    /// turns the capsule into a trigger that no longer collides.
    /// </summary>
    public void SetEnablePhysics(bool enable)
    {
        if (enable == true)
        {
            if (model.cEgoType == Character.EgoType.Monster)
            {
                //몬스터.
                physicsBody.constraints = RigidbodyConstraints.FreezeRotation |
                                        RigidbodyConstraints.FreezePositionY;
                physicsBody.isKinematic = false;
            }
            else
            {
                //영웅.
                physicsBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY |
                                          RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
                physicsBody.isKinematic = true;
            }
            physicsCollider.isTrigger = false;
        }
        else
        {
            physicsBody.constraints = RigidbodyConstraints.FreezeAll;
            physicsBody.isKinematic = true;
            physicsCollider.isTrigger = true;
        }
    }

    /// <summary>
    /// Ignored while traveling. Otherwise it switches to RepeatAttack, which suppresses monster hit
    /// animations, and runs the repeat coroutine alongside AttackEnemy; AttackEnemy's own strikes
    /// wait for the Attack state.
    /// </summary>
    public void StartAttackEnemyRepeat(int count)
    {
        if (currState == State.Travel)
        {
            return;
        }

        currState = State.RepeatAttack;
        StartCoroutine(AttackEnemyRepeat(count));
    }

    /// <summary>
    /// Ignored while traveling. It plays Stun and holds the Stun state and hit face for time
    /// seconds, after which RecoverCrowdControl returns to Idle.
    /// </summary>
    public void StartStun(float time)
    {
        if (currState == State.Travel)
        {
            return;
        }

        PlayAnimation("Stun");
        currState = State.Stun;
        StartRecoverCrowdControl(time);
        ChangeFace(FaceSlot.FaceType.Hit, true, time);
    }

    /// <summary>
    /// The recovery delay is the fall and getup clip lengths plus 0.1 s; clips of 0.8 s and 1.2 s
    /// give 2.1 s.
    /// </summary>
    public void StartFall()
    {
        if (currState == State.Travel)
        {
            return;
        }

        PlayAnimation("Fall");
        currState = State.Fall;
        float time = GetAnimationLength("fall") + GetAnimationLength("getup") + 0.1f;
        StartRecoverCrowdControl(time);
        ChangeFace(FaceSlot.FaceType.Hit, true, time);
    }

    protected void StartRecoverCrowdControl(float delay)
    {
        StartCoroutine(RecoverCrowdControl(delay));
    }

    /// <summary>
    /// Returns to Idle after the delay unless the character is then in Travel or Dead.
    /// </summary>
    IEnumerator RecoverCrowdControl(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (currState != State.Travel && currState != State.Dead)
        {
            currState = State.Idle;
        }
    }

    /// <summary>
    /// Forwards to the face slot when there is one, passing force and time through unchanged.
    /// </summary>
    public void ChangeFace(FaceSlot.FaceType type, bool force = false, float time = 0)
    {
        if (faceSlot != null)
        {
            faceSlot.SetFaceType(type, force, time);
        }
    }

    /// <summary>
    /// Subclasses set currState here each frame, before UpdateMovement acts on it.
    /// </summary>
    protected abstract void CheckState();
    /// <summary>
    /// Called each frame while the state is Walk.
    /// </summary>
    protected abstract void Forward();

    /// <summary>
    /// Defaults to the character's world x; subclasses may override it.
    /// </summary>
    public virtual float AttackPosition
    {
        get
        {
            return transform.position.x;
        }
    }
}
