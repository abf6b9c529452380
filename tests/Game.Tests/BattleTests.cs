using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Stet;
using Random = UnityEngine.Random;

// J9/J10/J11 in the game's own scenes: the booted game goes through the lobby into a stage of the shipped chapter
// (LevelDesign's StageInfoList), its data edited first where a rule needs a particular line-up, and the player acts
// through GameScene's views: a monster panel, then a line panel. The shared helpers below are used by JobsETests too.
public class BattleTests
{
	/// <summary>
	/// One frame of 1/30 s; Until turns seconds into frames at 30 per second, so 20 s gives 600
	/// frames.
	/// </summary>
	internal const float Step = 1 / 30f;

	// A fresh game with every tutorial played (none pauses play); exceptions the game logs go into the list returned.
	internal static List<string> Boot()
	{
		TestGame.Boot();
		foreach (TutorialManager.TutorialKind kind in Enum.GetValues(typeof(TutorialManager.TutorialKind)))
			TutorialManager.SetTutorialPlayed(kind);
		var faults = new List<string>();
		Headless.Log += (type, text) => { if (type == LogType.Exception) faults.Add(text); };
		return faults;
	}

	// From the lobby (stages 1..stage open) into the stage, its shipped data changed by edit if given, with a fixed random
	// seed; the start popup's button starts play.
	internal static void Enter(int stage, Func<StageInfoBundle, StageInfoBundle> edit = null)
	{
		TestGame.ToLobby(stage);
		// Seeding with the stage number makes the stage's random draws repeat from run to run.
		Random.InitState(stage);
		if (edit == null)
			TestGame.ToStage(stage);
		else
		{
			// as StageButton.LoadGameScene does, with the edited copy of the stage's data
			if (StageInfoSender.SP == null) new GameObject("StageInfoSender").AddComponent<StageInfoSender>();
			// edit gets the shipped bundle, and whatever it returns is what GameScene loads.
			StageInfoSender.SP.SetStageInfoBundle(edit(StageInfoList.SP.GetStageInfo(stage).stageInfoBundle));
			Singleton<GameManager>.instance.ChangeScene("GameScene");
			// StartPlay presses the start popup's button, so the popup must be open first.
			TestGame.Wait(() => Singleton<PopupManager>.instance.FindPopup("PopupGameStart") != null);
		}
		TestGame.StartPlay();
	}

	internal static GameHero HeroOf(string name) { return GameObject.Find("Game/HeroSet/" + name).GetComponent<GameHero>(); }

	// The player touches monster panel `panel`, then the line panel of `line`: the panel's next monster, sent.
	internal static GameMonster Summon(int panel, int line)
	{
		// Read before the taps so the assertion can check that this very monster went into the
		// line.
		var next = MonsterStatePanelGroup.SP.monsterStatePanelList[panel].GetMonsterList()[0];
		TestGame.Tap("Game/Canvas/Panels/Panel" + panel);
		TestGame.Tap("Game/Canvas/Lines/L" + line);
		Assert.Contains(next, PlayManager.SP.GetLiveMonsterList(line));
		return next;
	}

	/// <summary>
	/// The frame count is truncated: cCoolTime + 1 = 3.5 s gives 105 frames.
	/// </summary>
	internal static void Until(Func<bool> done, float seconds) { Assert.True(Headless.RunUntil(done, (int)(seconds * 30), Step)); }

	internal static float Stat(GameCharacter character, StetType type) { return character.cModel.cStet.GetAdjustValue(type); }

	// The character's HP right after a hit of `damage` from full: give or take the regeneration of the frame it landed in.
	internal static void AssertHit(GameCharacter character, float damage)
	{
		// One frame of regeneration is max * HPRegen * Step (20 HP at 0.03 gives 0.02). It and
		// 0.001 of float slack bound the HP from above.
		float max = character.cHpGauge.cMaxHP, regen = max * Stat(character, StetType.HPRegen) * Step;
		Assert.InRange(character.cHpGauge.cCurHP, max - damage - 0.001f, max - damage + regen + 0.001f);
	}

