/*
 * Serializable data for one character, read by MakeCharacter. The copy constructor duplicates
 * another instance.
 */
using UnityEngine;

[System.Serializable]
public class CharacterInfo {
	public string keyword							= string.Empty;
	public Sprite profileSprite;
	
	public Character.RoleType roleType;
	public Character.AttackType attackType;
	public Character.DealType dealType;

	public UnityEngine.Object projectile;

    public StetFactor stetFactor;

	public float atkCool;
	public float atkCasting;
	public float atkRange;

	public float moveSpeed;

	public CharacterInfo(CharacterInfo origin) {
		roleType					= origin.roleType;
		attackType					= origin.attackType;
		dealType					= origin.dealType;
		// StetFactor is rebuilt from the origin's through its own constructor. The sprite and
		// projectile references are shared with the origin.
		stetFactor					= new StetFactor(origin.stetFactor);
		keyword						= origin.keyword;
		profileSprite				= origin.profileSprite;
		atkCool						= origin.atkCool;
		atkCasting					= origin.atkCasting;
		atkRange					= origin.atkRange;
		moveSpeed					= origin.moveSpeed;
		projectile					= origin.projectile;
	}
}
