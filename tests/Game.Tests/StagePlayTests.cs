using UnityEngine;
using Xunit;
using static TestGame;

// J9/J10/J13: stages played on from their item tutorials to their end, in the game's own scenes (GameScene's views).
public class StagePlayTests
{
	/// <summary>
	/// 18: ToLobby marks every tutorial played, so this reset must come after it; only the potion
	/// tutorial then shows.
	/// </summary>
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

		// The tap is held back until Time.time passes touchEnableTime.
		Wait(() => Time.time > GameTutorial.SP.touchEnableTime);
		Tap("Game/Canvas/TutorialUIRoot");
		Assert.False(GameTimer.SP.cStopped);
		BattleTests.Summon(0, BattleTests.HeroOf("Warrior").cLineIndex);
		// The timer's number is read before the run and again after it; a countdown makes the
		// second one lower.
		string time = Text("Game/Canvas/Timer/Text");
		// A condition that is never true makes RunUntil run all 45 frames.
		Headless.RunUntil(() => false, 45);
		Assert.True(int.Parse(Text("Game/Canvas/Timer/Text")) < int.Parse(time));
	}

	// J9/J10: a won stage ends in its result once the drop it threw is gone, and ends once though a hero falls meanwhile.
	// Stage 2 with only its potion monster, sent down the wizard's line once the heroes have walked on: it falls ahead of
	// the wizard, who walks on to the potion; the warrior takes a deadly hit while the end of play waits for the drop.
	[Fact]
	public void WinWithADropThrownEndsInTheResult()
	{
		var faults = BattleTests.Boot();
		BattleTests.Enter(2, b =>
		{
			// Count, minCount and maxCount all at 1, with monster2Info cleared, leave one monster
			// in the stage.
			b.monster1Info.count = b.monster1Info.minCount = b.monster1Info.maxCount = 1;
			b.monster2Info = default;
			return b;
		});
		// 15 * 30 = 450 frames pass before the summon, so the heroes have walked on.
		Headless.RunUntil(() => false, 15 * 30);
		var monster = BattleTests.Summon(0, BattleTests.HeroOf("Wizard").cLineIndex);
		Assert.NotNull(monster.cPosion);

		BattleTests.Until(() => DropItemSpawner.GetDropItemTotalCount() == 1, 30);
		var warrior = BattleTests.HeroOf("Warrior");
		// Damage equal to the warrior's max HP is the deadly hit, dealt while the drop is still
		// out.
		warrior.SetDirectDamage(warrior.cHpGauge.cMaxHP);
		BattleTests.Until(() => GameObject.Find("Game/Canvas/Result") != null, 30);
		// The result shows only once no drop is left.
		Assert.Equal(0, DropItemSpawner.GetDropItemTotalCount());
		Assert.Equal("Stage 2 Clear!", Text("Game/Canvas/Result/Title"));
		Headless.RunUntil(() => false, 4 * 30);
		// IAP_PLAY_COUNT at 1 after 120 more frames shows the stage's end counted once, though a
		// hero fell.
		Assert.Equal(1, PlayerPrefs.GetInt("IAP_PLAY_COUNT"));
		Assert.Empty(faults);
	}
}
