/*
 * Component that only carries a CharacterInfo for its object.
 */
using UnityEngine;

public class GolemSkin : MonoBehaviour
{
    public CharacterInfo golemInfo;
}
