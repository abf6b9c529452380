using Xunit;

public class ExpCalculatorTests
{
	// J11: the exp rules that kills, clears and level-ups rest on
	[Fact]
	public void KillAndClearExpFollowStageLevelAndHeroLevel()
	{
		ExpCalculator.InitForStageInfo(10, 3);
		// At level 3 the exp to the next level is 50 × 1.1² = 60.5.
		double maxExp = 50 * 1.1 * 1.1;
		Assert.Equal(maxExp, ExpCalculator.GetMaxExpForNextLevel(3), 3);
		Assert.Equal(maxExp * 0.4 / 10 + 0.01, ExpCalculator.GetKillExp(3, false), 3);
		Assert.Equal((maxExp * 0.4 / 10) * 5 * 0.5 + 0.01, ExpCalculator.GetKillExp(4, true), 3);
		Assert.Equal(maxExp * 0.6 * 4 + 0.01, ExpCalculator.GetClearExp(1), 3);
	}
}
