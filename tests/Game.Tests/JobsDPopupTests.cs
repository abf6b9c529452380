using System.Linq;
using UnityEngine;
using Xunit;
using static JobsDTests;
using static TestGame;

// The first stage's opening and tutorial, and the hero and monster encyclopedias (scenes from Views/JobsD, see JobsDTests).
public class JobsDPopupTests
{
	// J13: a new player gets stage 1 with the opening cut scene; touching it through starts play with the summon tutorial,
	// and touching the tutorial leads to its next step.
	[Fact]
	public void OpeningCutSceneLeadsToTheSummonTutorial()
	{
		JobsDTests.Boot();
		Application.LoadLevel("LevelDesign");
		Assert.True(Headless.RunUntil(() => GameObject.Find("PopupCutScene/Popup/Scenes/opening/Page1") != null, 600));
		Assert.Equal(1, StageInfoSender.SP.GetStageNumber());
		Assert.True(CutSceneManager.IsCutScenePlayed(EnumClass.EnumCutScene.opening));
		Assert.Equal(0, PlayerPrefs.GetInt("tutorialPlayed0", -1));

		Click("PopupCutScene/Popup/Screen");
		Assert.True(Headless.RunUntil(() => GameTutorial.SP.IsTutorialShown() && GameObject.Find("Game/Canvas/Tutorial/Message") != null, 60));
		Assert.Null(GameObject.Find("PopupCutScene"));
		Assert.Equal("Heroes are coming! Let's summon monsters to meet them.", Text("Game/Canvas/Tutorial/Message/Text"));
		Assert.True(GameObject.Find("Game/Canvas/Tutorial/Black").activeSelf);
		Assert.True(PlayManager.SP.GetLiveHeroList(false).Count == 1 && GameObject.Find(StartPanel) == null);
		Assert.Equal(5f, Singleton<GameManager>.instance.HeartCount);

		Headless.RunUntil(() => Time.time > GameTutorial.SP.touchEnableTime, 30);
		GameTutorial.SP.OnPointUpTutorials();
		Headless.Frame(1 / 30f);
		Assert.Equal("Touch a monster to select it.", Text("Game/Canvas/Tutorial/Message/Text"));
	}

	// J16: the lobby hero encyclopedia shows a seen hero's level, stats, skill and weapon; unseen heroes stay "???".
	[Fact]
	public void HeroEncyclopediaShowsSeenHeroesAndHidesUnseenOnes()
	{
		ToLobby(3);
		CharacterManager.PrepareCharacterForLastStage();
		Singleton<PopupManager>.instance.OpenHeroInformation(true);
		const string P = "PopupHeroInfo/Popup/";
		Assert.Equal(5, GameObject.Find(P + "Scroll/Content").transform.childCount);
		Assert.Equal("Warrior", Text(P + "Name"));
		Assert.Equal("Lv.5", Text(P + "Type"));
		Assert.Equal("25", Text(P + "Stat/Str/Value"));
		Click(P + "Tab2");
		Assert.Equal("Bash", Text(P + "Skill/Name"));
		Click(P + "Tab3");
		Assert.Equal("Short Sword", Text(P + "Item/Name"));

		Click(GameObject.Find(P + "Scroll/Content").transform.GetChild(1), "Button");
		Assert.Equal("???", Text(P + "Name"));
		Assert.Equal("???", Text(P + "Stat/Str/Value"));
	}

	// J17: in the lobby the monster encyclopedia lists all 21 monsters, unseen ones as "???", seen ones with stats for the
	// highest open stage; in a stage it lists the stage's monsters with their own level's stats.
	[Fact]
	public void MonsterEncyclopediaListsAllInLobbyAndTheStagesInGame()
	{
		ToLobby(3);
		CharacterManager.PrepareCharacterForLastStage();
		Singleton<PopupManager>.instance.OpenMonsterInformation(true);
		const string P = "PopupMonsterInfo/Popup/";
		Assert.Equal(21, GameObject.Find(P + "Scroll/Content").transform.childCount);
		Assert.Equal("Slime", Text(P + "Name"));
		Assert.Equal("9", Text(P + "Str/Value"));
		Click(GameObject.Find(P + "Scroll/Content").transform.GetChild(2), "Button");
		Assert.Equal("???", Text(P + "Name"));
		Click(P + "ExitButton");

		Click("Lobby/Canvas/Content/Buttons/Stage03");
		Assert.True(Headless.RunUntil(() => GameObject.Find(StartPanel + "/Monster1") != null, 600));
		Click(StartPanel + "/Monster1");
		Assert.Equal(2, GameObject.Find(P + "Scroll/Content").transform.childCount);
		Assert.Equal("Lizardman", Text(P + "Name"));
		Assert.Equal("Lv.4", Text(P + "Type"));
		Assert.Equal("16", Text(P + "Str/Value"));
		Assert.Equal("A scaled lizardman that fights in the front line.", Text(P + "Explanation"));
	}
}
