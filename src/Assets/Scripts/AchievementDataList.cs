using System;
using System.Collections.Generic;

// 모든 업적 정의 (AchievementManger의 achievementData_)
[Serializable]
public class AchievementDataList
{
	public List<AchievementData> achievementDataList_ = new List<AchievementData>();
}
