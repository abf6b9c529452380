/*
 * A component holding one default-built TileEffect to edit on a GameObject.
 */
using UnityEngine;

public class TileEffectSkin : MonoBehaviour
{
	public TileEffect tileEffect = new TileEffect();
}
