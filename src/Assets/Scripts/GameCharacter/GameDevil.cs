/*
 * A monster whose skill is picked at random from skill skin names, once on Start and again
 * whenever RessetSkillSetting is called, always monster-only and with the serialized cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameDevil : GameMonster
{
    [SerializeField]
    private List<string> skillList;
    [SerializeField]
    private float skillCoolTime = 10f;

    void Start()
    {
        this.RemakeSkill();
    }

    void RemakeSkill()
    {
        // With no SkinManager or no matching skin, the current skill stays as it is.
        if (null == SkinManager.SP)
        {
            return;
        }

        var rand = Random.Range(0, skillList.Count);
        if (skillList.Count - 1 < rand)
        {
            rand = skillList.Count - 1;
        }

        var skillSkin = SkinManager.SP.GetSkillSkin(this.skillList[rand]);
        if(null == skillSkin)
        {
            return;
        }
        skillSkin.InitializeEffectList();

        var newSkill = new Skill(skillSkin.skillInfo);
        newSkill.cUsableClass = Item.UsableClass.Monster;
        newSkill.cCoolTime = this.skillCoolTime;
        this.skill = newSkill;
        this.InitSkill();
    }

    protected override void RessetSkillSetting()
    {
        this.RemakeSkill();
    }
}
