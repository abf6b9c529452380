using System.Collections.Generic;
using UnityEngine;
using Xunit;

// J9/J10: a small stage from the test views in Views/Battle (Stage.prefab: managers, play field with five lines, a hero set,
// skins with stats, gauges, timer, monster panel, line touch panels, Slime.prefab). The test makes the stage as GameStageMaker
// does, starts play, summons monsters as the player does (monster panel, then a line panel), and runs the player loop.
public class BattleTests : System.IDisposable
{
	const float Step = 1 / 30f;
	readonly List<string> exceptions = new List<string>();
	readonly string resourcesRoot = Headless.ResourcesRoot;

	public void Dispose() { Headless.ResourcesRoot = resourcesRoot; }

	void LoadStage() { LoadStage(exceptions); }

	// A fresh loop with the stage (and the extra view, its monsters entering at the line's start), exceptions logged into faults.
	internal static void LoadStage(List<string> faults, string extra = null)
	{
		Headless.Reset();
		DataBank.InitializeHeroDatas();
		Headless.ResourcesRoot = TestGame.ViewsDir();
		Headless.Log += (type, text) => { if (type == LogType.Exception) faults.Add(text); };
		Object.Instantiate(Resources.Load<GameObject>("Battle/Stage"));
		if (extra != null) { Object.Instantiate(Resources.Load<GameObject>(extra)); PlayManager.SP.monsterSpawnRange = 0; }
		Headless.Frame(Step);
	}

	internal static T Skin<T>(string name) where T : Component { return GameObject.Find("Skins/" + name).GetComponent<T>(); }

	// The hero of the hero set as GameStageMaker makes it (its own skin, or another's).
	internal static GameHero MakeHero(string name, int lineNumber, string skill = null, int level = 5, string skin = null)
	{
		var skillSkin = skill == null ? null : Skin<SkillSkin>(skill);
		if (skillSkin) skillSkin.InitializeEffectList();
		var info = new StageHeroInfo(new StageHeroInfo { heroSkin = Skin<HeroSkin>(skin ?? name), skillSkin = skillSkin, usable = true, level = level, lineNumber = lineNumber });
		var hero = GameObject.Find("Heroes/" + name).GetComponent<GameHero>();
		hero.cModel = new Hero(info);
		hero.cLineIndex = lineNumber - 1;
		if (info.cSkillInfo != null) hero.cSkill = new Skill(info.cSkillInfo);
		hero.Initialize();
		PlayManager.SP.RegisterLiveHero(hero);
		return hero;
	}

	// A monster as GameStageMaker makes it, with the weapon or potion it carries, in the monster panel.
	internal static GameMonster AddMonster(string skin, int level = 5, string weapon = null, string potion = null)
	{
		var info = new StageMonsterInfo(new StageMonsterInfo { monsterSkin = Skin<MonsterSkin>(skin), usable = true, level = level, count = 1,
			weaponSkin = weapon == null ? null : Skin<EquipmentSkin>(weapon), posionSkin = potion == null ? null : Skin<PosionSkin>(potion) });
		var monster = ((GameObject)Object.Instantiate(info.cMonsterInfo.prefab)).GetComponent<GameMonster>();
		monster.cModel = new Monster(info);
		if (weapon != null) monster.cWeapon = new Weapon(info.cWeaponInfo);
		if (potion != null) monster.cPosion = new Posion(info.cPosionInfo);
		MonsterStatePanelGroup.SP.monsterStatePanelList[0].AddMonster(monster);
		return monster;
	}

	// Play of stage 5 starts with the given counts and time.
	internal static void StartPlay(int heroCount, int monsterCount, int time = 60)
	{
		PlayManager.SP.cHeroCount = heroCount;
		PlayManager.SP.cMonsterCount = monsterCount;
		ExpCalculator.InitForStageInfo(monsterCount, 5);
		GameTimer.SP.SetTime(time);
		PlayManager.SP.StartGamePlay();
		Headless.Frame(Step);
	}

	// The player picks the monster panel, then touches a line.
	internal static void Summon(int lineIndex)
	{
		MonsterStatePanelGroup.SP.monsterStatePanelList[0].onSelect();
		TouchLine(lineIndex);
	}

	static void TouchLine(int lineIndex)
	{
		LineTouchManager.SP.OnPointDown(lineIndex);
		Headless.Frame(Step);
		LineTouchManager.SP.OnPointUp(lineIndex);
	}

