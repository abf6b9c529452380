/*
 * Plain data holder for a character's display information: level, stat factors and stats, text for
 * name, story, skill, weapon and armor, plus the weapon prefab and the sprites. ToString renders
 * the text fields and stats as one "label : value" line each.
 */
using System.Text;
using UnityEngine;

public class CharacterInfoSet
{
	public int level;
	public int stetFactorVit, stetFactorStr, stetFactorDex, stetFactorInt;
	public int stetVit, stetStr, stetDex, stetInt;

	public string charName;
	public string charStory;
	public string charType;
	public string skillName;
	public string skillEffect;
	public string skillStory;
	public string weaponName;
	public string weaponEffect;
	public string weaponStory;
	public string armorName;
	public string armorEffect;
	public string armorStory = string.Empty;

	public Object weaponPrefab;
	public Sprite skillSprite, weaponSprite, armorSprite;
	#region Information Text
	/// <summary>
	/// Lists the stet values but not the stetFactor fields or any asset references. A null string
	/// prints as empty after its label, since string concatenation treats null as empty.
	/// </summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("charName : " + charName);
		sb.AppendLine("charStory : " + charStory);
		sb.AppendLine("charType : " + charType);
		sb.AppendLine("level : " + level);

		sb.AppendLine("stetVit : " + stetVit);
		sb.AppendLine("stetStr : " + stetStr);
		sb.AppendLine("stetDex : " + stetDex);
		sb.AppendLine("stetInt : " + stetInt);

		sb.AppendLine("skillName : " + skillName);
		sb.AppendLine("skillEffect : " + skillEffect);
		sb.AppendLine("skillStory : " + skillStory);

		sb.AppendLine("weaponName : " + weaponName);
		sb.AppendLine("weaponEffect : " + weaponEffect);
		sb.AppendLine("weaponStory : " + weaponStory);

		sb.AppendLine("armorName : " + armorName);
		sb.AppendLine("armorEffect : " + armorEffect);
		sb.AppendLine("armorStory : " + armorStory);

		return sb.ToString();
	}
	#endregion
}
