using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BattleTests;
using static Stet;

// J9/J10 beyond BattleTests, with its helpers, in the game's own scenes and the shipped chapter's stages: projectiles,
// the end of play, the timer and its refill, drops, tiles, a skill's status effect, the golem, the devil and the chimera.
public class JobsETests
{
	// The stage's data with its first monster panel holding `count` monsters (a fixed count), the other panels emptied.
	static StageInfoBundle OnlyFirstPanel(StageInfoBundle b, int count)
	{
		// An adjustRate of 0 keeps the count fixed. The other panels reset to default, so stage
		// data on the server or device cannot add monsters.
		b.monster1Info.count = count;
		b.monster1Info.adjustRate = 0;
		b.monster2Info = b.monster3Info = b.monster4Info = b.monster5Info = b.monster6Info = default;
		return b;
	}

	// The hero walks on until it stops to wait for its colleagues: drops then land within its reach.
	static void WaitForColleagues(GameHero hero)
	{
		// This checks against the hero's own line start plus waitColleagueDistance, with a limit
		// of 20.
		Until(() => hero.transform.position.x >= PlayManager.SP.GetHeroStartPosition(hero.cLineIndex).x + PlayManager.SP.waitColleagueDistance, 20);
	}

	// J9: a ranged hero shoots a projectile that flies to the monster and damages it when it hits.
	// Stage 5 as shipped: archer Lv5 (Arrow) with weapon_0009, mon_0005 Lv5 (same Dex: no miss, no critical).
	[Fact]
	public void RangedHeroShootsAProjectileThatHitsTheMonster()
	{
		// Boot returns the collected faults; every test ends by requiring them empty.
		var faults = Boot();
		Enter(5);
		var archer = HeroOf("Archer");
		var monster = Summon(0, archer.cLineIndex);
		float max = monster.cHpGauge.cMaxHP;

		var projectiles = PlayManager.SP.projectiles;
		// Waits until exactly one projectile exists and is moving. Full HP at that point shows
		// damage lands on the hit, not on the shot.
		Until(() => projectiles.childCount == 1 && projectiles.GetChild(0).GetComponent<Projectile>().moveable, 20);
		Assert.Equal(max, monster.cHpGauge.cCurHP);
		Until(() => monster.cHpGauge.cCurHP < max, 3);
		// Same Dex, so there is no miss and no critical: the damage is exactly PhysAtk minus
		// PhysDef.
		AssertHit(monster, Stat(archer, StetType.PhysAtk) - Stat(monster, StetType.PhysDef));
		Assert.Equal("Archer", monster.lastAttacker);
		// One step after the hit the projectile must be gone.
		Headless.Frame(Step);
		Assert.Equal(0, projectiles.childCount);
		Assert.Empty(faults);
	}

	// J9: the last monster killed wins the stage: time and live-hero bonus on the score, clear exp, the result window.
	// Stage 1 with two slimes.
	[Fact]
	public void KillingTheLastMonsterWinsTheStage()
	{
		var faults = Boot();
		Enter(1, b => OnlyFirstPanel(b, 2));
		var warrior = HeroOf("Warrior");
		var hero = (Hero)warrior.cModel;
		int level = hero.cLevel;
		Summon(0, warrior.cLineIndex);
		Summon(0, warrior.cLineIndex);
		var panel = GameSceneUI.SP.resultPanel;
		Until(() => panel.gameObject.activeSelf, 60);

		// The play counter in PlayerPrefs reads 1 after this first finished stage.
		Assert.Equal(1, PlayerPrefs.GetInt("IAP_PLAY_COUNT"));
		Assert.True(panel.transform.Find("WinBg").gameObject.activeSelf);
		Assert.Equal("Stage 1 Clear!", TestGame.Text(panel, "Title"));
		int score = GameScorePanel.SP.GetScore();
		// The timer term is truncated: with 10.5 s left, 1000 + 10000 + 10500 = 21500. The range
		// of 1 either side allows the timer's rounding.
		int bonus = 2 * 500 + 10000 + (int)(GameTimer.SP.cCurrentCount * 1000);
		Assert.InRange(score, bonus - 1, bonus + 1);
		Assert.Equal(score.ToString(), TestGame.Text(panel, "Score"));
		// the exp of both kills and of the clear, all at the level the hero entered with (stage 1: Lv1 -> Lv2 after the clear)
		Assert.Equal(2 * ExpCalculator.GetKillExp(level, false) + ExpCalculator.GetClearExp(level), hero.cGainExp, 3);
		Assert.Empty(faults);
	}

