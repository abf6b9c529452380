using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BattleTests;

// J9/J10 beyond BattleTests, with its helpers: the stage of Views/Battle/Stage.prefab plus Views/JobsE/Extras.prefab (more skins,
// end-of-play UI, drops, tiles).
public class JobsETests : System.IDisposable
{
	const float Step = 1 / 30f;
	readonly List<string> exceptions = new List<string>();
	readonly string resourcesRoot = Headless.ResourcesRoot;

	public void Dispose() { Headless.ResourcesRoot = resourcesRoot; }

	void LoadStage() { BattleTests.LoadStage(exceptions, "JobsE/Extras"); }

	// The managers and UI from their views (TestGame.Boot), then the battle stage in the game's design-test mode (its ModeManager).
	void BootStage()
	{
		TestGame.Boot();
		Headless.Log += (type, text) => { if (type == LogType.Exception) exceptions.Add(text); };
		Headless.ResourcesRoot = TestGame.ViewsDir();
		var stage = Object.Instantiate(Resources.Load<GameObject>("Battle/Stage"));
		Object.Instantiate(Resources.Load<GameObject>("JobsE/Extras"));
		Headless.ResourcesRoot = resourcesRoot;
		foreach (var c in stage.transform.Find("Managers").GetComponents<MonoBehaviour>())
			if (!(c is ModeManager)) Object.DestroyImmediate(c);
		Object.DestroyImmediate(Singleton<ModeManager>.instance);
		exceptions.Clear();
		PlayManager.SP.monsterSpawnRange = 0;
		var hero = new StageHeroInfo { heroSkin = Skin<HeroSkin>("Warrior"), usable = true, level = 5, lineNumber = 1 };
		StageInfoSender.SP.SetStageInfoBundle(new StageInfoBundle { stageNumber = 5, countTime = 60, warriorInfo = hero });
		GameSceneUI.SP.resultPanel.Initialize(StageInfoSender.SP.GetStageInfoBundle());
		Headless.Frame(Step);
	}

	// The stage has no server and no UI root: only GameManager/UIManager may fail on that.
	void AssertNoFaults()
	{
		Assert.Empty(exceptions.FindAll(e => !e.Contains("at GameManager.") && !e.Contains("at UIManager.")));
	}

	// The given monster and a slime of its level in the panel, play started (one hero), then that many summons into line 0.
	static GameMonster Fight(string skin, int level = 5, string weapon = null, string potion = null, int summons = 1, int time = 60)
	{
		var monster = AddMonster(skin, level, weapon, potion);
		AddMonster("Slime", level);
		StartPlay(1, 2, time);
		for (int i = 0; i < summons; i++) Summon(0);
		return monster;
	}

	// J9: a ranged hero shoots a projectile that flies to the monster and damages it when it hits.
	[Fact]
	public void RangedHeroShootsAProjectileThatHitsTheMonster()
	{
		LoadStage();
		MakeHero("Archer", 1, skin: "Ranger");
		var slime = Fight("Slime");

		var projectiles = PlayManager.SP.projectiles;
		Assert.True(Headless.RunUntil(() => projectiles.childCount == 1 && projectiles.GetChild(0).GetComponent<Projectile>().moveable, 30 * 20, Step));
		Assert.Equal(250f, slime.cHpGauge.cCurHP);
		Assert.True(Headless.RunUntil(() => slime.cHpGauge.cCurHP < 250f, 30 * 3, Step));
		Assert.Equal(225, (int)slime.cHpGauge.cCurHP);
		Assert.Equal("Archer", slime.lastAttacker);
		Headless.Frame(Step);
		Assert.Equal(0, projectiles.childCount);
		AssertNoFaults();
	}

	// J9: the last monster killed wins the stage: time and live-hero bonus on the score, clear exp, the result window.
	[Fact]
	public void KillingTheLastMonsterWinsTheStage()
	{
		BootStage();
		MakeHero("Warrior", 1);
		Fight("Slime", summons: 2);
		var panel = GameSceneUI.SP.resultPanel;
		Assert.True(Headless.RunUntil(() => panel.gameObject.activeSelf, 30 * 60, Step));
		Assert.Equal(1, PlayerPrefs.GetInt("IAP_PLAY_COUNT"));
		var warrior = (Hero)PlayManager.SP.GetLiveHeroList(false)[0].cModel;
		Assert.True(panel.transform.Find("WinBg").gameObject.activeSelf);
		Assert.Equal("Stage 5 Clear!", TestGame.Text(panel, "Title"));
		int score = GameScorePanel.SP.GetScore();
		int bonus = 2 * 500 + 10000 + (int)(GameTimer.SP.cCurrentCount * 1000);
		Assert.InRange(score, bonus - 1, bonus + 1);
		Assert.Equal(score.ToString(), TestGame.Text(panel, "Score"));
		double killExp = 2 * ExpCalculator.GetKillExp(5, false);
		Assert.True(Headless.RunUntil(() => warrior.cGainExp > killExp, 60, Step));
		Assert.Equal(killExp + ExpCalculator.GetClearExp(5), warrior.cGainExp, 3);
		AssertNoFaults();
	}

