using System;
using UnityEngine;

// 튜토리얼 한 장면의 설정 (GameTutorial.tutorialSetList)
[Serializable]
public class TutorialSet
{
	public string id;				// "Summon_1" = TutorialKind_순서
	public string keyword;			// 메시지 키워드 (DataManager)
	public int stageNumber;			// 보여줄 스테이지 (0 = 모든 스테이지)
	public GameObject tutorial;		// 자식 "Set"을 위치에 맞춘다
	public Transform ui;			// 튜토리얼 위로 올릴 UI
	public Transform ui2;
	public Transform hilightUi;		// 손 이미지가 가리킬 UI
	public bool useBlackBG;
	public bool useHandImage;
	public bool useHandAnim;
	/// <summary>
	/// Pausing and resuming are separate flags, so one scene can pause, resume, do both or do
	/// neither.
	/// </summary>
	public bool useTimePause;
	public bool useTimeResume;
	public bool useTouchHide;
}
