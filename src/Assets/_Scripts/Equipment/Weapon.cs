/*
 * Weapon item that keeps the subset of its equip effects whose type names appear in
 * Equipment.offenceEffectNames. On a hit, ActivateEffect routes those effects to the target's or
 * the owner's effector. AdjustDamage handles the two damage-based kinds and returns only the extra
 * damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapon : Equipment
{
    List<EquipEffect> offenceEffectList;

    public Weapon (EquipmentInfo info) : base (info)
    {
        // 기본 설정
        itemType = ItemType.Weapon;

        // 리스트 분리
        offenceEffectList = new List<EquipEffect>();
        // Filters by enum name, so the list keeps the base list's order and holds the same effect
        // objects.
        foreach (EquipEffect effect in equipEffectList)
        {
            if (Equipment.offenceEffectNames.Contains(effect.effectType.ToString()))
                offenceEffectList.Add(effect);
        }
    }

    public List<EquipEffect> cOffenceEffectList
    {
        get { return offenceEffectList; }
    }

    /// <summary>
    /// DamageAddition and Bloodsucking have no branch here, yet the particle and sound below still
    /// play for every offence effect that sets them.
    /// </summary>
    public void ActivateEffect(GameCharacter target)
    {
        foreach (EquipEffect effect in offenceEffectList)
        {
            if(effect.effectType == EquipEffect.EffectType.FreezeTarget)
            {
                target.cEffector.ActivateEquipEffect(effect);
            }
            else if(effect.effectType == EquipEffect.EffectType.RepeatedlyAttack)
            {
                // RepeatedlyAttack goes to the attacker's own effector; every other dispatched
                // kind goes to the target.
                owner.cEffector.ActivateEquipEffect(effect);
            }
            else if(effect.effectType == EquipEffect.EffectType.HardenTarget)
            {
                target.cEffector.ActivateEquipEffect(effect);
            }
            else if(effect.effectType == EquipEffect.EffectType.IncreaseTargetCool)
            {
                target.cEffector.ActivateEquipEffect(effect);
            }
            else if(effect.effectType == EquipEffect.EffectType.IncreaseTargetCasting)
            {
                target.cEffector.ActivateEquipEffect(effect);
            }
            else if(effect.effectType == EquipEffect.EffectType.PushTarget)
            {
                target.cEffector.ActivateEquipEffect(effect);
            }
            else if(effect.effectType == EquipEffect.EffectType.DeadlyAttack)
            {
                target.cEffector.ActivateEquipEffect(effect);
            }
            
            if (effect.targetParticle != Particle.ParticleType.None)
                Singleton<ParticleManager>.instance.ShowParticle(target, effect.targetParticle, 0f, 0f);

            if (effect.targetEffectSound != EnumClass.EffectSound.None)
                Singleton<SoundManager>.instance.PlaySound(effect.targetEffectSound, 1f, EnumClass.SoundChannel.Nomal);
        }
    }

    /// <summary>
    /// Returns the bonus only, not damage plus bonus, and truncates each bonus to an int before
    /// summing. With damage 200 and a DamageAddition rate of 15 it returns 30. Bloodsucking heals
    /// the owner the same way: rate 7.5 on 200 heals 15.
    /// </summary>
    public float AdjustDamage (GameCharacter target, float damage)
    {
        int addDamage = 0;

        foreach (EquipEffect effect in offenceEffectList)
        {
            if (effect.effectType == EquipEffect.EffectType.DamageAddition)
            {
                addDamage += (int)(damage * effect.rate * 0.01f);
            }
            else if (effect.effectType == EquipEffect.EffectType.Bloodsucking)
            {
                int recoverHP = (int)(damage * effect.rate * 0.01);
                owner.cHpGauge.AddHP(recoverHP);

                Singleton<ParticleManager>.instance.ShowParticle(owner, Particle.ParticleType.ef_buff_healByAbsorb, 0f, 0f);
            }
        }

        return addDamage;
    }
}