	// J9: at 0 the plus button greys out and the monsters not sent yet go in by themselves.
	[Fact]
	public void TimeOutSendsTheRemainingMonsters()
	{
		LoadStage();
		MakeHero("Warrior", 2);
		Fight("Slime", summons: 0, time: 2);
		Assert.Equal(0, PlayManager.SP.GetAllLiveMonsterCount(false));

		Assert.True(Headless.RunUntil(() => GameTimer.SP.cCountEnd, 30 * 3, Step));
		Assert.Equal("0", GameTimer.SP.timeText.text);
		Assert.False(GameTimer.SP.button.GetComponent<Button>().interactable);
		Assert.True(Headless.RunUntil(() => PlayManager.SP.GetLiveMonsterList(1).Count == 2, 30, Step));
		Assert.Equal(0, MonsterStatePanelGroup.SP.monsterStatePanelList[0].GetMonsterCount());
		AssertNoFaults();
	}

	// J9: the plus button, confirmed, spends the player's timer item on the server for 20 more seconds.
	[Fact]
	public void PlusButtonSpendsATimerItemForTwentySeconds()
	{
		BootStage();
		var user = Server.System.inst.currentUser;
		ParseServer.Set(user.ObjectId, new Dictionary<string, object> { { "itemTime", 1 } });
		Headless.Run(() => user.FetchAsync());
		Assert.True(Headless.RunUntil(() => Singleton<GameManager>.instance.TimerCount == 1, 60));
		MakeHero("Warrior", 1);
		Fight("Slime", summons: 0, time: 30);

		Headless.Run(GameTimer.SP.TryRefillTime);
		Assert.True(GameTimer.SP.cStopped);
		float left = GameTimer.SP.cCurrentCount;
		Headless.Run(() => Object.FindObjectOfType<PopupUseItemConfirm>().transform.Find("OneButton").GetComponent<Button>().OnPointerClick(null));
		Assert.True(Headless.RunUntil(() => GameTimer.SP.cCurrentCount > left, 60));
		Assert.InRange(GameTimer.SP.cCurrentCount, left + 19.9f, left + 20);
		Assert.False(GameTimer.SP.cStopped);
		Assert.Equal(0L, System.Convert.ToInt64(ParseServer.Find("_User").Single()["itemTime"]));
		AssertNoFaults();
	}

	// J10: a weapon for the hero's class, dropped by the monster carrying it, is equipped by the hero walking into it and saved.
	[Fact]
	public void DroppedWeaponIsEquippedByTheHeroOfItsClass()
	{
		BootStage();
		Skin<EquipmentSkin>("Sword").InitializeEffectList();
		var data = DataBank.MakeHeroData(Hero.ClassType.Warrior);
		var warrior = MakeHero("Warrior", 1);
		Fight("Slime", weapon: "Sword", summons: 2);
		float atk = warrior.cModel.cStet.GetAdjustValue(Stet.StetType.PhysAtk);

		Assert.True(Headless.RunUntil(() => warrior.cWeapon != null, 30 * 30, Step));
		Assert.Equal("weapon_0001", warrior.cWeapon.keyword);
		Assert.Equal(atk + 20, warrior.cModel.cStet.GetAdjustValue(Stet.StetType.PhysAtk));
		Assert.Equal("weapon_0001", data.cWeapon);
		Assert.Equal(0f, Time.timeScale);
		Headless.Run(() => Object.FindObjectOfType<PopupItemInfo>().transform.Find("OneButton").GetComponent<Button>().OnPointerClick(null));
		Assert.True(Headless.RunUntil(() => GameSceneUI.SP.resultPanel.gameObject.activeSelf, 30 * 10, Step));
		Assert.Contains("weapon_0001", PlayerPrefs.GetString("HERO_DATAS"));
		AssertNoFaults();
	}

	// J10: a potion dropped by a monster heals the hero that walks into it.
	[Fact]
	public void DroppedPotionHealsTheHeroThatPicksItUp()
	{
		LoadStage();
		Skin<PosionSkin>("Potion").InitializeEffectList();
		var warrior = MakeHero("Warrior", 1);
		Fight("Slime", potion: "Potion", summons: 2);

		Assert.True(Headless.RunUntil(() => DropItemSpawner.GetDropItemCount(0) == 1, 30 * 30, Step));
		float hp = warrior.cHpGauge.cCurHP;
		Assert.True(hp < warrior.cHpGauge.cMaxHP);
		Assert.True(Headless.RunUntil(() => DropItemSpawner.GetDropItemCount(0) == 0, 30 * 10, Step));
		Assert.Equal(warrior.cHpGauge.cMaxHP, warrior.cHpGauge.cCurHP);
		AssertNoFaults();
	}