	// J9: at 0 the plus button greys out and the monsters not sent yet go in by themselves. Stage 1 with 2 s and two slimes.
	[Fact]
	public void TimeOutSendsTheRemainingMonsters()
	{
		var faults = Boot();
		Enter(1, b => { b.countTime = 2; return OnlyFirstPanel(b, 2); });
		var warrior = HeroOf("Warrior");
		// Nothing has been sent yet, so any monster in play later came from the timeout.
		Assert.Equal(0, PlayManager.SP.GetAllLiveMonsterCount(false));

		Until(() => GameTimer.SP.cCountEnd, 3);
		Assert.Equal("0", GameTimer.SP.timeText.text);
		Assert.False(GameObject.Find("Game/Canvas/Timer/Plus").GetComponent<Button>().interactable);
		// Both slimes go into the warrior's line within a second of the count ending, and the
		// panel empties.
		Until(() => PlayManager.SP.GetLiveMonsterList(warrior.cLineIndex).Count == 2, 1);
		Assert.Equal(0, MonsterStatePanelGroup.SP.monsterStatePanelList[0].GetMonsterCount());
		Assert.Empty(faults);
	}

	// J9: the plus button, confirmed, spends the player's timer item on the server for 20 more seconds. Stage 1.
	[Fact]
	public void PlusButtonSpendsATimerItemForTwentySeconds()
	{
		var faults = Boot();
		var user = Server.System.inst.currentUser;
		// The timer item is given on the server and fetched. Waiting until the game counts it
		// means the plus button has an item to spend.
		ParseServer.Set(user.ObjectId, new Dictionary<string, object> { { "itemTime", 1 } });
		Headless.Run(() => user.FetchAsync());
		TestGame.Wait(() => Singleton<GameManager>.instance.TimerCount == 1);
		Enter(1);

		TestGame.Click("Game/Canvas/Timer/Plus");
		// Opening the confirm popup stops the timer, so the 20 s is measured from a fixed value.
		Assert.True(GameTimer.SP.cStopped);
		float left = GameTimer.SP.cCurrentCount;
		TestGame.Click(Object.FindObjectOfType<PopupUseItemConfirm>(), "OneButton");
		TestGame.Wait(() => GameTimer.SP.cCurrentCount > left);
		// The lower bound allows for a little time running after the timer restarts; it never
		// exceeds left + 20.
		Assert.InRange(GameTimer.SP.cCurrentCount, left + 19.9f, left + 20);
		Assert.False(GameTimer.SP.cStopped);
		// The server value is converted because it may come back as int or long.
		Assert.Equal(0L, System.Convert.ToInt64(ParseServer.Find("_User").Single()["itemTime"]));
		Assert.Empty(faults);
	}

	// J10: a weapon for the hero's class, dropped by the monster carrying it, is equipped by the hero walking into it and
	// saved. Stage 3 with two of its first panel's monsters (mon_0003, the second carrying weapon_0002 for the warrior), sent
	// to the warrior (Lv3 with weapon_0001) once it waits for its colleagues.
	[Fact]
	public void DroppedWeaponIsEquippedByTheHeroOfItsClass()
	{
		var faults = Boot();
		Enter(3, b => OnlyFirstPanel(b, 2));
		var warrior = HeroOf("Warrior");
		var weapon = StageInfoSender.SP.GetStageInfoBundle().monster1Info.cWeaponInfo;
		Assert.Equal(Item.UsableClass.Warrior, weapon.usableClass);
		// Sending only once the hero waits makes the drop land within its reach.
		WaitForColleagues(warrior);
		Summon(0, warrior.cLineIndex);
		var carrier = Summon(0, warrior.cLineIndex);
		// The second monster summoned is the one carrying the weapon.
		Assert.Equal(weapon.keyword, carrier.cWeapon.keyword);

		Until(() => warrior.cWeapon.keyword == weapon.keyword, 30);
		// the stat the weapon raises, by its value (weapon_0002: PhysAtk +15), on top of the hero's own
		var raise = weapon.cEquipEffectList.Single(e => e.effectType == EquipEffect.EffectType.IncreaseStetValue);
		// Example: a base PhysAtk of 30 with weapon_0002's +15 gives 45.
		Assert.Equal(warrior.cModel.cStet.GetValue(raise.stetType) + raise.value, Stat(warrior, raise.stetType));
		Assert.Equal(weapon.keyword, DataBank.GetHeroData(Hero.ClassType.Warrior).cWeapon);
		// The item popup pauses the game until OK is touched.
		Assert.Equal(0f, Time.timeScale);
		TestGame.Click(Object.FindObjectOfType<PopupItemInfo>(), "OneButton");
		Until(() => GameSceneUI.SP.resultPanel.gameObject.activeSelf, 10);
		// The equipped weapon is also saved in the HERO_DATAS prefs.
		Assert.Contains(weapon.keyword, PlayerPrefs.GetString("HERO_DATAS"));
		Assert.Empty(faults);
	}

