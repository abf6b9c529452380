using UnityEngine;

/// <summary>
/// Holder for the game's shared enums. Each value is its declaration position unless set
/// explicitly, so inserting or reordering entries shifts every later value.
/// </summary>
public class EnumClass
{
	/// <summary>
	/// Lists the languages in the same order as EnumLanguageCode. Keep the two aligned; max equals
	/// the count of real entries (15).
	/// </summary>
	public enum EnumLanguage
	{
		english,
		french,
		german,
		spanish,
		italian,
		portuguess,
		turkish,
		russian,
		indonesian,
		arabic,
		chinese,
		japanese,
		korean,
		vietnamese,
		thai,
		max
	}

	public enum EnumLanguageCode
	{
		eng,
		fre,
		ger,
		spa,
		ita,
		por,
		tur,
		rus,
		ind,
		ara,
		chi,
		jap,
		kor,
		vie,
		tha,
		max
	}

	// 이펙트 사운드(숫자는 리소스에 있는 숫자와 연동)
	public enum EffectSound
	{
		/// <summary>
		/// The comment above ties these numbers to resources, so add new sounds at the end only. An
		/// insertion here renumbers every later sound.
		/// </summary>
		None,
		ch_fall,
		ch_buff, // 버프 거는 소리(만드는 중)
		ch_shield, // 보호막 소리(만드는 중)
		ch_summon, // 소환 소리(만드는 중)
		ch_hero_down, // 영웅 다운 소리(만드는 중)
		pc_001_atk, // 전사 공격
		pc_001_skl1_cast,// 전사 스킬1 시전
		pc_001_skl1_ef, // 전사 스킬1 이펙트
		pc_001_skl2_cast,// 전사 스킬2 시전
		pc_001_skl2_ef, // 전사 스킬2 이펙트
		pc_001_skl3_cast,// 전사 스킬3 시전
		pc_001_skl3_ef, // 전사 스킬3 이펙트

		pc_002_atk, // 마법사 공격
		pc_002_skl1_cast, // 마법사 스킬1 시전
		pc_002_skl1_throw,// 마법사 스킬1 던지는 소리(만드는 중)
		pc_002_skl1_ef, // 마법사 스킬1 이펙트
		pc_002_skl2_cast, // 마법사 스킬2 시전
		pc_002_skl2_throw,// 마법사 스킬2 던지는 소리 (만드는 중)
		pc_002_skl2_ef, // 마법사 스킬2 이펙트
		/// <summary>
		/// Skill 4 is declared before skill 3, so values follow this listing, not the skill number.
		/// </summary>
		pc_002_skl4_cast, // 마법사 스킬4 시전
		pc_002_skl4_ef, // 마법사 스킬4 이펙트
		pc_002_skl3_cast, // 마법사 스킬3 시전
		pc_002_skl3_ef, // 마법사 스킬3 이펙트

		pc_003_atk, // 궁수 공격
		pc_003_skl1_cast, // 궁수 스킬1 시전
		pc_003_skl2_cast, // 궁수 스킬2 시전(퍼펑)
		pc_003_skl3_cast, // 궁수 스킬3 시전
		pc_003_skl3_ef, // 궁수 스킬3 이펙트
		pc_003_skl4_cast, // 궁수 스킬4 시전
		pc_003_skl4_ef, // 궁수 스킬4 이펙트

		pc_004_skl1_cast, // 도적 스킬1 시전
		pc_004_skl1_ef, // 도적 스킬1 이펙트
		pc_004_skl2_cast, // 도적 스킬2 시전
		pc_004_skl2_ef, // 도적 스킬2 이펙트
		pc_004_skl3_cast, // 도적 스킬3 시전
		pc_004_skl3_ef, // 도적 스킬3 이펙트

