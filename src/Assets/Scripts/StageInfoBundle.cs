/*
 * Holds a stage's starting setup: which heroes are usable, six monster entries, three tile
 * entries, star thresholds and a background. Each entry struct keeps editor-set skin references
 * plus private info objects that its copy constructor builds from those skins; a copy drops the
 * skins and keeps only the info. StageInitialInfo gathers the bundle's entries into lists on Awake
 * and sets up the skins' effect lists, then on Start replaces starMaxValue with CalculateMaxScore.
 * Hero entries can be merged with saved hero data through DataBank, and GetStarCount turns a score
 * into zero to three stars.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//=============================================
// (클래스) StageBaseInfo
// 
// 작성일 : 11월 12일
// 수정일 : 2월 26일
//=============================================
// 스테이지 영웅의 초기 정보(가방의 장비 구성 등)

[Serializable]
public struct StageHeroInfo
{
    public HeroSkin        heroSkin;        // 스킨
    public EquipmentSkin   weaponSkin;      // 무기 스킨
    public EquipmentSkin   armorSkin;       // 갑옷 스킨
    public SkillSkin       skillSkin;       // 주력 스킨

    // flag
    public bool usable;         // 사용 가능 여부
    /// <summary>
    /// level and usable may be replaced by saved values in MergeHeroData.
    /// </summary>
    public int  level;
    public int lineNumber;

    // 정보부분이 중복돼서 메모리를 차지하지 않게한다.
    private HeroInfo      heroInfo;     // 영웅 정보
    private EquipmentInfo weaponInfo;   // 무기 정보
    private EquipmentInfo armorInfo;    // 갑옷 정보
    private SkillInfo     skillInfo;    // 주력 정보

    /// <summary>
    /// Copies the flags and numbers, leaves every skin reference null, and builds new info objects
    /// from the origin's skins. A skin that is missing, or is a destroyed Unity object, fails the
    /// bool test and leaves its info null.
    /// </summary>
    public StageHeroInfo(StageHeroInfo origin)
    {
        usable = origin.usable;
        level = origin.level;
        lineNumber = origin.lineNumber;

        heroSkin = null;
        weaponSkin = null;
        armorSkin = null;
        skillSkin = null;

        heroInfo = null;
        weaponInfo = null;
        armorInfo = null;
        skillInfo = null;

        if (origin.heroSkin) heroInfo = new HeroInfo(origin.heroSkin.heroInfo);
        if (origin.weaponSkin) weaponInfo = new EquipmentInfo(origin.weaponSkin.equipmentInfo);
        if (origin.armorSkin) armorInfo = new EquipmentInfo(origin.armorSkin.equipmentInfo);
        if (origin.skillSkin) skillInfo = new SkillInfo(origin.skillSkin.skillInfo);
    }

    /// <summary>
    /// These accessors are read-only. The info behind them is set only by the copy constructor and,
    /// for weapon, armor and skill, by MergeHeroData.
    /// </summary>
    public HeroInfo cHeroInfo
    {
        get { return heroInfo; }
    }

    public EquipmentInfo cWeaponInfo
    {
        get { return weaponInfo; }
    }

    public EquipmentInfo cAromorInfo
    {
        get { return armorInfo; }
    }

    public SkillInfo cSkillInfo
    {
        get { return skillInfo; }
    }

    /// <summary>
    /// Only the weapon, armor and skill skins get their effect lists set up; heroSkin is not
    /// touched, and null skins are skipped.
    /// </summary>
    public void Initialize()
    {
        // StageInitialInfo가 활성화되었을 때(게임이 시작되었을 때) 호출
        if (weaponSkin != null)     weaponSkin.InitializeEffectList();
        if (armorSkin != null)      armorSkin.InitializeEffectList();
        if (skillSkin != null)      skillSkin.InitializeEffectList();
    }

    /// <summary>
    /// heroInfo must be non-null, and only the copy constructor sets it, from heroSkin. With it
    /// null, reading classType throws.
    /// </summary>
    public void MergeHeroData()
    {
        HeroData heroData = DataBank.GetHeroData(heroInfo.classType);

        // With no saved data, a usable hero is registered with this entry's level and the keywords
        // of whatever weapon, armor and skill it has. An unusable one is left unregistered.
        if (heroData == null)
        {
            if (usable == true)
            {
                heroData = DataBank.MakeHeroData(heroInfo.classType);
                heroData.cUsable = true;
                heroData.cLevelW = level;
                if (weaponInfo != null)
                    heroData.cWeapon = weaponInfo.keyword;
                if (armorInfo != null)
                    heroData.cArmor = armorInfo.keyword;
                if (skillInfo != null)
                    heroData.cSkill = skillInfo.keyword;
            }
        }
        else
        {
            // Saved data wins: usability, level and skins come from the save, with skins looked up
            // by keyword. A skill that isn't found clears skillInfo, while a missing weapon or
            // armor leaves the existing info in place.
            usable = heroData.cUsable;
            level = heroData.cLevelR;

            weaponSkin = SkinManager.SP.GetWeaponSkin(heroData.cWeapon);
            armorSkin = SkinManager.SP.GetArmorSkin(heroData.cArmor);
            skillSkin = SkinManager.SP.GetSkillSkin(heroData.cSkill);

            if (weaponSkin != null)     weaponInfo = new EquipmentInfo(weaponSkin.equipmentInfo);
            if (armorSkin != null)      armorInfo = new EquipmentInfo(armorSkin.equipmentInfo);
            if (skillSkin != null)
                skillInfo = new SkillInfo(skillSkin.skillInfo);
            else
                skillInfo = null;
        }
    }
};

//=============================================
// (클래스) StageMonsterInfo
// 
// 작성일 : 11월 12일
// 수정일 : 2월 26일
//=============================================
// 스테이지 몬스터의 초기 정보

[Serializable]
public struct StageMonsterInfo
{
    public MonsterSkin      monsterSkin;        // 몬스터

    // 장비
    public EquipmentSkin    weaponSkin;         // 무기 스킨
    public EquipmentSkin    armorSkin;          // 갑옷 스킨

    // 스킬
    public SkillSkin        skillSkin;          // 주력 스킨

    // 물약
    public PosionSkin       posionSkin;          // 포션 스킨

    // flag
    public bool     usable;         // 사용 가능 여부

    // 레벨, 갯수
    public int      level;
    public int      count;

    public int      adjustRate;
    public int      minCount;       // 최소 출현 몬스터 개수
    /// <summary>
    /// maxCount also feeds CalculateMaxScore.
    /// </summary>
    public int      maxCount;       // 최대 출현 몬스터 개수

    public bool newMonster;         // 새로운 몬스터인가?
    public bool newWeapon;          // 새로운 무기인가?
    public bool newArmor;           // 새로운 방어구인가?
    public bool newSkill;           // 새로운 주력 인가?
    public bool newPosion;          // 새로운 포션 인가?

    private MonsterInfo     monsterInfo;    // 몬스터 정보
    private EquipmentInfo   weaponInfo;     // 무기 정보
    private EquipmentInfo   armorInfo;      // 갑옷 정보
    private SkillInfo       skillInfo;      // 주력 정보
    private PosionInfo      posionInfo;     // 물약 정보

    /// <summary>
    /// Same pattern as the StageHeroInfo copy. Counts, rate and the new* flags are copied, skins
    /// are left null, and info objects, including the potion's, are built from the origin's skins.
    /// </summary>
    public StageMonsterInfo(StageMonsterInfo info)
    {
        usable = info.usable;
        level = info.level;
        count = info.count;

        adjustRate = info.adjustRate;
        minCount = info.minCount;
        maxCount = info.maxCount;

        monsterSkin = null;
        weaponSkin = null;
        armorSkin = null;
        skillSkin = null;
        posionSkin = null;

        newMonster = info.newMonster;
        newWeapon = info.newWeapon;
        newArmor = info.newArmor;
        newSkill = info.newSkill;
        newPosion = info.newPosion;

        monsterInfo     = null;
        weaponInfo      = null;
        armorInfo       = null;
        skillInfo       = null;
        posionInfo = null;

        if (info.monsterSkin) monsterInfo = new MonsterInfo(info.monsterSkin.monsterInfo);
        if (info.weaponSkin) weaponInfo = new EquipmentInfo(info.weaponSkin.equipmentInfo);
        if (info.armorSkin) armorInfo = new EquipmentInfo(info.armorSkin.equipmentInfo);
        if (info.skillSkin) skillInfo = new SkillInfo(info.skillSkin.skillInfo);
        if (info.posionSkin) posionInfo = new PosionInfo(info.posionSkin.posionInfo);
    }

    public MonsterInfo cMonsterInfo
    {
        get { return monsterInfo; }
    }

    public EquipmentInfo cWeaponInfo
    {
        get { return weaponInfo; }
    }

    public EquipmentInfo cAromorInfo
    {
        get { return armorInfo; }
    }

    public SkillInfo cSkillInfo
    {
        get { return skillInfo; }
    }

    public PosionInfo cPosionInfo
    {
        get { return posionInfo; }
    }

    /// <summary>
    /// Sets up effect lists for the weapon, armor, skill and potion skins; monsterSkin is not
    /// touched.
    /// </summary>
    public void Initialize()
        {
        // StageInitialInfo가 활성화되었을 때(게임이 시작되었을 때) 호출
        if (weaponSkin != null)     weaponSkin.InitializeEffectList();
        if (armorSkin != null)      armorSkin.InitializeEffectList();
        if (skillSkin != null)      skillSkin.InitializeEffectList();
        if (posionSkin != null)     posionSkin.InitializeEffectList();
    }
};

//=============================================
// (구조체) StageTileInfo
//
// 작성일 : 11월 12일
// 수정일 : 2월 26일
//=============================================
// 스테이지 타일의 초기 정보

[Serializable]
public struct StageTileInfo
{
    public TileSkin     tileSkin;       // 타일(스킨)

    public bool     usable;         // 사용 가능 여부
    public int      minCount;       // 최소 출현 타일
    public int      maxCount;       // 최대 출현 타일

    private TileInfo    tileInfo;       // 타일의 정보

    /// <summary>
    /// Copies usable and the counts, drops the skin, and builds tileInfo from the skin when one is
    /// present.
    /// </summary>
    public StageTileInfo(StageTileInfo info)
    {
        usable = info.usable;
        minCount = info.minCount;
        maxCount = info.maxCount;

        tileSkin    = null;
        tileInfo    = null;

        if (info.tileSkin) tileInfo = new TileInfo(info.tileSkin.tileInfo);
    }

    public TileInfo cTileInfo
    {
        get { return tileInfo; }
    }

    /// <summary>
    /// Same as the other entries' Initialize, for the tile skin.
    /// </summary>
    public void Initailize()
    {
        // StageInitialInfo가 활성화되었을 때(게임이 시작되었을 때) 호출
        if (tileSkin != null)      tileSkin.InitializeEffectList();
    }
};

//=============================================
// (구조체) StageInfoBundle
//
// 작성일 : 11월 12일
// 수정일 : 2월 26일
//=============================================
// 스테이지 초기 정보의 묶음

[Serializable]
public struct StageInfoBundle
{
    /// <summary>
    /// Range limits the inspector field only; code can still assign other values.
    /// </summary>
    [Range(1, 300)]
    public int      stageNumber;
    [Range(1, 300)]
    public int      countTime;

    //============================================
    // 점수 항목
    public int      starMaxValue;           // 최대 별 점수(합)
    /// <summary>
    /// Score thresholds for one, two and three stars, compared in GetStarCount.
    /// </summary>
    public int      star1Value;             // 1번의 별 점수
    public int      star2Value;             // 2번의 별 점수
    public int      star3Value;             // 3번의 별 점수

    //============================================
    // 배경
    public Sprite   bgSprite;           // 배경

    //============================================
    // 사용 가능한 영웅들 목록
    public StageHeroInfo warriorInfo;        // 전사 정보
    public StageHeroInfo wizardInfo;         // 마법사 정보
    public StageHeroInfo druidInfo;          // 도력승 정보
    public StageHeroInfo archerInfo;         // 궁수 정보
    public StageHeroInfo thiefInfo;          // 도적 정보

    //============================================
    // 등장하는 몬스터들 목록
    public StageMonsterInfo monster1Info;    // 몬스터 1 정보
    public StageMonsterInfo monster2Info;    // 몬스터 2 정보
    public StageMonsterInfo monster3Info;    // 몬스터 3 정보
    public StageMonsterInfo monster4Info;    // 몬스터 4 정보
    public StageMonsterInfo monster5Info;    // 몬스터 5 정보
    public StageMonsterInfo monster6Info;    // 몬스터 6 정보

    //============================================
    // 등장하는 타일들 목록
    public StageTileInfo tile1Info;    // 타일 1 정보
    public StageTileInfo tile2Info;    // 타일 2 정보
    public StageTileInfo tile3Info;    // 타일 3 정보

    /// <summary>
    /// Copies every entry through its copy constructor, so the copy holds info objects and no skin
    /// references. starMaxValue is computed from the origin, whose skins are still set, rather than
    /// copied.
    /// </summary>
    public StageInfoBundle(StageInfoBundle origin)
    {
        stageNumber = origin.stageNumber;
        countTime = origin.countTime;

        bgSprite = origin.bgSprite;

        warriorInfo = new StageHeroInfo(origin.warriorInfo);
        thiefInfo = new StageHeroInfo(origin.thiefInfo);
        wizardInfo = new StageHeroInfo(origin.wizardInfo);
        druidInfo = new StageHeroInfo(origin.druidInfo);
        archerInfo = new StageHeroInfo(origin.archerInfo);

        monster1Info = new StageMonsterInfo(origin.monster1Info);
        monster2Info = new StageMonsterInfo(origin.monster2Info);
        monster3Info = new StageMonsterInfo(origin.monster3Info);
        monster4Info = new StageMonsterInfo(origin.monster4Info);
        monster5Info = new StageMonsterInfo(origin.monster5Info);
        monster6Info = new StageMonsterInfo(origin.monster6Info);

        tile1Info = new StageTileInfo(origin.tile1Info);
        tile2Info = new StageTileInfo(origin.tile2Info);
        tile3Info = new StageTileInfo(origin.tile3Info);

        starMaxValue = origin.CalculateMaxScore();
        star1Value = origin.star1Value;
        star2Value = origin.star2Value;
        star3Value = origin.star3Value;
    }

    /// <summary>
    /// Merges all five heroes, then saves once. Because the entries are struct fields, the merged
    /// usable and level values stay only in whichever bundle value this is called on.
    /// </summary>
    public void MergeHeroDatas()
    {
        warriorInfo.MergeHeroData();
        wizardInfo.MergeHeroData();
        druidInfo.MergeHeroData();
        archerInfo.MergeHeroData();
        thiefInfo.MergeHeroData();

        DataBank.SaveHeroDatas();
    }

    //============================================

    public List<StageHeroInfo> GetStageHeroInfoList()
    {
        // The list holds copies of the struct entries, so changing an element does not change this
        // bundle.
        List<StageHeroInfo> retVal = new List<StageHeroInfo>() { warriorInfo, wizardInfo, druidInfo, archerInfo, thiefInfo };

        return retVal;
    }

    public List<StageMonsterInfo> GetStageMonsterInfoList()
    {
        // Six entries in this order; CalculateMaxScore's loop reads exactly six.
        List<StageMonsterInfo> retVal = new List<StageMonsterInfo>() { monster1Info, monster2Info, monster3Info, monster4Info, monster5Info, monster6Info };

        return retVal;
    }

    //============================================

    public bool GetHeroUsable(Hero.ClassType classType)
    {
        // Any class type other than these five returns false.
        if (classType == Hero.ClassType.Warrior)    return warriorInfo.usable;
        else if (classType == Hero.ClassType.Wizard)     return wizardInfo.usable;
        else if (classType == Hero.ClassType.Druid)      return druidInfo.usable;
        else if (classType == Hero.ClassType.Archer)     return archerInfo.usable;
        else if (classType == Hero.ClassType.Thief)      return thiefInfo.usable;
        else
        {
            return false;
        }
    }

    //============================================
    // 최대 스코어를 계산하는 기능
    public int CalculateMaxScore()
    {
        // The maximum is 50000, plus 10000 per usable hero, plus, per usable monster entry,
        // maxCount * 5000 for a Boss and maxCount * 500 otherwise. For example, three usable
        // heroes, a boss entry with maxCount 1 and a normal one with maxCount 10 give 50000 +
        // 30000 + 5000 + 5000 = 90000.
        int heroScore = 0;
        int defaultScore = 50000;
        int monsterScore = 0;

        List<StageMonsterInfo> monsterInfoList = GetStageMonsterInfoList();
        for (int i = 0; i < 6; i++)
        {
            StageMonsterInfo monsterInfo = monsterInfoList[i];
            if (!monsterInfo.usable)
            {
                // Do nothing
            } 
            else
            {
                // 몬스터 타입 얻어오기
                Monster.ClassType monsterType = Monster.ClassType.Nomal;

                // 몬스터 스킨이 있으면 스킨을 통해 몬스터 정보를 얻어오고
                if (monsterInfo.monsterSkin != null)
                {
                    // The skin is checked first, so editor-set entries use it; copies, which have
                    // no skin, fall back to the info built from it. With neither, the type stays
                    // Nomal and counts at the lower rate.
                    monsterType = monsterInfo.monsterSkin.monsterInfo.classType;
                } 
                // 스킨이 없으면 정보를 통해 몬스터 타입 획득
                else if(monsterInfo.cMonsterInfo != null)
                {
                    monsterType = monsterInfo.cMonsterInfo.classType;
                }

                // Boss Type인 경우 5000점, 그 외 500점
                if (monsterType == Monster.ClassType.Boss)
                {
                    monsterScore += monsterInfo.maxCount * 5000;
                }
                else
                {
                    monsterScore += monsterInfo.maxCount * 500;
                }
                
            }

        }

        if (warriorInfo.usable == false)
        {
            // Do Nothing
        }
        else
        {
            heroScore += 10000;
        }

        if (thiefInfo.usable == false)
        {
            // Do Nothing
        }
        else
        {
            heroScore += 10000;
        }

        if (wizardInfo.usable == false)
        {
            // Do Nothing
        }
        else
        {
            heroScore += 10000;
        }

        if (druidInfo.usable == false)
        {
            // Do Nothing
        }
        else
        {
            heroScore += 10000;
        }

        if (archerInfo.usable == false)
        {
            // Do Nothing
        }
        else
        {
            heroScore += 10000;
        }


        // 각 항목에 대한 합을 더해줌
        int maxScore = heroScore + defaultScore + monsterScore;

        return maxScore;
    }

    /// <summary>
    /// Returns 0 outside the General play mode. The thresholds are nested, so each star needs all
    /// lower ones: with 30000, 60000 and 90000, a score of 65000 gives 2 and 95000 gives 3.
    /// </summary>
    public int GetStarCount(double score)
    {
        // 기본적으로 0개
        int retVal = 0;

        // Stage모드일 경우에만 별 계산
        if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
        {
            if (star1Value <= score)
            {
                retVal = 1;

                if (star2Value <= score)
                {
                    retVal = 2;

                    if (star3Value <= score)
                    {
                        retVal = 3;
                    }
                }
            }
        }

        return retVal;
    }
};

//=============================================
// (클래스) StageInitialInfo
// 
// 작성일 : 11월 12일
// 수정일 : 2월 26일
//=============================================
// 스테이지 초기 정보 매니저(에디터 등에서 직접 편집)

public class StageInitialInfo : MonoBehaviour
{
    /// <summary>
    /// Edited in the inspector; the lists below are built from it on Awake.
    /// </summary>
    public StageInfoBundle stageInfoBundle;
    /// <summary>
    /// These lists hold copies of the bundle's entries taken in Awake, so later changes to
    /// stageInfoBundle do not show here.
    /// </summary>
    public List<StageHeroInfo> heroInfoList { get; set; }
    public List<StageMonsterInfo> monsterInfoList { get; set; }
    public List<StageTileInfo> tileInfoList { get; set; }

    void Awake()
    {
        InitList();
    }

    private void Start()
    {
        // Replaces any starMaxValue set in the inspector with the computed maximum.
        stageInfoBundle.starMaxValue = stageInfoBundle.CalculateMaxScore();
    }

    void InitList()
    {
        // Lists are reused when present and cleared first, so calling InitList again does not
        // duplicate entries.
        if (heroInfoList == null)       heroInfoList    = new List<StageHeroInfo>();

        heroInfoList.Clear();

        heroInfoList.Add(stageInfoBundle.warriorInfo);
        heroInfoList.Add(stageInfoBundle.wizardInfo);
        heroInfoList.Add(stageInfoBundle.druidInfo);
        heroInfoList.Add(stageInfoBundle.archerInfo);
        heroInfoList.Add(stageInfoBundle.thiefInfo);

        // The foreach variable is a copy of the struct, but Initialize only calls into the
        // referenced skins, so the shared skin objects still get their effect lists set up.
        foreach (var iter in heroInfoList)
            iter.Initialize();
        // ===============================================
        if (monsterInfoList == null)     monsterInfoList = new List<StageMonsterInfo>();

        monsterInfoList.Clear();

        monsterInfoList.Add(stageInfoBundle.monster1Info);
        monsterInfoList.Add(stageInfoBundle.monster2Info);
        monsterInfoList.Add(stageInfoBundle.monster3Info);
        monsterInfoList.Add(stageInfoBundle.monster4Info);
        monsterInfoList.Add(stageInfoBundle.monster5Info);
        monsterInfoList.Add(stageInfoBundle.monster6Info);

        // 몬스터 초기화
        foreach (var iter in monsterInfoList)
            iter.Initialize();
        // ================================================
        if (tileInfoList == null) tileInfoList = new List<StageTileInfo>();

        tileInfoList.Clear();

        tileInfoList.Add(stageInfoBundle.tile1Info);
        tileInfoList.Add(stageInfoBundle.tile2Info);
        tileInfoList.Add(stageInfoBundle.tile3Info);

        // 타일 초기화
        foreach (var iter in tileInfoList)
            iter.Initailize();
        // ================================================

    }
};
