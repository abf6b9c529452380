using UnityEngine;

// 경험치에 관한 계산을 담당함.
// 몬스터 사망시 줄 경험치와 스테이지 클리어시 줄 경험치를 계산한다.
public static class ExpCalculator
{
	private static float levelStartExp = 50.0f;
	private static float levelExpRate = 1.10f;

	// 한 스테이지에 지급하는 경험치의 양 (몬스터를 죽였을 때 할당되는 경험치 : 클리어시 할당되는 경험치) = (4 : 6)
	private static double oneMonsterRate = 0;

	// 스테이지 레벨
	private static int stageLevel = 0;

	// 레벨이 오를 때 필요한 경험치
	private static double stageMaxExp = 0;

	// 몬스터당 제공되는 경험치
	private static double stageMaxKillOffer = 0;

	// 클리어 보상으로 제공되는 경험치
	private static double stageMaxClearOffer = 0;

	// 해당 스테이지의 정보로 초기화.
	public static void InitForStageInfo(int monsterValue, int level) {
		// Level is set second so RefreshOfferExp runs with both values, including when value is 0.
		SetStageTotalValueOfMonster(monsterValue);
		SetStageLevel(level);
	}

	// 스테이지 전체 몬스터 수치를 초기화 한다.
	private static void SetStageTotalValueOfMonster(int value){
		if (value == 0) {
			oneMonsterRate = 0;
			return;
		}
		oneMonsterRate = 1.0d/value;
		RefreshOfferExp();
	}

	// 스테이지 레벨 설정.
	private static void SetStageLevel(int level){
		stageLevel = level;
		stageMaxExp = GetMaxExpForNextLevel(stageLevel);
		RefreshOfferExp();
	}

	private static void RefreshOfferExp() {
		// Example: level 3 gives a max of 50 × 1.1² = 60.5. With 10 monsters, kill offer = 60.5 ×
		// 0.4 × 0.1 = 2.42 and clear offer = 36.3.
		stageMaxKillOffer = stageMaxExp * 0.4f * oneMonsterRate;
		stageMaxClearOffer = stageMaxExp * 0.6f;
	}

	// 몬스터를 처치했을 때 얻게되는 경험치
	public static double GetKillExp(int heroLevel, bool isBoss)
	{
		// Each hero level above the stage halves the gain, and each below doubles it. A level 5
		// hero on a level 3 stage gets 2.42 × 0.25 = 0.605.
		double returnValue = stageMaxKillOffer * Mathf.Pow(0.5f, heroLevel - stageLevel);

		if (isBoss)
		{
			returnValue *= 5;
		}

		// The 0.01 keeps every kill worth more than zero.
		return returnValue + 0.01d;
	}

	// 스테이지를 클리어했을 때 얻게되는 경험치.
	public static double GetClearExp(int heroLevel)
	{
		double returnValue = stageMaxClearOffer * Mathf.Pow(0.5f, heroLevel - stageLevel);
		return returnValue + 0.01d;
	}

	// 직업 통일
	public static double GetMaxExpForNextLevel(int level) {
		double maxExp = levelStartExp;
		// 1부터 시작.
		for (int i=1; i<level; i++) {
			maxExp *= levelExpRate;
		}

		return maxExp;
	}
	
}
