using UnityEngine;

// 무기의 끝(스킬 발사체가 나오는 곳).
public class WeaponPoint : MonoBehaviour
{
    public Transform weaponPoint;
}
