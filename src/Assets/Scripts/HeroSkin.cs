/*
 * Holds a HeroInfo reference on a game object, set in the inspector.
 */
using UnityEngine;

public class HeroSkin : MonoBehaviour
{
	public HeroInfo heroInfo;
}