		pc_005_atk, // 드루이드 공격
		pc_005_skl1_cast, // 드루이드 스킬1 시전
		pc_005_skl2_cast, // 드루이드 스킬2 시전
		pc_005_skl2_ef, // 드루이드 스킬2 이펙트
		pc_005_skl3_cast, // 드루이드 스킬3 시전
		pc_005_skl3_ef, // 드루이드 스킬3 이펙트
		transform, // 변신

		ui_button, // 유아이 공통 버튼
		ui_purchase, // 구매 성공
		ui_alert, // 경고창 오픈
		ui_star, // 하트 선물 뜬 후 카운트다운 카운트 다운 및 음약
		stage_win, // 전투 승리 팡파레
		stage_lose, // 전투 패배
		stage_gotExp, // 전투 중 경험치 획득
		stage_lvUp, // 전투 중 영웅 레벨업
		stage_gotItem, // 전투 중 아이템 획득
		stage_timeover, // 도전모드 스테이지 시간 초과
		stage_addTime, // 도전모드 스테이지 시간 추가
		stage_appearance, // 위험 경고음
		stage_gotPotion, // 전투 중 물약 획득
		ui_heart, // 구매 보상 패키지에서 하트를 얻는 연출
		ui_unlock, // 구매 보상 주화랑 나갈때
	}

	// 각각 보유한 영웅 그리고 몬스터 숫자
	public enum HeroWeaponList
	{
		/// <summary>
		/// Entries are not in numeric order: weapon_0009 is 3 and weapon_0007 is 4.
		/// </summary>
		weapon_0001,
		weapon_0003,
		weapon_0005,
		weapon_0009,
		weapon_0007
	}
	
	public enum HeroArmorList
	{
		armor_0001,
		armor_0003,
		armor_0005,
		armor_0009,
		armor_0007
	}

	public enum MonsterList
	{
		mon_0001,
		mon_0002,
		mon_0003,
		mon_0004,
		mon_0005,
		mon_0006,
		mon_0007,
		mon_0008,
		mon_0009,
		mon_0010,
		mon_0011,
		mon_1001,
		mon_1002,
		mon_1003,	
		mon_1004,
		mon_1005,
		mon_1006,
		mon_1007,
		mon_1008,
		mon_1009,
		mon_1010
	}

	public enum PurchaseFunctionRequest
	{
		func_stage_pass,
		func_time_plus,
		func_revive,
		func_heart_1,
		func_heart_2,
		func_heart_3,
		func_heart_4,
		func_heart_5,
		func_heart_6,
		func_heart_7,
		func_half_heart_24,
		func_fever_30m,
		func_fever_1h,
		func_fever_2h,
		/// <summary>
		/// None is last (14), so default(PurchaseFunctionRequest) is func_stage_pass, not None.
		/// </summary>
		None
	}
	
	public enum PurchaseFunctionResult
	{
		time_plus,
		revive,
		heart_fill,
		stage_pass,
		half_heart_24,
		fever_30m,
		fever_1h,
		fever_2h,
		/// <summary>
		/// None is 8; the default value of this enum is time_plus.
		/// </summary>
		None
 	}

    public enum CompensateFunctionReuest
    {
        daily,
        ads
    }
	
	public enum PurchaseGemRequest
	{
		pelronex_devildecides_tier_1,
		pelronex_devildecides_tier_5,
		pelronex_devildecides_tier_20,
		pelronex_devildecides_tier_60,
		pelronex_devildecides_tier_1_bonus,
		pelronex_devildecides_tier_5_bonus,
		pelronex_devildecides_tier_20_bonus,
		pelronex_devildecides_tier_60_bonus,
		/// <summary>
		/// None is 8 and gem_ad comes after it as 9, so "None" is not an upper bound here.
		/// </summary>
		None,
		gem_ad
	}

	public enum ConfirmButtonType
	{
		gem,
		time,
		reivive,
		None
	}

	public enum PurchaseItemRequest
	{
		item_time,
		item_revive,
		item_starter_pkg,
		item_master_pkg,
		item_halloffame_pkg,
		None
	}

