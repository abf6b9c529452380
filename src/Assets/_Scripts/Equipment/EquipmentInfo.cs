/*
 * Editable equipment data. The copy constructor creates a new EquipEffect for each entry, so a
 * copy never shares effect objects with its origin. The origin's effect list must not be null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EquipmentInfo : ItemInfo
{
    public Object           prefab;
    public Object           projectilePrefab;
    List<EquipEffect>       equipEffectList;

    public EquipmentInfo(EquipmentInfo origin) : base(origin)
    {
        prefab      = origin.prefab;
        projectilePrefab = origin.projectilePrefab;

        equipEffectList = new List<EquipEffect>();
        foreach (EquipEffect effect in origin.cEquipEffectList)
        {
            equipEffectList.Add(new EquipEffect(effect));
        }
    }

    public List<EquipEffect> cEquipEffectList
    {
        get { return equipEffectList; }
        set { equipEffectList = value; }
    }
}
