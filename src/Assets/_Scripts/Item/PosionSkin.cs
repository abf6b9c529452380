/*
 * Replaces the info's effect list with the PosionEffectSkin instances on the same GameObject, in
 * GetComponents order, added without copying.
 */
using UnityEngine;
using System.Collections.Generic;

public class PosionSkin : MonoBehaviour
{
    public PosionInfo posionInfo;

    public void InitializeEffectList()
    {
        PosionEffectSkin[] posionEffects = GetComponents<PosionEffectSkin>();

        posionInfo.cPosionEffectList = new List<PosionEffect>();
        foreach (PosionEffectSkin posionEffect in posionEffects)
        {
            posionInfo.cPosionEffectList.Add(posionEffect.posionEffect);
        }
    }
}