	// J9: a summoned monster meets the hero of its line; the hero's hit takes PhysAtk - PhysDef off its HP, the kill gives
	// score and exp. Stage 1 as shipped: warrior Lv1 with weapon_0001, slimes (mon_0001) Lv1.
	[Fact]
	public void HeroAttackLowersMonsterHpAndTheKillGivesScoreAndExp()
	{
		var faults = Boot();
		Enter(1);
		var warrior = HeroOf("Warrior");
		var slime = Summon(0, warrior.cLineIndex);
		float max = slime.cHpGauge.cMaxHP;
		Assert.Equal(Stat(slime, StetType.MaxHP), max);

		// Waits for the first hit, before the slime can be hit again.
		Until(() => slime.cHpGauge.cCurHP < max, 20);
		// same level, no penetration: the damage is PhysAtk - PhysDef (15 - 2 on 20 HP)
		Assert.Equal(GameCharacter.HitType.Hit, slime.lastHitType);
		AssertHit(slime, Stat(warrior, StetType.PhysAtk) - Stat(slime, StetType.PhysDef));
		Assert.Equal("Warrior", slime.lastAttacker);

		Until(() => slime.cHpGauge.cCurHP == 0, 20);
		// One frame past HP 0 before the checks on the live list, score and exp.
		Headless.Frame(Step);
		Assert.DoesNotContain(slime, PlayManager.SP.GetLiveMonsterList(warrior.cLineIndex));
		Assert.Equal(500, GameScorePanel.SP.GetScore());
		Assert.Equal(ExpCalculator.GetKillExp(warrior.cModel.cLevel, false), ((Hero)warrior.cModel).cGainExp, 3);
		Assert.True(warrior.cHpGauge.cCurHP > 0);
		Assert.Empty(faults);
	}

	// J10: the hero's full item gauge starts its skill on the first target, pausing the timer while it casts.
	// Stage 5 as shipped: warrior Lv5 with skill_0001 (PhysicalAttack, 250% of PhysAtk), the tanker mon_0006 Lv5 of panel 2.
	[Fact]
	public void FullItemGaugeStartsTheHeroSkill()
	{
		var faults = Boot();
		Enter(5);
		var warrior = HeroOf("Warrior");
		// The gauge must be full before the summon so that the skill fires on this first target.
		Until(() => warrior.cItemGauge.cFillValue == 1f, warrior.cSkill.cCoolTime + 1);
		var monster = Summon(2, warrior.cLineIndex);
		float max = monster.cHpGauge.cMaxHP;

		Until(() => warrior.cState == GameCharacter.State.Skill, 10);
		Assert.True(GameTimer.SP.cStopped);
		Assert.Equal(0f, warrior.cItemGauge.cFillValue);
		// The cast has started but not landed, so the target's HP is still full.
		Assert.Equal(max, monster.cHpGauge.cCurHP);
		Until(() => monster.cHpGauge.cCurHP < max, warrior.cSkill.cCastingTime + 1);
		var effect = warrior.cSkill.cSkillEffectList[0];
		Assert.Equal(SkillEffect.EffectType.PhysicalAttack, effect.effectType);
		// rate is a percentage: 250 gives 2.5 × PhysAtk, then PhysDef comes off.
		AssertHit(monster, Stat(warrior, StetType.PhysAtk) * effect.rate / 100 - Stat(monster, StetType.PhysDef));
		// One frame after the hit for the cast to end and the timer to run again.
		Headless.Frame(Step);
		Assert.False(GameTimer.SP.cStopped);
		Assert.NotEqual(GameCharacter.State.Skill, warrior.cState);
		Assert.Empty(faults);
	}

