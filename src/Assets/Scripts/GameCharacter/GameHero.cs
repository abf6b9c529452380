/*
 * The player's fighter, which walks right toward the leftmost monster in its line. Each CheckState
 * updates death and speed, then chooses Idle, Walk or Attack and whether to wait for colleagues
 * that have fallen behind. AcquireItem applies a picked-up item: a skill replaces the current one,
 * a weapon goes into the weapon slot, and armor swaps the whole animator body through SetArmor. It
 * also shows the HP recovery tutorial once HP falls under 30%.
 */
using UnityEngine;

public class GameHero : GameCharacter
{
	private bool isWaiting;
    public Item acquiredItem;

    /// <summary>
    /// Set only after the recover tutorial is found already played, so the check stops running once
    /// it has been seen.
    /// </summary>
    private bool recoverTutorialPlayed;

	/// <summary>
	/// Moves the armor object under the hero and makes its Animator, WeaponSlot, projectile slot
	/// and FaceSlot the hero's own. The armor object must carry a WeaponSlot, because it is used
	/// without a null check. The current weapon object is moved to the new slot before the old
	/// animator's GameObject is destroyed, so the weapon is not destroyed with it.
	/// </summary>
	public void SetArmor (GameObject armorObject)
	{
        if (null == armorObject)
        {
            return;
        }

        armorObject.transform.SetParent(this.transform);
        armorObject.transform.localPosition = Vector3.zero;

        var armorAnimator = armorObject.GetComponent<Animator>();
        var armorWeaponSlot = armorObject.GetComponent<WeaponSlot>();

        var oldHeroAnimator = this.animator;
        if (null != this.weaponSlot)
        {
            var weapon = this.weaponSlot.GetWeapon();
            if (null != weapon)
            {
                armorWeaponSlot.SetWeapon(weapon);
            }
        }

        this.animator = armorAnimator;
        this.weaponSlot = armorWeaponSlot;
		this.projectileSpawner = armorWeaponSlot.projectileSlot;
        this.faceSlot = armorObject.GetComponent<FaceSlot>();

        if(null != oldHeroAnimator)
        {
            Destroy(oldHeroAnimator.gameObject);
        }
	}

