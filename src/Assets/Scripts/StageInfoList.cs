/*
 * Keeps one instance across scenes: a later copy destroys itself in Awake, so SP stays the first.
 * Lookups scan the list by object name or by bundle stage number and return the first match, or
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

// 모든 스테이지 초기 정보(자식의 StageInitialInfo "StageInfo0001"...)를 들고 씬이 바뀌어도 남는다.
public class StageInfoList : MonoBehaviour
{
	public static StageInfoList SP = null;

	List<StageInitialInfo> stageInfoList_;

	void Awake()
	{
		if (SP != null)
		{
			Destroy(gameObject);
			return;
		}

		SP = this;
		DontDestroyOnLoad(gameObject);
		// Inactive children are included; the list is fixed after Awake.
		stageInfoList_ = new List<StageInitialInfo>(GetComponentsInChildren<StageInitialInfo>(true));
	}

	public StageInitialInfo GetStageInfo(string name)
	{
		return stageInfoList_.Find(info => info.name == name);
	}

	public StageInitialInfo GetStageInfo(int stageNumber)
	{
		return stageInfoList_.Find(info => info.stageInfoBundle.stageNumber == stageNumber);
	}

	public bool isExistInfo(int stageNumber)
	{
		return GetStageInfo(stageNumber) != null;
	}
}
