// J19 mailbox, J20 heart requests, J21 Facebook link/unlink and friends, J22 achievements, J25 cloud save, J27 Google Play sign-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;
using Row = System.Collections.Generic.Dictionary<string, object>;

public class JobsCTests
{
	static ServerManager Sm { get { return Singleton<ServerManager>.instance; } }
	static PopupManager Popups { get { return Singleton<PopupManager>.instance; } }
	static Server.Player Me { get { return Server.System.inst.currentUser.player; } }

	/// <summary>
	/// Headless.Run gives back no value, so the result is captured; it stays default if the call
	/// never ran.
	/// </summary>
	static T Run<T>(Func<T> call) { T result = default; Headless.Run(() => result = call()); return result; }
	/// <summary>
	/// Single throws when no row, or more than one, has that objectId.
	/// </summary>
	static Row ServerRow(string className, string id) { return ParseServer.Find(className, r => (string)r["objectId"] == id).Single(); }

	// a fresh start of the app into the lobby, then until the answers to the start's requests are in
	static void Boot()
	{
		TestGame.Boot();
		ToLobby();
		// Rows a test adds after this wait are fetched by later queries, not by the start's
		// requests.
		Wait(() => !Sm.SyncingDatas && !Sm.syncingReward && !Sm.syncingNotice && !Sm.syncingAchieve);
	}

	// the start of the app and its LevelDesign scene (the stage list), until its data sync is done
	static void Start()
	{
		TestGame.Start();
		Application.LoadLevel("LevelDesign");
		Wait(() => !Sm.SyncingDatas);
	}

	// a player who plays on Facebook as Alice (fb2); the device's account is Devil (fb1) with Carol (fb3) to invite
	static string FacebookFriends()
	{
		FacebookAccount.User = ("fb1", "Devil");
		FacebookAccount.Friends.Add(("fb2", "Alice"));
		FacebookAccount.InvitableFriends.Add(("fb3", "Carol"));
		// Only Alice gets a Player row, so she is the friend who plays and Carol stays invitable;
		// her objectId is returned.
		return ParseServer.Add("Player", new Row { { "name", "Alice" }, { "facebookId", "fb2" }, { "linkId", "fb://fb2" } });
	}

	// J19: the mailbox lists a friend's heart, a reward and a notice; claiming them gives the heart and the gems
	[Fact]
	public void MailboxShowsMailAndClaimingGivesHeartsAndGems()
	{
		Boot();
		var alice = FacebookFriends();
		FB.LogInWithReadPermissions();
		ParseServer.Add("Mail", new Row { { "owner", Me }, { "sender", new ParseServer.Pointer("Player", alice) }, { "type", 1 }, { "status", 0 } });
		var reward = ParseServer.Add("Reward", new Row { { "owner", Me }, { "type", "daily" }, { "money", 5 }, { "status", 0 } });
		ParseServer.Add("Notice", new Row { { "status", 1 }, { "date", DateTime.UtcNow }, { "title", new Row { { "eng", "Hello" } } }, { "contents", new Row { { "eng", "Welcome" } } } });
		// Two hearts spent, so one claimed heart makes 4 at the check below.
		Singleton<GameManager>.instance.ConsumeHeart(); Singleton<GameManager>.instance.ConsumeHeart();

		var box = LobbyMenuTests.Open("MailButton").GetComponentInChildren<PopupMailbox>();
		// The true argument counts inactive items too, as the reward and notice rows sit on tabs
		// not shown.
		Wait(() => box.GetComponentsInChildren<MailRewardItem>(true).Length == 1 && box.GetComponentsInChildren<MailNoticeItem>(true).Length == 1);
		var heart = box.GetComponentInChildren<MailHeartItem>();
		Assert.Equal("Alice sent you a heart. (1)", Text(heart, "Message"));
		Assert.Equal("Hello", Text(box.GetComponentInChildren<MailNoticeItem>(true), "Title"));
		Click(heart, "Button");
		// Unity's == reports a destroyed object as null, so this waits until the claimed row is
		// gone.
		Wait(() => heart == null);
		Assert.Equal(4, Singleton<GameManager>.instance.HeartCount);
		Assert.Equal(1, ParseServer.Find("Mail").Single()["status"]);

		Click(box, "Tab2");
		var rewardItem = box.GetComponentInChildren<MailRewardItem>();
		Assert.Equal("Daily reward", Text(rewardItem, "Message"));
		Assert.Equal("5", Text(rewardItem, "GemCount"));
		Click(rewardItem, "Button");
		Wait(() => rewardItem == null);
		Wait(() => Singleton<GameManager>.instance.GemCount == 5);
		Assert.Equal(1, ServerRow("Reward", reward)["status"]);
		Assert.Equal(0, Singleton<GameManager>.instance.CurrentRewardMailCount);
	}

