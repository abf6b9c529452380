/*
 * Replaces tileInfo's effect list with the TileEffect objects of this GameObject's TileEffectSkin
 * components, in component order, without copying them.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileSkin : MonoBehaviour
{
	public TileInfo tileInfo;
	
	public void InitializeEffectList()
	{
		TileEffectSkin[] tileEffectSkins = this.GetComponents<TileEffectSkin>();

		tileInfo.cTileEffectList = new List<TileEffect>();

		foreach( TileEffectSkin tileEffectSkin in tileEffectSkins )
		{
			tileInfo.cTileEffectList.Add(tileEffectSkin.tileEffect);
		}
	}
}
