/*
 * A summoned fighter that acts for its owner for a limited time. Initialize needs cOwner and
 * cStetScale set first: it builds the model from the GolemSkin info and scales stats from the
 * owner's model. Summon takes the owner's line and starts the timer, and Update dismisses the
 * golem when time runs out, the owner's HP reaches 0 or, for a monster owner, it has no target.
 * Its side follows the owner's ego type: a hero-owned golem walks right at the leftmost monster, a
 * monster-owned one walks left at the line's live hero. Other fighters read cVisible to switch
 * their attacks onto it.
 */
using UnityEngine;

public class GameGolem : GameCharacter
{
    private GameCharacter owner;
    /// <summary>
    /// Factor passed to MakeStetFromOrigin when the golem's stats are derived from the owner's.
    /// </summary>
    private float stetScale;
    private float usableTime;
    /// <summary>
    /// Absolute GameTimer time at which the golem is dismissed, set by Summon.
    /// </summary>
    private float endTime;
    private bool isWaiting;
    private bool visible;

    public GameCharacter cOwner{ get{ return this.owner; } set{ this.owner = value; } }
    public float cStetScale{ get{ return this.stetScale; } set{ this.stetScale = value; } }
    public float cUsableTime{ get{ return this.usableTime; } set{ this.usableTime = value; } }
    public bool cVisible{ get{ return this.visible; } }

    public override void Initialize()
    {
        // Without an owner nothing is built and base.Initialize is skipped.
        if(null == this.owner)
        {
            return;
        }

        this.model = new Character();
        var golemSkin = this.GetComponent<GolemSkin>();
        var info = golemSkin.golemInfo;
        this.model.MakeCharacter(info);
        this.model.MakeStetFromOrigin(this.owner.cModel, this.stetScale);

        base.Initialize();
    }

