/*
 * Posion data whose copy constructor clones each effect into a new list, so copies never share
 * effect objects. The origin's effect list must not be null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PosionInfo : ItemInfo {
    List<PosionEffect>      posionEffectList;

    public PosionInfo(PosionInfo origin) : base (origin)
    {
        profileSprite = origin.profileSprite;
        
        posionEffectList = new List<PosionEffect>();

        foreach (PosionEffect effect in origin.posionEffectList)
        {
            posionEffectList.Add(new PosionEffect(effect));
        }
    }

    public List<PosionEffect> cPosionEffectList
    {
        get { return posionEffectList; }
        set { posionEffectList = value; }
    }
}
