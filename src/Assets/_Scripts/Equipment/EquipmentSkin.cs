/*
 * Prefab component whose InitializeEffectList replaces the info's effect list with the
 * EquipEffectSkin instances on the same GameObject, added as they are, without copying.
 */
using UnityEngine;
using System.Collections.Generic;


public class EquipmentSkin : MonoBehaviour
{
    public EquipmentInfo equipmentInfo;

    public void InitializeEffectList()
    {
        EquipEffectSkin[] equipEffects = GetComponents<EquipEffectSkin>();

        equipmentInfo.cEquipEffectList = new List<EquipEffect>();
        
        foreach (EquipEffectSkin equipEffect in equipEffects)
        {
            equipmentInfo.cEquipEffectList.Add(equipEffect.equipEffect);
        }
    }
}