	// J10: a tile speeds up the hero walking over it, until the hero steps off it.
	[Fact]
	public void TileSpeedsTheHeroUpWhileItIsOnIt()
	{
		LoadStage();
		var skin = Skin<TileSkin>("FastTile");
		skin.InitializeEffectList();
		var info = new StageTileInfo(new StageTileInfo { tileSkin = skin, usable = true });
		var tile = ((GameObject)Object.Instantiate(info.cTileInfo.prefab)).GetComponent<GameTile>();
		tile.cTileEffectList = info.cTileInfo.cTileEffectList;
		TileManager.SP.AddTile(tile);
		var warrior = MakeHero("Warrior", 4);
		Random.InitState(0); // the tile's line drawn next is index 3
		Fight("Slime", summons: 0);

		Assert.Equal(-60f, tile.transform.position.z);
		Assert.True(Headless.RunUntil(() => warrior.cEffector.moveFastValue == 5, 30 * 10, Step));
		Assert.True(Headless.RunUntil(() => warrior.cEffector.moveFastValue == 0, 30 * 10, Step));
		Assert.True(warrior.transform.position.x > tile.transform.position.x);
		AssertNoFaults();
	}

	// J10: a skill's timed status effect: the stunned monster stops fighting for the effect's 2 s of game time.
	[Fact]
	public void StunSkillStopsTheMonsterForItsDuration()
	{
		LoadStage();
		MakeHero("Warrior", 1, "Stun");
		var slime = Fight("Slime");

		Assert.True(Headless.RunUntil(() => slime.cEffector.faintingCount == 1, 30 * 10, Step));
		float start = GameTimer.cTime;
		Assert.True(Headless.RunUntil(() => slime.cState == GameCharacter.State.Stun, 5, Step));
		Assert.True(Headless.RunUntil(() => slime.cEffector.faintingCount == 0, 30 * 5, Step));
		Assert.InRange(GameTimer.cTime - start, 2f, 2.2f);
		AssertNoFaults();
	}

	// J10: a summoning skill puts a golem in the hero's line; it draws the monster's attacks until its time is up.
	[Fact]
	public void SummonedGolemDrawsTheMonsterUntilItsTimeIsUp()
	{
		LoadStage();
		var warrior = MakeHero("Warrior", 1, "SummonGolem");
		var slime = Fight("Slime");
		var golem = warrior.cSkill.cGolem;
		Assert.False(golem.gameObject.activeSelf);

		Assert.True(Headless.RunUntil(() => golem.cVisible, 30 * 15, Step));
		Assert.Equal(0, golem.cLineIndex);
		Assert.True(Headless.RunUntil(() => golem.cHpGauge.cCurHP < golem.cHpGauge.cMaxHP, 30 * 5, Step));
		Assert.Same(golem, slime.cTarget);
		Assert.True(Headless.RunUntil(() => !golem.cVisible, 30 * 5, Step));
		AssertNoFaults();
	}

	// J10: the devil enters with a random skill of its list, uses it, then takes a new one.
	[Fact]
	public void DevilUsesASkillOfItsListThenTakesANewOne()
	{
		LoadStage();
		var warrior = MakeHero("Warrior", 1);
		var devil = Fight("Devil");
		Headless.Frame(Step);
		var skill = devil.cSkill;
		Assert.Equal("skill_0002", skill.keyword);
		Assert.Equal(Item.UsableClass.Monster, skill.cUsableClass);

		Assert.True(Headless.RunUntil(() => warrior.cEffector.faintingCount == 1, 30 * 10, Step));
		Assert.True(Headless.RunUntil(() => devil.cSkill != skill, 30 * 5, Step));
		Assert.Equal("skill_0002", devil.cSkill.keyword);
		AssertNoFaults();
	}

	// J10: the chimera takes the form of one of the stage's heroes after entering, and its own again when it dies.
	[Fact]
	public void ChimeraTakesAHerosFormAndItsOwnWhenItDies()
	{
		LoadStage();
		var ranger = new StageHeroInfo { heroSkin = Skin<HeroSkin>("Ranger"), usable = true, level = 1 };
		StageInfoSender.SP.SetStageInfoBundle(new StageInfoBundle { stageNumber = 1, warriorInfo = ranger, wizardInfo = ranger, druidInfo = ranger, archerInfo = ranger,
			monster1Info = new StageMonsterInfo { monsterSkin = Skin<MonsterSkin>("Chimera"), usable = true } });
		MakeHero("Warrior", 1);
		GameObject.Find("Heroes/Archer").SetActive(false);
		var chimera = Fight("Chimera", 1);
		var body = chimera.transform.Find("Body");

		Assert.True(Headless.RunUntil(() => chimera.cModel.cAttackType == Character.AttackType.Long, 30 * 5, Step));
		Assert.True(body.localScale.x < 0.001f);
		Assert.Single(chimera.GetComponentsInChildren<Animator>(), a => a.transform != body && a.transform.localScale == Vector3.one);
		Assert.True(Headless.RunUntil(() => chimera.cHpGauge.cCurHP == 0, 30 * 30, Step));
		Headless.Frame(Step);
		Assert.Equal(Vector3.one, body.localScale);
		Assert.Equal(Character.AttackType.Short, chimera.cModel.cAttackType);
		AssertNoFaults();
	}
}