	// J10: a potion dropped by a monster heals the hero that walks into it by its rate of the hero's MaxHP.
	// Stage 7 with two of its panel 4 tankers (mon_0006 Lv7, the second carrying posion_0001), sent to the waiting thief.
	[Fact]
	public void DroppedPotionHealsTheHeroThatPicksItUp()
	{
		var faults = Boot();
		Enter(7, b => { b.monster5Info.count = 2; return b; });
		var thief = HeroOf("Thief");
		// Panel 4's item monster must be the second one summoned, which the Same check below
		// confirms.
		var carrier = MonsterStatePanelGroup.SP.monsterStatePanelList[4].cItemMonster;
		var heal = carrier.cPosion.cPosionEffectList.Single(e => e.effectType == PosionEffect.EffectType.RecoverHP);
		WaitForColleagues(thief);
		Summon(4, thief.cLineIndex);
		Assert.Same(carrier, Summon(4, thief.cLineIndex));

		Until(() => DropItemSpawner.GetDropItemCount(thief.cLineIndex) == 1, 30);
		// the frame the thief walks into it, its HP jumps: by the rate of MaxHP, give or take a frame of regeneration
		float max = thief.cHpGauge.cMaxHP, before = thief.cHpGauge.cCurHP, now = before;
		bool jumped = false;
		// HP is sampled each frame, and a rise of more than 1 is taken as the pickup. Regeneration
		// below that is not mistaken for it, and `before` keeps the last HP before the jump.
		Until(() => { if (!jumped) { before = now; now = thief.cHpGauge.cCurHP; jumped = now > before + 1; } return jumped; }, 10);
		Until(() => DropItemSpawner.GetDropItemCount(thief.cLineIndex) == 0, 1);
		Assert.True(before < max);
		// Example: MaxHP 200, HP 150, rate 30 gives min(200, 150 + 60) = 200.
		float healed = System.Math.Min(max, before + max * heal.rate / 100);
		// The extra 0.1 allows one frame of regeneration.
		Assert.InRange(now, healed, healed + 0.1f);
		Assert.Empty(faults);
	}

	// J10: a speed potion speeds up the hero that picks it up for its seconds. Stage 7 as the potion above, its effect made
	// FastMove (+5 for 3 s).
	[Fact]
	public void DroppedSpeedPotionSpeedsTheHeroUpForItsSeconds()
	{
		var faults = Boot();
		Enter(7, b => { b.monster5Info.count = 2; return b; });
		var thief = HeroOf("Thief");
		var carrier = MonsterStatePanelGroup.SP.monsterStatePanelList[4].cItemMonster;
		var effect = carrier.cPosion.cPosionEffectList.Single();
		// The carrier's potion is edited before it drops, so the pickup applies the FastMove
		// values.
		effect.effectType = PosionEffect.EffectType.FastMove;
		effect.increase = 5;
		effect.seconds = 3;
		WaitForColleagues(thief);
		Summon(4, thief.cLineIndex);
		Summon(4, thief.cLineIndex);

		Until(() => DropItemSpawner.GetDropItemCount(thief.cLineIndex) == 1, 30);
		Until(() => thief.cEffector.moveFastValue == 5, 10);
		float start = GameTimer.cTime;
		Until(() => thief.cEffector.moveFastValue == 0, 5);
		// 3 s of game time, with 0.2 s either side for frame steps.
		Assert.InRange(GameTimer.cTime - start, 2.8f, 3.2f);
		Assert.Empty(faults);
	}

