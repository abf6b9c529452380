/*
 * Each lobby button plays the button sound through TouchButton, then opens its popup through
 * PopupManager. The mail and menu new marks are drawn at Start and again whenever UIManager runs
 * its new-icon updates. The menu subscribes to those updates at Start and unsubscribes when
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

// 로비 메뉴: StageScene에서 UIManager가 UIRoot.MenuRoot 아래에 붙인다. 우편함/메뉴 new 아이콘과 팝업 버튼들(하트 패널은 뷰의 GameHeartPanel).
public class LobbyMenu : MonoBehaviour {
	[SerializeField] private Image mailNewIcon_;
	[SerializeField] private Image menuNewIcon_;

	private void Start() {
		Singleton<UIManager>.instance.AddUpdateNewIcon(UpdateNewIcon);

		UpdateNewIcon();
	}

	private void OnDestroy() {
		// Removal is skipped when no UIManager instance remains during teardown.
		if (Singleton<UIManager>.instance != null) {
			Singleton<UIManager>.instance.RemoveUpdateNewIcon(UpdateNewIcon);
		}
	}

	private void UpdateNewIcon() {
		mailNewIcon_.enabled = Singleton<GameManager>.instance.IsNewMail();
		menuNewIcon_.enabled = Singleton<GameManager>.instance.IsNewMenu();
	}

	private PopupManager TouchButton() {
		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
		return Singleton<PopupManager>.instance;
	}

	public void TouchSettingButton() {
		TouchButton().OpenSetting();
	}

	public void TouchStoreButton() {
		TouchButton().OpenStore();
	}

	public void TouchMailButton() {
		TouchButton().OpenMailbox();
	}

	public void TouchAchievementButton() {
		TouchButton().OpenAchievement();
	}

	public void TouchHeroButton() {
		TouchButton().OpenHeroInformation(true);
	}

	public void TouchMonsterButton() {
		TouchButton().OpenMonsterInformation(true);
	}
}
