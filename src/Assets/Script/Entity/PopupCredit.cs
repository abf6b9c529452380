/*
 * Scrolls the credits upward using unscaled time, so they keep moving while the time scale is
 * zero. Once content_ has risen by its own height, or when the exit button is pressed, the same
 * Finish closes the popup and runs FinishAction.
 */
using System;
using UnityEngine;

// 스태프 롤 팝업: content_를 위로 흘려 보내고, 다 올라가면(또는 건너뛰기) 닫고 FinishAction을 부른다.
public class PopupCredit : PopupNormal {

	[SerializeField]
	protected RectTransform			content_;
	[SerializeField]
	protected float					scrollSpeed_	= 100f;

	private Action					finishAction_;
	private bool					finished_;

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		finishAction_		= metadata["FinishAction"] as Action;
		exitButtonAction_	= Finish;

		return true;
	}

	void Update() {
		if (finished_)
			return;

		content_.anchoredPosition += new Vector2(0f, scrollSpeed_ * Time.unscaledDeltaTime);
		// With scrollSpeed_ 100 and a height of 1500, the credits end after about 15 seconds.
		if (content_.sizeDelta.y <= content_.anchoredPosition.y)
			Finish();
	}

	void Finish() {
		if (finished_)
			return;
		// Set first so that a skip and the end of the scroll arriving together cannot close or
		// call back twice.
		finished_ = true;

		Singleton<PopupManager>.instance.ClosePopup("PopupCredit");
		if (finishAction_ != null)
			finishAction_();
	}

}
