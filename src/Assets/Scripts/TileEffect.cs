/*
 * Serializable data for one tile effect: its kind and a period in seconds, copied after the base
 * Effect.
 */
using UnityEngine;

[System.Serializable]
public class TileEffect : Effect
{
	public enum EffectType
	{
		RecoverHP,
		Damage,
		FastCool,
		SlowCool,
		FastMove,
		SlowMove,
		Avoid
	}

	
	public EffectType effectType;
	public float periodSeconds;


	public TileEffect(TileEffect origin = null) : base(origin)
	{
		if(origin == null)
			return;
		
		effectType = origin.effectType;
		periodSeconds = origin.periodSeconds;
		
	}
	
	
}
