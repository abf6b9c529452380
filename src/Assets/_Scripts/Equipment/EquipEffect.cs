/*
 * Describes one equipment effect: its kind and an optional spirit prefab, on top of the numeric
 * fields inherited from Effect. The copy constructor lets effect data be cloned per item.
 * GetEffectInfo turns an effect into display text by loading a format string from DataManager and
 * filling it with the fields that kind uses. Equipment and Weapon read effectType to decide
 * whether an effect changes stats when equipped, runs on a hit, or adjusts damage.
 */
using UnityEngine;

[System.Serializable]
public class EquipEffect : Effect
{
    /// <summary>
    /// Equipment matches these members by their ToString names against its static name lists, so
    /// renaming a member drops it from those lists. Unity stores serialized enum fields as their
    /// integer index, so reordering members changes saved values.
    /// </summary>
    public enum EffectType
    {
        IncreaseStetValue,
        IncreaseStetRate,
        ReflectDamage,
        ReduceDamage,
        AvoidProjectile,
        AvoidSkill,
        SummonSpirit,
        FreezeTarget,
        PushTarget,
        RepeatedlyAttack,
        DamageAddition,
        DeadlyAttack, // chance to instantly death
        DecreaseSkillCool,
        HardenTarget,
        IncreaseTargetCool,
        IncreaseTargetCasting,
        Bloodsucking,
        RecoverAddition
    }

    public EffectType   effectType;
    /// <summary>
    /// Only read for SummonSpirit: Equipment instantiates it once and expects a GameSpirit
    /// component on the root object.
    /// </summary>
    public Object       spiritPrefab;

    /// <summary>
    /// With no origin, every field declared here stays at its default, as with EquipEffectSkin's
    /// inline instance. Otherwise origin goes to the base constructor and then the two fields
    /// declared here are copied.
    /// </summary>
    public EquipEffect(EquipEffect origin = null) : base (origin)
    {
        if (origin == null)
            return;

        effectType = origin.effectType;
        spiritPrefab = origin.spiritPrefab;
    }

    /// <summary>
    /// Builds each key by appending a number to a fixed prefix, loads the format string and fills
    /// its placeholders with the fields that kind uses: probability, rate, decrease or seconds, or
    /// probability and rate together for DeadlyAttack and SummonSpirit. Every EffectType member has
    /// a branch, so only a value outside the enum returns an empty string.
    /// </summary>
    public string GetEffectInfo()
    {
        string resultString = string.Empty;
        string realInfoString = string.Empty;

        if (effectType == EquipEffect.EffectType.AvoidProjectile)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+3);
            realInfoString = string.Format(resultString, probability);
        }
        else if (effectType == EquipEffect.EffectType.AvoidSkill)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+4);
            realInfoString = string.Format(resultString, probability);
        }
        else if (effectType == EquipEffect.EffectType.Bloodsucking)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+15);
            realInfoString = string.Format(resultString, rate);
        }
        else if (effectType == EquipEffect.EffectType.DamageAddition)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+9);
            realInfoString = string.Format(resultString, rate);
        }
        else if (effectType == EquipEffect.EffectType.DeadlyAttack)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+10);
            realInfoString = string.Format(resultString, probability, rate);
        }
        else if (effectType == EquipEffect.EffectType.DecreaseSkillCool)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+11);
            realInfoString = string.Format(resultString, decrease);
        }
        else if (effectType == EquipEffect.EffectType.FreezeTarget)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+6);
            realInfoString = string.Format(resultString, probability);
        }
        else if (effectType == EquipEffect.EffectType.HardenTarget)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+12);
            realInfoString = string.Format(resultString, seconds);
        }
        else if (effectType == EquipEffect.EffectType.IncreaseStetRate)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+1);
            // Enum indexes start at 0 while stat name keys start at 1. For a stat at index 2 the
            // key becomes name_stat3, and with rate 15 the text is that name followed by + 15%.
            int stetNum = (int)stetType + 1;
            string statName = Singleton<DataManager>.instance.GetVaule("name_stat"+stetNum);
            realInfoString = string.Format("{0} + {1}%", statName, rate);
        }
        else if (effectType == EquipEffect.EffectType.IncreaseStetValue)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+1);
            int stetNum = (int)stetType + 1;
            string statName = Singleton<DataManager>.instance.GetVaule("name_stat"+stetNum);
            // Same lookup as the rate branch, but it shows the flat value without a percent sign.
            realInfoString = string.Format("{0} + {1}", statName, value);
        }
        else if (effectType == EquipEffect.EffectType.IncreaseTargetCasting)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+13);
            realInfoString = string.Format(resultString, seconds);
        }
        else if (effectType == EquipEffect.EffectType.IncreaseTargetCool)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+14);
            realInfoString = string.Format(resultString, seconds);
        }
        else if (effectType == EquipEffect.EffectType.PushTarget)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+7);
            realInfoString = string.Format(resultString, probability);
        }
        else if (effectType == EquipEffect.EffectType.RecoverAddition)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+16);
            realInfoString = string.Format(resultString, rate);
        }
        else if (effectType == EquipEffect.EffectType.ReduceDamage)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+2);
            realInfoString = string.Format(resultString, rate);
        }
        else if (effectType == EquipEffect.EffectType.ReflectDamage)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+1);
            realInfoString = string.Format(resultString, rate);
        }
        else if (effectType == EquipEffect.EffectType.RepeatedlyAttack)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+8);
            realInfoString = string.Format(resultString, probability);
        }
        else if (effectType == EquipEffect.EffectType.SummonSpirit)
        {
            resultString = Singleton<DataManager>.instance.GetVaule("info_item_effect"+5);
            realInfoString = string.Format(resultString, probability, rate);
        }

        return realInfoString;
    }
}