    public void Summon()
    {
        var particles = this.gameObject.GetComponentsInChildren<Particle>();
        // Destroys any Particle under this object, going from the end of the array, before the
        // summon effect is shown.
        for(var i = particles.Length - 1; 0 <= i; i--)
        {
            particles[i].Destroy();
        }

        this.lineIndex = this.owner.cLineIndex;
        this.InitHPGauge();
        this.StartMovement();
        // For example, summoned at cTime 12 with usableTime 20, it is dismissed once the timer
        // passes 32.
        this.endTime = GameTimer.cTime + this.usableTime;
        var mat = this.GetComponent<CharacterMaterial>();
        if(null != mat)
        {
            mat.StartFadeIn();
        }
        this.visible = true;
        Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_skl_summon_golem, 0f, 0f);
    }

    protected override void Update()
    {
        base.Update();
        // Checked only while it is summoned and not yet reserved for destruction, so a dismissal
        // runs once.
        if(this.visible && false == this.destroyReserved)
        {
            var isPreDestroy = false;
            if(this.endTime < GameTimer.cTime || this.owner.cHpGauge.cCurHP <= 0f)
            {
                isPreDestroy = true;
            }
            if(this.owner.cModel.cEgoType == Character.EgoType.Monster)
            {
                // A monster-owned golem has nothing left to do once it has no target, so it is
                // dismissed too.
                if(null == this.target)
                {
                    isPreDestroy = true;
                }
            }

            if(isPreDestroy)
            {
                // Hides the golem and, when the owner is a hero, clears the monsters' targets
                // before the destroy is reserved.
                this.PrepareDistroy();
                this.ReserveDestroy();
                this.currState = State.Idle;
            }
        }
    }

    protected override void CheckState()
    {
        CheckOwnState ();
        // Once dead with 0 HP, or while stunned or falling, target and waiting state are not
        // updated.
        if (this.currState == State.Dead && this.hpGauge.cCurHP == 0f)
        {
            return;
        }
        if (this.currState == State.Stun || this.currState == State.Fall)
        {
            return;
        }
        CheckTargetState();
        CheckColleagueState();
    }

    void CheckOwnState()
    {
        // The golem dies with its owner as well as on its own 0 HP. Die and the destroy steps run
        // only on first entry into Dead.
        if (this.hpGauge.cCurHP == 0f || this.owner.cHpGauge.cCurHP == 0f)
        {
            if (this.currState != GameCharacter.State.Dead)
            {
                this.animator.Play("Die");
                this.PrepareDistroy();
                this.ReserveDestroy();
            }
            this.currState = GameCharacter.State.Dead;
        }
        else
        {
            if (null != this.effector)
            {
                // Speed is base plus haste minus slow, clamped at 0: base 3, haste 1 and slow 5
                // give -1, which becomes 0.
                this.moveSpeed = this.model.cMoveSpeed + this.effector.moveFastValue - this.effector.moveSlowValue;
            }
            else
            {
                this.moveSpeed = this.model.cMoveSpeed;
            }

            if (this.moveSpeed < 0f)
            {
                this.moveSpeed = 0f;
            }
        }
    }

    void PrepareDistroy()
    {
        // The golem may have been the monsters' target in place of the hero, so targets in its
        // line are cleared and each monster picks again.
        if(this.owner.cModel.cEgoType == Character.EgoType.Hero)
        {
            var list = PlayManager.SP.GetLiveMonsterList(this.lineIndex);
            foreach(var monster in list)
            {
                monster.cTarget = null;
            }
        }

        this.visible = false;
    }

    void CheckColleagueState()
    {
        // The golem waits whenever its owner is idle.
        if (GameCharacter.State.Idle == this.owner.cState)
        {
            this.isWaiting = true;
        }
        else
        {
            this.isWaiting = false;
        }
    }

    void CheckTargetState()
    {
        this.FindTarget();

        var targetReinforce = false;
        if(null == this.target)
        {
            targetReinforce = true;
        }
        else if(0f == this.target.cHpGauge.cCurHP || this.target.cLineIndex != this.lineIndex)
        {
            // A dead target or one that has left this line is dropped, and the golem idles or
            // walks as for no target.
            this.target = null;
            targetReinforce = true;
        }

        if(targetReinforce)
        {
            if (this.isWaiting)
            {
                this.currState = GameCharacter.State.Idle;
            }
            else
            {
                this.currState = GameCharacter.State.Walk;
            }
            return;
        }

        // Distance is measured from the animator's position, not from the golem's root transform.
        var attackDist = Mathf.Abs(this.target.AttackPosition - this.animator.transform.position.x);
        var attackRange = this.model.cAttackRange;
        if (0f != this.effector.targetRangeValue)
        {
            // A nonzero targetRangeValue replaces the attack range with its square: a value of 3
            // gives a range of 9.
            attackRange = Mathf.Pow(this.effector.targetRangeValue, 2f);
        }
        if (attackDist < attackRange)
        {
            this.currState = GameCharacter.State.Attack;
        }
        else
        {
            this.currState = GameCharacter.State.Walk;
        }

        if (this.owner.cModel.cEgoType == Character.EgoType.Hero)
        {
            // A hero-owned golem does not go for a target that is still right of the line's
            // monster start position.
            if (PlayManager.SP.GetMonsterStartPosition(this.lineIndex).x < this.target.transform.position.x)
            {
                this.currState = GameCharacter.State.Idle;
            }
        }
    }

    void FindTarget()
    {
        if(! this.targetable)
        {
            return;
        }

        if(this.owner.cModel.cEgoType == Character.EgoType.Hero)
        {
            var leftEndMonster = PlayManager.SP.GetLeftEndMonster(this.lineIndex);
            if(null == leftEndMonster)
            {
                return;
            }

            if(null == this.target)
            {
                this.target = leftEndMonster;
            }
            else
            {
                // Switches to a new leftmost monster only when it is more than 20% of the attack
                // range nearer: with range 10 and the current target at 30, the switch happens
                // below 28.
                if(leftEndMonster.AttackPosition < this.target.AttackPosition - this.model.cAttackRange * 0.2f)
                {
                    this.target = leftEndMonster;
                }
            }
        }
        else if(this.owner.cModel.cEgoType == Character.EgoType.Monster)
        {
            if(null == this.target)
            {
                var hero = PlayManager.SP.GetLiveHeroInLine(this.lineIndex);
                if(null != hero)
                {
                    this.target = hero;
                }
            }
        }

        // A visible golem summoned by the target takes the hit in its place.
        if ( null != this.target
            && null != this.target.cSkill
            && null != this.target.cSkill.cGolem
            && this.target.cSkill.cGolem.cVisible)
        {
            this.target = this.target.cSkill.cGolem;
        }
    }

    protected override void Forward()
    {
        // Holds still while its owner is idle and it has no target.
        if (this.isWaiting && null == this.target)
        {
            return;
        }
        if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("Walk")
            && 0 == this.effector.freezeCount
            && 0 == this.effector.faintingCount)
        {
            if(this.owner.cModel.cEgoType == Character.EgoType.Hero)
            {
                this.MoveForward(GameMovement.MoveType.GoRight, this.moveSpeed);
            }
            else if(this.owner.cModel.cEgoType == Character.EgoType.Monster)
            {
                this.MoveForward(GameMovement.MoveType.GoLeft, this.moveSpeed);
            }
        }
    }

    /// <summary>
    /// The edge of the trigger box that faces the enemy: right for a hero-owned golem, left for a
    /// monster-owned one.
    /// </summary>
    public override float AttackPosition
    {
        get 
        {
            if(this.owner.cModel.cEgoType == Character.EgoType.Hero)
            {
                return this.transform.position.x + this.trigger.center.x + this.trigger.size.x * 0.5f;
            }
            return this.transform.position.x + this.trigger.center.x - this.trigger.size.x * 0.5f;
        }
    }
}
