/*
 * The base enemy: it walks left toward the live hero in its line and attacks when close. It
 * deactivates itself in Awake unless unactivateInAwake is cleared. On death it drops at most one
 * item, the first of weapon, armor, skill or potion that is set. A boss whose gauge raises
 * cBossTriggered while two or more heroes live enters travel select mode. StartTravel then puts it
 * in Travel once no blocking state is active, Travel runs it off to the right and hands it to
 * ReplaceLiveMonster for the chosen line, and CheckTravelComplete restores targeting and
 * regeneration once it has walked back near its line's start.
 */
using UnityEngine;
using System.Collections;

public class GameMonster : GameCharacter
{
    [SerializeField]
    public bool unactivateInAwake = true;
    private int buttonIndex;

    /// <summary>
    /// Line chosen for the current travel; -1 when none, and reset to -1 after the monster is
    /// handed over.
    /// </summary>
    private int travelLineIndex = -1;

    public int cButtonIndex{ get{ return this.buttonIndex; } set{ this.buttonIndex = value; } }

    void Awake()
    {
        if(true == this.unactivateInAwake)
        {
            this.gameObject.SetActive(false);
        }
    }

    public override void StartMovement()
    {
        base.StartMovement();

        StartCoroutine(this.InitCapsuleCollider());
    }

    protected override void CheckState()
    {
        // While travelling, all state is driven by Travel.
        if (State.Travel == this.currState)
        {
            return;
        }

        this.CheckOwnState();
        if (State.Dead == this.currState && 0f == this.hpGauge.cCurHP)
        {
            return;
        }
        if (State.Stun == this.currState || State.Fall == this.currState || State.Skill == this.currState || State.RepeatAttack == this.currState)
        {
            return;
        }
        this.CheckTargetState();
    }