	// J19 in Arabic: a notice with a number amid its words reads right to left, the number kept whole
	[Fact]
	public void ArabicNoticeReadsRightToLeftAroundANumber()
	{
		TestGame.Reset();
		PlayerPrefs.SetString("LANGUAGE", "arabic");
		TestGame.Start();
		ToLobby();
		ParseServer.Add("Notice", new Row { { "status", 1 }, { "date", DateTime.UtcNow }, { "title", new Row { { "ara", "المرحلة 10 مفتوحة" } } }, { "contents", new Row { { "ara", "العب الآن" } } } });
		var box = LobbyMenuTests.Open("MailButton").GetComponentInChildren<PopupMailbox>();
		Wait(() => box.GetComponentsInChildren<MailNoticeItem>(true).Length == 1);
		// The characters come out in reverse order, yet the number reads "10", not "01".
		Assert.Equal("ةحوتفم 10 ةلحرملا", Text(box.GetComponentInChildren<MailNoticeItem>(true), "Title"));
	}

	// J19: mail and rewards that fail to come (a sender gone from the server) are reported, so the mailbox asks again when opened next
	[Fact]
	public void FailedMailAndRewardQueriesAreAskedAgainAtTheNextOpening()
	{
		Boot();
		var alice = FacebookFriends();
		FB.LogInWithReadPermissions();
		// A pointer to an objectId with no Player row, so the mail and reward queries fail.
		var gone = new ParseServer.Pointer("Player", "gone");
		var mail = ParseServer.Add("Mail", new Row { { "owner", Me }, { "sender", gone }, { "type", 1 }, { "status", 0 } });
		var reward = ParseServer.Add("Reward", new Row { { "owner", Me }, { "sender", gone }, { "type", "daily" }, { "money", 5 }, { "status", 0 } });
		// Opening starts the queries and they fail; closing and waiting lets them finish before
		// the sender is repaired.
		Click(LobbyMenuTests.Open("MailButton").transform, "Popup/ExitButton");
		Wait(() => !Sm.syncingMail && !Sm.syncingReward);

		ParseServer.Set(mail, new Row { { "sender", new ParseServer.Pointer("Player", alice) } });
		ParseServer.Set(reward, new Row { { "sender", new ParseServer.Pointer("Player", alice) } });
		// Both rows appear only if the failed queries were not taken as done.
		var box = LobbyMenuTests.Open("MailButton").GetComponentInChildren<PopupMailbox>();
		Wait(() => box.GetComponentsInChildren<MailHeartItem>(true).Length == 1 && box.GetComponentsInChildren<MailRewardItem>(true).Length == 1);
	}

	// J20: the heart request popup lists the friends; "Request" sends a heart request to the friend who plays, once
	[Fact]
	public void AskingFriendsForHeartsMailsTheFriendWhoPlays()
	{
		Boot();
		var alice = FacebookFriends();
		Headless.Run(Sm.FacebookLogin);
		Wait(() => Sm.GetDDDFriendsList().Count == 1 && Sm.cFbFriends.Count == 1 && !Sm.SyncingDatas);
		// Run twice; the single Mail and Achieve rows below show the second request sent nothing.
		for (int i = 0; i < 2; i++)
		{
			var popup = Run(Popups.OpenHeartsRequest).GetComponentInChildren<PopupHeartsRequest>();
			var rows = popup.transform.Find("Facebook/Content");
			Wait(() => rows.childCount == 2);
			Assert.Equal(new[] { "Alice", "Carol" }, rows.GetComponentsInChildren<HeartsRequestItem>().Select(r => Text(r, "Nickname")));
			Click(popup, "RequestButton");
			Wait(() => Popups.LastPopup.name == "PopupMessage");
			Assert.Equal("Your heart request was sent.", Text(Popups.LastPopup.transform, "Popup/Message"));
			Click(Popups.LastPopup.transform, "Popup/OneButton");
		}
		var mail = ParseServer.Find("Mail").Single();
		// The mail's owner is Alice, who receives it; the sender is this player.
		Assert.Equal((alice, Me.ObjectId), (((ParseServer.Pointer)mail["owner"]).ObjectId, ((ParseServer.Pointer)mail["sender"]).ObjectId));
		Assert.Equal("askHeart", ParseServer.Find("Achieve").Single()["achieveId"]);
	}

