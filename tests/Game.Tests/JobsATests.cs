// J2 language, J3 settings, J4 sound, J5 popup stack and back key, J14 exit check in game, J24 review prompt.
// J14 and J24 play in the game's GameScene.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobsATests
{
	static GameManager Game { get { return Singleton<GameManager>.instance; } }
	static PopupManager Popups { get { return Singleton<PopupManager>.instance; } }
	/// <summary>
	/// The popup opened last, the one the back key and clicks act on.
	/// </summary>
	static GameObject Top { get { return Popups.LastPopup; } }

	static void Frames(int n = 1) { for (int i = 0; i < n; i++) Headless.Frame(1 / 30f); }
	/// <summary>
	/// The key is handled only on the frame that follows.
	/// </summary>
	static void Back() { Headless.PressKey(KeyCode.Escape); Frames(); }
	static void Click(GameObject popup, string path) { TestGame.Click(popup.transform, "Popup/" + path); }
	static string Text(GameObject popup, string path) { return TestGame.Text(popup.transform, "Popup/" + path); }

	static void GoTo(string scene)
	{
		Game.ChangeScene(scene);
		// Waits both for the scene and for its fade to end; 300 frames are 10 s.
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == scene && Singleton<UIManager>.instance.FadeType == UIManager.EnumFadeType.none, 300));
	}

	// J2: choosing Korean in the settings asks first, then restarts at the title with every label in Korean
	[Fact]
	public void ChosenLanguageRestartsTheGameInThatLanguage()
	{
		TestGame.Boot();
		TestGame.ToLobby();
		var korean = LobbyMenuTests.Open("Menu/SettingButton").GetComponentsInChildren<SettingLanguageItem>().Single(i => i.LanguageType == EnumClass.EnumLanguage.korean);
		korean.GetComponent<Toggle>().OnPointerClick(null);
		// The toggle stays off until the player confirms in the popup.
		Assert.False(korean.GetComponent<Toggle>().isOn);
		Assert.Equal("Change the language? The game will restart.", Text(Top, "Message"));
		Click(Top, "RightButton");
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "Title", 300));
		Assert.Equal("korean", PlayerPrefs.GetString("LANGUAGE"));
		// After the restart the title goes on to StageScene by itself.
		TestGame.Wait(() => Application.loadedLevelName == "StageScene");

		var setting = LobbyMenuTests.Open("Menu/SettingButton");
		// One frame for the labels to take the new language.
		Frames();
		Assert.Equal("설정", Text(setting, "Title"));
		Assert.Equal("NotoSansCJK", setting.transform.Find("Popup/Setting/LanguageText").GetComponent<TextMeshProUGUI>().font.name);
	}

	// J3: the settings popup turns effects and music off and on, links then unlinks Facebook after a confirm, mails an inquiry
	[Fact]
	public void SettingsSwitchSoundMusicAndFacebook()
	{
		TestGame.Boot();
		TestGame.ToLobby();
		var bgm = Singleton<SoundManager>.instance.GetComponent<AudioSource>();
		var setting = LobbyMenuTests.Open("Menu/SettingButton");
		Click(setting, "Setting/SFXButton");
		// The settings are kept as the strings "True" and "False".
		Assert.Equal("False", PlayerPrefs.GetString("SFX"));
		Assert.Equal("sound_off", setting.transform.Find("Popup/Setting/SFXButton").GetComponent<Image>().sprite.name);
		Click(setting, "Setting/BGMButton");
		Assert.Equal("False", PlayerPrefs.GetString("BGM"));
		Assert.False(bgm.isPlaying);
		Click(setting, "Setting/BGMButton");
		Assert.True(bgm.isPlaying);
		Assert.Equal("bgm_lobby", bgm.clip.name);

		Facebook.Unity.FacebookAccount.User = ("fb1", "Devil");
		Click(setting, "Setting/FacebookButton");
		Assert.True(Headless.RunUntil(() => Text(setting, "Setting/FacebookButton/Text") == "Log out", 300));
		Click(setting, "Setting/FacebookButton");
		// The second press asks for confirmation before unlinking.
		Assert.Equal("Log out", Text(Top, "OneButton/NoneText"));
		Click(Top, "OneButton");
		// unlinked in the lobby, the game takes the server's progress back and opens the lobby again
		Assert.True(Headless.RunUntil(() => setting == null && Popups.PopupCount == 0 && Application.loadedLevelName == "StageScene", 300));
		TestGame.Wait(() => GameObject.Find("LobbyMenu") != null);
		setting = LobbyMenuTests.Open("Menu/SettingButton");
		Assert.Equal("Connect Facebook", Text(setting, "Setting/FacebookButton/Text"));

		Click(setting, "Tab2");
		Click(setting, "Information/Content/SettingItem(Clone)/Button");
		Assert.StartsWith("mailto:support@game-studio.example?subject=Contact%20us&body=", Headless.OpenedUrls.Single());
	}

	// J4: each scene starts its music (none at the title); effects play only while the effect setting is on
	[Fact]
	public void ScenesPlayTheirMusicAndEffectsFollowTheSetting()
	{
		TestGame.Boot();
		var bgm = Singleton<SoundManager>.instance.GetComponent<AudioSource>();
		TestGame.ToLobby(2);
		Assert.Equal("bgm_lobby", bgm.clip.name);
		TestGame.ToStage(2);
		TestGame.Wait(() => bgm.isPlaying && bgm.clip.name == "bgm_ingame");
		Assert.True(Headless.RunUntil(() => bgm.volume == 1f, 60));
		Game.ChangeScene("Title");
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "Title", 300));
		Assert.False(bgm.isPlaying);

		int played = AudioSource.OneShots.Count;
		// The first click plays with effects on, and its sound is checked.
		Click(Popups.OpenYesOrNo(() => { }, null, "q"), "RightButton");
		Assert.Equal("ui_button", AudioSource.OneShots.Last().name);
		Game.IsSFX = false;
		Click(Top, "RightButton");
		// Only the first click's sound was added; the click after IsSFX was cleared played none.
		Assert.Equal(played + 1, AudioSource.OneShots.Count);
	}

	// J5: back key on the lobby works the top popup (exit, then left, then one button, else close), with nothing open it asks to quit
	[Fact]
	public void BackKeyWorksTheTopPopupThenAsksToQuit()
	{
		TestGame.Boot();
		GoTo("StageScene");
		bool confirmed = false;
		// The message's confirm closes its own popup.
		Popups.OpenMessage("m", () => { confirmed = true; Popups.CloseLastPopup(); });
		Popups.OpenYesOrNo(() => { }, null, "q");
		Assert.Equal("Cancel", Text(Top, "LeftButton/Text"));
		// The first back press cancels the yes/no popup on top, and the second confirms the
		// message below it.
		Back();
		Assert.Equal("PopupMessage", Top.name);
		Back();
		Assert.True(confirmed);
		Assert.Equal(0, Popups.PopupCount);
		// Frames for the closed popups' objects to leave the popup root.
		Frames(10);
		Assert.Empty(Popups.PopupRoot.Cast<Transform>());

		Back();
		Assert.Equal("PopupMiddleConfirm", Top.name);
		Assert.Equal("Do you want to quit the game?", Text(Top, "Message"));
		Click(Top, "OneButton");
		Assert.True(Headless.QuitRequested);
	}

	// J5: a gem confirm shows the price in red only while the gems are short, and checks again when the gems change
	[Fact]
	public void GemConfirmShowsThePriceRedOnlyWhileGemsAreShort()
	{
		TestGame.Boot();
		// Gems equal to the price are not short, so the price shows white.
		Game.GemCount = 200;
		var confirm = Popups.OpenFunctionConfirm(() => { }, Popups.CloseLastPopup, "m", "Use", 200, EnumClass.ConfirmButtonType.gem);
		var count = confirm.transform.Find("Popup/OneButton/Count").GetComponent<TextMeshProUGUI>();
		Assert.Equal("200", count.text);
		Assert.Equal(Color.white, count.color);
		Game.GemCount = 199;
		// The price is checked again only on UpdateDisplay.
		Singleton<UIManager>.instance.UpdateDisplay();
		Assert.NotEqual(Color.white, count.color);
	}

	// J14: in a stage the back key pauses and asks to leave; "No" resumes, "Yes" goes back to the lobby
	[Fact]
	public void BackKeyInAStagePausesAndAsksToLeave()
	{
		TestGame.Boot();
		TestGame.ToLobby(2);
		TestGame.ToStage(2);
		TestGame.StartPlay();
		var lineTouch = GameSceneUI.SP.lineTouchGroup;
		Back();
		Assert.Equal(0f, Time.timeScale);
		// Line touches are off while the stage is paused.
		Assert.False(lineTouch.activeSelf);
		Assert.Equal("Leave the stage? Your heart will not be returned.", Text(Top, "Message"));
		Back();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(lineTouch.activeSelf);
		Assert.Equal(0, Popups.PopupCount);

		// The exit button asks the same question as the back key.
		TestGame.Click("Game/Canvas/Exit");
		Assert.Equal(0f, Time.timeScale);
		Click(Top, "RightButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "StageScene", 300));
	}

	// J24: a win on the review stage asks for a review; "later" asks again 10 stages on, "rate" opens the store page and never asks again
	[Fact]
	public void WinOnTheReviewStageAsksForAReview()
	{
		TestGame.Boot();
		TestGame.ToLobby(10);
		TestGame.ToStage(10);
		TestGame.StartPlay();
		var bundle = StageInfoSender.SP.GetStageInfoBundle();
		// Shows the win result and reports whether a popup opened within 60 frames.
		System.Func<bool> win = () => { GameSceneUI.SP.ShowResultWindow(GameResultPanel.ResultType.Win); return Headless.RunUntil(() => Popups.PopupCount == 1, 60); };

		Assert.True(win());
		Assert.Equal("Rate the Game", Text(Top, "Title"));
		Click(Top, "LaterButton");
		// Later moves the next prompt 10 stages on: 10 + 10 = 20.
		Assert.Equal(20, Game.NextShowReviewStage);
		Assert.Equal(0, Popups.PopupCount);
		// The next win then lands on that next review stage.
		bundle.stageNumber = 20;
		GameSceneUI.SP.resultPanel.Initialize(bundle);
		Assert.True(win());
		Click(Top, "OkButton");
		Assert.Equal("market://details?id=com.example.devildecides", Headless.OpenedUrls.Single());
		Assert.Equal("True", PlayerPrefs.GetString("REVIEW_OK"));
		// Once rated, a win on a review stage opens no popup.
		Assert.False(win());
	}
}
