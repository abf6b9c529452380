using System;

// 업적 하나의 정의: 단계별 목표 횟수, 보상, 제목/설명 키워드
[Serializable]
public class AchievementData
{
	[Serializable]
	public class AchievementInfomation
	{
		public int completeCount_;			// 이 단계의 목표 횟수
		public int rewardCount_;			// 보상 젬
		public string challengeTitle_;		// 제목 키워드
		public string challengeTitleSub_;	// 제목의 {0}에 들어갈 값 (키워드면 번역)
		public string challengeMessage_;
		public string challengeMessageSub_;
	}

	public EnumClass.AchievementType achievementType_;
	public EnumClass.AchievementGroup achievementGroup_;
	public bool isCountReset_;
	public AchievementInfomation[] achievementInfomation_;
}
