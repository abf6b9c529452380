/*
 * Component holding one editable Posion effect, gathered by PosionSkin.
 */
using UnityEngine;

public class PosionEffectSkin : MonoBehaviour
{
    public PosionEffect posionEffect = new PosionEffect();
}
