/*
 * A monster that keeps switching its visible body between its own chimera animator and one of
 * several hero imitation animators, and rebuilds its stats and skill to match the form it shows.
 * StartMovement makes the chimera the current body, and after a delay TransToHero picks a random
 * hero, shows that animator and calls Remake with that hero's info from the stage bundle. Every
 * animation call is mirrored onto all imitation animators, so the hidden bodies stay in step with
 * whichever one is shown. Travel, the boss trigger and destruction switch it back to chimera form,
 * and CheckTravelComplete turns it into a hero again once it has walked back to its line's monster
 * start position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameChimera : GameMonster
{
    private Animator currAnim;

    [SerializeField]
    private Animator chimera;
    [SerializeField]
    private List<Animator> imitationList;
    [SerializeField]
    private GameObject wizardProjectile;
    [SerializeField]
    private GameObject archerProjectile;

    /// <summary>
    /// Carries the skill gauge fill across Remake calls so a form change does not reset it; starts
    /// full at 1.
    /// </summary>
    private float skillGaugeFillValue = 1f;

    public override void StartMovement()
    {
        base.StartMovement();

        // The coroutine reads currAnim only after its 1.5 second wait, so setting currAnim on the
        // next line is early enough.
        StartCoroutine(this.FirstTransToHero());

        currAnim = this.chimera;
    }

    IEnumerator FirstTransToHero()
    {
        for(var i = 0; i < imitationList.Count; i++)
        {
            imitationList[i].Play("Idle");
            // All imitations start in Idle with the matching State integer, so any of them can be
            // swapped in mid-animation.
            imitationList[i].SetInteger("State", GameCharacter.stateHash[(int)State.Idle]);
        }
        yield return new WaitForSeconds(1.5f);
        this.StartTransToHero();
    }

    public override void PlayAnimation(string stateName)
    {
        base.PlayAnimation(stateName);

        for(var i = 0; i < imitationList.Count; i++)
        {
            imitationList[i].Play(stateName);
        }
    }

    public override void SetAnimationSpeed(float speed)
    {
        base.SetAnimationSpeed(speed);

        for(var i = 0; i < imitationList.Count; i++)
        {
            imitationList[i].speed = speed;
        }
    }

    public override void SetAnimationInteager(int value)
    {
        base.SetAnimationInteager(value);

        for(var i = 0; i < imitationList.Count; i++)
        {
            imitationList[i].SetInteger("State", value);
        }
    }

    public void TransToChimera()
    {
        // Already in chimera form, so its monster stats are already in place.
        if(this.currAnim == this.chimera)
        {
            return;
        }
        this.Transformation(this.chimera);

        // Restores the chimera's own monster stats and skill, chosen from the stage monster list
        // by cButtonIndex.
        var info = StageInfoSender.SP.GetStageInfoBundle();
        var monsterInfoList = info.GetStageMonsterInfoList();
        this.Remake(info.stageNumber, monsterInfoList[this.cButtonIndex].cMonsterInfo, monsterInfoList[this.cButtonIndex].cSkillInfo);
    }

    void StartTransToHero()
    {
        StartCoroutine(this.TransToHero());
    }

    IEnumerator TransToHero()
    {
        Singleton<ParticleManager>.instance.ShowParticle(this, Particle.ParticleType.ef_chimera_transform, 0f, 0f);
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.transform, 1f, EnumClass.SoundChannel.Nomal);
        yield return new WaitForSeconds(0.5f);

        var info = StageInfoSender.SP.GetStageInfoBundle();
        int rand;
        // Indexes 0 to 3 pick warrior, wizard, druid and archer, and index 4 picks thief, which is
        // only possible when the stage marks thief as usable; imitationList must be ordered to
        // match these indexes.
        if(info.thiefInfo.usable)
        {
            rand = Random.Range(0, 5);
            if(4 < rand)
            {
                rand = 4;
            }
        }
        else
        {
            rand = Random.Range(0, 4);
            if(3 < rand)
            {
                rand = 3;
            }
        }

        var newAnim = this.imitationList[rand];
        // Drawing the current form again leaves body, stats and skill unchanged.
        if(this.currAnim == newAnim)
        {
            yield break;
        }

        this.Transformation(newAnim);

        if(rand == 0)
        {
            this.Remake(info.stageNumber, info.warriorInfo.cHeroInfo, info.warriorInfo.cSkillInfo);
        }
        else if(rand == 1)
        {
            this.Remake(info.stageNumber, info.wizardInfo.cHeroInfo, info.wizardInfo.cSkillInfo);
            // Only the wizard and archer forms replace the model's projectile prefab.
            this.cModel.cProjectile = this.wizardProjectile;
        }
        else if(rand == 2)
        {
            this.Remake(info.stageNumber, info.druidInfo.cHeroInfo, info.druidInfo.cSkillInfo);
        }
        else if(rand == 3)
        {
            this.Remake(info.stageNumber, info.archerInfo.cHeroInfo, info.archerInfo.cSkillInfo);
            this.cModel.cProjectile = this.archerProjectile;
        }
        else if(rand == 4)
        {
            this.Remake(info.stageNumber, info.thiefInfo.cHeroInfo, info.thiefInfo.cSkillInfo);
        }
    }

    /// <summary>
    /// Makes newAnim the visible body by scale: the old body shrinks to almost zero but stays
    /// active, so it keeps receiving the mirrored animation calls.
    /// </summary>
    void Transformation(Animator newAnim)
    {
        if(this.currAnim == newAnim)
        {
            return;
        }

        this.currAnim.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
        newAnim.transform.localScale = Vector3.one;
        this.currAnim = newAnim;
    }

    /// <summary>
    /// Rebuilds the model from charInfo and swaps in a monster-only skill. The current gauge fill
    /// is saved before the skill is replaced and written back after InitSkill, so a gauge at 0.4 is
    /// still at 0.4 in the new form. A null charInfo leaves everything unchanged.
    /// </summary>
    void Remake(int level, CharacterInfo charInfo, SkillInfo skillInfo)
    {
        if (null == charInfo)
        {
            return;
        }
        this.model.MakeCharacter(charInfo);

        if (null != this.skill)
        {
            this.skillGaugeFillValue = this.itemGauge.cFillValue;
        }

        if (null != skillInfo)
        {
            var newSkill = new Skill(skillInfo);
            newSkill.cUsableClass = Item.UsableClass.Monster;
            this.skill = newSkill;
        }
        else
        {
            this.skill = null;
        }

        this.InitSkill();
        this.itemGauge.cFillValue = skillGaugeFillValue;
    }

    protected override void PrepareDestroy()
    {
        // The base call drops the current form's item before the body reverts to chimera.
        base.PrepareDestroy();
        this.TransToChimera();
    }

    protected override void StartTravelSelectMode()
    {
        if(this.hpGauge.cBossTriggered)
        {
            this.TransToChimera();
        }
        base.StartTravelSelectMode();
    }

    public override void StartTravel(int travelIndex = -1)
    {
        // Choosing its own line makes the base StartTravel do nothing, so the chimera only changes
        // into a new hero; any other line reverts it to chimera form for the move.
        if(this.lineIndex == travelIndex)
        {
            this.StartTransToHero();
        }
        else
        {
            this.TransToChimera();
        }

        base.StartTravel(travelIndex);
    }

    protected override void StartCheckTravelComplete()
    {
        StartCoroutine(this.CheckTravelComplete());
        // The base check also runs; this one waits for the same end of travel and then turns the
        // chimera back into a hero.
        base.StartCheckTravelComplete();
    }

    IEnumerator CheckTravelComplete()
    {
        while(this.currState == State.Travel)
        {
            yield return null;
        }
        // Waits until it is at or left of its line's monster start position before it regenerates
        // and changes form.
        while(PlayManager.SP.GetMonsterStartPosition(this.lineIndex).x < this.transform.position.x)
        {
            yield return null;
        }
        this.regeonable = true;
        this.StartTransToHero();
    }
}
