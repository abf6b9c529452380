using System.Collections.Generic;
using UnityEngine;

// 스테이지/영웅 진행 데이터를 보관하고 PlayerPrefs에 JSON으로 저장한다.
public static class DataBank
{
	static readonly string KEY_STAGE_DATAS = "STAGE_DATAS";
	static readonly string KEY_HERO_DATAS = "HERO_DATAS";
	static readonly string KEY_TRIAL_VISIBLE_USER = "TRIAL_VISIBLE_USER";

	public static List<StageData> stageDatas = new List<StageData>();
	public static List<HeroData> heroDatas = new List<HeroData>();

	public static void LoadGameDatas()
	{
		if (PlayerPrefs.HasKey(KEY_STAGE_DATAS))
			stageDatas = JsonManager.JsonDeserialize<List<StageData>>(PlayerPrefs.GetString(KEY_STAGE_DATAS));
		else
		{
			// 저장된 진행이 없는 신규 유저에게만 체험(Trial) 튜토리얼을 보여준다.
			PlayerPrefs.SetInt(KEY_TRIAL_VISIBLE_USER, 1);
			InitializeStageDatas();
		}

		if (PlayerPrefs.HasKey(KEY_HERO_DATAS))
			heroDatas = JsonManager.JsonDeserialize<List<HeroData>>(PlayerPrefs.GetString(KEY_HERO_DATAS));
		else
			InitializeHeroDatas();
	}

	public static void InitializeStageDatas()
	{
		stageDatas = new List<StageData>();
	}

	public static void InitializeHeroDatas()
	{
		heroDatas = new List<HeroData>();
	}

	public static void SaveStageDatas()
	{
		PlayerPrefs.SetString(KEY_STAGE_DATAS, JsonManager.JsonSerialize(stageDatas));
	}

	public static void SaveHeroDatas()
	{
		PlayerPrefs.SetString(KEY_HERO_DATAS, JsonManager.JsonSerialize(heroDatas));
	}

	// index번 스테이지의 기록. 아직 없으면 그 스테이지까지 열어서 만든다.
	public static StageData GetSatageData(int index)
	{
		while (stageDatas.Count <= index)
			stageDatas.Add(new StageData { cIndex = stageDatas.Count });

		return stageDatas[index];
	}

	public static HeroData GetHeroData(Hero.ClassType classType)
	{
		return heroDatas.Find(data => data.classType == classType);
	}

	public static HeroData MakeHeroData(Hero.ClassType classType)
	{
		HeroData heroData = new HeroData { classType = classType };
		heroDatas.Add(heroData);
		return heroData;
	}

	// 열린 스테이지 중 가장 높은 스테이지의 인덱스 (없으면 첫 스테이지 0; 호출하는 쪽은 -1을 모든 스테이지를 한 것으로 읽는다)
	public static int GetPlayHighestStage()
	{
		int index = Mathf.Max(0, stageDatas.Count - 1);
		// 마지막 스테이지 다음이 열려 있으면(동기화가 다음 스테이지를 연다) 모든 스테이지를 한 것
		if (StageInfoList.SP != null && !StageInfoList.SP.isExistInfo(index + 1))
			return -1;
		return index;
	}

	public static bool IsStageClear(int index)
	{
		return index < stageDatas.Count && stageDatas[index].cCleared;
	}

	public static bool IsTrialVisibleUser()
	{
		return PlayerPrefs.GetInt(KEY_TRIAL_VISIBLE_USER) == 1;
	}
}
