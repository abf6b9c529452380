/*
 * Init builds the list once. For each AchievementType from 0 up to max that has save data in
 * AchievementManger's container, it clones contentItem_, places it under the challenge or progress
 * list according to the save data's group, and keeps it in itemList_ by type. ChangeContentItem
 * fills one row from GetPopupItemInfo and IsRewardable, and can be called again for that type.
 * Each row's Button calls TouchRewardButton with its own type. The tab methods show one list, hide
 * the other and clear that tab's new mark.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// 업적 팝업: 도전과제(탭1)와 진행과제(탭2)를 AchievementManger의 저장 데이터로 나열한다.
// 항목(contentItem_)의 자식: Title, Message, Count, Reward(텍스트), Button(보상 받기), Complete(모두 받음 표시).
public class PopupAchievement : PopupNormal {

	[SerializeField]
	protected TabButtonController	tabButtonController_;
	[SerializeField]
	protected TextMeshProUGUI		tabButtonText01_;
	[SerializeField]
	protected TextMeshProUGUI		tabButtonText02_;
	[SerializeField]
	protected GameObject			challengeGameObject_;
	[SerializeField]
	protected GameObject			progressGameObject_;
	[SerializeField]
	protected Transform				contentChallengeParent_;
	[SerializeField]
	protected Transform				contentProgressParent_;
	[SerializeField]
	protected GameObject			contentItem_;

	/// <summary>
	/// Add throws on a duplicate key, so Init can fill this only once per popup instance.
	/// </summary>
	private Dictionary<EnumClass.AchievementType, Transform>	itemList_	= new Dictionary<EnumClass.AchievementType, Transform>();

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		if (metadata["tabButtonText01"] != null && tabButtonText01_)
			tabButtonText01_.text = metadata["tabButtonText01"].ToString();
		if (metadata["tabButtonText02"] != null && tabButtonText02_)
			tabButtonText02_.text = metadata["tabButtonText02"].ToString();

		var container = Singleton<AchievementManger>.instance.AchievementSaveDataContainer;
		// Types without save data get no row, and later ChangeContentItem calls for them return at
		// once.
		for (int i = 0; i < (int)EnumClass.AchievementType.max; i++)
		{
			// This is a fresh local on each pass, so each row's click lambda captures its own type
			// rather than the loop counter.
			var type = (EnumClass.AchievementType)i;
			AchievementSaveData sd;
			if (!container.TryGetValue(type.ToString(), out sd))
				continue;

			Transform item = Instantiate(contentItem_).transform;
			// SetParent keeps the world position by default, so scale and local position are reset
			// next to place the row at the parent's origin at its own size.
			item.SetParent(sd.achievementGroup_ == EnumClass.AchievementGroup.challenge ? contentChallengeParent_ : contentProgressParent_);
			item.localScale = Vector3.one;
			item.localPosition = Vector3.zero;
			// Children are found by name; if the item prefab lacks Button, Title, Message, Count,
			// Reward or Complete, Find returns null and these lines throw.
			item.Find("Button").GetComponent<Button>().onClick.AddListener(() => TouchRewardButton(type));
			itemList_.Add(type, item);
			ChangeContentItem(type);
		}

		return true;
	}

	// 항목 표시 갱신 (보상을 받았거나 서버와 맞춘 뒤 AchievementManger가 부른다)
	public void ChangeContentItem(EnumClass.AchievementType achievementType) {
		Transform item;
		if (!itemList_.TryGetValue(achievementType, out item))
			return;

		string title, message;
		int currentCount, completeCount, step, rewardCount, rewardStep;
		bool isComplete, isChallenge;
		Singleton<AchievementManger>.instance.GetPopupItemInfo(achievementType.ToString(), out title, out message, out currentCount, out completeCount, out step, out rewardCount, out isComplete);

		item.Find("Title").GetComponent<TextMeshProUGUI>().text		= title;
		item.Find("Message").GetComponent<TextMeshProUGUI>().text	= message;
		// A current count of 3 toward a target of 10 shows "3/10".
		item.Find("Count").GetComponent<TextMeshProUGUI>().text		= string.Format("{0}/{1}", currentCount, completeCount);
		item.Find("Reward").GetComponent<TextMeshProUGUI>().text	= rewardCount.ToString();
		// The button is enabled only while AchievementManger reports a reward can be taken.
		item.Find("Button").GetComponent<Button>().interactable		= Singleton<AchievementManger>.instance.IsRewardable(achievementType, out rewardStep, out isChallenge);
		item.Find("Complete").gameObject.SetActive(isComplete);
	}

	void TouchRewardButton(EnumClass.AchievementType achievementType) {
		int step;
		bool isChallenge;
		// The check is repeated on touch, and the step it returns is the one passed to
		// TakeRewarded.
		if (!Singleton<AchievementManger>.instance.IsRewardable(achievementType, out step, out isChallenge))
			return;

		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
		Singleton<AchievementManger>.instance.TakeRewarded(achievementType, step);
	}

	public void TouchTabButton01() {
		SelectTab(0, EnumClass.AchievementGroup.challenge);
	}

	public void TouchTabButton02() {
		SelectTab(1, EnumClass.AchievementGroup.progress);
	}

	void SelectTab(int index, EnumClass.AchievementGroup group) {
		// index is the tab button position: 0 for challenge and 1 for progress, matching
		// TouchTabButton01 and TouchTabButton02.
		tabButtonController_.SelectTabButton(index);

		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);

		challengeGameObject_.SetActive(group == EnumClass.AchievementGroup.challenge);
		progressGameObject_.SetActive(group == EnumClass.AchievementGroup.progress);

		// 본 탭의 새 표시는 끈다.
		Singleton<GameManager>.instance.SetNewAchievement(group == EnumClass.AchievementGroup.challenge ? GameManager.EnumAchievementNewIconType.challenge : GameManager.EnumAchievementNewIconType.progress, GameManager.EnumNewIcon.newIconOff);
	}

}
