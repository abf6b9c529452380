/*
 * One Posion effect: an effect kind on top of the Effect fields. With no origin, the copy
 * constructor leaves effectType at its default, RecoverHP.
 */
using UnityEngine;

[System.Serializable]
public class PosionEffect : Effect
{
    public enum EffectType
    {
        RecoverHP
        , Damage
        , FastCool
        , SlowCool
        , FastMove
        , SlowMove
        , Avoid
    }

    public EffectType       effectType;

    public PosionEffect(PosionEffect origin = null) : base (origin)
    {
        if (origin == null)
            return;
        
        effectType = origin.effectType;
    }
}
