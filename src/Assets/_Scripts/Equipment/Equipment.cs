/*
 * Runtime equipment item built from an EquipmentInfo. InitEquipEffects applies each effect to the
 * owning character, and RestoreOwnerStet reverses the stat and cooldown changes. Owner must be set
 * before either call, and the two calls should be paired, because each Init call adds its
 * adjustments again. The static name lists group effect types by name, and Weapon uses the offence
 * list to pick its on-hit effects.
 */
using UnityEngine;
using System.Collections.Generic;

public class Equipment : Item
{
    protected List<EquipEffect>   equipEffectList;
    /// <summary>
    /// Created on the first SummonSpirit pass and reused by later InitEquipEffects calls, which
    /// only rebind its owner.
    /// </summary>
    protected GameSpirit          spirit;
    public static List<string> initialEffectNames = new List<string>
    {
        "IncreaseStetValue"
        ,"IncreaseStetRate"
        ,"DecreaseSkillCool"
    };
    public static List<string> offenceEffectNames = new List<string>
    {
        "FreezeTarget"
        , "PushTarget"
        , "RepeatedlyAttack"
        , "DamageAddition"
        , "DeadlyAttack"
        , "HardenTarget"
        , "IncreaseTargetCool"
        , "IncreaseTargetCasting"
        , "Bloodsucking"
    };
    public static List<string> diffenceEffectNames = new List<string>
    {
        "ReflectDamage"
        ,"ReduceDamage"
        ,"AvoidProjectile"
        ,"AvoidSkill"
        ,"SummonSpirit"
    };
    public Object prefab;
    public Object projectilePrefab;

    public Equipment(EquipmentInfo equipInfo)
    {
        keyword         = equipInfo.keyword;
        itemType        = equipInfo.itemType;
        usableClass     = equipInfo.usableClass;
        profileSprite   = equipInfo.profileSprite;
        // Shares the info's list instance, so changes to the effects here show in the info too.
        equipEffectList = equipInfo.cEquipEffectList;
        prefab          = equipInfo.prefab;
        projectilePrefab = equipInfo.projectilePrefab;
    }

    public List<EquipEffect> cEquipEffectList
    {
        get { return equipEffectList; }
    }

    public GameSpirit cSpirit
    {
        get { return spirit; }
    }

    /// <summary>
    /// Stamps every effect with the current owner and this item's sprite before applying it.
    /// </summary>
    public void InitEquipEffects()
    {
        foreach (EquipEffect equipEffect in equipEffectList)
        {
            equipEffect.cOwner      = owner;
            equipEffect.sprite      = profileSprite;

            if (equipEffect.effectType == EquipEffect.EffectType.IncreaseStetValue)
            {
                owner.cModel.cStet.AdjustStetValue(equipEffect.stetType, equipEffect.value);
            }
            else if (equipEffect.effectType == EquipEffect.EffectType.IncreaseStetRate)
            {
                owner.cModel.cStet.AdjustStetRate(equipEffect.stetType, equipEffect.rate);
            }
            else if (equipEffect.effectType == EquipEffect.EffectType.DecreaseSkillCool)
            {
                if (owner.cSkill != null)
                    owner.cSkill.cCoolTime -= equipEffect.decrease;
            }
            else if (equipEffect.effectType == EquipEffect.EffectType.SummonSpirit)
            {
                if (equipEffect.spiritPrefab == null)
                    continue;

                if (spirit == null)
                {
                    GameObject spiritGO = GameObject.Instantiate(equipEffect.spiritPrefab) as GameObject;
                    // Parks the new spirit far off at x -1000 and inactive. Initialize below runs
                    // on every call with the current owner.
                    spiritGO.transform.position = new Vector3(-1000, 0, 0);
                    spirit = spiritGO.GetComponent<GameSpirit>();
                    spirit.cEffect = equipEffect;
                    spirit.gameObject.SetActive(false);
                }

                spirit.cOwner = owner;
                spirit.Initialize();
            }
        }
    }

    /// <summary>
    /// Subtracts the same value, rate and decrease that InitEquipEffects added. Spirits and other
    /// effect types are left as they are.
    /// </summary>
    public void RestoreOwnerStet()
    {
        foreach (EquipEffect equipEffect in equipEffectList)
        {
            if (equipEffect.effectType == EquipEffect.EffectType.IncreaseStetValue)
            {
                owner.cModel.cStet.AdjustStetValue(equipEffect.stetType, (int)equipEffect.value * -1);
            }
            else if (equipEffect.effectType == EquipEffect.EffectType.IncreaseStetRate)
            {
                owner.cModel.cStet.AdjustStetRate(equipEffect.stetType, equipEffect.rate * -1.0f);
            }
            else if (equipEffect.effectType == EquipEffect.EffectType.DecreaseSkillCool)
            {
                if (owner.cSkill != null)
                    owner.cSkill.cCoolTime += equipEffect.decrease;
            }
        }
    }
}