	// J21: linking Facebook from the mailbox links the player and finds the friends who play; unlinking undoes both
	[Fact]
	public void FacebookLinkFindsFriendsAndUnlinkForgetsThem()
	{
		Boot();
		var alice = FacebookFriends();
		var box = LobbyMenuTests.Open("MailButton").GetComponentInChildren<PopupMailbox>();
		Click(box, "Hearts/FacebookInterlocked/FacebookButton");
		// Waits for the Friend row (Alice), the invitable list (Carol) and the playing-friends
		// list (Alice).
		Wait(() => ParseServer.Find("Friend").Count == 1 && Sm.cFbFriends.Count == 1 && Sm.GetDDDFriendsList().Count == 1);
		var friend = ParseServer.Find("Friend").Single();
		Assert.Equal((Me.ObjectId, alice), (((ParseServer.Pointer)friend["owner"]).ObjectId, ((ParseServer.Pointer)friend["friendee"]).ObjectId));
		Assert.Equal("Carol", Sm.cFbFriends.Single().name);
		// The link uses the device's own account, fb1, not the friend's.
		Assert.Equal("fb://fb1", ServerRow("Player", Me.ObjectId)["linkId"]);

		Headless.Run(Sm.FacebookLogOut);
		// Unlinking removes the linkId key from the row entirely.
		Wait(() => !ServerRow("Player", Me.ObjectId).ContainsKey("linkId") && Sm.GetDDDFriendsList().Count == 0 && !Sm.SyncingDatas);
		Assert.False(Sm.IsFacebookLoggedIn());
		Assert.Empty(Sm.cFbFriends);
	}

	// J22: a finished challenge step reaches the server and Google Play; claiming it in the popup pays its gems
	[Fact]
	public void FinishedAchievementIsReportedAndClaimedForGems()
	{
		// PlayGamesPlatform.Instance is static and outlives each test, so earlier increments are
		// cleared.
		PlayGamesPlatform.Instance.increments.Clear();
		Boot();
		var slime = EnumClass.AchievementType.warriorKillSlime;
		Headless.Run(() => Singleton<AchievementManger>.instance.AddMultiTypeCount(new Dictionary<EnumClass.AchievementType, int> { { slime, 12 } }));
		Wait(() => ParseServer.Find("Achieve").Count == 1);
		// Twelve kills finish the first step, whose goal is 10, so Google Play gets one increment.
		Assert.Equal(1, PlayGamesPlatform.Instance.increments[AchievementList.achievementList[(int)slime]]);

		var item = LobbyMenuTests.Open("Menu/AchievementButton").transform.Find("Popup/Challenge/Content").GetChild(0);
		Assert.Equal("Slime Hunter I", Text(item, "Title"));
		Assert.Equal("10/10", Text(item, "Count"));
		Assert.Equal("5", Text(item, "Reward"));
		Click(item, "Button");
		// Once claimed, the next step shows 10 of its 50 and a reward of 10; with 10 below 50 its
		// button stays off.
		Wait(() => Text(item, "Count") == "10/50");
		Assert.Equal("10", Text(item, "Reward"));
		Assert.False(item.Find("Button").GetComponent<Button>().interactable);
		var achieve = ParseServer.Find("Achieve").Single();
		Assert.Equal(("warriorKillSlime_1", 2), ((string)achieve["achieveId"], (int)achieve["status"]));
		Wait(() => Singleton<GameManager>.instance.GemCount == 5);
	}

	// J22: achievements saved before one was added to the list: the start adds the missing one, which then counts and is reported
	[Fact]
	public void AchievementMissingFromOlderSaveDataCounts()
	{
		TestGame.Reset();
		// A save with no entries at all; the start must add warriorKillSlime before it can count.
		PlayerPrefs.SetString("ACHIEVEMENT", "{}");
		TestGame.Start();
		var slime = EnumClass.AchievementType.warriorKillSlime;
		Headless.Run(() => Singleton<AchievementManger>.instance.AddMultiTypeCount(new Dictionary<EnumClass.AchievementType, int> { { slime, 12 } }));
		Wait(() => ParseServer.Find("Achieve").Count == 1);
		Assert.Contains("\"warriorKillSlime\":{", PlayerPrefs.GetString("ACHIEVEMENT"));
	}

