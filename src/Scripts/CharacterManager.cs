/*
 * Builds display records for heroes and monsters and keeps per-index "seen" flags in PlayerPrefs.
 * GetHeroInfoSet and GetMonsterInfoSet look up a skin through SkinManager.SP, fetch localized text
 * through DataManager.GetVaule using a prefix plus the character's keyword, and compute stats as
 * an integer factor times a level. The hero path also pulls in the hero's skill, weapon and armor,
 * formatting their effect text with MakeSkillEffect and MakeEquipEffect. Appearance flags are
 * stored as 0 or 1 under a category prefix plus the index, and they are the only state shared
 * between calls. SetAppearanceForStage marks each usable hero and monster of a stage bundle as
 * seen, which raises achievement counts and new-icons on a first sighting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class CharacterManager
{
    /// <summary>
    /// PlayerPrefs key prefixes; the index is appended as text, so hero 3 is stored under
    /// heroAppearance3.
    /// </summary>
    private static readonly string HERO_APPEARANCE_KEY = "heroAppearance";
    private static readonly string MONSTER_APPEARANCE_KEY = "monsterAppearance";
    private static readonly string WEAPON_APPEARANCE_KEY = "weaponAppearance";
    private static readonly string ARMOR_APPEARANCE_KEY = "armorAppearance";
    private static readonly string SKILL_APPEARANCE_KEY = "skillAppearance";

    /// <summary>
    /// Number of indexes InitCharacterAppearance resets per category (heroes 0–4, monsters 0–20,
    /// and so on); the setters accept any index, so a flag past these bounds is not reset.
    /// </summary>
    public static readonly int HEAR_COUNT_MAX = 5;
    public static readonly int MONSTER_COUNT_MAX = 21;
    public static readonly int WEAPON_COUNT_MAX = 10;
    public static readonly int ARMOR_COUNT_MAX = 10;
    public static readonly int SKILL_COUNT_MAX = 18;

    /// <summary>
    /// Tag ids MakeSkillEffect searches for in localized skill text, handled in this order, each
    /// one replaced by one SkillEffect field.
    /// </summary>
    private static readonly string[] infoIdArray = { "PWSec", "PDSec", "PESec", "EVVal", "EVRat", "EVPow", "EVCas", "EVInc", "EVDec", "EVSec", "EVDis", "EVPro", "EVCou" };

    /// <summary>
    /// Returns null when SkinManager.SP is missing or no hero skin exists for the index. Returns a
    /// set with only name, story and type when DataBank has no data for the skin's class. Otherwise
    /// it also fills level, stats and whatever skill, weapon and armor the hero data names.
    /// </summary>
    public static CharacterInfoSet GetHeroInfoSet(int index)
    {
        if (SkinManager.SP == null)
        {
            return null;
        }

        var cHeroSkin = SkinManager.SP.GetHeroSkin(index);
        if (cHeroSkin == null)
        {
            return null;
        }

        var cHeroInfo = cHeroSkin.heroInfo;
        var cHeroData = DataBank.GetHeroData(cHeroInfo.classType);
        var cCharInfo = new CharacterInfoSet();

        // Text keys are a prefix plus the keyword, so keyword k reads name_k and story_k; GetVaule
        // gives an empty string for a key the table lacks.
        cCharInfo.charName = Singleton<DataManager>.instance.GetVaule("name_" + cHeroInfo.keyword);
        cCharInfo.charStory = Singleton<DataManager>.instance.GetVaule("story_" + cHeroInfo.keyword);

        // Packs attack type and deal type into a 1-based text index. For example, attackType 1
        // with dealType 0 gives 1*2+0+1 = 3 and is read from atktype3, while roleType 0 reads
        // position1.
        int attackTypeIndex = ((int)cHeroInfo.attackType * 2) + (int)cHeroInfo.dealType + 1;
        var attackTypeName = Singleton<DataManager>.instance.GetVaule("atktype" + attackTypeIndex);
        int positionIndex = (int)cHeroInfo.roleType + 1;
        var positionName = Singleton<DataManager>.instance.GetVaule("position" + positionIndex);
        cCharInfo.charType = string.Format("{0}, {1}", attackTypeName, positionName);

        if (cHeroData == null)
        {
            return cCharInfo;
        }

        // Hero level comes from the class's saved data, not from the skin.
        cCharInfo.level = cHeroData.cLevelR;

        // Growth factors are truncated to int before they are multiplied, so an incVit of 2.7 at
        // level 10 yields 20, not 27.
        cCharInfo.stetFactorVit = (int)(cHeroInfo.stetFactor.incVit);
        cCharInfo.stetFactorStr = (int)(cHeroInfo.stetFactor.incStr);
        cCharInfo.stetFactorDex = (int)(cHeroInfo.stetFactor.incDex);
        cCharInfo.stetFactorInt = (int)(cHeroInfo.stetFactor.incInt);

        // At level 0 the stat fields stay as CharacterInfoSet initializes them, and only the
        // factors are filled.
        if (cCharInfo.level != 0)
        {
            cCharInfo.stetVit = cCharInfo.stetFactorVit * cCharInfo.level;
            cCharInfo.stetStr = cCharInfo.stetFactorStr * cCharInfo.level;
            cCharInfo.stetDex = cCharInfo.stetFactorDex * cCharInfo.level;
            cCharInfo.stetInt = cCharInfo.stetFactorInt * cCharInfo.level;
        }

        // Skill, weapon and armor are each optional. An empty id, or an id SkinManager cannot
        // resolve, leaves that group's fields unset without stopping the other lookups.
        if (!string.IsNullOrEmpty(cHeroData.cSkill))
        {
            var cSkill = SkinManager.SP.GetSkillSkin(cHeroData.cSkill);
            if (cSkill != null)
            {
                var cSkillInfo = cSkill.skillInfo;
                cCharInfo.skillName = Singleton<DataManager>.instance.GetVaule("name_" + cSkillInfo.keyword);
                cCharInfo.skillStory = Singleton<DataManager>.instance.GetVaule("story_" + cSkillInfo.keyword);
                cCharInfo.skillEffect = MakeSkillEffect(cSkillInfo);
                cCharInfo.skillSprite = cSkillInfo.profileSprite;
            }
        }

        if (!string.IsNullOrEmpty(cHeroData.cWeapon))
        {
            var cWeapon = SkinManager.SP.GetWeaponSkin(cHeroData.cWeapon);
            if (cWeapon != null)
            {
                var cWeaponInfo = cWeapon.equipmentInfo;
                cCharInfo.weaponName = Singleton<DataManager>.instance.GetVaule("name_" + cWeaponInfo.keyword);
                cCharInfo.weaponStory = Singleton<DataManager>.instance.GetVaule("story_" + cWeaponInfo.keyword);
                cCharInfo.weaponEffect = MakeEquipEffect(cWeaponInfo);
                cCharInfo.weaponSprite = cWeaponInfo.profileSprite;
                // Only the weapon carries a prefab; the armor branch below sets no prefab field.
                cCharInfo.weaponPrefab = cWeaponInfo.prefab;
            }
        }

        if (!string.IsNullOrEmpty(cHeroData.cArmor))
        {
            var cArmor = SkinManager.SP.GetArmorSkin(cHeroData.cArmor);
            if (cArmor != null)
            {
                var cArmorInfo = cArmor.equipmentInfo;
                cCharInfo.armorName = Singleton<DataManager>.instance.GetVaule("name_" + cArmorInfo.keyword);
                cCharInfo.armorStory = Singleton<DataManager>.instance.GetVaule("story_" + cArmorInfo.keyword);
                cCharInfo.armorEffect = MakeEquipEffect(cArmorInfo);
                cCharInfo.armorSprite = cArmorInfo.profileSprite;
            }
        }

        return cCharInfo;
    }

    /// <summary>
    /// Uses the same null returns and text lookups as GetHeroInfoSet. Monsters have no skill,
    /// equipment or saved data, so the level comes from the stage count instead.
    /// </summary>
    public static CharacterInfoSet GetMonsterInfoSet(int index)
    {
        if (SkinManager.SP == null)
        {
            return null;
        }

        var cMonsterSkin = SkinManager.SP.GetMonsterSkin(index);
        if (cMonsterSkin == null)
        {
            return null;
        }

        var cMonsterInfo = cMonsterSkin.monsterInfo;
        var cCharInfo = new CharacterInfoSet();

        cCharInfo.charName = Singleton<DataManager>.instance.GetVaule("name_" + cMonsterInfo.keyword);
        cCharInfo.charStory = Singleton<DataManager>.instance.GetVaule("story_" + cMonsterInfo.keyword);

        int attackTypeIndex = ((int)cMonsterInfo.attackType * 2) + (int)cMonsterInfo.dealType + 1;
        var attackTypeName = Singleton<DataManager>.instance.GetVaule("atktype" + attackTypeIndex);
        int positionIndex = (int)cMonsterInfo.roleType + 1;
        var positionName = Singleton<DataManager>.instance.GetVaule("position" + positionIndex);
        cCharInfo.charType = string.Format("{0}, {1}", attackTypeName, positionName);

        // Monster level equals the number of entries in DataBank.stageDatas, so 12 recorded stages
        // with a factor of 3 give a stat of 36; with no stages the stats stay unset.
        cCharInfo.level = DataBank.stageDatas.Count;
        cCharInfo.stetFactorVit = (int)(cMonsterInfo.stetFactor.incVit);
        cCharInfo.stetFactorStr = (int)(cMonsterInfo.stetFactor.incStr);
        cCharInfo.stetFactorDex = (int)(cMonsterInfo.stetFactor.incDex);
        cCharInfo.stetFactorInt = (int)(cMonsterInfo.stetFactor.incInt);

        if (cCharInfo.level != 0)
        {
            cCharInfo.stetVit = cCharInfo.stetFactorVit * cCharInfo.level;
            cCharInfo.stetStr = cCharInfo.stetFactorStr * cCharInfo.level;
            cCharInfo.stetDex = cCharInfo.stetFactorDex * cCharInfo.level;
            cCharInfo.stetInt = cCharInfo.stetFactorInt * cCharInfo.level;
        }

        return cCharInfo;
    }

    /// <summary>
    /// Writes 0 over existing flags rather than deleting them, which the Is...Appearance readers
    /// treat the same as an absent key. Keys that were never written stay absent.
    /// </summary>
    public static void InitCharacterAppearance()
    {
        for (int i = 0; i < HEAR_COUNT_MAX; i++)
        {
            if (PlayerPrefs.HasKey(HERO_APPEARANCE_KEY + i))
            {
                PlayerPrefs.SetInt(HERO_APPEARANCE_KEY + i, 0);
            }
        }

        for (int i = 0; i < MONSTER_COUNT_MAX; i++)
        {
            if (PlayerPrefs.HasKey(MONSTER_APPEARANCE_KEY + i))
            {
                PlayerPrefs.SetInt(MONSTER_APPEARANCE_KEY + i, 0);
            }
        }

        for (int i = 0; i < WEAPON_COUNT_MAX; i++)
        {
            if (PlayerPrefs.HasKey(WEAPON_APPEARANCE_KEY + i))
            {
                PlayerPrefs.SetInt(WEAPON_APPEARANCE_KEY + i, 0);
            }
        }

        for (int i = 0; i < ARMOR_COUNT_MAX; i++)
        {
            if (PlayerPrefs.HasKey(ARMOR_APPEARANCE_KEY + i))
            {
                PlayerPrefs.SetInt(ARMOR_APPEARANCE_KEY + i, 0);
            }
        }

        for (int i = 0; i < SKILL_COUNT_MAX; i++)
        {
            if (PlayerPrefs.HasKey(SKILL_APPEARANCE_KEY + i))
            {
                PlayerPrefs.SetInt(SKILL_APPEARANCE_KEY + i, 0);
            }
        }
    }

    /// <summary>
    /// Order matters: CheckAchievementForAppear acts only while the flag is still unset, so it must
    /// run before the flag is written or first sightings would never be counted.
    /// </summary>
    public static void SetHeroAppearance(int index)
    {
        CheckAchievementForAppear(index);
        PlayerPrefs.SetInt(HERO_APPEARANCE_KEY + index, 1);
    }

    public static bool IsHeroAppearance(int index)
    {
        if (!PlayerPrefs.HasKey(HERO_APPEARANCE_KEY + index))
        {
            return false;
        }

        return Convert.ToBoolean(PlayerPrefs.GetInt(HERO_APPEARANCE_KEY + index));
    }

    /// <summary>
    /// On a hero's first appearance, adds one to the matching achievement for Wizard, Druid, Archer
    /// or Thief and turns on the hero's new-icon; other classes get only the icon. The index is
    /// cast straight to Hero.ClassType, so hero indexes and class values must line up. Does nothing
    /// once the hero has been seen.
    /// </summary>
    public static void CheckAchievementForAppear(int index)
    {
        if (IsHeroAppearance(index) == false)
        {
            Hero.ClassType classType = (Hero.ClassType)index;
            if ( classType == Hero.ClassType.Wizard)
            {
                Singleton<AchievementManger>.instance.AddCountAndSaveData(EnumClass.AchievementType.wizardAppear, 1);
            }
            else if (classType == Hero.ClassType.Druid)
            {
                Singleton<AchievementManger>.instance.AddCountAndSaveData(EnumClass.AchievementType.druidAppear, 1);
            }
            else if (classType == Hero.ClassType.Archer)
            {
                Singleton<AchievementManger>.instance.AddCountAndSaveData(EnumClass.AchievementType.archerAppear, 1);
            }
            else if (classType == Hero.ClassType.Thief)
            {
                Singleton<AchievementManger>.instance.AddCountAndSaveData(EnumClass.AchievementType.thiefAppear, 1);
            }
            Singleton<GameManager>.instance.SetNewHero(index, GameManager.EnumHeroNewIconType.hero, GameManager.EnumNewIcon.newIconOn);
        }
    }

    /// <summary>
    /// The new-icon is raised only on the first sighting, but the flag is written on every call.
    /// </summary>
    public static void SetMonsterAppearance(int index)
    {
        if(IsMonsterAppearance(index) == false)
        {
            Singleton<GameManager>.instance.SetNewMonster(index, GameManager.EnumNewIcon.newIconOn);
        }
        PlayerPrefs.SetInt(MONSTER_APPEARANCE_KEY + index, 1);
    }

    /// <summary>
    /// An absent key and a stored 0 both read as false; any nonzero stored value reads as true.
    /// </summary>
    public static bool IsMonsterAppearance(int index)
    {
        if (!PlayerPrefs.HasKey(MONSTER_APPEARANCE_KEY + index))
        {
            return false;
        }

        return Convert.ToBoolean(PlayerPrefs.GetInt(MONSTER_APPEARANCE_KEY + index));
    }

    /// <summary>
    /// Weapons, armor and skills only record the flag, with no icon or achievement side effects.
    /// </summary>
    public static void SetWeaponAppearance(int index)
    {
        PlayerPrefs.SetInt(WEAPON_APPEARANCE_KEY + index, 1);
    }

    public static bool IsWeaponAppearance(int index)
    {
        if (!PlayerPrefs.HasKey(WEAPON_APPEARANCE_KEY + index))
        {
            return false;
        }

        return Convert.ToBoolean(PlayerPrefs.GetInt(WEAPON_APPEARANCE_KEY + index));
    }

    public static void SetArmorAppearance(int index)
    {
        PlayerPrefs.SetInt(ARMOR_APPEARANCE_KEY + index, 1);
    }

    public static bool IsArmorAppearance(int index)
    {
        if (!PlayerPrefs.HasKey(ARMOR_APPEARANCE_KEY + index))
        {
            return false;
        }

        return Convert.ToBoolean(PlayerPrefs.GetInt(ARMOR_APPEARANCE_KEY + index));
    }

    public static void SetSkillAppearance(int index)
    {
        PlayerPrefs.SetInt(SKILL_APPEARANCE_KEY + index, 1);
    }

    public static bool IsSkillAppearance(int index)
    {
        if (!PlayerPrefs.HasKey(SKILL_APPEARANCE_KEY + index))
        {
            return false;
        }

        return Convert.ToBoolean(PlayerPrefs.GetInt(SKILL_APPEARANCE_KEY + index));
    }

    /// <summary>
    /// Returns the skill's localized info_ text with each tag replaced by a number from the skill's
    /// effect list. Returns an empty string when either the text or the list is missing.
    /// </summary>
    public static string MakeSkillEffect(SkillInfo skillInfo)
    {
        string str = Singleton<DataManager>.instance.GetVaule("info_" + skillInfo.keyword);
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        List<SkillEffect> effectInfoList = skillInfo.cSkillEffectList;
        if (effectInfoList == null)
        {
            return string.Empty;
        }

        for (int i = 0; i < infoIdArray.Length; i++)
        {
            string infoId = infoIdArray[i];
            int index = 0;
            // Each tag is 8 characters: the 5-character id, one more character, and a two-digit
            // effect index at offsets 6–7, so a tag ending in 02 reads cSkillEffectList[2]. A tag
            // cut short by the end of the text makes Substring throw, and non-digit index
            // characters make Convert.ToInt16 throw.
            while (str.Contains(infoId))
            {
                index = str.IndexOf(infoId, index);
                string tag = str.Substring(index, 8);
                int effectIndex = Convert.ToInt16(tag.Substring(6, 2));

                // An index past the end of the list stops work on this id, leaving its remaining
                // tags in the text, and moves on to the next id. The break also ends a loop that
                // would otherwise repeat forever, since the unreplaced tag stays in the text.
                if (effectInfoList.Count <= effectIndex)
                {
                    break;
                }

                var effectInfo = effectInfoList[effectIndex];

                // Replace swaps every copy of this exact tag at once, so the loop repeats only for
                // tags of the same id that have a different effect index.
                if (infoId == "PWSec")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.periodSecondX));
                }
                else if (infoId == "PDSec")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.periodSecondX));
                }
                else if (infoId == "PESec")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.periodSecondY));
                }
                else if (infoId == "EVVal")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.value));
                }
                else if (infoId == "EVRat")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.rate));
                }
                else if (infoId == "EVPow")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.power));
                }
                else if (infoId == "EVCas")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.casting));
                }
                else if (infoId == "EVInc")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.increase));
                }
                else if (infoId == "EVDec")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.decrease));
                }
                else if (infoId == "EVSec")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.seconds));
                }
                else if (infoId == "EVDis")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.distance));
                }
                else if (infoId == "EVPro")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.probability));
                }
                else if (infoId == "EVCou")
                {
                    str = str.Replace(tag, string.Format("{0}", effectInfo.count));
                }
            }
        }

        return str;
    }

    /// <summary>
    /// Joins each effect's GetEffectInfo text, one per line with a trailing newline; a null list or
    /// an empty list gives an empty string.
    /// </summary>
    public static string MakeEquipEffect(EquipmentInfo equipInfo)
    {
        List<EquipEffect> equipEffectList = equipInfo.cEquipEffectList;
        if (equipEffectList == null)
        {
            return string.Empty;
        }

        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < equipEffectList.Count; i++)
        {
            stringBuilder.AppendLine(equipEffectList[i].GetEffectInfo());            
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Uses the count of DataBank.stageDatas as the stage number and builds a StageInfoBundle from
    /// that stage's stored bundle. It merges hero data into that new instance, then marks the
    /// bundle's characters as seen. Nothing happens when StageInfoList has no info for that number.
    /// </summary>
    public static void PrepareCharacterForLastStage()
    {
        int stageNumber = DataBank.stageDatas.Count;

        var stageInitialInfo = StageInfoList.SP.GetStageInfo(stageNumber);
        if (stageInitialInfo != null)
        {
            StageInfoBundle sib = new StageInfoBundle(stageInitialInfo.stageInfoBundle);
            sib.MergeHeroDatas();
            SetAppearanceForStage(sib);
        }
    }

    /// <summary>
    /// Reads exactly 5 hero slots and 6 monster slots, so both lists must hold at least that many
    /// entries. Only slots flagged usable and with info attached are marked. The skin index is
    /// found from the character keyword, so the first-sighting logic in SetHeroAppearance and
    /// SetMonsterAppearance applies.
    /// </summary>
    public static void SetAppearanceForStage(StageInfoBundle sib)
    {
        var stageHeroInfoList = sib.GetStageHeroInfoList();
        for (int i = 0; i < 5; i++)
        {
            var stageHeroInfo = stageHeroInfoList[i];
            if (stageHeroInfo.usable && stageHeroInfo.cHeroInfo != null)
            {
                SetHeroAppearance(SkinManager.SP.GetHeroIndex(stageHeroInfo.cHeroInfo.keyword));
            }
        }

        var stageMonsterInfoList = sib.GetStageMonsterInfoList();
        for (int i = 0; i < 6; i++)
        {
            var stageMonsterInfo = stageMonsterInfoList[i];
            if (stageMonsterInfo.usable && stageMonsterInfo.cMonsterInfo != null)
            {
                SetMonsterAppearance(SkinManager.SP.GetMonsterIndex(stageMonsterInfo.cMonsterInfo.keyword));
            }
        }
    }

    /// <summary>
    /// Assembles a multi-line description of a CharacterInfoSet. A null set returns at once, and
    /// sprite-name lines are added only for sprites that are set.
    /// </summary>
    public static void PrintLog(CharacterInfoSet cis)
    {
        if(cis == null)
        {
            return;
        }

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendLine(string.Format("Char Name = {0}", cis.charName));
        stringBuilder.AppendLine(string.Format("Char Story = {0}", cis.charStory));
        stringBuilder.AppendLine(string.Format("Char Type = {0}", cis.charType));
        stringBuilder.AppendLine(string.Format("Vit {0}, Str {1}, Dex {2}, Int {3}", cis.stetVit, cis.stetStr, cis.stetDex, cis.stetInt));
        stringBuilder.AppendLine(string.Format("Weaon Name = {0}", cis.weaponName));
        stringBuilder.AppendLine(string.Format("Weapon Story = {0}", cis.weaponStory));
        
        if (cis.weaponSprite != null)
        {
            stringBuilder.AppendLine(string.Format("Weapon Sprite Name = {0}", cis.weaponSprite.name));
        }
        
        stringBuilder.AppendLine(string.Format("Weapon Effect = {0}", cis.weaponEffect));
        stringBuilder.AppendLine(string.Format("Armor Name = {0}", cis.armorName));
        stringBuilder.AppendLine(string.Format("Armor Story = {0}", cis.armorStory));
        stringBuilder.AppendLine(string.Format("Armor Effect = {0}", cis.armorEffect));
        
        if (cis.armorSprite != null)
        {
            stringBuilder.AppendLine(string.Format("Armor Sprite Name = {0}", cis.armorSprite.name));
        }

        stringBuilder.AppendLine(string.Format("Skill Name = {0}", cis.skillName));
        stringBuilder.AppendLine(string.Format("Skill Story = {0}", cis.skillStory));
        
        if (cis.skillSprite != null)
        {
            stringBuilder.AppendLine(string.Format("Skill Sprite Name = {0}", cis.skillSprite.name));
        }

        stringBuilder.AppendLine(string.Format("Skill Effect = {0}", cis.skillEffect));
    }
}
