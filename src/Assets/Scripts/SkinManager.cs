/*
 * A scene singleton that gathers every hero, monster, weapon, armor and skill skin under its root
 * transforms in Awake, and serves lookups by keyword or list index. Keyword lookups scan in order
 * and return the first match, so a repeated keyword resolves to the skin listed first. Misses
 * return null, or -1 for the index lookups.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinManager : MonoBehaviour
{
	public static SkinManager SP = null;
	
	public Transform heroRoot;
	public Transform monsterRoot;
	public Transform weaponRoot;
	public Transform armorRoot;
	public Transform skillRoot;

	private List<HeroSkin> heroSkinList;
	private List<MonsterSkin> monsterSkinList;
	private List<EquipmentSkin> weaponSkinList;
	private List<EquipmentSkin> armorSkinList;
	private List<SkillSkin> skillSkinList;

	void Awake()
	{
		// Only the first instance becomes SP, but every instance still builds its own lists.
		if(SP == null)
			SP = this;

		// Without includeInactive, skins on inactive objects are left out. The lists are filled
		// only here, so skins added later are never found.
		this.heroSkinList = new List<HeroSkin>(heroRoot.GetComponentsInChildren<HeroSkin>());
		this.monsterSkinList = new List<MonsterSkin>(monsterRoot.GetComponentsInChildren<MonsterSkin>());
		this.weaponSkinList = new List<EquipmentSkin>(weaponRoot.GetComponentsInChildren<EquipmentSkin>());
		this.armorSkinList = new List<EquipmentSkin>(armorRoot.GetComponentsInChildren<EquipmentSkin>());
		this.skillSkinList = new List<SkillSkin>(skillRoot.GetComponentsInChildren<SkillSkin>());
	}

	void Start()
	{
	}

	public HeroSkin GetHeroSkin(string keyword)
	{
		HeroSkin refHeroSkin = null;

		foreach(HeroSkin heroSkin in heroSkinList)
		{
			if(heroSkin.heroInfo.keyword == keyword)
			{
				refHeroSkin = heroSkin;
				break;
			}
		}

		return refHeroSkin;
	}

	/// <summary>
	/// An out-of-range index returns null instead of throwing.
	/// </summary>
	public HeroSkin GetHeroSkin(int index)
	{
		if(index < 0 || heroSkinList.Count <= index)
			return null;

		return heroSkinList[index];
	}

	/// <summary>
	/// The result is a position in heroSkinList, so it can be passed to GetHeroSkin(int).
	/// </summary>
	public int GetHeroIndex(string keyword)
	{
		int retIndex = -1;

		for(int i=0; i < heroSkinList.Count; i++)
		{
			HeroSkin heroSkin = heroSkinList[i];

			if(heroSkin.heroInfo.keyword == keyword)
			{
				retIndex = i;
				break;
			}
		}

		return retIndex;
	}

	public MonsterSkin GetMonsterSkin(string keyword)
	{
		MonsterSkin refMonsterSkin = null;
		
		foreach(MonsterSkin monsterSkin in monsterSkinList)
		{
			if(monsterSkin.monsterInfo.keyword == keyword)
			{
				refMonsterSkin = monsterSkin;
				break;
			}
		}
		
		return refMonsterSkin;
	}

	public MonsterSkin GetMonsterSkin(int index)
	{
		if(index < 0 || monsterSkinList.Count <= index)
			return null;
		
		return monsterSkinList[index];
	}

	public int GetMonsterIndex(string keyword)
	{
		int retIndex = -1;
		
		for(int i=0; i < monsterSkinList.Count; i++)
		{
			MonsterSkin monsterSkin = monsterSkinList[i];
			
			if(monsterSkin.monsterInfo.keyword == keyword)
			{
				retIndex = i;
				break;
			}
		}
		
		return retIndex;
	}

	public EquipmentSkin GetWeaponSkin(string keyword)
	{
		EquipmentSkin refEquipmentSkin = null;

		foreach(EquipmentSkin equipSkin in weaponSkinList)
		{
			if(equipSkin.equipmentInfo.keyword == keyword)
			{
				refEquipmentSkin = equipSkin;
				break;
			}
		}

		return refEquipmentSkin;
	}

	public EquipmentSkin GetArmorSkin(string keyword)
	{
		EquipmentSkin refEquipmentSkin = null;
		
		foreach(EquipmentSkin equipSkin in armorSkinList)
		{
			if(equipSkin.equipmentInfo.keyword == keyword)
			{
				refEquipmentSkin = equipSkin;
				break;
			}
		}
		
		return refEquipmentSkin;
	}

	public SkillSkin GetSkillSkin(string keyword)
	{
		SkillSkin refSkillSkin = null;

		foreach(SkillSkin skillSkin in skillSkinList)
		{
			if(skillSkin.skillInfo.keyword == keyword)
			{
				refSkillSkin = skillSkin;
				break;
			}
		}

		return refSkillSkin;
	}
	
	// 랜덤 스킬 스킨을 반환하며, 인덱스가 리스트 범위를 벗어나지 않도록 보정한다.
	public SkillSkin GetRandomSkillSkin()
	{
		// UnityEngine.Random.Range with int arguments excludes the upper bound, so a non-empty
		// list already gets an index from 0 to Count-1. With Count 5, that is 0 to 4.
		int index = Random.Range(0, skillSkinList.Count);
		if(skillSkinList.Count-1 < index)
			index = skillSkinList.Count-1;

		return skillSkinList[ index ];
	}
}
