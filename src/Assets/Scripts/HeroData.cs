/*
 * A hero's saved growth record. cLevelR and cExpR only read level and exp, while cLevelW and cExpW
 * only write them.
 */
using System;

// 영웅 성장 기록 (DataBank가 PlayerPrefs에 저장)
[Serializable]
public class HeroData
{
	public Hero.ClassType classType;
	public bool cUsable;
	public int level;
	public double exp;
	public string cWeapon;		// 장비/스킬 keyword
	public string cArmor;
	public string cSkill;

	public int cLevelR { get { return level; } }
	public int cLevelW { set { level = value; } }
	public double cExpR { get { return exp; } }
	public double cExpW { set { exp = value; } }
}