	// J10: a tile speeds up the hero walking over it, until the hero steps off it. Stage 8 as shipped (tile_fast, tile_slow).
	[Fact]
	public void TileSpeedsTheHeroUpWhileItIsOnIt()
	{
		var faults = Boot();
		Enter(8);
		var tile = Object.FindObjectsOfType<GameTile>().Single(t => t.cTileEffectList[0].effectType == TileEffect.EffectType.FastMove);
		float increase = tile.cTileEffectList[0].increase;
		// Single: exactly one line starts at the tile's z.
		int line = Enumerable.Range(0, 5).Single(i => PlayManager.SP.GetHeroStartPosition(i).z == tile.transform.position.z);
		var hero = (GameHero)PlayManager.SP.GetLiveHeroInLine(line);
		// The hero starts before the tile, so it must walk onto it and then off it.
		Assert.True(hero.transform.position.x < tile.transform.position.x);

		Until(() => hero.cEffector.moveFastValue == increase, 10);
		Until(() => hero.cEffector.moveFastValue == 0, 10);
		Assert.True(hero.transform.position.x > tile.transform.position.x);
		Assert.Empty(faults);
	}

	// J10: a skill's timed status effect: the stunned monster stops fighting for the effect's seconds of game time.
	// Stage 5 with its warrior given skill_0002 (Faint, 2 s), the tanker mon_0006 Lv5 of panel 2.
	[Fact]
	public void StunSkillStopsTheMonsterForItsDuration()
	{
		var faults = Boot();
		Enter(5, b =>
		{
			var skill = SkinManager.SP.GetSkillSkin("skill_0002");
			skill.InitializeEffectList();
			// Set in the Enter callback, so the warrior enters the stage with this skill.
			DataBank.GetHeroData(Hero.ClassType.Warrior).cSkill = skill.skillInfo.keyword; // the player's warrior has it
			return b;
		});
		var warrior = HeroOf("Warrior");
		var faint = warrior.cSkill.cSkillEffectList.Single(e => e.effectType == SkillEffect.EffectType.Faint);
		// A full item gauge means the skill is ready; the wait allows its cool time plus 1 s.
		Until(() => warrior.cItemGauge.cFillValue == 1f, warrior.cSkill.cCoolTime + 1);
		var monster = Summon(2, warrior.cLineIndex);

		Until(() => monster.cEffector.faintingCount == 1, 10);
		float start = GameTimer.cTime;
		Until(() => monster.cState == GameCharacter.State.Stun, 1);
		Until(() => monster.cEffector.faintingCount == 0, faint.periodSecondX + 2);
		// The stun lasts at least the effect's seconds and ends within 0.2 s after.
		Assert.InRange(GameTimer.cTime - start, faint.periodSecondX, faint.periodSecondX + 0.2f);
		// The monster is still alive, so the stun did not end by death.
		Assert.True(monster.cHpGauge.cCurHP > 0);
		Assert.Empty(faults);
	}

	// J10: a range-shortening skill cast again while its effect lasts keeps the shortened range. Stage 5 with its warrior
	// given skill_0002, its faint made a 30 s MakeShort (distance 2) and its cool time 2 s, the tanker mon_0006 of panel 2.
	[Fact]
	public void ShortRangeSkillCastAgainKeepsTheRangeShort()
	{
		var faults = Boot();
		Enter(5, b =>
		{
			var skin = SkinManager.SP.GetSkillSkin("skill_0002");
			skin.skillInfo.coolTime = 2;
			var effect = skin.GetComponents<SkillEffectSkin>().Single(e => e.skillEffect.effectType == SkillEffect.EffectType.Faint).skillEffect;
			effect.effectType = SkillEffect.EffectType.MakeShort;
			effect.periodSecondX = 30;
			effect.distance = 2;
			// The effect list is rebuilt after the edits, so the skill uses the MakeShort values.
			skin.InitializeEffectList();
			DataBank.GetHeroData(Hero.ClassType.Warrior).cSkill = skin.skillInfo.keyword;
			return b;
		});
		var warrior = HeroOf("Warrior");
		Until(() => warrior.cItemGauge.cFillValue == 1f, warrior.cSkill.cCoolTime + 1);
		var monster = Summon(2, warrior.cLineIndex);

		// The first cast sets the monster's range to 2.
		Until(() => monster.cEffector.targetRangeValue == 2, 15);
		Until(() => warrior.cItemGauge.cFillValue == 1f, 5);
		Until(() => warrior.cState == GameCharacter.State.Skill, 5);
		Until(() => warrior.cState != GameCharacter.State.Skill, 5);
		// The condition is never true, so this just runs play for the whole limit while the 30 s
		// effect lasts.
		Headless.RunUntil(() => false, 15);
		Assert.Equal(2, monster.cEffector.targetRangeValue);
		Assert.Empty(faults);
	}

