// J6 hearts, J15 store, J23 rewarded ads, J26 local notifications: the managers from their views, then stage 2's GameScene
// entered from the lobby.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class JobsBTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this list starts empty every time; each test
	/// ends by asserting it still is.
	/// </summary>
	readonly List<string> exceptions = new List<string>();

	/// <summary>
	/// The prefs hold timers as tick strings of local time; Ticks(-12) is twelve minutes ago,
	/// Ticks(60) an hour ahead.
	/// </summary>
	static string Ticks(double minutes) { return DateTime.Now.AddMinutes(minutes).Ticks.ToString(); }
	static Dictionary<string, object> Me { get { return ParseServer.Find("_User").Single(); } }

	static void Click(string path, int row = -1)
	{
		// A negative row clicks the path itself; otherwise the Button under that row's child is
		// clicked.
		if (row < 0) TestGame.Click(path);
		else TestGame.Click(GameObject.Find(path).transform.GetChild(row), "Button");
	}

	// TestGame.Boot with saved prefs set before the managers wake; then, with enterGame, the test GameScene.
	void Boot(Action prefs, bool enterGame = true)
	{
		TestGame.Reset();
		prefs();
		// Subscribed before Start so exceptions thrown while the managers wake are collected too.
		Headless.Log += (type, text) => { if (type == LogType.Exception) exceptions.Add(text); };
		TestGame.Start();
		if (!enterGame) return;
		ToLobby(2);
		ToStage(2);
		// Tests go on only once the scene exists and ads can be watched, so the video button is
		// live.
		Wait(() => GameSceneUI.SP != null && Singleton<ServerManager>.instance.cWatchableAds == EnumClass.AdsWatchable.can);
	}

	// J6: hearts come back from the saved timer, the panel and the charging popup show them, a start costs half a heart with the fixed-term item
	[Fact]
	public void HeartsRegenerateShowAndCostHalfWithFixedTermItem()
	{
		// One heart with a timer started twelve minutes ago; the start must restore two more to
		// reach 3.
		Boot(() => { PlayerPrefs.SetFloat("HEART_COUNT", 1); PlayerPrefs.SetString("HEART_TIME", Ticks(-12)); PlayerPrefs.SetString("FIXEDTERM", Ticks(60)); });
		Assert.Equal(3f, PlayerPrefs.GetFloat("HEART_COUNT"));
		Assert.Equal(3, GameHeartPanel.SP.GetComponentsInChildren<Image>().Count(i => i.enabled && i.name.StartsWith("Heart")));

		Click("Game/Canvas/Hearts/Plus");
		Assert.Equal("3", Text("PopupHeartCharging/Popup/HeartCount"));
		Assert.StartsWith("Next heart 07:", Text("PopupHeartCharging/Popup/HeartTimer"));
		Click("PopupHeartCharging/Popup/ExitButton");

		// The fixed-term item ends in an hour, so this start costs half a heart: 3 becomes 2.5.
		Click(StartPopup + "OneButton");
		Assert.Equal(2.5f, PlayerPrefs.GetFloat("HEART_COUNT"));
		Assert.Empty(exceptions);
	}

	// J6: at full hearts the charging popup grays its refill button alone, not the lobby's images that share its material
	[Fact]
	public void FullHeartsGrayTheRefillButtonAlone()
	{
		Boot(() => PlayerPrefs.SetFloat("HEART_COUNT", 5), false);
		ToLobby();
		Click("LobbyMenu/Hearts/Plus");
		var refill = GameObject.Find("PopupHeartCharging/Popup/RightButton");
		Assert.False(refill.GetComponent<Button>().interactable);
		// Distinct materials show the gray was set on the refill button's own material, not the
		// shared one.
		Assert.NotSame(GameObject.Find("LobbyMenu/Hearts/Plus").GetComponent<Image>().material, refill.GetComponent<Image>().material);
		Assert.Empty(exceptions);
	}

	// J15: buying without gems leads to the gem tab; gems bought through billing (paid only by the test) reach the server; a package, then a fever with its two potions, is bought with them
	[Fact]
	public void StoreBuysGemsThroughBillingThenAPackageWithGems()
	{
		Boot(() => { PlayerPrefs.SetFloat("HEART_COUNT", 3); PlayerPrefs.SetString("HEART_TIME", Ticks(5)); });
		Click("Game/Canvas/Hearts/Plus");
		Click("PopupHeartCharging/Popup/RightButton");
		// With no gems, confirming the first item leads through the small popup to the gem tab.
		Click("PopupStore/Popup/Items/Content", 0);
		Click("PopupStoreItemConfirm/Popup/OneButton");
		Wait(() => GameObject.Find("PopupSmallUntitle3") != null);
		Click("PopupSmallUntitle3/Popup/OneButton");
		Assert.NotNull(GameObject.Find("PopupStore/Popup/Gems"));

		Click("PopupStore/Popup/Gems/Content", 1);
		// The receipt's Payload nests a serialized JSON string under "json", which holds the
		// productId.
		var payload = JsonConvert.SerializeObject(new { json = JsonConvert.SerializeObject(new { productId = "pelronex_devildecides_tier_5_bonus" }) });
		// Only the purchase after this call is paid, with this receipt.
		Billing.PayNextPurchase(JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "GPA.1", Payload = payload }));
		Click("PopupStore/Popup/Gems/Content", 1);
		Wait(() => GameObject.Find("PopupMessage") != null);
		Assert.Equal(1100, Convert.ToInt32(Me["money"]));
		Assert.Single(ParseServer.Find("Purchase"));
		Click("PopupMessage/Popup/OneButton");

		Click("PopupStore/Popup/Tab2");
		Click("PopupStore/Popup/Packages/Content", 0);
		Click("PopupStoreItemConfirm/Popup/OneButton");
		// The package takes 300 gems (1100 to 800) and sets FIXEDTERM about an hour ahead; the 59
		// to 60 minute range absorbs the time the test took.
		Wait(() => Text("PopupStore/Popup/Status/RevivalCount") == "1");
		Assert.Equal(800, Convert.ToInt32(Me["money"]));
		Assert.Equal("800", Text("PopupStore/Popup/Status/GemCount"));
		Assert.InRange(long.Parse(PlayerPrefs.GetString("FIXEDTERM")), long.Parse(Ticks(59)), long.Parse(Ticks(60)));

		Click("PopupStore/Popup/Packages/Content", 2);
		Click("PopupStoreItemConfirm/Popup/OneButton");
		Wait(() => Text("PopupStore/Popup/Status/RevivalCount") == "2");
		// The fever package takes 250 more (800 to 550) and adds one revive and one time potion,
		// giving 2 of each.
		Assert.Equal(new[] { 550, 2, 2 }, new[] { "money", "itemRevive", "itemTime" }.Select(key => Convert.ToInt32(Me[key])));
		Assert.Equal("2", Text("PopupStore/Popup/Status/TimerCount"));
		Assert.Empty(exceptions);
	}

	// J6: a fever item bought alone (both deadlines saved at the same tick) keeps its fixed term; a half-heart item bought during the fever runs on after it
	[Fact]
	public void FeverAloneKeepsItsFixedTermForAHalfHeartItemBoughtDuringIt()
	{
		string fever = Ticks(15);
		// Both deadlines at the same tick means the fever was bought alone; the start must leave
		// FIXEDTERM as it is.
		Boot(() => { PlayerPrefs.SetString("FEVEVTIME", fever); PlayerPrefs.SetString("FIXEDTERM", fever); }, false);
		Assert.Equal(fever, PlayerPrefs.GetString("FIXEDTERM"));
		Singleton<GameManager>.instance.AddFixedTermItem(TimeSpan.FromHours(24).Ticks);
		// The new 24 hours run on from the fever's end, not from now.
		Assert.Equal(long.Parse(fever) + TimeSpan.FromHours(24).Ticks, long.Parse(PlayerPrefs.GetString("FIXEDTERM")));
		Assert.Empty(exceptions);
	}

	// J23: out of hearts, the charging popup offers a video; the watched video is reported to the server and gives a heart
	[Fact]
	public void WatchedVideoGivesAHeart()
	{
		// With zero hearts the second charging popup opens, the one with the video button.
		Boot(() => { PlayerPrefs.SetFloat("HEART_COUNT", 0); PlayerPrefs.SetString("HEART_TIME", Ticks(5)); });
		Click("Game/Canvas/Hearts/Plus");
		Click("PopupHeartCharging2/Popup/AdsButton");
		Click("PopupBenefitADS/Popup/OneButton");
		Wait(() => GameObject.Find("PopupMessage") != null);
		// The watch is on the server before the message is closed; the heart is checked after
		// closing, 0 to 1.
		Assert.Equal(1, Convert.ToInt32(Me["adCount"]));
		Click("PopupMessage/Popup/OneButton");
		Assert.Equal(1f, PlayerPrefs.GetFloat("HEART_COUNT"));
		Assert.Empty(exceptions);
	}

	// J26: going to the background schedules the come-back notifications and the fixed-term heart one; coming back cancels them
	[Fact]
	public void PauseSchedulesNotificationsResumeCancelsThem()
	{
		// The fixed-term item ends 96 hours from now.
		Boot(() => PlayerPrefs.SetString("FIXEDTERM", Ticks(96 * 60)), false);
		var scheduled = UTNotifications.Manager.Instance.scheduled;
		Headless.ApplicationPause(true);
		Assert.Equal(new[] { 11, 12, 21 }, scheduled.Select(n => n.id).OrderBy(id => id));
		// Notification 11 fires after three days, 259200 seconds.
		Assert.Equal(3 * 24 * 3600, scheduled.Single(n => n.id == 11).triggerInSeconds);
		// Notification 21 fires an hour before the item ends, 95 hours; up to 60 seconds less for
		// time passed since Ticks ran.
		Assert.InRange(scheduled.Single(n => n.id == 21).triggerInSeconds, 95 * 3600 - 60, 95 * 3600);
		Assert.Equal("Your 24-hour heart item ends in 1 hour.", scheduled.Single(n => n.id == 21).text);
		Headless.ApplicationPause(false);
		// The same list object is watched, so resuming must empty it.
		Assert.Empty(scheduled);
	}

	// J26: notifications that arrive while the game runs count on the badge; tapping one opens the mailbox
	[Fact]
	public void ArrivedNotificationsCountOnTheBadgeAndATapOpensTheMailbox()
	{
		Boot(() => { }, false);
		ToLobby();
		var manager = UTNotifications.Manager.Instance;
		// Starting from 0, the badge must read exactly the number of arrivals.
		manager.SetBadge(0);
		// the device raises the plugin's events
		void Raise(string name, object arg) { ((Delegate)typeof(UTNotifications.Manager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager))?.DynamicInvoke(arg); }
		// Raise invokes the plugin's non-public event field; with no subscriber it is null and
		// nothing runs. Two arrivals give a badge of 2.
		Raise("OnNotificationsReceived", new List<UTNotifications.ReceivedNotification> { new UTNotifications.ReceivedNotification { id = 11 }, new UTNotifications.ReceivedNotification { id = 21 } });
		Assert.Equal(2, manager.GetBadge());
		Raise("OnNotificationClicked", new UTNotifications.ReceivedNotification { id = 21 });
		Assert.Equal("PopupMailbox", Singleton<PopupManager>.instance.LastPopup.name);
		Assert.Empty(exceptions);
	}

	// J6 with J13: a new player out of hearts is led by the trial tutorial from the heart panel through the charging popup to a free refill in the store
	[Fact]
	public void TrialTutorialRefillsHeartsFreeInTheStore()
	{
		Boot(() => { PlayerPrefs.SetFloat("HEART_COUNT", 0); PlayerPrefs.SetString("HEART_TIME", Ticks(5)); }, false);
		ToLobby(2);
		// Set after the lobby and before the stage, so entering the stage finds the trial heart
		// tutorial unplayed.
		PlayerPrefs.SetInt("tutorialPlayed" + (int)TutorialManager.TutorialKind.TrialHeart, 0);
		ToStage(2);
		Wait(() => GameTutorial.SP != null && GameTutorial.SP.IsTutorialShown() && Time.time > GameTutorial.SP.touchEnableTime);
		Tap("Game/Canvas/Hearts/Plus");
		Wait(() => GameObject.Find("Game/Canvas/TutorialUIRoot/ChargingButton") != null && Time.time > GameTutorial.SP.touchEnableTime);
		Tap("Game/Canvas/TutorialUIRoot/ChargingButton");
		Wait(() => GameObject.Find("Game/Canvas/TutorialUIRoot/Button/Price") != null && Time.time > GameTutorial.SP.touchEnableTime);
		// The refill the tutorial leads to costs nothing, and takes hearts from 0 to 5.
		Assert.Equal("0", Text("Game/Canvas/TutorialUIRoot/Button/Price"));
		Tap("Game/Canvas/TutorialUIRoot/Button");
		Assert.Equal(5f, PlayerPrefs.GetFloat("HEART_COUNT"));
		Assert.Empty(exceptions);
	}
}
