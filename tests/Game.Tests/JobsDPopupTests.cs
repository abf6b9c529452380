using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// The first stage's opening and tutorial, and the hero and monster encyclopedias, in the game's own scenes.
public class JobsDPopupTests
{
	const string Tutorial = "Game/Canvas/TutorialUIRoot/";

	// The player touches the tutorial (or what it raised) once it takes touches.
	static void TapTutorial(string path)
	{
		// Waits until the tutorial takes touches; a tap made earlier would come too soon.
		Wait(() => Time.time > GameTutorial.SP.touchEnableTime);
		Tap(path);
	}

	// J13/J9/J12: a new player gets stage 1 with the opening cut scene; touching it through starts play with the summon tutorial,
	// whose steps raise a monster panel and the hero's line; the monsters sent down that line lose to the hero, the result
	// shows the clear, and the lobby it leads to has the chapter's ten stage buttons. J16/J17: that first clear opened stage 2, so
	// its heroes and monsters are seen: the encyclopedias show them with their levels, stats and items.
	[Fact]
	public void NewPlayerPlaysTheFirstStageThroughItsTutorialToTheLobby()
	{
		Boot();
		Application.LoadLevel("LevelDesign");
		Wait(() => GameObject.Find("PopupCutScene/Popup/Scenes/opening/Page1") != null);
		Assert.Equal(1, StageInfoSender.SP.GetStageNumber());
		// 0 rather than the default -1: the stage 1 tutorial flag is saved as not yet played.
		Assert.Equal(0, PlayerPrefs.GetInt("tutorialPlayed0", -1));

		Tap("PopupCutScene/Popup/Screen");
		Wait(() => GameTutorial.SP.IsTutorialShown() && GameObject.Find(Tutorial + "Message") != null);
		Assert.Null(GameObject.Find("PopupCutScene"));
		Assert.Equal("Heroes are coming! Let's summon monsters to meet them.", Text(Tutorial + "Message/Text"));
		Assert.True(GameObject.Find(Tutorial + "Black").activeSelf && GameTimer.SP.cStopped);
		Assert.True(PlayManager.SP.GetLiveHeroList(false).Count == 1 && GameObject.Find(StartPanel) == null);
		// No start panel opened, so no heart was spent: still 5.
		Assert.Equal(5f, Singleton<GameManager>.instance.HeartCount);

		TapTutorial("Game/Canvas/TutorialUIRoot");
		Wait(() => GameObject.Find(Tutorial + "Panel0") != null);
		Assert.Equal("Touch a monster to select it.", Text(Tutorial + "Message/Text"));
		TapTutorial(Tutorial + "Panel0");
		Wait(() => GameObject.Find(Tutorial + "L2") != null);
		Assert.Equal("Touch a line to send the monster there.", Text(Tutorial + "Message/Text"));
		TapTutorial(Tutorial + "L2");
		Assert.Single(PlayManager.SP.GetLiveMonsterList(2));
		Assert.False(GameTimer.SP.cStopped);
		Wait(() => GameObject.Find(Tutorial + "Message") != null);
		Assert.Equal("The heroes fight the monsters on their line.", Text(Tutorial + "Message/Text"));

		// the player keeps sending the first panel's monsters down the warrior's line until the panel is empty
		var panel = MonsterStatePanelGroup.SP.monsterStatePanelList[0];
		while (panel.GetMonsterCount() > 0 || PlayManager.SP.GetAllLiveMonsterCount(false) > 0)
		{
			if (GameTutorial.SP.IsTutorialShown()) TapTutorial("Game/Canvas/TutorialUIRoot");
			else if (PlayManager.SP.GetLiveMonsterList(2).Count == 0 && panel.GetMonsterCount() > 0) { Tap("Game/Canvas/Panels/Panel0"); Tap("Game/Canvas/Lines/L2"); }
			else Headless.Frame(1 / 30f);
			Assert.NotNull(GameObject.Find("Game/HeroSet/Warrior"));
		}
		Wait(() => GameObject.Find("Game/Canvas/Result/Lobby") != null);
		Assert.Equal("Stage 1 Clear!", Text("Game/Canvas/Result/Title"));
		Tap("Game/Canvas/Result/Lobby");
		Wait(() => Application.loadedLevelName == "StageScene" && GameObject.Find("LobbyMenu") != null);
		// The chapter's lobby shows its ten stage buttons.
		Assert.Equal(10, Object.FindObjectsOfType<StageButton>().Length);

		const string H = "PopupHeroInfo/Popup/", M = "PopupMonsterInfo/Popup/";
		LobbyMenuTests.Open("Menu/HeroButton");
		// Child 1 is the Wizard, seen because the first clear opened stage 2.
		Click(GameObject.Find(H + "Scroll/Content").transform.GetChild(1), "Button");
		Assert.Equal(("Wizard", "Lv.2", "2"), (Text(H + "Name"), Text(H + "Type"), Text(H + "Stat/Str/Value")));
		Click(H + "Tab3");
		Assert.Equal("Oak Staff", Text(H + "Item/Name"));
		Click(H + "ExitButton");
		LobbyMenuTests.Open("Menu/MonsterButton");
		Click(GameObject.Find(M + "Scroll/Content").transform.GetChild(1), "Button");
		Assert.Equal(("Lizardman", "4"), (Text(M + "Name"), Text(M + "Str/Value")));
	}