	// J11: kill exp levels the hero up, remakes its stats (HP refilled) and writes the hero data.
	// Stage 5 with the player's warrior at Lv1 and two slimes (mon_0001) Lv1 as its only monsters.
	[Fact]
	public void KillExpLevelsTheHeroUpAndWritesHeroData()
	{
		var faults = Boot();
		Enter(5, b =>
		{
			// Runs before ChangeScene, so the scene builds the warrior at Lv1.
			DataBank.GetHeroData(Hero.ClassType.Warrior).cLevelW = 1; // the lobby saved it at stage 5's level
			b.monster1Info = new StageMonsterInfo { monsterSkin = SkinManager.SP.GetMonsterSkin("mon_0001"), usable = true, level = 1, count = 2 };
			// The other three slots are emptied, leaving the slimes as the stage's only monsters.
			b.monster2Info = b.monster3Info = b.monster4Info = default;
			return b;
		});
		var warrior = HeroOf("Warrior");
		var slime = Summon(0, warrior.cLineIndex);
		Assert.Equal(1, warrior.cModel.cLevel);
		Until(() => slime.cHpGauge.cCurHP == 0, 30);
		Headless.Frame(Step);

		// stage 5's kill exp for a Lv1 hero, one of 2 monsters: 50*1.1^4 * 0.4 / 2 * 0.5^(1-5) + 0.01 = 234.26 -> Lv5
		double exp = ExpCalculator.GetKillExp(1, false);
		int level = 1;
		// Spends the exp level by level while the remainder covers the next level's cost. What is
		// left is the exp within the reached level, compared with cExpR to 3 places.
		for (; ExpCalculator.GetMaxExpForNextLevel(level) <= exp; level++) exp -= ExpCalculator.GetMaxExpForNextLevel(level);
		Assert.Equal(5, level);
		Assert.Equal(level, warrior.cModel.cLevel);
		HeroData data = DataBank.GetHeroData(Hero.ClassType.Warrior);
		Assert.Equal(level, data.cLevelR);
		Assert.Equal(exp, data.cExpR, 3);
		// The level-up refills HP to the new level's max, taken from the hero skin's stat factor.
		float maxHp = SkinManager.SP.GetHeroSkin("hero_0001").heroInfo.stetFactor.getMaxHP(level);
		Assert.Equal(maxHp, warrior.cHpGauge.cMaxHP);
		Assert.Equal(maxHp, warrior.cHpGauge.cCurHP);
		Assert.Empty(faults);
	}

	// J9: a hit boss asks the player for a line (play pauses) and travels to the one touched, to that line's hero.
	// Stage 10 as shipped: the boss mon_1001 in panel 3, the five heroes.
	[Fact]
	public void HitBossTravelsToTheLineThePlayerTouches()
	{
		var faults = Boot();
		Enter(10);
		var warrior = HeroOf("Warrior");
		var archer = HeroOf("Archer");
		var boss = Summon(3, warrior.cLineIndex);
		Assert.Equal(Monster.ClassType.Boss, ((Monster)boss.cModel).classType);

		Until(() => PlayManager.SP.isTravelSelectMode(), 30);
		Assert.True(GameTimer.SP.cStopped);
		// The boss asks for a line only once it is at or below 2/3 of its max HP.
		Assert.True(boss.cHpGauge.cCurHP <= boss.cHpGauge.cMaxHP * 2 / 3);

		// While the line choice is open, touching a line picks the boss's destination instead of
		// sending a monster.
		TestGame.Tap("Game/Canvas/Lines/L" + archer.cLineIndex);
		Assert.False(PlayManager.SP.isTravelSelectMode());
		Until(() => boss.cLineIndex == archer.cLineIndex && boss.cTarget == archer, 20);
		Assert.Contains(boss, PlayManager.SP.GetLiveMonsterList(archer.cLineIndex));
		Assert.DoesNotContain(boss, PlayManager.SP.GetLiveMonsterList(warrior.cLineIndex));
		Assert.Empty(faults);
	}

	// A usable hero without armor takes its line like the others. Stage 2 with the player's wizard unarmored.
	[Fact]
	public void HeroWithoutArmorIsPlacedAndCounted()
	{
		var faults = Boot();
		Enter(2, b =>
		{
			b.wizardInfo.armorSkin = null;
			DataBank.GetHeroData(Hero.ClassType.Wizard).cArmor = null;
			return b;
		});
		var wizard = HeroOf("Wizard");
		Assert.Null(wizard.cArmor);
		Assert.Equal(2, PlayManager.SP.cHeroCount);
		Assert.Same(wizard, PlayManager.SP.GetLiveHeroInLine(wizard.cLineIndex));
		Assert.Equal(Stat(wizard, StetType.MaxHP), wizard.cHpGauge.cMaxHP);
		// Runs all 30 frames, since the condition never holds, so that errors from the unarmored
		// hero show up in faults.
		Headless.RunUntil(() => false, 30);
		Assert.Empty(faults);
	}
}
