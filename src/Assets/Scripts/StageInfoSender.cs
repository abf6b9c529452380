using UnityEngine;

// 고른 스테이지의 정보를 GameScene으로 넘긴다. (씬이 바뀌어도 남는다)
public class StageInfoSender : MonoBehaviour
{
	public static StageInfoSender SP = null;

	StageInfoBundle stageInfoBundle_;

	void Awake()
	{
		SP = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SetStageInfoBundle(StageInfoBundle stageInfoBundle)
	{
		stageInfoBundle_ = new StageInfoBundle(stageInfoBundle);

		// 일반 플레이는 저장된 영웅 성장(레벨, 장비)을 반영한다.
		if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
			stageInfoBundle_.MergeHeroDatas();
	}

	public StageInfoBundle GetStageInfoBundle()
	{
		return stageInfoBundle_;
	}

	public int GetStageNumber()
	{
		return stageInfoBundle_.stageNumber;
	}

	// 같은 스테이지를 처음 상태로 다시 준비한다.
	public void PrepareStageRetry()
	{
		SetStageInfoBundle(StageInfoList.SP.GetStageInfo(GetStageNumber()).stageInfoBundle);
	}
}
