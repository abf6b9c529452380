using UnityEngine;
using Xunit;
using static TestGame;

// J13: stages played on from their item tutorials, in the game's own scenes (GameScene's views).
public class StagePlayTests
{
	const string Tutorial = "Game/Canvas/TutorialUIRoot/";

	// J13: stage 2's potion tutorial stops play on its first step; the player's touch on it lets play go on: the first
	// panel's next monster goes down the warrior's line and the timer runs.
	[Fact]
	public void PotionTutorialLetsPlayGoOn()
	{
		Boot();
		ToLobby(2);
		PlayerPrefs.SetInt("tutorialPlayed" + (int)TutorialManager.TutorialKind.Posion, 0); // a player who has not seen it
		ToStage(2);
		StartPlay();
		Wait(() => GameObject.Find(Tutorial + "Message") != null);
		Assert.Equal("This monster carries a potion.", Text(Tutorial + "Message/Text"));
		Assert.True(GameTimer.SP.cStopped);

		Wait(() => Time.time > GameTutorial.SP.touchEnableTime);
		Tap("Game/Canvas/TutorialUIRoot");
		Assert.False(GameTimer.SP.cStopped);
		BattleTests.Summon(0, BattleTests.HeroOf("Warrior").cLineIndex);
		string time = Text("Game/Canvas/Timer/Text");
		Headless.RunUntil(() => false, 45);
		Assert.True(int.Parse(Text("Game/Canvas/Timer/Text")) < int.Parse(time));
	}
}