    void CheckOwnState()
    {
        if (0f == this.hpGauge.cCurHP)
        {
            // Entering Dead runs PrepareDestroy, and with it the item drop, before destruction is
            // reserved, and does so only once.
            if (State.Dead != this.currState)
            {
                this.PlayAnimation("Die");
                this.PrepareDestroy();
                this.ReserveDestroy();
            }
            this.currState = State.Dead;
        }
        else
        {
            if (null != this.effector)
            {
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

            // Only bosses check for the travel trigger, and only while alive.
            if((this.model as Monster).classType == Monster.ClassType.Boss)
            {
                this.CheckTravelTiming();
            }
        }
    }

    protected virtual void PrepareDestroy()
    {
        this.DropItem();
    }

    void CheckTravelTiming()
    {
        if (State.RepeatAttack == this.currState)
        {
            return;
        }
        if (this.hpGauge.cBossTriggered)
        {
            // The flag is cleared as soon as it is read, so each trigger is handled once, even
            // when it leads to no travel.
            this.hpGauge.cBossTriggered = false;

            // No travel or tutorial while the current target hero is dead.
            if (null != this.target && 0f == this.target.cHpGauge.cCurHP)
            {
                return;
            }

            if (false == TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Boss))
            {
                TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Boss, 1, Vector3.zero);
            }

            var liveHeroCount = PlayManager.SP.GetLiveHeroCount();
            if(2 <= liveHeroCount)
            {
                this.StartTravelSelectMode();
            }
        }
    }

    protected virtual void StartTravelSelectMode()
    {
        PlayManager.SP.StartTravelSelectMode(this);
    }

    void CheckTargetState()
    {
        if(! this.targetable)
        {
            return;
        }

        this.FindTarget();

        var targetReinforce = false;
        if(null == this.target)
        {
            targetReinforce = true;
        }
        else if(0f == this.target.cHpGauge.cCurHP || true == this.target.cDestroyReserveed)
        {
            // Unlike the no-target case, this only drops the target; the null check below returns,
            // and FindTarget picks a new hero on the next check.
            this.target = null;
        }

        if (targetReinforce)
        {
            // With no target, the monster idles if no hero is alive and otherwise starts
            // travelling with no line chosen.
            if(0 == PlayManager.SP.GetLiveHeroCount())
            {
                this.currState = GameCharacter.State.Idle;
            }
            else if(this.currState != GameCharacter.State.Travel)
            {
                this.StartTravel();
            }
            return;
        }

        if(null == this.target)
        {
            return;
        }

        // Keeps walking until it is 2 units or more left of its start: with the start at 30, it
        // walks while x is above 28.
        if(PlayManager.SP.GetMonsterStartPosition(this.lineIndex).x - 2f < this.transform.position.x)
        {
            this.currState = State.Walk;
        }
        else
        {
            var attackDist = Mathf.Abs(this.target.AttackPosition - this.transform.position.x);
            // A monster already left of the target's attack position counts as distance 0, so it
            // is always in range.
            if(this.transform.position.x < this.target.AttackPosition)
            {
                attackDist = 0f;
            }

            var attackRange = this.model.cAttackRange;
            if (0f != this.effector.targetRangeValue)
            {
                // A nonzero targetRangeValue replaces the attack range with its square: a value of
                // 3 gives a range of 9.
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
        }
    }

    void FindTarget()
    {
        if(! this.targetable)
        {
            return;
        }

        if(null == this.target)
        {
            var hero = PlayManager.SP.GetLiveHeroInLine(this.cLineIndex);
            if(null != hero)
            {
                this.target = hero;
            }
        }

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
        if(null == this.target)
	    {
    		return;
	    }
        if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("Walk")
            && 0 == this.effector.freezeCount && 0 == this.effector.faintingCount)
        {
            this.MoveForward(GameMovement.MoveType.GoLeft, this.moveSpeed);
        }
    }

    protected override void Travel()
    {
        if(0 == PlayManager.SP.GetLiveHeroCount())
        {
            this.currState = GameCharacter.State.Idle;
            return;
        }

        if(this.animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
        {
            var monsterStartPosition = PlayManager.SP.GetMonsterStartPosition(this.cLineIndex);
            // Runs right at the model's base speed, without haste or slow, until it is 20 units
            // past the start: with the start at 30, it stops at 50.
            if(this.transform.position.x < monsterStartPosition.x + 20f)
            {
                this.MoveForward(GameMovement.MoveType.GoRightFast, this.model.cMoveSpeed);
            }
            else
            {
                // Past that point it is handed to the chosen line, the boss flag is cleared and
                // the coroutine waits for the move to finish.
                PlayManager.SP.ReplaceLiveMonster(this, this.travelLineIndex);
                this.travelLineIndex = -1;
                this.hpGauge.cBossTriggered = false;
                this.StartCheckTravelComplete();
            }
        }
    }

    void DropItem()
    {
        DropItem item = null;
        // Only the first slot that is set is considered: a monster-only weapon means nothing
        // drops, even if armor or a skill is also set. A potion always drops.
        if (null != this.weapon)
        {
            if (this.weapon.cUsableClass != Item.UsableClass.Monster)
            {
                item = DropItemSpawner.MakeDropItem(this.weapon, this.lineIndex);
            }
        }
        else if (null != this.armor)
        {
            if (this.armor.cUsableClass != Item.UsableClass.Monster)
            {
                item = DropItemSpawner.MakeDropItem(this.armor, this.lineIndex);
            }
        }
        else if (null != this.skill)
        {
            if (this.skill.cUsableClass != Item.UsableClass.Monster)
            {
                item = DropItemSpawner.MakeDropItem(this.skill, this.lineIndex);
            }
        }
        else if (null != this.posion)
        {
            item = DropItemSpawner.MakeDropItem(this.posion, this.lineIndex);
        }

        if (null == item)
        {
            return;
        }

        var dropPosition = this.gaugePoint.position;
        // The item appears 5 units right of the gauge point, at the depth of this line's monster
        // start, and is thrown up at 20.
        dropPosition.x += 5f;
        dropPosition.z = PlayManager.SP.monsterStartPositionList[this.lineIndex].position.z;
        
        item.gameObject.SetActive(true);
        item.transform.position = dropPosition;
        item.SetVelocity(new Vector3(0f, 20f, 0f), false);
        item.ReserveStopCollision();
        this.itemGauge.gameObject.SetActive(false);
    }

    public virtual void StartTravel(int travelIndex = -1)
    {
        // Travelling to its own line does nothing.
        if(this.lineIndex == travelIndex)
        {
            return;
        }

        StartCoroutine(this.ReserveTravel(travelIndex));
    }

    IEnumerator ReserveTravel(int travelIndex)
    {
        // Stun, fall, skill and repeat attack finish before travel starts.
        while (State.Stun == this.currState || State.Fall == this.currState || State.Skill == this.currState || State.RepeatAttack == this.currState)
        {
            yield return null;
        }

        this.travelLineIndex = travelIndex;

        // While travelling it cannot be targeted, has no target, loses freeze and fainting, and
        // does not regenerate.
        this.SetTargetable(false);
        this.target = null;
        this.effector.faintingCount = 0;
        this.effector.freezeCount = 0;
        this.regeonable = false;

        this.currState = GameCharacter.State.Travel;
    }

    protected virtual void StartCheckTravelComplete()
    {
        StartCoroutine(this.CheckTravelComplete());
    }

    IEnumerator CheckTravelComplete()
    {
        // Waits until something outside Travel moves it out of the Travel state.
        while(State.Travel == this.currState)
        {
            yield return null;
        }

        this.SetTargetable(true);
        this.currState = GameCharacter.State.Idle;
        // Regeneration resumes only once it is 2 units or more left of its line's start.
        while(PlayManager.SP.GetMonsterStartPosition(this.lineIndex).x - 2f < this.transform.position.x)
        {
            yield return null;
        }
        this.regeonable = true;
    }

    /// <summary>
    /// The left edge of the trigger box, the side facing the heroes.
    /// </summary>
    public override float AttackPosition
    {
        get 
        {
            return this.transform.position.x + this.trigger.center.x - this.trigger.size.x * 0.5f;
        }
    }
}
