/*
 * Init shows only the sceneRoot_ child named after the cut scene, then shows its first page. Each
 * touch advances one child page and shows it alone. Past the last page, at once if no child has
 * that name, or on skip, Finish closes the popup and runs FinishAction once.
 */
using System;
using UnityEngine;

// 컷씬 팝업: sceneRoot_ 아래 EnumCutScene 이름의 자식을 켜고, 그 자식들을 한 장씩 넘긴다.
// 마지막 장 다음(또는 건너뛰기)에서 팝업을 닫고 FinishAction을 부른다.
public class PopupCutScene : PopupNormal {

	[SerializeField]
	protected Transform				sceneRoot_;

	private int						cutSceneIndex_	= (int)EnumClass.EnumCutScene.none;
	private Action					finishAction_;
	private Transform				scene_;
	/// <summary>
	/// Starts at -1 so the NextPage call at the end of Init shows page 0.
	/// </summary>
	private int						page_			= -1;
	private bool					finished_;

	public int CutSceneIndex {
		get { return cutSceneIndex_; }
	}

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		if (metadata["EnumCutScene"] != null)
			cutSceneIndex_ = (int)(EnumClass.EnumCutScene)metadata["EnumCutScene"];
		finishAction_ = metadata["FinishAction"] as Action;

		scene_ = sceneRoot_.Find(((EnumClass.EnumCutScene)cutSceneIndex_).ToString());
		for (int i = 0; i < sceneRoot_.childCount; i++)
			sceneRoot_.GetChild(i).gameObject.SetActive(sceneRoot_.GetChild(i) == scene_);

		oneButtonAction_	= NextPage;		// 화면 터치
		exitButtonAction_	= Finish;		// 건너뛰기
		NextPage();

		return true;
	}

	void NextPage() {
		page_++;
		// A scene with 3 pages finishes on the fourth call, when page_ reaches 3.
		if (scene_ == null || scene_.childCount <= page_)
		{
			Finish();
			return;
		}

		for (int i = 0; i < scene_.childCount; i++)
			scene_.GetChild(i).gameObject.SetActive(i == page_);
	}

	void Finish() {
		if (finished_)
			return;
		finished_ = true;

		Singleton<PopupManager>.instance.ClosePopup("PopupCutScene");
		if (finishAction_ != null)
			finishAction_();
	}

}
