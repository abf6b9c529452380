/*
 * Builds a stage in the game scene from the StageInfoBundle held by StageInfoSender, then decides
 * what the player sees first. Start initializes the start, result and score panels with the
 * bundle, creates the heroes, monsters and tiles, and passes the counts to PlayManager,
 * ExpCalculator and GameTimer. It then waits until PopupManager has a popup root and chooses among
 * the opening cutscene, the first tutorial, the start popup and a stage begin cutscene. The heart
 * check runs either after a cutscene or right away. Nothing is built when no StageInfoSender
 * exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStageMaker : MonoBehaviour {
	
	/// <summary>
	/// Filled from StageInfoSender in Start and read by every Make method, so those methods only
	/// run after it is set.
	/// </summary>
	StageInfoBundle stageInfoBundle;
	/// <summary>
	/// Object tagged HeroSet whose children, named by hero class, are the hero objects activated
	/// for the stage.
	/// </summary>
	GameObject heroSet = null;
    public List<MonsterStatePanel> monsterStatePanelList;
    public GameStartPanel gameStartPanel = null;
	public GameResultPanel gameResultPanel = null;
	public GameScorePanel gameScorePanel = null;
    
	IEnumerator Start()
	{	
		if(StageInfoSender.SP != null)
		{
			heroSet = GameObject.FindGameObjectWithTag("HeroSet");
			stageInfoBundle = StageInfoSender.SP.GetStageInfoBundle();
            // Stage numbers start at 1, so this stores the zero-based index.
            Singleton<GameManager>.instance.FinallySelectedStage = stageInfoBundle.stageNumber -1;

            GameBG.SP.SetBGSprite(stageInfoBundle.bgSprite);
			
			if (gameStartPanel != null)
			{
				gameStartPanel.Initialize(stageInfoBundle);
			}
			
			if (gameResultPanel != null)
			{
				gameResultPanel.Initialize(stageInfoBundle);
			}

			if (gameScorePanel != null)
			{
				gameScorePanel.Initialize(stageInfoBundle);
			}

			MakeStage();

            // 튜토리얼 실행을 위해 잠시 대기
            yield return null;
            // Waits one frame and then until PopupManager has a popup root, since the tutorials
            // and popups opened below go through PopupManager.
            while (Singleton<PopupManager>.instance.PopupRoot == null)
            {
                yield return null;
            }

            int star = 0;
            // 아케이드 모드는 별 갯수 보여주기
            if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
            {
                // The best score saved under the zero-based stage index is turned into a star
                // count by the bundle for the start popup.
                StageData data = DataBank.GetSatageData(stageInfoBundle.stageNumber - 1);
                int bestscore = (int)data.cBestScore;
                star = stageInfoBundle.GetStarCount(bestscore);
            }

            // 어떤 컷씬보여줘야할 경우
            bool cutSceneShowed = false;
            // On stage 1, an unplayed opening cutscene resets tutorial progress and then runs
            // ShowFirstTutorial. If the opening was seen but the summon tutorial was not, that
            // tutorial starts at once; otherwise the start popup opens as on other stages.
            if (stageInfoBundle.stageNumber == 1)
            {
                if (!CutSceneManager.IsCutScenePlayed(EnumClass.EnumCutScene.opening))
                {
                    TutorialManager.InitTutorialPlayed();
                    CutSceneManager.ShowCutScene(EnumClass.EnumCutScene.opening, ShowFirstTutorial);
                    cutSceneShowed = true;
                }
                else
                {
                    if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Summon))
                    {
                        ShowFirstTutorial();
                    }
                    else
                    {
                        GameSceneUI.SP.OpenGameStartPopup(stageInfoBundle.stageNumber, star);
                    }
                }
            }
            else
            {
                GameSceneUI.SP.OpenGameStartPopup(stageInfoBundle.stageNumber, star);
            }

            // A begin cutscene runs only when one exists, has not been played and
            // cOpeningCutSceneReserved is unset. The heart check is passed as its callback, so it
            // runs after the cutscene.
            if (!TutorialManager.cOpeningCutSceneReserved
                && Singleton<CutSceneManager>.instance.ExistBeginCutScene(stageInfoBundle.stageNumber)
                && !Singleton<CutSceneManager>.instance.IsBeginCutScenePlayed(stageInfoBundle.stageNumber))
            {
                Singleton<CutSceneManager>.instance.ShowBeginCutScene(stageInfoBundle.stageNumber, GameHeartPanel.SP.CheckHeartLack);
                cutSceneShowed = true;
            }

			//컷씬 보고 돌아온 게 아닐 때 하트 부족 체크
			if(!cutSceneShowed)
			{
				// When no cutscene started, the heart check runs now, including on stage 1 when
				// the first tutorial started directly.
				GameHeartPanel.SP.CheckHeartLack();
			}
			// Clearing the flag after use limits its effect to this one scene start.
			TutorialManager.cOpeningCutSceneReserved = false; // 초기화
        }
    }

    public void ShowFirstTutorial()
    {
        // Play starts with consumeHeart false, so the first tutorial costs no heart and has no
        // start delay.
        GameSceneUI.SP.StartPlay(false);
        TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Summon, 0, Vector3.zero, null);
    }

    private GameHero FindGameHero(string hero)
    {
        // Looks up the hero by child name under heroSet, which Start must already have found.
        return heroSet.transform.FindChild(hero).GetComponent<GameHero>();
    }
    
    private void MakeStage()
    {
        // The totals add up what each Make call returns: 1 per hero placed, plus the randomized
        // monster number per slot. Tiles are not counted.
        int heroCount = 0;
        int monsterCount = 0;

		heroCount += MakeHero(FindGameHero("Warrior"), stageInfoBundle.warriorInfo);
		heroCount += MakeHero(FindGameHero("Wizard"), stageInfoBundle.wizardInfo);
		heroCount += MakeHero(FindGameHero("Druid"), stageInfoBundle.druidInfo);
		heroCount += MakeHero(FindGameHero("Archer"), stageInfoBundle.archerInfo);
		heroCount += MakeHero(FindGameHero("Thief"), stageInfoBundle.thiefInfo);
        
		monsterCount += MakeMonster(0, stageInfoBundle.monster1Info);
		monsterCount += MakeMonster(1, stageInfoBundle.monster2Info);
		monsterCount += MakeMonster(2, stageInfoBundle.monster3Info);
		monsterCount += MakeMonster(3, stageInfoBundle.monster4Info);
		monsterCount += MakeMonster(4, stageInfoBundle.monster5Info);
		monsterCount += MakeMonster(5, stageInfoBundle.monster6Info);

		MakeTile(stageInfoBundle.tile1Info);
		MakeTile(stageInfoBundle.tile2Info);
		MakeTile(stageInfoBundle.tile3Info);
        
        // PlayManager gets the totals only after every slot is built, and the timer gets the
        // bundle's countTime.
        PlayManager.SP.cHeroCount = heroCount;
        PlayManager.SP.cMonsterCount = monsterCount;
        PlayManager.SP.cTimeCount = stageInfoBundle.countTime;

        ExpCalculator.InitForStageInfo(monsterCount, stageInfoBundle.stageNumber);

        GameTimer.SP.SetTime(stageInfoBundle.countTime);
	}
    
	/// <summary>
	/// Returns 1 when the hero is placed and 0 when its object is missing or its slot is not
	/// usable, so MakeStage can total the heroes.
	/// </summary>
	int MakeHero(GameHero targetHero, StageHeroInfo stageHeroInfo)
	{
		if (targetHero == null) return 0;
        if (!stageHeroInfo.usable) return 0;

		targetHero.gameObject.SetActive(true);

		Hero hero = new Hero(stageHeroInfo);
		targetHero.cModel = hero;
        
        // lineNumber starts at 1. The zero-based index picks both the hero's line and its entry in
        // heroStartPositionList.
        int index = stageHeroInfo.lineNumber - 1;
        targetHero.cLineIndex = index;
        
        #region item copy process
		if (stageHeroInfo.cAromorInfo != null)
		{
			// Each item info is wrapped in a new runtime object on the hero. A prefab, when
			// present, is instantiated and attached for display.
			Armor r_armor = new Armor(stageHeroInfo.cAromorInfo);
			targetHero.cArmor = r_armor;
			if (stageHeroInfo.cAromorInfo.prefab != null)
			{
				GameObject armor = Instantiate(stageHeroInfo.cAromorInfo.prefab) as GameObject;
				targetHero.SetArmor(armor);
			}
		}

		if (stageHeroInfo.cWeaponInfo != null)
		{
			Weapon r_weapon = new Weapon(stageHeroInfo.cWeaponInfo);
			targetHero.cWeapon = r_weapon;
			// 무기 슬롯은 갑옷에 있다.
			if (stageHeroInfo.cWeaponInfo.prefab != null && targetHero.cWeaponSlot != null)
			{
				GameObject weapon = Instantiate(stageHeroInfo.cWeaponInfo.prefab) as GameObject;
				targetHero.cWeaponSlot.SetWeapon(weapon);
			}
		}

		if (stageHeroInfo.cSkillInfo != null)
		{
			Skill r_skill = new Skill(stageHeroInfo.cSkillInfo);
			targetHero.cSkill = r_skill;
		}
        #endregion
        
        // Position and items are set before Initialize, and the hero is registered with
        // PlayManager only once it is complete.
        targetHero.transform.position = PlayManager.SP.heroStartPositionList[index].position;
		
		targetHero.Initialize();
		PlayManager.SP.RegisterLiveHero(targetHero);
        
        return 1;
	}

    /// <summary>
    /// Fills one of six monster slots and returns the number of monsters decided for it. That
    /// number is returned even when the prefab is missing and nothing spawns.
    /// </summary>
    int MakeMonster(int index, StageMonsterInfo stageMonsterInfo)
    {
        if (!stageMonsterInfo.usable) return 0;

        monsterStatePanelList[index].SetProfileImage(stageMonsterInfo.cMonsterInfo.profileSprite);

		// 몬스터 등장시킬 갯수 조정 -20~20%
		float realCount = stageMonsterInfo.count;
        float adjustRate = stageMonsterInfo.adjustRate;
        // An adjustRate of -1 means the default of 20. A percent is drawn in [-rate, rate] and the
        // result is rounded half up, with a floor of 1. For example, a base of 10 with a draw of
        // 7.5 gives 10.75, which becomes 11.
        if (adjustRate == -1) adjustRate = 20.0f;
        adjustRate = Random.Range(-adjustRate, adjustRate);
        realCount = realCount + realCount * 0.01f * adjustRate;
        int count = (int)realCount;
        if (0.5f <= realCount % 1) count++;
        if (count < 1) count = 1;

        Object prefab = stageMonsterInfo.cMonsterInfo.prefab;
        // Picks which monster carries the slot's item. Unity's integer Random.Range excludes max
        // and returns min when the two are equal. A count of 1 gives 0, 2 gives 1, 3 gives 1, and
        // 5 gives 1 to 3, so with several monsters the first never carries the item.
        int itemSetIndex = UnityEngine.Random.Range((1 < count) ? 1 : 0, count - 1);
        if (prefab != null)
        {
            for (int i = 0; i < count; i++)
            {
                Monster monster = new Monster(stageMonsterInfo);

                GameObject newMonster = (GameObject)Instantiate(prefab);
                GameMonster newGameMonster = newMonster.GetComponent<GameMonster>();
                newGameMonster.cModel = monster;
                // New monsters start at x -1000, away from the play area.
                newMonster.transform.position = new Vector3(-1000.0f, 0.0f, 0.0f);

                if (i == itemSetIndex)
                {
                    Item dropItem = null;
                    // Every item info present is equipped on the carrier, but dropItem keeps the
                    // last one set. So for the panel, potion outranks skill, skill outranks armor,
                    // and armor outranks weapon.
                    if (stageMonsterInfo.cWeaponInfo != null)
                    {
                        Weapon weapon = new Weapon(stageMonsterInfo.cWeaponInfo);
                        newGameMonster.cWeapon = weapon;
                        dropItem = weapon;
                    }
                    if (stageMonsterInfo.cAromorInfo != null)
                    {
                        Armor aromor = new Armor(stageMonsterInfo.cAromorInfo);
                        newGameMonster.cArmor = aromor;
                        dropItem = aromor;
                    }
                    if (stageMonsterInfo.cSkillInfo != null)
                    {
                        Skill skill = new Skill(stageMonsterInfo.cSkillInfo);
                        newGameMonster.cSkill = skill;
                        dropItem = skill;
                    }
                    if (stageMonsterInfo.cPosionInfo != null)
                    {
                        dropItem = newGameMonster.cPosion = new Posion(stageMonsterInfo.cPosionInfo);
                    }
                    // The slot's panel shows the item and its carrier only when the item is not
                    // limited to monsters.
                    if (dropItem != null && dropItem.cUsableClass != Item.UsableClass.Monster)
                    {
                        monsterStatePanelList[index].SetItem(dropItem);
                        monsterStatePanelList[index].SetItemMonster(newGameMonster);
                    }
                }

                // cButtonIndex ties each spawned monster to its slot, and each one is added to
                // that slot's panel.
                newGameMonster.cButtonIndex = index;
                monsterStatePanelList[index].AddMonster(newGameMonster);
            }
        }

        // A boss slot records its index. If several slots hold bosses, the last one wins.
        if (stageMonsterInfo.cMonsterInfo.classType == Monster.ClassType.Boss)
        {
            MonsterStatePanelGroup.SP.cBossMonsterIndex = index;
        }
        
        return count;
    }
    
    void MakeTile(StageTileInfo stageTileInfo)
    {
        if (!stageTileInfo.usable) return;

        if (stageTileInfo.cTileInfo == null) return;
        
        // The integer Random.Range excludes maxCount, so the count runs from minCount to maxCount
        // - 1, or is exactly minCount when the two match.
        int count = UnityEngine.Random.Range(stageTileInfo.minCount, stageTileInfo.maxCount);

        Object prefab = stageTileInfo.cTileInfo.prefab;
        if (prefab != null)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject newGameTile = (GameObject)Instantiate(prefab);
                GameTile newTileData = newGameTile.GetComponent<GameTile>();
                // Tiles are created off to the side at x -1000 and given to TileManager along with
                // the tile type's effect list.
                newGameTile.transform.position = new Vector3(-1000.0f, 100.0f, 0.0f);
                newTileData.cTileEffectList = stageTileInfo.cTileInfo.cTileEffectList;
                TileManager.SP.AddTile(newTileData);
            }
        }
    }
}
