/*
 * Component holding one editable equip effect, gathered by EquipmentSkin.
 */
using UnityEngine;

public class EquipEffectSkin : MonoBehaviour
{
    public EquipEffect equipEffect = new EquipEffect();
}
