/*
 * The stage start popup gets its button action in Awake. SetTitle, UpdateDisplay,
 * SetExitButtonNomal and StartBubbleStar fill it with text, the exit button and stars. StartGame
 * checks hearts in general play and opens the heart charging popup if they are short. Otherwise it
 * clears its own action, consumes a heart and starts play.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// 게임 시작 팝업: GameScene에 놓여 있다가 GameSceneUI.OpenGameStartPopup으로 열린다(Init 없이).
// 시작 버튼은 하트를 확인하고 GameSceneUI.StartPlay, 나가기 버튼은 로비로 돌아간다.
public class PopupGameStart : PopupNormal {

	[SerializeField]
	protected TextMeshProUGUI		prossessText_;
	[SerializeField]
	protected TextMeshProUGUI		tipText_;
	[SerializeField]
	protected GameObject			exitButton_;
	[SerializeField]
	protected Image[]				stars_;

	void Awake() {
		// StartGame clears this action once play starts, so further presses do nothing.
		oneButtonAction_ = StartGame;
	}

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		if (metadata["prossessText"] != null && prossessText_ != null)
			prossessText_.text = metadata["prossessText"].ToString();
		if (metadata["tipText"] != null && tipText_ != null)
			tipText_.text = metadata["tipText"].ToString();

		return true;
	}

	public void SetTitle(int stageIndex) {
		title_.text = string.Format("{0} {1}", Singleton<DataManager>.instance.GetVaule("ingame_start_title"), stageIndex);
	}

	public override void UpdateDisplay() {
		oneButtonText_.text	= Singleton<DataManager>.instance.GetVaule("ingame_start_btn1");
		prossessText_.text	= Singleton<DataManager>.instance.GetVaule("ingame_start_label1");
		tipText_.text		= Singleton<DataManager>.instance.GetVaule("ingame_start_label2");
	}

	public void SetExitButtonNomal() {
		exitButton_.SetActive(true);
		exitButtonAction_ = () => GameSceneUI.SP.LoadStageScene();
	}

	void StartGame() {
		// In general play without a fever item, a start needs one heart, or only half a heart with
		// the fixed-term item. For example, 0.6 hearts pass only with that item. Design-test mode
		// skips the check.
		GameManager gm = Singleton<GameManager>.instance;
		// 하트가 모자라면 하트 충전 팝업
		if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General && !gm.IsFeverTimeItem && gm.HeartCount < (gm.IsFixedTermItem ? 0.5f : 1f))
		{
			GameHeartPanel.SP.ShowHeartChargingPopup();
			return;
		}

		// Cleared before anything else so a second press cannot consume another heart.
		oneButtonAction_ = null;
		// 쓰는 하트가 줄어들며 날아간다(GameSceneUI.StartPlayAction이 0.7초 기다린다).
		if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
			GameHeartPanel.SP.ConsumeHeart();
		GameSceneUI.SP.StartPlay(true);
	}

	// 최고 점수의 별을 하나씩 채운다.
	public void StartBubbleStar(int star) {
		// Every star is emptied first, so a reopened popup fills from zero.
		for (int i = 0; i < stars_.Length; i++)
			stars_[i].fillAmount = 0f;
		StartCoroutine(BubbleStar(star));
	}

	IEnumerator BubbleStar(int star) {
		for (int i = 0; i < star && i < stars_.Length; i++)
		{
			// Stars fill 0.25 seconds apart, so three stars take 0.75 seconds; a count above
			// stars_.Length is capped by the loop.
			yield return new WaitForSeconds(0.25f);
			stars_[i].fillAmount = 1f;
			Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_star, 1f, EnumClass.SoundChannel.System);
		}
	}

}