	// J16: the lobby hero encyclopedia shows a seen hero's level, stats, skill and weapon; unseen heroes stay "???".
	[Fact]
	public void HeroEncyclopediaShowsSeenHeroesAndHidesUnseenOnes()
	{
		Boot();
		ToLobby(5);
		CharacterManager.PrepareCharacterForLastStage();
		LobbyMenuTests.Open("Menu/HeroButton");
		const string P = "PopupHeroInfo/Popup/";
		Assert.Equal(5, GameObject.Find(P + "Scroll/Content").transform.childCount);
		Assert.Equal("Warrior", Text(P + "Name"));
		Assert.Equal("Lv.5", Text(P + "Type"));
		Assert.Equal("25", Text(P + "Stat/Str/Value"));
		Click(P + "Tab2");
		Assert.Equal("Bash", Text(P + "Skill/Name"));
		Click(P + "Tab3");
		Assert.Equal("Short Sword", Text(P + "Item/Name"));

		// Child 4 of the five is a hero not yet seen.
		Click(GameObject.Find(P + "Scroll/Content").transform.GetChild(4), "Button");
		Assert.Equal("???", Text(P + "Name"));
		Assert.Equal("???", Text(P + "Stat/Str/Value"));
	}

	// J17: in the lobby the monster encyclopedia lists all 21 monsters, unseen ones as "???", seen ones with stats for the
	// highest open stage; in a stage it lists the stage's monsters with their own level's stats.
	[Fact]
	public void MonsterEncyclopediaListsAllInLobbyAndTheStagesInGame()
	{
		Boot();
		ToLobby(3);
		CharacterManager.PrepareCharacterForLastStage();
		LobbyMenuTests.Open("Menu/MonsterButton");
		const string P = "PopupMonsterInfo/Popup/";
		Assert.Equal(21, GameObject.Find(P + "Scroll/Content").transform.childCount);
		Assert.Equal("Slime", Text(P + "Name"));
		Assert.Equal("6", Text(P + "Str/Value"));
		Click(GameObject.Find(P + "Scroll/Content").transform.GetChild(3), "Button");
		Assert.Equal("???", Text(P + "Name"));
		Click(P + "ExitButton");

		Click("Lobby/Canvas/Content/Buttons/Stage03");
		// True only if the monster slot appears within the given limit.
		Assert.True(Headless.RunUntil(() => GameObject.Find(StartPanel + "/Monster1") != null, 600));
		Click(StartPanel + "/Monster1");
		// In a stage the list narrows to the stage's three monsters; at stage 3's level Slime
		// keeps the same strength, 6, as in the lobby.
		Assert.Equal(3, GameObject.Find(P + "Scroll/Content").transform.childCount);
		Assert.Equal("Slime", Text(P + "Name"));
		Assert.Equal("Lv.3", Text(P + "Type"));
		Assert.Equal("6", Text(P + "Str/Value"));
		Assert.Equal("A soft slime that bounces at heroes.", Text(P + "Explanation"));
	}
}