    protected override void CheckState()
    {
        CheckOwnState ();
        if (State.Dead == this.currState && 0f == this.hpGauge.cCurHP)
        {
            return;
        }
        // Stun, fall, skill and repeat attack keep their state until they end.
        if (State.Stun == this.currState || State.Fall == this.currState || State.Skill == this.currState || State.RepeatAttack == this.currState)
        {
            return;
        }
        CheckTargetState();
        CheckColleagueState();

        // For example, with max HP 100 the tutorial can show once current HP drops below 30.
        if(! this.recoverTutorialPlayed && this.hpGauge.cCurHP < this.hpGauge.cMaxHP * 0.3f)
        {
            if(false == TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.RecoverHP))
            {
                TutorialManager.ShowTutorial(TutorialManager.TutorialKind.RecoverHP, 0, this.hpGauge.transform.position + new Vector3(0f, 0.5f, 0f));
            }
            else
            {
                this.recoverTutorialPlayed = true;
            }
        }
    }

    void CheckOwnState()
    {
        if (0f == this.hpGauge.cCurHP)
        {
            // Die and ReserveDestroy run only on first entry into Dead, but the hit face is set on
            // every check while dead.
            if (State.Dead != this.currState)
            {
                this.PlayAnimation("Die");
                this.ReserveDestroy();
            }
            this.currState = State.Dead;
            this.ChangeFace(FaceSlot.FaceType.Hit, true, 0f);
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
        }
    }

	/// <summary>
	/// Waiting uses two thresholds to avoid flicker: with waitColleagueDistance 10, the hero starts
	/// waiting at 10 units past its start and resumes only below 9. With fewer than two live heroes
	/// it never waits.
	/// </summary>
	void CheckColleagueState()
	{
        if(2 <= PlayManager.SP.GetLiveHeroCount())
        {
    		var startPosition = PlayManager.SP.GetHeroStartPosition(this.lineIndex).x;
    		var distance = this.transform.position.x - startPosition;
    		if (this.isWaiting)
            {
                if(distance < PlayManager.SP.waitColleagueDistance * 0.9f)
                {
                    this.isWaiting = false;
                }
                else
                {
                    this.isWaiting = true;
                }
            }
    		else
    		{
    			if (PlayManager.SP.waitColleagueDistance <= distance)
    			{
    				this.isWaiting = true;
    			}
    			else
    			{
    				this.isWaiting = false;
    			}
    		}
        }
        else
        {
            this.isWaiting = false;
        }
	}

	void CheckTargetState ()
	{
        this.FindTarget();

        var targetReinforce = false;
        if(null == this.target)
        {
            targetReinforce = true;
        }
        else if(0f == this.target.cHpGauge.cCurHP || this.target.cLineIndex != this.lineIndex)
        {
            // A dead target or one that has left this line is dropped, and the hero idles or walks
            // as for no target.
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

        var attackDist = Mathf.Abs(this.target.AttackPosition - this.transform.position.x);
        // A target whose attack position is already left of the hero counts as distance 0, so it
        // is always in range.
        if(this.target.AttackPosition < this.transform.position.x)
        {
            attackDist = 0f;
        }

        var attackRange = this.model.cAttackRange;
        var monsterPosition = PlayManager.SP.GetMonsterStartPosition(this.lineIndex).x;
        var targetPosition = this.target.transform.position.x;
        // A target still right of the monster start position is not attacked; the hero idles if
        // waiting and otherwise walks.
        if (monsterPosition < targetPosition)
        {
            if (this.isWaiting)
            {
                this.currState = GameCharacter.State.Idle;
            }
            else
            {
                this.currState = GameCharacter.State.Walk;
            }
        }
        else if (attackDist <= attackRange)
        {
            this.currState = GameCharacter.State.Attack;
        }
        else
        {
            this.currState = GameCharacter.State.Walk;
        }
	}

    void FindTarget()
    {
        if(! this.targetable)
        {
            return;
        }

        var leftEndMonster = PlayManager.SP.GetLeftEndMonster(this.cLineIndex);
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
	        // Switches to a new leftmost monster only when it is more than 20% of the attack range
	        // nearer: with range 10 and the current target at 30, the switch happens below 28.
	        if(leftEndMonster.AttackPosition < this.target.AttackPosition - this.model.cAttackRange * 0.2f)
	        {
	            this.target = leftEndMonster;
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

	protected override void Forward ()
	{
		// While waiting, the hero moves only if it has a target.
		if (this.isWaiting)
		{
            if(null == this.target)
            {
                return;
            }
		}
	    if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
        {
            // Freeze or fainting stops movement, but the face still returns to normal during Walk.
            if (this.effector.freezeCount == 0 && this.effector.faintingCount == 0)
            {
                this.MoveForward(GameMovement.MoveType.GoRight, this.moveSpeed);
            }
            this.ChangeFace(FaceSlot.FaceType.Nomal, false, 0f);
	    }
	}

    public void AcquireItem(Item item)
    {
        if (null == item)
        {
            return;
        }
        this.acquiredItem = item;

        // The item is stored and handed to SetItemForHeroData for every item type, which needs the
        // model to be a Hero.
        if(Item.ItemType.Skill == item.cItemType)
        {
            this.skill = (Skill)item;
            this.InitSkill();
        }
        else if(Item.ItemType.Weapon == item.cItemType)
        {
            if (null != this.weapon)
            {
                // The old weapon's stat change is undone before the new weapon's is applied
                // through InitWeapon.
                this.weapon.RestoreOwnerStet();
            }
            this.weapon = (Weapon)item;
            if (this.weapon.prefab != null)
            {
                GameObject weaponObj = Instantiate(this.weapon.prefab) as GameObject;
                this.weaponSlot.SetWeapon(weaponObj);
            }
            this.currState = State.Idle;
            this.InitWeapon();
        }
        else if(Item.ItemType.Armor == item.cItemType)
        {
            if(null != this.armor)
            {
                // The old armor's stat change is undone before the new armor's is applied through
                // InitArmor.
                this.armor.RestoreOwnerStet();
            }
            this.armor = (Armor)item;
            if (this.armor.prefab != null)
            {
                GameObject armorObj = Instantiate(this.armor.prefab) as GameObject;
                this.SetArmor(armorObj);
            }
            this.currState = State.Idle;
            this.InitArmor();
        }

        (this.model as Hero).SetItemForHeroData(item);
    }

    public void RecoverHpForLevelUp()
    {
        // Refills the HP gauge to the model's current MaxHP stat.
        this.hpGauge.ResetForLevelUp(this.model.cStet.GetValue(Stet.StetType.MaxHP));
    }

    /// <summary>
    /// The right edge of the trigger box, the side facing the monsters.
    /// </summary>
    public override float AttackPosition
    {
        get
        {
            return this.transform.position.x + this.trigger.center.x + this.trigger.size.x * 0.5f;
        }
    }
}
