using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Parse;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Lobby, stage start and result on the booted game, in the game's own scenes.
public class JobsDTests
{
	// J7: the lobby opens the played stages, puts the profile on the highest, and touching an open stage starts it.
	[Fact]
	public void LobbyOpensPlayedStagesAndTouchingOneStartsIt()
	{
		// Boot, then sync into the lobby with stage 2 as the last played, so stages 1 and 2 are
		// open and the rest locked.
		Boot();
		ToLobby(2);
		// Sorted by name, so index 0 is Stage01 and index 9 is Stage10; the ten buttons line up
		// with the ten flags checked next.
		var buttons = Object.FindObjectsOfType<StageButton>().OrderBy(b => b.name).ToArray();
		Assert.Equal(new[] { true, true }.Concat(Enumerable.Repeat(false, 8)), buttons.Select(b => b.selectable));
		Assert.Equal("2", Text("Lobby/Canvas/Content/Buttons/Stage02/Number"));
		Assert.True(GameObject.Find("Lobby/Canvas/Content/Buttons/Stage03/Lock").activeSelf);
		// The profile sits on stage 2's button, the highest open stage.
		Assert.Equal(buttons[1].transform.position, ProfileControl.SP.transform.position);
		// the chapter notice sits 2 world units left of and above stage 1 (72 canvas units each)
		var notice = (RectTransform)GameObject.Find("Lobby/Canvas/Content/Notices/Notice01").transform;
		// 144 canvas units is 2 x 72, so the notice is two world units left of and above stage 1.
		Assert.Equal(new Vector3(-144, 144, 0), notice.anchoredPosition3D - ((RectTransform)buttons[0].transform).anchoredPosition3D);

		// A locked stage must start nothing: one frame later no StageInfoSender exists yet.
		Click("Lobby/Canvas/Content/Buttons/Stage03");
		Headless.Frame(1 / 30f);
		Assert.True(StageInfoSender.SP == null);
		Click("Lobby/Canvas/Content/Buttons/Stage02");
		// Stage 2 is open, so its touch loads the game scene within the wait's limit.
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "GameScene", 300));
		Assert.Equal(2, StageInfoSender.SP.GetStageNumber());
	}

	// J7: after the chapter's last stage is cleared (the sync opens the one after it) the lobby puts the profile on stage 10.
	[Fact]
	public void LobbyAfterTheLastStageIsClearedPutsTheProfileOnIt()
	{
		Boot();
		ToLobby(11);
		// Only ten stage buttons exist, so with stage 11 opened the profile can go no further than
		// index 9.
		var buttons = Object.FindObjectsOfType<StageButton>().OrderBy(b => b.name).Select(b => b.transform.position).ToArray();
		Assert.Equal(buttons[9], ProfileControl.SP.transform.position);
		// Stages 9 and 10 must sit apart, or the check above would also pass with the profile on
		// stage 9.
		Assert.NotEqual(buttons[8], buttons[9]);
	}

	// From the lobby (best score 6000: two stars) into the game scene of a stage; waits for the start popup.
	static void StartStage(int stage)
	{
		Boot();
		ToLobby(stage);
		// Stage data is indexed from 0, so stage n is entry n - 1.
		DataBank.GetSatageData(stage - 1).cBestScore = 45000;
		ToStage(stage);
	}

	/// <summary>
	/// This throws if nothing is found at the path or the object has no Image.
	/// </summary>
	static float Fill(string path) { return GameObject.Find(path).GetComponent<Image>().fillAmount; }

	// J8: the game scene builds the stage, the start popup shows the best score's stars, the info buttons open their popups (a
	// hero's button its line's hero); J6: starting drains the spent heart.
	[Fact]
	public void StageBuildOpensTheStartPopupWithInfoButtons()
	{
		StartStage(3);
		Assert.True(Headless.RunUntil(() => Fill(StartPopup + "Star2") == 1, 60));
		// Star 3 must stay unfilled for the whole wait, so this always runs to its limit.
		Assert.False(Headless.RunUntil(() => Fill(StartPopup + "Star3") == 1, 30));
		Assert.Equal("Stage 3", Text(StartPopup + "Title"));
		Assert.Equal("x4", Text("Game/Canvas/Panels/Panel0/Count"));
		// Only active children count, in hierarchy order; an extra or reordered info button fails
		// this.
		Assert.Equal(new[] { "Hero1", "Hero2", "Monster1", "Monster2", "MonsterNew0", "ItemNew0" },
			GameObject.Find(StartPanel).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));

		Click(StartPanel + "/Hero2");
		Assert.Equal(("Heroes", "Warrior"), (Text("PopupHeroInfo/Popup/Title"), Text("PopupHeroInfo/Popup/Name")));
		Click("PopupHeroInfo/Popup/ExitButton");
		Click(StartPanel + "/MonsterNew0");
		Assert.Equal("Goblin", Text("PopupMonsterInfo/Popup/Name"));
		Click("PopupMonsterInfo/Popup/ExitButton");
		// One frame lets the monster popup finish closing before play starts.
		Headless.Frame(1);

		StartPlay();
		// Starting play spends one heart, and the fourth heart's image drains to 0.
		Assert.Equal(4f, Singleton<GameManager>.instance.HeartCount);
		Assert.Equal(0f, GameHeartPanel.SP.transform.Find("Heart4").GetComponent<Image>().fillAmount);
		Assert.Contains(GameObject.Find("Game/HeroSet/Warrior").GetComponent<GameHero>(), PlayManager.SP.GetLiveHeroList(false));
	}

	// J18: the item button of a monster's drop opens the item popup with its name, kind and story; OK closes it.
	[Fact]
	public void ItemButtonShowsTheDroppedItemsInformation()
	{
		StartStage(3);
		Click(StartPanel + "/ItemNew0");
		const string P = "PopupItemInfo/Popup/";
		Assert.Equal("Item Info", Text(P + "Title"));
		Assert.Equal("Long Sword", Text(P + "Name"));
		Assert.Equal("Weapon", Text(P + "Kind"));
		Assert.Equal("A weapon for the Warrior.", Text(P + "Description"));
		Assert.Equal("weapon_0002", GameObject.Find(P + "Profile").GetComponent<Image>().sprite.name);
		// The popup opened from the start panel shows no AcquireBg.
		Assert.Null(GameObject.Find(P + "AcquireBg"));
		Click(P + "OneButton");
		Assert.True(Headless.RunUntil(() => GameObject.Find("PopupItemInfo") == null, 30));
	}

	const string Result = "Game/Canvas/Result";

	// Starts the stage and sends every monster, panel by panel, down one line (the warrior's, the third, unless given).
	static void PlayStage(int stage, int line = 2)
	{
		StartStage(stage);
		StartPlay();
		// A tap on a panel then a tap on the line sends one monster. This loops until each of the
		// six panels is empty, so a tap that sends nothing never ends it.
		for (int i = 0; i < 6; i++)
			while (MonsterStatePanelGroup.SP.monsterStatePanelList[i].GetMonsterCount() > 0) { Tap("Game/Canvas/Panels/Panel" + i); Tap("Game/Canvas/Lines/L" + line); }
		// then plays on to the result's buttons, touching OK on the popup of an item a hero picks up
		for (int i = 0; i < 30 * 120 && GameObject.Find(Result + "/Retry") == null; i++)
			if (GameObject.Find("PopupItemInfo/Popup/OneButton") != null) Click("PopupItemInfo/Popup/OneButton");
			else Headless.Frame(1 / 30f);
	}

	// J12: a won stage shows the clear title, stars and exp, saves the stage, reports it to the server, ranks friends' scores
	// once Facebook is linked; "next" plays the next stage.
	[Fact]
	public void WonStageShowsStarsSavesReportsRanksAndNextPlaysTheNextStage()
	{
		PlayStage(2);
		Assert.NotNull(GameObject.Find(Result + "/Next"));
		Assert.Equal("Stage 2 Clear!", Text(Result + "/Title"));
		// The stars are read from the stage's own data for the score actually shown.
		int score = GameScorePanel.SP.GetScore(), stars = StageInfoSender.SP.GetStageInfoBundle().GetStarCount(score);
		Assert.Equal(score.ToString(), Text(Result + "/Score"));
		// A won stage earns at least one star, and that star's On image must fill.
		Assert.True(stars > 0 && Headless.RunUntil(() => Fill(Result + "/WinStar/Star" + stars + "/On") == 1, 90));
		Assert.Equal("Lv " + DataBank.GetHeroData(Hero.ClassType.Warrior).cLevelR, Text(Result + "/Hero0/Level/Text"));
		Assert.Null(GameObject.Find(Result + "/Hero2/Level"));
		// Reloading reads back what was saved rather than what is in memory. stageDatas[1] is
		// stage 2.
		DataBank.LoadGameDatas();
		Assert.True(DataBank.IsStageClear(1));
		Assert.Equal(score, DataBank.stageDatas[1].cBestScore);
		// Single: the report leaves exactly one score row for stage 2.
		var row = ParseServer.Find("Score").Single(r => (int)r["stage"] == 2);
		Assert.Equal(score, row["scoreMax"]);

		// linking Facebook on the result screen ranks the stage's scores of me and my friends
		FacebookAccount.User = ("fb1", "Devil");
		FacebookAccount.Friends.Add(("fb2", "Alice"));
		var alice = ParseServer.Add("Player", new Dictionary<string, object> { { "name", "Alice" }, { "facebookId", "fb2" }, { "linkId", "fb://fb2" } });
		ParseServer.Add("Score", new Dictionary<string, object> { { "player", new ParseServer.Pointer("Player", alice) }, { "stage", 2 }, { "scoreMax", 99999 } });
		Click(Result + "/Facebook/Button");
		var ranking = GameObject.Find(Result + "/Ranking").transform;
		// Two rows are expected, for the linked player and for Alice, whose row points at her
		// Player object.
		Assert.True(Headless.RunUntil(() => ranking.childCount == 2, 600));
		Assert.All(ranking.Cast<Transform>(), r => Assert.True(r.gameObject.activeInHierarchy));
		// Sorted by text, so the check does not depend on the order the ranking shows them in.
		Assert.Equal(new[] { "Alice 99999", "Devil " + score }, ranking.Cast<Transform>()
			.Select(r => r.Find("Name").GetComponent<TextMeshProUGUI>().text + " " + r.Find("Score").GetComponent<TextMeshProUGUI>().text).OrderBy(r => r));

		Click(Result + "/Next");
		// Next passes through the stage scene before the game scene of stage 3.
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "StageScene", 300));
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "GameScene", 300));
		Assert.Equal(3, StageInfoSender.SP.GetStageNumber());
	}

	// J9/J12: the last hero killed loses the stage (stage 3, every monster sent down the wizard's line): the result says so,
	// counts the try on the device and on the server, prices the revive, and "retry" starts the stage again.
	[Fact]
	public void LostStageCountsTheTryAndRetryStartsItAgain()
	{
		PlayStage(3, 1);
		Assert.NotNull(GameObject.Find(Result + "/Revive"));
		// A lost stage means no hero is left alive.
		Assert.Equal(0, PlayManager.SP.GetLiveHeroCount());
		Assert.False(GameObject.Find(Result).transform.Find("WinBg").gameObject.activeSelf);
		Assert.Equal("Stage 3 Failed", Text(Result + "/Title"));
		Assert.Equal("Level up your heroes and try again.", Text(Result + "/LoseMessage"));
		Assert.Null(GameObject.Find(Result + "/Next"));
		Assert.Equal("200", Text(Result + "/Revive/Count"));
		DataBank.LoadGameDatas();
		Assert.False(DataBank.IsStageClear(2));
		// stageDatas[2] is stage 3; the failed try still raises cFirstClearCount to 1.
		Assert.Equal(1, DataBank.stageDatas[2].cFirstClearCount);
		Assert.Equal(1, ParseServer.Find("Score").Single(r => (int)r["stage"] == 3)["countTry"]);

		Click(Result + "/Retry");
		// Retry reopens the start popup of the same stage.
		Assert.True(Headless.RunUntil(() => Singleton<PopupManager>.instance.FindPopup("PopupGameStart") != null, 300));
		Assert.Equal("Stage 3", Text(StartPopup + "Title"));
	}
}
