/*
 * Armor keeps only its defensive effects and applies them when its owner is hit. ActivateEffect
 * may summon the spirit. AdjustDamage returns a change to the incoming damage, where a negative
 * value means less damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class Armor : Equipment
{
    List<EquipEffect> defenceEffectList;

    public Armor (EquipmentInfo info) : base (info)
    {
        // 기본 설정
        itemType = ItemType.Armor;

        // 리스트 분리
        defenceEffectList = new List<EquipEffect>();
        foreach (EquipEffect effect in equipEffectList)
        {
            // Matching is by the enum's name string, so an effect counts as defensive only if its
            // exact name is in diffenceEffectNames.
            if (Equipment.diffenceEffectNames.Contains(effect.effectType.ToString()))
                defenceEffectList.Add(effect);
        }
    }

    // 공격 받을 때: 확률로 정령을 소환한다.
    public void ActivateEffect(GameCharacter attacker)
    {
        foreach (EquipEffect effect in defenceEffectList)
        {
            // Each SummonSpirit effect rolls its own chance in list order, but only while the
            // spirit exists and is not visible.
            if (effect.effectType == EquipEffect.EffectType.SummonSpirit && spirit != null && !spirit.cVisible
                && CommonMath.RandomIsUnderProbability(effect.probability))
            {
                spirit.Summon();

                if (effect.targetParticle != Particle.ParticleType.None)
                    Singleton<ParticleManager>.instance.ShowParticle(owner, effect.targetParticle, 0f, 0f);

                if (effect.targetEffectSound != EnumClass.EffectSound.None)
                    Singleton<SoundManager>.instance.PlaySound(effect.targetEffectSound, 1f, EnumClass.SoundChannel.Nomal);
            }
        }
    }

    // 받는 피해의 변화량을 돌려준다.
    public float AdjustDamage (GameCharacter attacker, float damage, bool isSkill)
    {
        float delta = 0;

        foreach (EquipEffect effect in defenceEffectList)
        {
            if (effect.effectType == EquipEffect.EffectType.ReduceDamage)
            {
                // Reductions add up. With damage 100, a 20% and a 30% effect give a delta of -50,
                // and nothing caps the total at -damage.
                delta -= damage * effect.rate * 0.01f;
            }
            else if (effect.effectType == EquipEffect.EffectType.ReflectDamage)
            {
                // Reflection hurts the attacker by the rate's percentage but leaves this delta
                // unchanged.
                attacker.SetDirectDamage(damage * effect.rate * 0.01f, false);
            }
            else if (effect.effectType == EquipEffect.EffectType.AvoidProjectile)
            {
                // A dodge returns -damage at once. This cancels the whole hit and skips any later
                // effects in the list, but reflections already dealt stay dealt.
                if (!isSkill && attacker.cModel.cAttackType == Character.AttackType.Long && CommonMath.RandomIsUnderProbability(effect.probability))
                    return -damage;
            }
            else if (effect.effectType == EquipEffect.EffectType.AvoidSkill)
            {
                if (isSkill && CommonMath.RandomIsUnderProbability(effect.probability))
                    return -damage;
            }
            else if (effect.effectType == EquipEffect.EffectType.SummonSpirit)
            {
                // 정령이 피해를 나누어 받는다.
                if (spirit != null && spirit.cVisible)
                    delta -= damage * effect.rate * 0.01f;
            }
        }

        return delta;
    }
}
