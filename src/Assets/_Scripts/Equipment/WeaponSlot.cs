/*
 * Holds one weapon object under slot. SetWeapon replaces the previous weapon, destroying it, and
 * caches the new weapon's WeaponAnimator. The Play, SetSpeed and SetInteger calls pass through to
 * that animator. The calls do nothing when no weapon is set or it has no WeaponAnimator.
 */
using UnityEngine;

// 캐릭터 몸(갑옷)에서 무기를 쥐는 자리. 무기의 WeaponAnimator를 몸의 애니메이션에 맞춘다.
public class WeaponSlot : MonoBehaviour
{
    public Transform slot;
    public Transform projectileSlot;

    GameObject weapon;
    WeaponAnimator weaponAnimator;

    public GameObject GetWeapon()
    {
        return weapon;
    }

    public void SetWeapon(GameObject weaponObject)
    {
        // Passing the current weapon again keeps it and only re-seats it.
        if (weapon != null && weapon != weaponObject)
        {
            Destroy(weapon);
        }

        weapon = weaponObject;
        // Zeroing the local pose snaps the weapon's pivot onto the slot.
        weapon.transform.SetParent(slot);
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        weaponAnimator = weapon.GetComponent<WeaponAnimator>();
    }

    public void PlayWeaponAnimator(string stateName)
    {
        if (weaponAnimator != null)
            weaponAnimator.Play(stateName);
    }

    public void SetSpeedWeaponAnimator(float speed)
    {
        if (weaponAnimator != null)
            weaponAnimator.SetSpeed(speed);
    }

    public void SetIntegerWeaponAnimator(int value)
    {
        if (weaponAnimator != null)
            weaponAnimator.SetStateInteger(value);
    }
}
