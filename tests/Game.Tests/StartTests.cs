// J1, the start as the host plays it: Title's roots, the managers, server login and connect, LevelDesign with the shipped
// stage data (Prefab/Stage/StageInfoList), then the first stage.
using UnityEngine;
using Xunit;

public class StartTests
{
	// The same scene roots as host/Program.cs.
	static void SceneRoots(string scene)
	{
		if (scene == "Title") { new GameObject("Detector").AddComponent<Detector>(); new GameObject("TitleManager").AddComponent<TitleManager>(); }
		if (scene != "LevelDesign") return;
		new GameObject("LevelDesigin").AddComponent<LevelDesigin>();
		Object.Instantiate(Resources.Load<GameObject>("Prefab/Stage/StageInfoList")).name = "StageInfoList";
		new GameObject("StageInfoSender").AddComponent<StageInfoSender>();
	}

	// J1: start: Title → managers → server login and connect → LevelDesign → the first stage
	[Fact]
	public void NewPlayerGoesFromTitleThroughLoginToTheFirstStage()
	{
		TestGame.Reset();
		Headless.SceneHook = SceneRoots;
		Application.LoadLevel("Title");
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "GameScene", 900));
		Assert.True(Singleton<ServerManager>.instance.Initialized());
		Assert.Equal(PlayerPrefs.GetString("user_id"), Server.System.inst.currentUser.Username);
		Assert.Equal("GameScene", Singleton<GameManager>.instance.CurrentScene);
		Assert.Equal(1, StageInfoSender.SP.GetStageNumber());
		Assert.True(DataBank.GetHeroData(Hero.ClassType.Warrior).cUsable);
		Assert.Null(DataBank.GetHeroData(Hero.ClassType.Wizard));
	}
}
