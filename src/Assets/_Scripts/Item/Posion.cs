/*
 * Runtime Posion item built from a PosionInfo. It keeps the info's effect list instance rather
 * than a copy and always has type Posion.
 */
using UnityEngine;
using System.Collections.Generic;

public class Posion : Item {
    private List<PosionEffect> posionEffectList;
    
    public Posion(PosionInfo posionInfo)
    {
        itemType = ItemType.Posion;
        usableClass = posionInfo.usableClass;
        keyword = posionInfo.keyword;
        profileSprite = posionInfo.profileSprite;
        posionEffectList = posionInfo.cPosionEffectList;
    }

    public List<PosionEffect> cPosionEffectList
    {
        get { return posionEffectList; }
    }
}