	// J25: progress made on one device goes up at the start (the open stage not cleared keeps its best score 0); a new device
	// with the same account gets it back
	[Fact]
	public void ProgressSavedFromOneDeviceComesBackOnAnother()
	{
		TestGame.Reset();
		DataBank.InitializeStageDatas();
		// Stages 0 to 2 are cleared with best scores 100, 200 and 300.
		for (int i = 0; i < 3; i++) { DataBank.GetSatageData(i).cCleared = true; DataBank.GetSatageData(i).cBestScore = 100 * (i + 1); }
		// Creates the fourth stage entry, open but not cleared.
		DataBank.GetSatageData(3);
		DataBank.SaveStageDatas();
		DataBank.InitializeHeroDatas();
		DataBank.MakeHeroData(Hero.ClassType.Warrior).cLevelW = 3;
		DataBank.SaveHeroDatas();
		Start();
		// Only the three cleared stages send a Score row with one success.
		Wait(() => ParseServer.Find("Score", r => (int)r["countSuccess"] == 1).Count == 3);
		Assert.Equal(new[] { 100, 200, 300 }, ParseServer.Find("Score").OrderBy(r => r["stage"]).Select(r => (int)r["scoreMax"]));
		Assert.Equal(0, DataBank.stageDatas[3].cBestScore);
		Assert.Equal(3, ParseServer.Find("Character", r => (string)r["type"] == "Warrior").Single()["level"]);

		string id = PlayerPrefs.GetString("user_id"), key = PlayerPrefs.GetString("user_key");
		// The new device keeps only user_id and user_key; the scenes are hooked up again for the
		// fresh start.
		Headless.Reset(); ParseUser.LogOut(); Headless.SceneHook = SceneViews();
		PlayerPrefs.SetString("user_id", id); PlayerPrefs.SetString("user_key", key);
		Start();
		// 100.0 makes the expected array double, as cBestScore is.
		Assert.Equal(new[] { 100.0, 200, 300, 0 }, DataBank.stageDatas.Select(d => d.cBestScore));
		Assert.Equal(new[] { true, true, true, false }, DataBank.stageDatas.Select(d => d.cCleared));
		Assert.Contains("\"cBestScore\":300", PlayerPrefs.GetString("STAGE_DATAS"));
		// Set through cLevelW on the first device, read back through cLevelR from the server's
		// level.
		Assert.Equal(3, DataBank.GetHeroData(Hero.ClassType.Warrior).cLevelR);
	}

	// J27: the game signs in to Google Play at the start and signs out on request
	[Fact]
	public void GooglePlaySignsInAtTheStart()
	{
		// Signed out before the boot, so IsLogin below proves the start signed in.
		PlayGamesPlatform.Instance.user.authenticated = false;
		PlayGamesPlatform.Instance.user.userName = "Devil";
		TestGame.Boot();
		var googlePlay = Singleton<GooglePlayGameServiceManager>.instance;
		Assert.True(googlePlay.IsLogin);
		Assert.Equal("Devil", googlePlay.GetName());
		googlePlay.Logout();
		Assert.False(googlePlay.IsLogin || googlePlay.GetName() != null);
	}

	// J21: the device keeps the Facebook login, so the next start of a linked player links again by itself and finds the friends
	[Fact]
	public void KeptFacebookLoginLinksAgainAtTheNextStart()
	{
		Boot();
		FacebookFriends();
		var box = LobbyMenuTests.Open("MailButton").GetComponentInChildren<PopupMailbox>();
		Click(box, "Hearts/FacebookInterlocked/FacebookButton");
		Wait(() => Sm.GetDDDFriendsList().Count == 1);

		string id = PlayerPrefs.GetString("user_id"), key = PlayerPrefs.GetString("user_key");
		// The Facebook account is not set up again; the new link has to come from the device's
		// kept login.
		Headless.Reset(); ParseUser.LogOut(); Headless.SceneHook = SceneViews();
		PlayerPrefs.SetString("user_id", id); PlayerPrefs.SetString("user_key", key);
		Start();
		Wait(() => Sm.GetDDDFriendsList().Count == 1 && Sm.cFbFriends.Count == 1);
		Assert.Equal("Alice", Sm.GetDDDFriendsList().Single().friendee.name);
	}
}
