/*
 * Serializable tile template. The copy constructor copies the name, sprite, bound size and prefab,
 * then deep-copies each TileEffect so the copy owns its effects. The origin's effect list must be
 * non-null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class TileInfo
{
	public string nickname;
	public Sprite profileSprite;
	public Vector3 boundSize;


	public UnityEngine.Object prefab;
	
	private List<TileEffect> tileEffectList;
	
	
	public TileInfo(TileInfo tileInfo)
	{
		nickname = tileInfo.nickname;
		profileSprite = tileInfo.profileSprite;
		boundSize = tileInfo.boundSize;
		prefab = tileInfo.prefab;

		tileEffectList = new List<TileEffect>();
		foreach( TileEffect te in tileInfo.tileEffectList )
		{
			tileEffectList.Add( new TileEffect(te) );
		}
		
	}
	
	public List<TileEffect> cTileEffectList {
		get {
			return tileEffectList;
		}
		set {
			tileEffectList = value;
		}
	}
}