	// J9: a summoned monster meets the hero of its line; the hero's hits lower its HP, the kill gives score and exp
	[Fact]
	public void HeroAttackLowersMonsterHpAndTheKillGivesScoreAndExp()
	{
		LoadStage();
		var warrior = MakeHero("Warrior", 3);
		var slime = AddMonster("Slime");
		AddMonster("Slime");
		StartPlay(1, 2);
		Summon(2);

		Assert.Contains(slime, PlayManager.SP.GetLiveMonsterList(2));
		Assert.True(Headless.RunUntil(() => slime.cHpGauge.cCurHP < slime.cHpGauge.cMaxHP, 30 * 20, Step));
		// Warrior Lv5: PhysAtk 5*5*2 = 50; Slime Lv5: PhysDef 5*5 = 25, MaxHP 5*5*10 = 250; same Dex: no miss, no critical.
		Assert.Equal(250f, slime.cHpGauge.cMaxHP);
		Assert.Equal(225f, slime.cHpGauge.cCurHP);
		Assert.Equal("Warrior", slime.lastAttacker);
		Assert.True(warrior.cHpGauge.cCurHP > 0);

		Assert.True(Headless.RunUntil(() => slime.cHpGauge.cCurHP == 0, 30 * 30, Step));
		Headless.Frame(Step);
		Assert.DoesNotContain(slime, PlayManager.SP.GetLiveMonsterList(2));
		Assert.Equal(500, GameScorePanel.SP.GetScore());
		Assert.Equal(ExpCalculator.GetKillExp(5, false), ((Hero)warrior.cModel).cGainExp, 3);
		Assert.Empty(exceptions.FindAll(e => e.Contains("GameCharacter") || e.Contains("PlayManager") || e.Contains("Gauge")));
	}

	// J10: the hero's full item gauge starts its skill, pausing the timer while it casts
	[Fact]
	public void FullItemGaugeStartsTheHeroSkill()
	{
		LoadStage();
		var warrior = MakeHero("Warrior", 1, "Bash");
		var slime = AddMonster("Slime");
		AddMonster("Slime");
		StartPlay(1, 2);
		Summon(0);

		// Bash: cool time 2 s, casting 0.5 s, PhysicalAttack 200% of PhysAtk on the attack target: 50*2 - 25 = 75.
		Assert.True(Headless.RunUntil(() => warrior.cState == GameCharacter.State.Skill, 30 * 5, Step));
		Assert.True(GameTimer.SP.cStopped);
		Assert.Equal(0f, warrior.cItemGauge.cFillValue);
		Assert.Equal(250f, slime.cHpGauge.cCurHP);
		Assert.True(Headless.RunUntil(() => slime.cHpGauge.cCurHP < 250f, 30 * 2, Step));
		Assert.Equal(175f, slime.cHpGauge.cCurHP);
		Headless.Frame(Step);
		Assert.False(GameTimer.SP.cStopped);
		Assert.NotEqual(GameCharacter.State.Skill, warrior.cState);
	}

	// J11: kill exp levels the hero up, remakes its stats and writes the hero data
	[Fact]
	public void KillExpLevelsTheHeroUpAndWritesHeroData()
	{
		LoadStage();
		HeroData data = DataBank.MakeHeroData(Hero.ClassType.Warrior);
		data.cLevelW = 1;
		var warrior = MakeHero("Warrior", 1, null, 1);
		var slime = AddMonster("Slime", 1);
		AddMonster("Slime", 1);
		StartPlay(1, 2);
		Summon(0);

		Assert.True(Headless.RunUntil(() => slime.cHpGauge.cCurHP == 0, 30 * 60, Step));
		Headless.Frame(Step);
		// Stage 5 kill exp for a Lv1 hero: 50*1.1^4 * 0.4 / 2 monsters * 0.5^(1-5) + 0.01 = 234.26 -> Lv5 (50+55+60.5+66.55 = 232.05).
		Assert.Equal(5, warrior.cModel.cLevel);
		Assert.Equal(5, data.cLevelR);
		Assert.Equal(ExpCalculator.GetKillExp(1, false) - 232.05, data.cExpR, 3);
		// Level-up remakes the stats and fills the HP gauge: MaxHP 5 Vit * 5 Lv * 10.
		Assert.Equal(250f, warrior.cHpGauge.cMaxHP);
		Assert.Equal(250f, warrior.cHpGauge.cCurHP);
	}

	// J9: a hit boss asks the player for a line and travels to the one touched
	[Fact]
	public void HitBossTravelsToTheLineThePlayerTouches()
	{
		LoadStage();
		MakeHero("Warrior", 3);
		var archer = MakeHero("Archer", 4);
		var boss = AddMonster("Boss");
		AddMonster("Slime");
		StartPlay(2, 2);
		Summon(2);

		// Losing a third of its HP, the boss asks the player for a line: the game pauses.
		Assert.True(Headless.RunUntil(() => PlayManager.SP.isTravelSelectMode(), 30 * 30, Step));
		Assert.True(GameTimer.SP.cStopped);
		Assert.True(boss.cHpGauge.cCurHP <= boss.cHpGauge.cMaxHP * 2 / 3);

		TouchLine(3);
		Assert.False(PlayManager.SP.isTravelSelectMode());
		Assert.True(Headless.RunUntil(() => boss.cLineIndex == 3 && boss.cTarget == archer, 30 * 20, Step));
		Assert.Contains(boss, PlayManager.SP.GetLiveMonsterList(3));
		Assert.DoesNotContain(boss, PlayManager.SP.GetLiveMonsterList(2));
	}
}
