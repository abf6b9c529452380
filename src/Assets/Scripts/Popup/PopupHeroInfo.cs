/*
 * Shows a popup with a scrollable list of heroes and, for the selected hero, a rotatable 3D model
 * plus stat, skill, weapon and armor tabs. Init reads the lobby flag and starting index from
 * metadata, hides every gauge cell, fills the fixed labels, then builds the list and selects the
 * starting entry. Selecting an entry rebuilds the model, reloads characterInfoSet_, switches back
 * to the stat tab and refills icons and stats. In DesignTest mode outside the lobby, usable heroes
 * take level, stats and equipment from the stage hero list; otherwise data comes from DataBank and
 * CharacterManager. selectItemIndex_ is the shared index into the entry list, the stage hero list
 * and the sprite arrays, and every tab handler relies on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class PopupHeroInfo : PopupNormal
{
    /// <summary>
    /// 캐릭터 회전 컴포넌트.
    /// </summary>
    [SerializeField]
    protected RotateYAxis characterRotate_;
    /// <summary>
    /// 이름 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI name_;
    /// <summary>
    /// 타입 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI type_;
    /// <summary>
    ///캐릭터 배경 황색
    /// </summary>
    [SerializeField]
    protected Image bgYellow_;
    /// <summary>
    ///캐릭터 배경 회색
    /// </summary>
    [SerializeField]
    protected Image bgGray_;
    /// <summary>
    ///탭 버튼 컨트롤러
    /// </summary>
    [SerializeField]
    protected TabButtonController tabButtonController_;
    /// <summary>
    /// 캐릭터 아이콘
    /// </summary>
    [SerializeField]
    protected Image characterIcon_;
    /// <summary>
    /// 스킬 아이콘
    /// </summary>
    [SerializeField]
    protected Image skillIcon_;
    /// <summary>
    /// 무기 아이콘
    /// </summary>
    [SerializeField]
    protected Image weaponIcon_;
    /// <summary>
    /// 방어구 아이콘
    /// </summary>
    [SerializeField]
    protected Image armorIcon_;
    /// <summary>
    /// 스텟 루트
    /// </summary>
    [SerializeField]
    protected GameObject statRoot_;
    /// <summary>
    /// 스킬 루트
    /// </summary>
    [SerializeField]
    protected GameObject skillRoot_;
    /// <summary>
    /// 아이템 루트
    /// </summary>
    [SerializeField]
    protected GameObject itemRoot_;
    /// <summary>
    /// 스텟 타이틀.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI statTitle_;
    /// <summary>
    /// 스텟 스트 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI textStr_;
    /// <summary>
    /// 스텟 아지 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI textAgi_;
    /// <summary>
    /// 스텟 인트 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI textInt_;
    /// <summary>
    /// 스텟 엔듀 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI textEndu_;
    /// <summary>
    /// 스텟 스트 수치
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI strValue_;
    /// <summary>
    /// 스텟 아지 수치
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI agiValue_;
    /// <summary>
    /// 스텟 인트 수치
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI intValue_;
    /// <summary>
    /// 스텟 엔듀 수치
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI enduValue_;
    /// <summary>
    /// 스텟 스트 게이지
    /// </summary>
    [SerializeField]
    protected Image[] strGauge_;
    /// <summary>
    /// 스텟 아지 게이지
    /// </summary>
    [SerializeField]
    protected Image[] agiGauge_;
    /// <summary>
    /// 스텟 인트 게이지
    /// </summary>
    [SerializeField]
    protected Image[] intGauge_;
    /// <summary>
    /// 스텟 엔듀 게이지
    /// </summary>
    [SerializeField]
    protected Image[] enduGauge_;
    /// <summary>
    /// PC 설명 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI pcStory_;
    /// <summary>
    /// 스킬 이름 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI skillName_;
    /// <summary>
    /// 스킬 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI textSkill_;
    /// <summary>
    /// 스킬 효과 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI textSkillEffect_;
    /// <summary>
    /// 스킬 효과 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI skillEffect_;
    /// <summary>
    /// 장비 이름 텍스트.
    /// </summary>
	[SerializeField]
    protected TextMeshProUGUI itemName_;
    /// <summary>
    /// 장비 텍스트.
    /// </summary>
	[SerializeField]
    protected TextMeshProUGUI textItem_;
    /// <summary>
    /// 장비 효과 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI textItemEffect_;
    /// <summary>
    /// 장비 효과 텍스트.
    /// </summary>
	[SerializeField]
    protected TextMeshProUGUI itemEffect_;
    /// <summary>
    /// 장비 스토리 텍스트.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI itemStory_;
    /// <summary>
    /// 캐릭터 스크롤뷰의 컨텐츠 부모.
    /// </summary>
    [SerializeField]
    protected Transform contentParent_;
    /// <summary>
    /// 캐릭터 스크롤뷰의 컨텐츠 프리펩.
    /// </summary>
    [SerializeField]
    protected GameObject contentCharacterItem_;
    /// <summary>
    /// 캐릭터 이미지.
    /// </summary>
    [SerializeField]
    protected Sprite[] characterSrpties_;
    /// <summary>
    /// 캐릭터 이미지.
    /// </summary>
    [SerializeField]
    protected Sprite[] heroIconSrpties_;
    /// <summary>
    /// 스킬 뉴 아이콘.
    /// </summary>
    [SerializeField]
    private Image skillNewIcon_;
    /// <summary>
    /// 무기 뉴 아이콘.
    /// </summary>
    [SerializeField]
    private Image weaponNewIcon_;
    /// <summary>
    /// 방어구 뉴 아이콘.
    /// </summary>
    [SerializeField]
    private Image armorNewIcon_;
    /// <summary>
    /// 캐릭터 모델.
    /// </summary>
    private GameObject model_;
    /// <summary>
    /// 캐릭터 정보.
    /// </summary>
    private CharacterInfoSet characterInfoSet_;
    /// <summary>
    /// 캐릭터 포토를 위한 카메라.
    /// </summary>
    private Camera characterCamera_;
    /// <summary>
    /// 선택된 캐릭터 인덱스.
    /// </summary>
    private int selectIndex_;
    /// <summary>
    /// 획득 상태 텍스트 색상.
    /// </summary>
    private readonly Color nameAppearanceColor_ = new Color(90 / 255.0f, 18 / 255.0f, 18 / 255.0f);
     /// <summary>
    /// 미획득 상태 텍스트 색상.
    /// </summary>
    private readonly Color nameUnAppearanceColor_ = new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f);
    /// <summary>
    /// 획득 상태 스탯 색상.
    /// </summary>
    private readonly Color statAppearanceBlueColor_ = new Color(33 / 255.0f, 122 / 255.0f, 191 / 255.0f);
    /// <summary>
    /// 미획득 상태 스탯 색상.
    /// </summary>
    private readonly Color statAppearanceGrayColor_ = new Color(148 / 255.0f, 148 / 255.0f, 148 / 255.0f);
    /// <summary>
    /// 캐릭터 모델 파일 경로.
    /// </summary>
    private readonly string modelParent_ = "Prefab/Character/Viewer/";
    /// <summary>
    /// 카메라 포지션.
    /// </summary>
    private readonly Vector3 cameraPosition_ = new Vector3(0, 7, -30);
    /// <summary>
    /// 카메라 사이즈.
    /// </summary>
    private readonly float cameraSize_ = 7;
    /// <summary>
    /// 캐릭터 정보 항목 리스트.
    /// </summary>
    private List<CharacterInfoItem> characterInfoItemList_ = new List<CharacterInfoItem>();
    /// <summary>
    /// 선택된 인포 인덱스.
    /// </summary>
    private int selectItemIndex_ = -1;
    /// <summary>
    /// 로비 여부.
    /// </summary>
    private bool isLobby_ = true;

    /// <summary>
    /// 초기 처리.
    /// </summary>
    private void Awake()
    {
        // GameObject.Find only finds active objects, so if no active "CharacterCamera" exists,
        // GetComponent is called on null and throws. The camera is placed at (0, 7, -30) and given
        // size 7 so that it frames the model spawned at the origin.
        characterCamera_ = GameObject.Find("CharacterCamera").GetComponent<Camera>();
        characterCamera_.enabled = true;
        characterCamera_.transform.position = cameraPosition_;
        characterCamera_.orthographicSize = cameraSize_;
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public override bool Init(Metadata metadata)
    {
        // If the base popup refuses the metadata, nothing is read or built and the caller gets
        // false.
        if (!base.Init(metadata))
        {
            return false;
        }

        // If the indexer yields null, Convert returns false and 0, so the popup acts as outside
        // the lobby and starts on entry 0. selectIndex must be a valid position in the list that
        // AddItem builds, or the first SelectItem call throws.
        isLobby_ = Convert.ToBoolean(metadata["isLobby"]);
        selectIndex_ = Convert.ToInt32(metadata["selectIndex"]);

        // The order matters: AddItem ends in SelectItem, which reads isLobby_ and selectIndex_, so
        // both must be set before it runs.
        InitGauge();
        SetText();
        AddItem();

        return true;
    }

    /// <summary>
    /// 파괴시 처리.
    /// </summary>
    private void OnDestroy()
    {
        // The model is instantiated without a parent, so it is not destroyed with the popup and
        // must be removed here. The camera that Awake enabled is switched off again.
        if (model_ != null)
        {
            Destroy(model_);
        }

        if (characterCamera_ != null)
        {
            characterCamera_.enabled = false;
        }
    }

    /// <summary>
    /// 게이지를 초기화한다.
    /// </summary>
    private void InitGauge()
    {
        // The loop bound is strGauge_.Length but all four arrays are indexed, so the agi, int and
        // endu gauges need at least as many cells as str.
        for (int i = 0; i < strGauge_.Length; i++)
        {
            strGauge_[i].enabled = false;
            agiGauge_[i].enabled = false;
            intGauge_[i].enabled = false;
            enduGauge_[i].enabled = false;
        }
    }

    /// <summary>
    /// 스탯 텍스트에 텍스트를 설정한다.
    /// </summary>
    private void SetText()
    {
        // Each label is null-checked, so a prefab without one of these texts still initializes.
        // The keys are looked up through DataManager.GetVaule.
        if (statTitle_ != null)
        {
            statTitle_.text = Singleton<DataManager>.instance.GetVaule("label1");
        }

        if (textStr_ != null)
        {
            textStr_.text = Singleton<DataManager>.instance.GetVaule("label2");
        }

        if (textAgi_ != null)
        {
            textAgi_.text = Singleton<DataManager>.instance.GetVaule("label3");
        }

        if (textInt_ != null)
        {
            textInt_.text = Singleton<DataManager>.instance.GetVaule("label4");
        }

        if (textEndu_ != null)
        {
            textEndu_.text = Singleton<DataManager>.instance.GetVaule("label5");
        }

        if (textSkill_ != null)
        {
            textSkill_.text = Singleton<DataManager>.instance.GetVaule("label6");
        }

        if (textSkillEffect_ != null)
        {
            textSkillEffect_.text = Singleton<DataManager>.instance.GetVaule("skill_effect");
        }

        if (textItemEffect_ != null)
        {
            textItemEffect_.text = Singleton<DataManager>.instance.GetVaule("equip_effect");
        }
    }

    /// <summary>
    /// 아이템을 추가한다.
    /// </summary>
    private void AddItem()
    {
        // In DesignTest outside the lobby, one entry is made per stage hero and acquisition comes
        // from its usable flag. In every other case, one entry is made per character sprite and
        // acquisition comes from CharacterManager.IsHeroAppearance. Both branches index
        // characterSrpties_ by i, so it must be at least as long as the stage hero list.
        if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_)
        {
            List<StageHeroInfo> heroInfoList = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList();

            for (int i = 0; i < heroInfoList.Count; i++)
            {
                // SetParent keeps the world transform by default, so scale and position are reset
                // afterwards to sit the entry cleanly inside the scroll content.
                Transform characterInfoItem = Instantiate(contentCharacterItem_).transform;
                characterInfoItem.SetParent(contentParent_);
                characterInfoItem.localScale = Vector3.one;
                characterInfoItem.localPosition = Vector3.zero;

                CharacterInfoItem item = characterInfoItem.GetComponent<CharacterInfoItem>();
                item.CharacterType = CharacterInfoItem.EnumCharacterType.hero;
                // Entries are added in index order, so an entry's list position equals its Index.
                // SelectItem relies on this when it uses that position as the hero index.
                item.Index = i;
                item.UpdateNewIcon();
                item.IsAppearance = heroInfoList[i].usable;
                // The entry reports taps back through SelectItem, so every later selection goes
                // through the same path as the first one.
                item.SelectAction = SelectItem;
                item.IconSprite = characterSrpties_[i];
                // Every entry starts deselected. The SelectItem call after the loop highlights
                // exactly one of them.
                item.SetSelected(false, false);

                characterInfoItemList_.Add(item);
            }

            // Passing true marks this as the initial selection, which SelectItem forwards to the
            // entry's SetSelected.
            SelectItem(characterInfoItemList_[selectIndex_], true);

            // Returning here keeps the standard branch below from adding a second set of entries.
            return;
        }

        for (int i = 0; i < characterSrpties_.Length; i++)
        {
            Transform characterInfoItem = Instantiate(contentCharacterItem_).transform;
            characterInfoItem.SetParent(contentParent_);
            characterInfoItem.localScale = Vector3.one;
            characterInfoItem.localPosition = Vector3.zero;

            CharacterInfoItem item = characterInfoItem.GetComponent<CharacterInfoItem>();
            item.CharacterType = CharacterInfoItem.EnumCharacterType.hero;
            item.Index = i;
            item.UpdateNewIcon();
            item.IsAppearance = CharacterManager.IsHeroAppearance(i);
            item.SelectAction = SelectItem;
            item.IconSprite = characterSrpties_[i];
            item.SetSelected(false, false);

            characterInfoItemList_.Add(item);
        }

        SelectItem(characterInfoItemList_[selectIndex_], true);
    }

    /// <summary>
    /// 아이템을 선택한다.
    /// </summary>
    /// <param name="item">선택 항목.</param>
    private void SelectItem(CharacterInfoItem item, bool isFirstSelected = false)
    {
        // -1 means nothing is selected yet, so the first call has no previous entry to clear.
        if (selectItemIndex_ != -1)
        {
            characterInfoItemList_[selectItemIndex_].SetSelected(false, false);
        }

        item.SetSelected(true, isFirstSelected);
        // The entry is found by reference, so the result is its list position, which is also the
        // hero index used below.
        selectItemIndex_ = characterInfoItemList_.FindIndex((param) => { return param == item; });
        // Defaults come from enum member names. For example, index 2 gives the name of the member
        // whose value is 2, or the text "2" if no member has that value. These defaults are kept
        // only when the override below does not replace them.
        string modelName = ((EnumClass.HeroArmorList)selectItemIndex_).ToString();
        string weaponName = ((EnumClass.HeroWeaponList)selectItemIndex_).ToString();

        // Equipment keywords from the stage hero are used only for usable heroes in DesignTest
        // outside the lobby. An unusable hero in that mode falls through to the DataBank lookup,
        // which treats the index as a Hero.ClassType.
        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_ && item.IsAppearance)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];
            if (hero.cAromorInfo != null)
            {
                modelName = hero.cAromorInfo.keyword;
            }
            if (hero.cWeaponInfo != null)
            {
                weaponName = hero.cWeaponInfo.keyword;
            }
        }
        else
        {
            HeroData data = DataBank.GetHeroData((Hero.ClassType)selectItemIndex_);
            if (data != null)
            {
                modelName = data.cArmor;
                weaponName = data.cWeapon;
            }
        }
        
        // Only one model exists at a time, so the previous one is destroyed before its replacement
        // is created.
        if (model_ != null)
        {
            Destroy(model_);
        }

        // The prefab path is "Prefab/Character/Viewer/" followed by the armor name. Resources.Load
        // returns null for a missing prefab, and Instantiate then throws.
        model_ = Instantiate(Resources.Load<GameObject>(modelParent_ + modelName));
        model_.transform.localPosition = Vector3.zero;
        model_.transform.localScale = Vector3.one;

        // The rotator is pointed at the new model's transform, so rotation input moves the hero
        // that is currently shown.
        characterRotate_.monTransform_ = model_.transform;

        // The weapon prefab is loaded and attached only when the model has a WeaponSlot. Without a
        // WeaponSlot, no weapon is created at all.
        WeaponSlot weaponSlot = model_.GetComponent<WeaponSlot>();
        if (weaponSlot != null)
        {
            weaponSlot.SetWeapon(Instantiate(Resources.Load<GameObject>(modelParent_ + weaponName)));
        }

        // Unacquired heroes are drawn as black silhouettes by setting "_Color" on each shared
        // material slot of every renderer in the model.
        if (!item.IsAppearance)
        {
            Renderer[] renderers = model_.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < renderers.Length; i++)
            {
                for (int j = 0; j < renderers[i].materials.Length; j++)
                {
                    renderers[i].sharedMaterials[j].SetColor("_Color", Color.black);
                }
            }
        }

        // characterInfoSet_ must be refreshed before SetIcon, SetStatInfo and the tab handlers
        // read it. The stat tab is opened with true, so changing selection never plays the tab
        // sound.
        characterInfoSet_ = CharacterManager.GetHeroInfoSet(selectItemIndex_);
        TouchTabButton01(true);
        SetIcon(item.IsAppearance);
        SetStatInfo(item.IsAppearance);
    }

    /// <summary>
    ///  아이콘을 설정한다.
    /// </summary>
    /// <param name="isAppearance">획득 여부.</param>
    private void SetIcon(bool isAppearance)
    {
        // heroIconSrpties_ needs a sprite for every list position. A black tint hides an
        // unacquired hero, and white shows the sprite unchanged.
        characterIcon_.sprite = heroIconSrpties_[selectItemIndex_];

        if (!isAppearance)
        {
            characterIcon_.color = Color.black;

        }
        else
        {
            characterIcon_.color = Color.white;
        }

        CharacterInfoSet info = characterInfoSet_;
        // All three icons start hidden and are shown only where data exists. The "new" badges come
        // from GameManager per hero and type, whether or not the hero is acquired.
        skillIcon_.enabled = false;
        weaponIcon_.enabled = false;
        armorIcon_.enabled = false;
        skillNewIcon_.enabled = Singleton<GameManager>.instance.IsNewHero(selectItemIndex_, GameManager.EnumHeroNewIconType.skill);
        weaponNewIcon_.enabled = Singleton<GameManager>.instance.IsNewHero(selectItemIndex_, GameManager.EnumHeroNewIconType.weapon);
        armorNewIcon_.enabled = Singleton<GameManager>.instance.IsNewHero(selectItemIndex_, GameManager.EnumHeroNewIconType.armor);

        // In this mode, whether each icon shows depends only on the stage hero having that info
        // object. The icon sprites themselves are assigned later in SetStatInfo.
        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_ && isAppearance)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            if(hero.cSkillInfo != null)
            {
                skillIcon_.enabled = true;
            }
            if (hero.cWeaponInfo != null)
            {
                weaponIcon_.enabled = true;
            }
            if (hero.cAromorInfo != null)
            {
                armorIcon_.enabled = true;
            }

            return;
        }

        // In the standard path, an icon shows only when its name in the info set is non-empty.
        if (!string.IsNullOrEmpty(info.skillName))
        {
            skillIcon_.enabled = true;
        }

        if (!string.IsNullOrEmpty(info.weaponName))
        {
            weaponIcon_.enabled = true;
        }

        if (!string.IsNullOrEmpty(info.armorName))
        {
            armorIcon_.enabled = true;
        }
    }

    /// <summary>
    /// 스텟 정보를 설정한다.
    /// </summary>
    private void SetStatInfo(bool isAppearance)
    {
        CharacterInfoSet info = characterInfoSet_;

        // Name and story still come from the info set. Level and stat values come from the stage
        // hero, and gauges use the info set's factors. Dex feeds the agi row and Vit feeds the
        // endu row.
        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_ && isAppearance)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            name_.text = info.charName;
            bgGray_.enabled = false;
            bgYellow_.enabled = true;
            name_.color = nameAppearanceColor_;
            type_.text = string.Format("{0}.{1}", Singleton<DataManager>.instance.GetVaule("character_level"), hero.level);
            pcStory_.text = info.charStory;

            // The cast truncates toward zero, so a factor result of 12.7 shows as 12.
            int strValue = (int)hero.cHeroInfo.stetFactor.getStr(hero.level);
            strValue_.text = strValue.ToString();
            strValue_.color = statAppearanceBlueColor_;
            
            int intValue = (int)hero.cHeroInfo.stetFactor.getInt(hero.level);
            intValue_.text = intValue.ToString();
            intValue_.color = statAppearanceBlueColor_;

            int agiValue = (int)hero.cHeroInfo.stetFactor.getDex(hero.level);
            agiValue_.text = agiValue.ToString();
            agiValue_.color = statAppearanceBlueColor_;

            int enduValue = (int)hero.cHeroInfo.stetFactor.getVit(hero.level);
            enduValue_.text = enduValue.ToString();
            enduValue_.color = statAppearanceBlueColor_;

            // A sprite is replaced only when its info exists. A missing one keeps an older sprite,
            // but SetIcon has already hidden that icon.
            if(hero.cSkillInfo != null)
            {
                skillIcon_.sprite = hero.cSkillInfo.profileSprite;
            }
            if (hero.cWeaponInfo != null)
            {
                weaponIcon_.sprite = hero.cWeaponInfo.profileSprite;
            }
            if (hero.cAromorInfo != null)
            {
                armorIcon_.sprite = hero.cAromorInfo.profileSprite;
            }

            SetGauge(strGauge_, info.stetFactorStr);
            SetGauge(agiGauge_, info.stetFactorDex);
            SetGauge(intGauge_, info.stetFactorInt);
            SetGauge(enduGauge_, info.stetFactorVit);

            return;
        }

        // The standard acquired view takes every value, including the level, from the info set.
        if (isAppearance)
        {
            bgGray_.enabled = false;
            bgYellow_.enabled = true;
            name_.text = info.charName;
            name_.color = nameAppearanceColor_;
            type_.text = string.Format("{0}.{1}", Singleton<DataManager>.instance.GetVaule("character_level"), info.level);
            pcStory_.text = info.charStory;

            strValue_.text = info.stetStr.ToString();
            strValue_.color = statAppearanceBlueColor_;
            intValue_.text = info.stetInt.ToString();
            intValue_.color = statAppearanceBlueColor_;
            agiValue_.text = info.stetDex.ToString();
            agiValue_.color = statAppearanceBlueColor_;
            enduValue_.text = info.stetVit.ToString();
            enduValue_.color = statAppearanceBlueColor_;

            skillIcon_.sprite = info.skillSprite;
            weaponIcon_.sprite = info.weaponSprite;
            armorIcon_.sprite = info.armorSprite;
            SetGauge(strGauge_, info.stetFactorStr);
            SetGauge(agiGauge_, info.stetFactorDex);
            SetGauge(intGauge_, info.stetFactorInt);
            SetGauge(enduGauge_, info.stetFactorVit);
        }
        else
        {
            // Unacquired heroes show "???" placeholders, the gray background, a white name, gray
            // stat values and fully empty gauges.
            bgGray_.enabled = true;
            bgYellow_.enabled = false;
            name_.text = "???";
            name_.color = nameUnAppearanceColor_;
            type_.text = "???";
            pcStory_.text = "???";
            
            strValue_.text = "???";
            strValue_.color = statAppearanceGrayColor_;
            intValue_.text = "???";
            intValue_.color = statAppearanceGrayColor_;
            agiValue_.text = "???";
            agiValue_.color = statAppearanceGrayColor_;
            enduValue_.text = "???";
            enduValue_.color = statAppearanceGrayColor_;

            SetGauge(strGauge_, 0);
            SetGauge(agiGauge_, 0);
            SetGauge(intGauge_, 0);
            SetGauge(enduGauge_, 0);
        }
    }

    /// <summary>
    /// 게이지 값 설정.
    /// </summary>
    /// <param name="gauge">게이지.</param>
    /// <param name="value">값.</param>
    private void SetGauge(Image[] gauge, int value)
    {
        // The first `value` cells are lit and the rest are hidden. With 5 cells, a value of 3
        // lights cells 0 to 2 and hides 3 and 4. A value of 0 or less hides all cells, and a value
        // above the length lights all of them.
        for (int i = 0; i < gauge.Length; i++)
        {
            if (i < value)
            {
                gauge[i].enabled = true;
            }
            else
            {
                gauge[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// 스킬 정보를 설정한다.
    /// </summary>
    private void SetSkillInfo()
    {
        // This is only reached through TouchTabButton02, which has already returned when
        // cSkillInfo is null, so the keyword access below depends on that check. For an unusable
        // hero the previous skill text is left as it was.
        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            if (!hero.usable)
            {
                return;
            }

            skillName_.text = Singleton<DataManager>.instance.GetVaule("name_" + hero.cSkillInfo.keyword);
            skillEffect_.text = CharacterManager.MakeSkillEffect(hero.cSkillInfo);

            return;
        }

        // The standard path copies the precomputed skill name and effect from the info set.
        skillName_.text = characterInfoSet_.skillName;
        skillEffect_.text = characterInfoSet_.skillEffect; 
    }

    /// <summary>
    /// 무기 정보를 설정한다.
    /// </summary>
    private void SetWeaponInfo()
    {
        // Weapon and armor share itemRoot_, so the header label is switched here: "ingame_label2"
        // for weapons and "ingame_label3" for armor.
        if (textItem_ != null)
        {
            textItem_.text = Singleton<DataManager>.instance.GetVaule("ingame_label2");
        }

        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            if (!hero.usable)
            {
                return;
            }

            // Name and story are localized through the "name_" and "story_" key prefixes plus the
            // weapon keyword. The effect text is built by CharacterManager.MakeEquipEffect.
            itemName_.text = Singleton<DataManager>.instance.GetVaule("name_" + hero.cWeaponInfo.keyword);
            itemEffect_.text = CharacterManager.MakeEquipEffect(hero.cWeaponInfo);
            itemStory_.text = Singleton<DataManager>.instance.GetVaule("story_" + hero.cWeaponInfo.keyword);
            return;
        }

        // The standard path copies the precomputed weapon texts from the info set.
        itemName_.text = characterInfoSet_.weaponName;
        itemEffect_.text = characterInfoSet_.weaponEffect;
        itemStory_.text = characterInfoSet_.weaponStory; 
    }

    /// <summary>
    /// 방어구 정보를 설정한다.
    /// </summary>
    private void SetArmorInfo()
    {
        if (textItem_ != null)
        {
            textItem_.text = Singleton<DataManager>.instance.GetVaule("ingame_label3");
        }

        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            if (!hero.usable)
            {
                return;
            }

            // This is the same lookup as for weapons, keyed by the armor keyword. TouchTabButton04
            // has already ruled out a null cAromorInfo.
            itemName_.text = Singleton<DataManager>.instance.GetVaule("name_" + hero.cAromorInfo.keyword);
            itemEffect_.text = CharacterManager.MakeEquipEffect(hero.cAromorInfo);
            itemStory_.text = Singleton<DataManager>.instance.GetVaule("story_" + hero.cAromorInfo.keyword);

            return;
        }

        itemName_.text = characterInfoSet_.armorName;
        itemEffect_.text = characterInfoSet_.armorEffect;
        itemStory_.text = characterInfoSet_.armorStory;
    }

    /// <summary>
    /// 스텟 탭 버튼을 터치한다.
    /// </summary>
    public void TouchTabButton01(bool isFirstSelected = false)
    {
        // Calls with true, such as the one from SelectItem, switch to the stat tab silently. Index
        // 0 is the stat tab.
        if (!isFirstSelected)
        {
            Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        }

        tabButtonController_.SelectTabButtonForPCInfo(0);

        statRoot_.SetActive(true);
        skillRoot_.SetActive(false);
        itemRoot_.SetActive(false);
    }

    /// <summary>
    /// 스킬 탭 버튼을 터치한다.
    /// </summary>
    public void TouchTabButton02()
    {
        // Opening the tab clears the skill "new" badge in GameManager, in this popup and on the
        // list entry. This happens even when the gate below then keeps the tab closed.
        if (skillNewIcon_.enabled)
        {
            Singleton<GameManager>.instance.SetNewHero(selectItemIndex_, GameManager.EnumHeroNewIconType.skill, GameManager.EnumNewIcon.newIconOff);
            skillNewIcon_.enabled = false;
            characterInfoItemList_[selectItemIndex_].UpdateNewIcon();
        }

        // The tab opens only for a usable hero with skill info (DesignTest outside the lobby) or a
        // non-empty skill name. Otherwise the current tab stays and no sound plays.
        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            if (!hero.usable)
            {
                return;
            }

            if(hero.cSkillInfo == null)
            {
                return;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(characterInfoSet_.skillName))
            {
                return;
            }
        }

        // The sound plays only after the gate has passed. Index 1 is the skill tab.
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        tabButtonController_.SelectTabButtonForPCInfo(1);

        // The skill texts are filled before the skill root is shown.
        SetSkillInfo();

        statRoot_.SetActive(false);
        skillRoot_.SetActive(true);
        itemRoot_.SetActive(false);
    }

    /// <summary>
    /// 무기 탭 버튼을 터치한다.
    /// </summary>
    public void TouchTabButton03()
    {
        // The weapon badge is cleared the same way as the skill badge, before the gate is checked.
        if (weaponNewIcon_.enabled)
        {
            Singleton<GameManager>.instance.SetNewHero(selectItemIndex_, GameManager.EnumHeroNewIconType.weapon, GameManager.EnumNewIcon.newIconOff);
            weaponNewIcon_.enabled = false;
            characterInfoItemList_[selectItemIndex_].UpdateNewIcon();
        }

        // The weapon tab opens only for a usable hero with weapon info, or a non-empty weapon name
        // in the standard path.
        if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            if (!hero.usable)
            {
                return;
            }

            if(hero.cWeaponInfo == null)
            {
                return;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(characterInfoSet_.weaponName))
            {
                return;
            }
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        // Index 2 is the weapon tab. It shares itemRoot_ with armor, so SetWeaponInfo overwrites
        // whatever armor texts were there.
        tabButtonController_.SelectTabButtonForPCInfo(2);

        SetWeaponInfo();

        statRoot_.SetActive(false);
        skillRoot_.SetActive(false);
        itemRoot_.SetActive(true);
    }

    /// <summary>
    /// 방어구 탭 버튼을 터치한다.
    /// </summary>
    public void TouchTabButton04()
    {
        // The armor badge is cleared the same way, before the gate is checked.
        if (armorNewIcon_.enabled)
        {
            Singleton<GameManager>.instance.SetNewHero(selectItemIndex_, GameManager.EnumHeroNewIconType.armor, GameManager.EnumNewIcon.newIconOff);
            armorNewIcon_.enabled = false;
            characterInfoItemList_[selectItemIndex_].UpdateNewIcon();
        }

        // The armor tab opens only for a usable hero with armor info, or a non-empty armor name in
        // the standard path.
        if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.DesignTest && !isLobby_)
        {
            StageHeroInfo hero = StageInfoSender.SP.GetStageInfoBundle().GetStageHeroInfoList()[selectItemIndex_];

            if (!hero.usable)
            {
                return;
            }

            if(hero.cAromorInfo == null)
            {
                return;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(characterInfoSet_.armorName))
            {
                return;
            }
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        // Index 3 is the armor tab. It refills the shared itemRoot_ through SetArmorInfo.
        tabButtonController_.SelectTabButtonForPCInfo(3);

        SetArmorInfo();

        statRoot_.SetActive(false);
        skillRoot_.SetActive(false);
        itemRoot_.SetActive(true);
    }
}
