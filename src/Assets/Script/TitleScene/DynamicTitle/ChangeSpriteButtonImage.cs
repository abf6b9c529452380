/*
 * Serializable pairing of a button with its on and off sprites.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ChangeSpriteButtonImage {

	public UnityEngine.UI.Button	button_;
	public Sprite on_;
	public Sprite off_;

}
