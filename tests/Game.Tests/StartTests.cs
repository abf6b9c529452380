// J1, the start as the host plays it: Title's roots, the managers, server login and connect, LevelDesign with the shipped
// stage data, all from the scene views under Scene/, then the first stage.
using UnityEngine;
using Xunit;

public class StartTests
{
	// J1: start: Title → managers → server login and connect → LevelDesign → the first stage
	[Fact]
	public void NewPlayerGoesFromTitleThroughLoginToTheFirstStage()
	{
		TestGame.Reset();
		Headless.SceneHook = TestGame.SceneViews();
		Application.LoadLevel("Title");
		// The whole start must reach GameScene within 900 frames.
		Assert.True(Headless.RunUntil(() => Application.loadedLevelName == "GameScene", 900));
		Assert.True(Singleton<ServerManager>.instance.Initialized());
		// The user_id kept in PlayerPrefs is the logged-in server user's Username.
		Assert.Equal(PlayerPrefs.GetString("user_id"), Server.System.inst.currentUser.Username);
		Assert.Equal("GameScene", Singleton<GameManager>.instance.CurrentScene);
		Assert.Equal(1, StageInfoSender.SP.GetStageNumber());
		Assert.True(DataBank.GetHeroData(Hero.ClassType.Warrior).cUsable);
		// A new player has the warrior usable and no wizard data at all.
		Assert.Null(DataBank.GetHeroData(Hero.ClassType.Wizard));
	}
}
