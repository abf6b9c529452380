/*
 * Applies a tile's effects to heroes and monsters whose colliders enter its trigger, and removes
 * them on exit. onTargetList records who is inside, so each character gets the effects once per
 * entry and exit strips only what that entry gave. Nothing happens while cTileEffectList is unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameTile : MonoBehaviour
{
	private List<TileEffect> tileEffectList;

	private List<GameCharacter> onTargetList;

	public List<TileEffect> cTileEffectList {
		get {
			return tileEffectList;
		}
		set {
			tileEffectList = value;
		}
	}

	private void Start()
	{
		onTargetList = new List<GameCharacter>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if(tileEffectList == null)
			return;

		if(other.gameObject.tag == "Monster" || other.gameObject.tag == "Hero" )
		{
			GameCharacter gc = other.gameObject.GetComponent<GameCharacter>();

			// A character already in the list is ignored, so a second enter without an exit
			// applies nothing.
			if(gc != null && !onTargetList.Contains(gc))
			{
				onTargetList.Add(gc);


				foreach( TileEffect t in tileEffectList)
				{
					gc.cEffector.ActivateTileEffect(t);
				}
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if(tileEffectList == null)
			return;

		if(other.gameObject.tag == "Monster" || other.gameObject.tag == "Hero" )
		{
			GameCharacter gc = other.gameObject.GetComponent<GameCharacter>();
			
			if(gc != null && onTargetList.Contains(gc))
			{
				foreach( TileEffect t in tileEffectList)
				{
					gc.cEffector.RemoveEffect(t);
				}

				onTargetList.Remove(gc);
			}
		}
	}
}