	public enum AdsWatchable
	{
		/// <summary>
		/// unknown is 0 and therefore the default before anything is decided.
		/// </summary>
		unknown,
		can,
		cannot
	}

	public enum AchievementGroup
	{
		challenge,
		progress
	}
	
	public enum AchievementType
	{
		warriorKillSlime,
		warriorKillLizard,
		wizardKillLowMagDef,
		wizardSufferMagAtk,
		druidKillMon,
		archerKillMon,
		archerKillLowPhysDef,
		ThiefCritKillMon,
		ThiefAvoidAtk,
		clearWithTimeZero,
		clearWithTime30,
		clearWithFirstBoss,
		clearWithLastBoss,
		clearWithAllHero,
		killFrozenMon,
		killStunMon,
		wizardAppear,
		druidAppear,
		archerAppear,
		thiefAppear,
		askHeart,
		clearStage02,
		clearChapter01,
		clearChapter02,
		clearChapter03,
		clearChapter04,
		clearChapter05,
		clearChapter06,
		clearChapter07,
		clearChapter08,
		clearChapter09,
		clearChapter10,
		tutorialSummon,
		tutorialTimeOut,
		tutorialPosion,
		tutorialEquip,
		tutorialSkill,
		tutorialMissItem,
		tutorialBoss,
		tutorialStageFail,
		tutorialRecoverHP,
		/// <summary>
		/// max equals the number of achievement types (41).
		/// </summary>
		max
	}

	public enum SoundChannel
	{
		System,
		Skill,
		Nomal
	}

	public enum EnumSettingItemType
	{
		inquiry,
		staffRoll,
		openingReplay,
		chapterStartRePlay01,
		chapterEndRePlay01,
		chapterStartRePlay02,
		chapterEndRePlay02,
		chapterStartRePlay03,
		chapterEndRePlay03,
		chapterStartRePlay04,
		chapterEndRePlay04,
		chapterStartRePlay05,
		chapterEndRePlay05,
		chapterStartRePlay06,
		chapterEndRePlay06,
		chapterStartRePlay07,
		chapterEndRePlay07,
		chapterStartRePlay08,
		chapterEndRePlay08,
		chapterStartRePlay09,
		chapterEndRePlay09,
		chapterStartRePlay10,
		endingReplay,
		/// <summary>
		/// max equals the number of setting items (23).
		/// </summary>
		max
	}

	public enum EnumMailType
	{
		heart,
		reward,
		notice
	}

	public enum EnumCutScene
	{
		opening,
		chapterStart01,
		chapterEnd01,
		chapterStart02,
		chapterEnd02,
		chapterStart03,
		chapterEnd03,
		chapterStart04,
		chapterEnd04,
		chapterStart05,
		chapterEnd05,
		chapterStart06,
		chapterEnd06,
		chapterStart07,
		chapterEnd07,
		chapterStart08,
		chapterEnd08,
		chapterStart09,
		chapterEnd09,
		chapterStart10,
		chapterEnd10,
		ending,
		/// <summary>
		/// none is -1, so it falls outside the 0-based cut scene range. default(EnumCutScene) is
		/// opening, not none.
		/// </summary>
		none = -1
	}

	public enum BenefitAdsType
	{
		revive,
		heart,
		gem,
		None
	}

    public enum EnumStoreGemList
    {
        ads,
        gem_tier_1,
        gem_tier_5,
        gem_tier_10,
        gem_tier_20,
        gem_tier_50,
        gem_tier_60,
        /// <summary>
        /// max equals the number of gem entries (7).
        /// </summary>
        max
    }

    public enum EnumStoreItemList
    {
        heartAdd,
        timeAdd,
        revival,
        fixedTerm_24,
        max
    }

    
    public enum EnumStorePackage
    {
        package01,
        package03,
        fever_30m,
        fever_1h,
        max
    }
}