	// J10: a summoning skill puts a golem in the hero's line; it draws the monster's attacks until its time is up.
	// Stage 5 as shipped: druid Lv5 with skill_0012 (SummonGolem), the tanker mon_0006 of panel 2.
	[Fact]
	public void SummonedGolemDrawsTheMonsterUntilItsTimeIsUp()
	{
		var faults = Boot();
		Enter(5);
		var druid = HeroOf("Druid");
		var golem = druid.cSkill.cGolem;
		Assert.False(golem.gameObject.activeSelf);
		Until(() => druid.cItemGauge.cFillValue == 1f, druid.cSkill.cCoolTime + 1);
		var monster = Summon(2, druid.cLineIndex);

		// The golem is hidden until the skill puts it in the druid's line.
		Until(() => golem.cVisible, 15);
		Assert.Equal(druid.cLineIndex, golem.cLineIndex);
		// The golem takes damage within the effect's seconds, and the monster targets it.
		Until(() => golem.cHpGauge.cCurHP < golem.cHpGauge.cMaxHP, druid.cSkill.cSkillEffectList[0].seconds);
		Assert.Same(golem, monster.cTarget);
		Until(() => !golem.cVisible, druid.cSkill.cSkillEffectList[0].seconds + 1);
		Assert.Empty(faults);
	}

	// J10: the devil (mon_0010, its view's skill list: skill_0002, skill_0008, skill_0014) enters with a skill of its list,
	// uses it when its gauge is full, then takes a new one. Stage 7 with its devils (panel 2) at Lv10, sent to the druid.
	[Fact]
	public void DevilUsesASkillOfItsListThenTakesANewOne()
	{
		var faults = Boot();
		// Level 10 is set for the devils of panel 2.
		Enter(7, b => { b.monster3Info.level = 10; return b; });
		var skills = new[] { "skill_0002", "skill_0008", "skill_0014" };
		var devil = Summon(2, HeroOf("Druid").cLineIndex);
		Assert.IsType<GameDevil>(devil);
		var skill = devil.cSkill;
		Assert.Contains(skill.keyword, skills);
		Assert.Equal(Item.UsableClass.Monster, skill.cUsableClass);

		Until(() => devil.cState == GameCharacter.State.Skill, 15);
		// After using its skill the devil holds a different skill object.
		Until(() => devil.cSkill != skill, 5);
		Assert.Contains(devil.cSkill.keyword, skills);
		Assert.Equal(Item.UsableClass.Monster, devil.cSkill.cUsableClass);
		Assert.Empty(faults);
	}

	// J10: the chimera (mon_0011) takes the form of one of the stage's heroes after entering, and its own again when it dies.
	// Stage 8 as shipped: two chimeras in panel 0, sent to the warrior.
	[Fact]
	public void ChimeraTakesAHerosFormAndItsOwnWhenItDies()
	{
		var faults = Boot();
		Enter(8);
		var bundle = StageInfoSender.SP.GetStageInfoBundle();
		var chimera = Summon(0, HeroOf("Warrior").cLineIndex);
		Assert.IsType<GameChimera>(chimera);
		var body = chimera.transform.Find("Body");
		var own = bundle.monster1Info.cMonsterInfo;
		Assert.Equal(own.keyword, chimera.cModel.cKeyword);

		Until(() => chimera.cModel.cKeyword != own.keyword, 5);
		// In another form the devil's own Body is scaled to almost 0.
		Assert.True(body.localScale.x < 0.001f);
		// The form is the one Animator child at scale one other than Body; its name is the hero's
		// class.
		var form = chimera.GetComponentsInChildren<Animator>().Single(a => a.transform != body && a.transform.localScale == Vector3.one).transform.name;
		var heroInfo = bundle.GetStageHeroInfoList().Single(h => h.cHeroInfo.classType.ToString() == form).cHeroInfo;
		Assert.Equal(heroInfo.keyword, chimera.cModel.cKeyword);
		Assert.Equal(heroInfo.attackType, chimera.cModel.cAttackType);

		Until(() => chimera.cHpGauge.cCurHP == 0, 30);
		// One step after death is needed before the own form comes back.
		Headless.Frame(Step);
		Assert.Equal(Vector3.one, body.localScale);
		Assert.Equal(own.keyword, chimera.cModel.cKeyword);
		Assert.Equal(own.attackType, chimera.cModel.cAttackType);
		Assert.Empty(faults);
	}
}
