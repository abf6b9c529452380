/*
 * Runs one stage of battle as a scene-wide singleton reached through SP. It keeps live and dead
 * heroes, one per line and looked up by line index, and live monsters in five per-line lists, and
 * moves characters between these lists as they register, die, revive or change line. StartGamePlay
 * starts hero movement, tile spawning, the timer and a coroutine that caches the leftmost living
 * hero and the leftmost monster of each line. When DeleteLiveCharacter brings one side's counter
 * to zero, CheckEndOfPlay waits for projectiles to finish, then ReserveEndOfPlay scores the
 * result, grants experience and achievements and reserves the result window. PauseTime and
 * ResumeTime freeze and restore every character and the timer for the zoom and line-selection
 * modes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static EnumClass;

public class PlayManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the latest instance; the other scripts reach the manager through it.
	/// </summary>
	public static PlayManager SP = null;
	
	//Time..
	private int timeCount = 0;
    /// <summary>
    /// Seconds between refreshes of the cached left-end characters in CheckSideEndCharacters.
    /// </summary>
    public float waitCheckCharacter = 1f;

    public int cTimeCount
    {
        set { timeCount = value; }
        get { return timeCount; }
    }

    //Hero Managing..
    private Dictionary<int, GameCharacter> liveHeroDic;
    /// <summary>
    /// Kept alongside liveHeroDic, which maps each line index to that line's hero; register and
    /// delete update both, so they must change together.
    /// </summary>
    private List<GameCharacter> liveHeroList;
	/// <summary>
	/// Heroes move here when deleted and leave again when they re-register; the revive retry walks
	/// this list.
	/// </summary>
	private List<GameCharacter> deadHeroList;
	/// <summary>
	/// Indexed by hero line index; RegisterLiveHero snaps each hero to its line's transform.
	/// </summary>
	public List<Transform> heroStartPositionList;
	public float waitColleagueDistance = 100f;
	public float waitColleagueTime = 1f;
    /// <summary>
    /// Set by callers through cHeroCount and decremented on each hero death; the end-of-play checks
    /// read this counter, not liveHeroList.Count.
    /// </summary>
    private int heroCount = 0;

    public int cHeroCount
    {
        set { heroCount = value; }
        get { return heroCount; }
    }

    /// <summary>
    /// Leftmost active hero with HP above zero, refreshed every waitCheckCharacter seconds, so it
    /// can lag behind deaths and movement by up to that interval.
    /// </summary>
    private GameCharacter leftEndHero;
    private GameCharacter rightEndHero;

    //Monsters Managing..
    private List<GameCharacter> liveMonsterList1;
    private List<GameCharacter> liveMonsterList2;
    private List<GameCharacter> liveMonsterList3;
    private List<GameCharacter> liveMonsterList4;
    private List<GameCharacter> liveMonsterList5;
    /// <summary>
    /// Monsters are added in order of deletion; CheckAchievementForClear reads the first and last
    /// entries as the first and final kills.
    /// </summary>
    private List<GameCharacter> deadMonsterList;
    /// <summary>
    /// Indexed by monster line index; PlaceLiveMonster spawns monsters around these transforms.
    /// </summary>
    public List<Transform> monsterStartPositionList;
	/// <summary>
	/// Half-width of the random z offset that PlaceLiveMonster applies.
	/// </summary>
	public float monsterSpawnRange = 10.0f;
    /// <summary>
    /// Counterpart of heroCount for monsters; DeleteLiveCharacter decrements it and the win check
    /// reads it.
    /// </summary>
    private int monsterCount = 0;

    public int cMonsterCount
    {
        set { monsterCount = value;}
        get { return monsterCount; }
    }

    /// <summary>
    /// Cached leftmost monster per line, refreshed with leftEndHero; DeleteLiveMonster clears an
    /// entry early when its monster dies.
    /// </summary>
    private GameCharacter leftEndMonster1;
    private GameCharacter leftEndMonster2;
    private GameCharacter leftEndMonster3;
    private GameCharacter leftEndMonster4;
    private GameCharacter leftEndMonster5;

    //Projectiles..
    public Transform projectiles;

    //Functions..
    private int funcTimeCount = 0;

    public int cFuncTimeCount
    {
        set { funcTimeCount = value; }
        get { return funcTimeCount; }
    }

    private int funcReviveCount = 0;

    public int cFuncReviveCount
    {
        set { funcReviveCount = value; }
        get { return funcReviveCount; }
    }

    //Target Notice..
	public float characterReviveTime = 1.5f;
	/// <summary>
	/// DeleteLiveMonster clears this when that monster dies, so a deleted monster never stays the
	/// focus.
	/// </summary>
	private GameCharacter concentratingMonster = null;

    public GameCharacter cConcentratingMonster
    {
        set { concentratingMonster = value; }
        get { return concentratingMonster; }
    }

	/// <summary>
	/// DeleteLiveHero clears this in the same way for a dying hero.
	/// </summary>
	private GameCharacter concentratingHero = null;

    public GameCharacter cConcentratingHero
    {
        set { concentratingHero = value; }
        get { return concentratingHero; }
    }

	public float targetNoticeMagnif = 2.0f;

    //Achivement..
    private AchievementSender achievementSender;


	// Init Methods..
	void Awake() {
		// All collections are built here; a registration that ran before this Awake would find
		// them null.
		SP = this;

        liveHeroDic = new Dictionary<int, GameCharacter>();
        liveHeroList = new List<GameCharacter>();
		liveMonsterList1 = new List<GameCharacter>();
		liveMonsterList2 = new List<GameCharacter>();
		liveMonsterList3 = new List<GameCharacter>();
		liveMonsterList4 = new List<GameCharacter>();
		liveMonsterList5 = new List<GameCharacter>();
		deadHeroList = new List<GameCharacter>();
		deadMonsterList = new List<GameCharacter>();

        achievementSender = new AchievementSender();
	}

    //Monitoring..
	IEnumerator CheckSideEndCharacters () {
		// Runs for the life of the component once StartGamePlay starts it; only the left ends are
		// refreshed.
		while (true) {
            leftEndHero = GetSideEndOfList(liveHeroList, SideOpt.left);
            leftEndMonster1 = GetSideEndOfList(liveMonsterList1, SideOpt.left);
            leftEndMonster2 = GetSideEndOfList(liveMonsterList2, SideOpt.left);
            leftEndMonster3 = GetSideEndOfList(liveMonsterList3, SideOpt.left);
            leftEndMonster4 = GetSideEndOfList(liveMonsterList4, SideOpt.left);
            leftEndMonster5 = GetSideEndOfList(liveMonsterList5, SideOpt.left);

            yield return new WaitForSeconds(waitCheckCharacter);
        }

	}
    
	//Operate Game(Start) (Event)..
	public void StartGamePlay() {
		// The first pass runs inside StartCoroutine, before its first yield, so the left-end cache
		// is filled before heroes start moving.
		StartCoroutine(CheckSideEndCharacters());


        foreach (GameCharacter hero in liveHeroList) {
            hero.StartMovement();
        }

        TileManager.SP.StartSpawn();


        MonsterStatePanelGroup.SP.SetAllSelectable(true);
        MonsterStatePanelGroup.SP.RefreshAllItemColor();

        GameTimer.SP.StartCount();


        //Temp TutorialSequence..
        MonsterStatePanelGroup.SP.SetOnSelectState(0);
        HoverView.SP.HideHoverMoster();

        // Each tutorial below shows only if it has not been played before, and it depends on
        // whether the first monster panel's item carries poison, a weapon or a skill.
        if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Posion)
            && MonsterStatePanelGroup.SP.monsterStatePanelList[0].cItemMonster != null)
        {
            if (MonsterStatePanelGroup.SP.monsterStatePanelList[0].cItemMonster.cPosion != null) {
                TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Posion);
            }
        }

        if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Equip)
            && MonsterStatePanelGroup.SP.monsterStatePanelList[0].cItemMonster != null)
        {
            if (MonsterStatePanelGroup.SP.monsterStatePanelList[0].cItemMonster.cWeapon != null) {
                TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Equip);
            }
        }

        if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Skill)
            && MonsterStatePanelGroup.SP.monsterStatePanelList[0].cItemMonster != null)
        {
            if (MonsterStatePanelGroup.SP.monsterStatePanelList[0].cItemMonster.cSkill != null) {
                TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Skill);
            }
        }

        // A cBossMonsterIndex of -1 means there is no boss panel; otherwise the tutorial is
        // anchored at that panel's child named TutPos.
        if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Boss) 
            && MonsterStatePanelGroup.SP.cBossMonsterIndex != -1)
        {
            Vector3 pos = MonsterStatePanelGroup.SP.monsterStatePanelList[MonsterStatePanelGroup.SP.cBossMonsterIndex].transform.FindChild("TutPos").position;
            TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Boss, 0, pos);
        }

		// Only General mode reports the stage start to the server.
		if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
		{
			//서버에 Stage 시작 알림.
			Singleton<ServerManager>.instance.GameStageStart(StageInfoSender.SP.GetStageNumber());
		}
    }

    //Character Managing..
    public List<GameCharacter> GetLiveHeroList(bool isDead)
    {
        // True returns the dead-hero list; both branches hand back the internal lists themselves,
        // not copies.
        if (isDead)
        {
            return deadHeroList;
        }
        else
        {
            return liveHeroList;
        }
    }

    public List<GameCharacter> GetLiveMonsterList(int lineIndex)
    {
        if (lineIndex == 0) {
            return liveMonsterList1;
        } else if (lineIndex == 1)
        {
            return liveMonsterList2;
        } else if (lineIndex == 2)
        {
            return liveMonsterList3;
        } else if (lineIndex == 3)
        {
            return liveMonsterList4;
        } else if (lineIndex == 4)
        {
            return liveMonsterList5;
        } 

        // Any index outside 0 to 4 gives null, and callers here pass cLineIndex straight through,
        // so line indices must stay within 0 to 4.
        return null;
    }

    public void RegisterLiveHero(GameCharacter hero) {
        if (hero == null) { 
			return;
		}

        liveHeroList.Add(hero);
        // Dictionary.Add throws if the line already has a live hero, so a line must be freed
        // through DeleteLiveHero before another hero registers there.
        liveHeroDic.Add(hero.cLineIndex, hero);
		// A reviving hero comes back through here, and this takes it out of the dead list.
		if (deadHeroList.Contains(hero)) {
			deadHeroList.Remove(hero);
		}

        LineTouchManager.SP.SetLineTouchPanelSelectable(hero.cLineIndex, true);

        int lineIndex = hero.cLineIndex;
		// heroStartPositionList needs an entry for every line index in use.
		Vector3 pos = heroStartPositionList[lineIndex].position;
		hero.transform.position = pos;
    }

    public void RegisterLiveMonster(GameCharacter monster, PlaceType type) {
        if (monster == null) {
			return;
		}
		
		// cLineIndex must already be set; ReplaceLiveMonster assigns the new line before calling
		// here.
		List<GameCharacter> list = GetLiveMonsterList(monster.cLineIndex);
        list.Add(monster);
        if (deadMonsterList.Contains(monster)) {
            deadMonsterList.Remove(monster);
        }

		// none registers without moving the monster; place and replace also reposition it through
		// PlaceLiveMonster.
		if (PlaceType.none != type) {
			PlaceLiveMonster(monster, type);
		}
    }

    public void DeleteLiveCharacter(GameCharacter character) {
        if (character == null) { 
			return;
		}

        if (character.cModel.cEgoType == Character.EgoType.Hero) {

            // The counter drops before the hero leaves the lists, and the end check below reads
            // the counter.
            heroCount = SP.cHeroCount -1;
            DeleteLiveHero(character);

        } else if (character.cModel.cEgoType == Character.EgoType.Monster) {

			Monster monster = character.cModel as Monster;
			// cModel is cast to Monster, so a monster character's model must be a Monster.
			bool isBoss = monster.classType == Monster.ClassType.Boss ? true : false;

			// Kill experience goes to every live hero, then 5000 points are added for a boss or
			// 500 for any other monster.
			OfferKillExp(isBoss);
            
            if(isBoss)
                GameScorePanel.SP.AddScore(5000);
            else
                GameScorePanel.SP.AddScore(500);
            

            monsterCount = SP.cMonsterCount - 1;
            DeleteLiveMonster(character);
        }


        //먼저 0이 된 쪽에서 한 번만 종료 처리..
        bool heroDied = character.cModel.cEgoType == Character.EgoType.Hero;
        // Starts the end check only on the death that emptied one side while the other side still
        // has members. For example, the last hero dies with 3 monsters left, giving heroCount 0
        // and monsterCount 3, so the check runs. If both counters are zero, neither branch fires.
        if (heroDied ? heroCount == 0 && monsterCount != 0 : monsterCount == 0 && heroCount != 0) {
           	StartCoroutine(CheckEndOfPlay());
		}
    }

    //Characters Manual Controller..
    public void DeleteLiveHero(GameCharacter hero) {
        if (hero == null)
        {
            return;
        }

        if (concentratingHero == hero)
        {
            concentratingHero = null;
        }

        liveHeroList.Remove(hero);
        // Frees the line in liveHeroDic so a later hero can register there, and disables that
        // line's touch panel.
        liveHeroDic.Remove(hero.cLineIndex);
        deadHeroList.Add(hero);

        LineTouchManager.SP.SetLineTouchPanelSelectable(hero.cLineIndex, false);
    }

    public bool DeleteLiveMonster(GameCharacter monster) {
        if (monster == null) {
            return false;
        }

        // A dying left-end monster is unset at once, so the cache stops pointing at it before the
        // next refresh.
        GameCharacter leftEnd = GetLeftEndMonster(monster.cLineIndex);
        if (leftEnd == monster) {

            if (monster.cLineIndex == 0)
            {
                leftEndMonster1 = null;
            }
            else if (monster.cLineIndex == 1)
            {
                leftEndMonster2 = null;
            }
            else if (monster.cLineIndex == 2)
            {
                leftEndMonster3 = null;
            }
            else if (monster.cLineIndex == 3)
            {
                leftEndMonster4 = null;
            }
            else if (monster.cLineIndex == 4)
            {
                leftEndMonster5 = null;
            }
        }
        if (concentratingMonster == monster) {
            concentratingMonster = null;
        }

        List<GameCharacter> list = GetLiveMonsterList(monster.cLineIndex);
        // ret is false when the monster was not in its line list, yet the monster is still
        // appended to the dead list.
        bool ret = list.Remove(monster);
        deadMonsterList.Add(monster);

        //몬스터 죽으면 튜토리얼 띄우기..
        if(!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Summon))
            TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Summon, 5);

        return ret;
    }
	
	/// <summary>
	/// Spawns the monster at its line's start transform, with replace shifting it 20 units along x.
	/// Z gets a random offset in [-monsterSpawnRange, monsterSpawnRange]; for example, range 10 and
	/// start z 2 give a z between -8 and 12. The state is then reset to Idle.
	/// </summary>
	public void PlaceLiveMonster(GameCharacter monster, PlaceType type) {
		Vector3 pos = monsterStartPositionList[monster.cLineIndex].position;
		if (PlaceType.replace == type) {
			pos = new Vector3(pos.x + 20, pos.y, pos.z);
		}

		float range = SP.monsterSpawnRange;
		Vector3 posCorrection = new Vector3(pos.x, pos.y, pos.z + Random.Range(-range, range));
		monster.transform.position = posCorrection;

		monster.cState = GameCharacter.State.Idle;
	}
	
	/// <summary>
	/// Deletes the monster first, then routes by newLineIndex. -1 picks the line of a random live
	/// hero, 0 to 4 moves the monster to that line with the replace offset, and 5 hands it back to
	/// the monster panels; this method does not take it out of the dead list in that last case.
	/// </summary>
	public void ReplaceLiveMonster(GameCharacter monster, int newLineIndex = -1) {
        DeleteLiveMonster(monster);

        //Move to Other line..
        if (newLineIndex < 5)
        {
            if (newLineIndex == -1)
            {
                // Needs at least one live hero; with none, GetRandomLineIndex returns -1.
                monster.cLineIndex = GetRandomLineIndex();
            }
            else
            {
                monster.cLineIndex = newLineIndex;
            }

            // RegisterLiveMonster removes the monster from the dead list again.
            RegisterLiveMonster(monster, PlaceType.replace);
        }
        else if (newLineIndex == 5)
        {
            MonsterStatePanelGroup.SP.RefillLiveMonster(monster as GameMonster);
        }
	}

	public Vector3 GetHeroStartPosition (int lineIndex) {
        return heroStartPositionList[lineIndex].position;
    }
    
	public Vector3 GetMonsterStartPosition (int lineIndex) {
        return monsterStartPositionList[lineIndex].position;
    }

    public GameCharacter GetLeftEndHero () {
        return leftEndHero;
    }
    
	public GameCharacter GetLeftEndMonster (int lineIndex){
        if (lineIndex == 0)
        {
            return leftEndMonster1;
        }
        else if (lineIndex == 1)
        {
            return leftEndMonster2;
        }
        else if (lineIndex == 2)
        {
            return leftEndMonster3;
        }
        else if (lineIndex == 3)
        {
            return leftEndMonster4;
        }
        else if (lineIndex == 4)
        {
            return leftEndMonster5;
        }

        return null;
    }

    public GameCharacter GetRandomMonsterInLine(int lineIndex)
    {
        List<GameCharacter> list = null;

        if (lineIndex == 0)
        {
            list = liveMonsterList1;
        }
        else if (lineIndex == 1)
        {
            list = liveMonsterList2;
        }
        else if (lineIndex == 2)
        {
            list = liveMonsterList3;
        }
        else if (lineIndex == 3)
        {
            list = liveMonsterList4;
        }
        else if (lineIndex == 4)
        {
            list = liveMonsterList5;
        }
        else
        {
            return null;
        }

        // Both an out-of-range line and an empty line give null.
        if (list.Count == 0)
        {
            return null;
        }

        // The integer Random.Range excludes its maximum, so any index from 0 to Count-1 can be
        // picked.
        return list[Random.Range(0, list.Count)];
    }

	public int GetLiveHeroCount () {
		return liveHeroList.Count;
	}

    public GameCharacter GetLiveHeroInLine(int lineIndex)
    {
        // Null when the line has no live hero.
        if (!liveHeroDic.ContainsKey(lineIndex))
        {
            return null;
        }

        return liveHeroDic[lineIndex];
    }

    public List<GameCharacter> GetAllLiveMonsterList(bool isDead)
    {
        // True returns the internal dead list itself; false builds a new list in line order 0 to
        // 4, so changing that list does not touch the line lists.
        if (isDead) {
            return deadMonsterList;
        }


        List<GameCharacter> returnList = new List<GameCharacter>();
        returnList.AddRange(liveMonsterList1);
        returnList.AddRange(liveMonsterList2);
        returnList.AddRange(liveMonsterList3);
        returnList.AddRange(liveMonsterList4);
        returnList.AddRange(liveMonsterList5);

        return returnList;
    }

    public int GetAllLiveMonsterCount(bool isDead)
    {
        if (isDead)
        {
            return deadMonsterList.Count;
        }

        int listCount = 0;
        listCount += liveMonsterList1.Count;
        listCount += liveMonsterList2.Count;
        listCount += liveMonsterList3.Count;
        listCount += liveMonsterList4.Count;
        listCount += liveMonsterList5.Count;

        return listCount;
    }

	/// <summary>
	/// Returns -1 when no heroes live; otherwise the line of a uniformly chosen live hero, read
	/// through its GameHero component.
	/// </summary>
	public int GetRandomLineIndex() {
		if (liveHeroList.Count == 0) {
			return -1;
		}

		int randIndex = Random.Range(0, liveHeroList.Count);
        GameHero hero = liveHeroList[randIndex].GetComponent<GameHero>();

		return hero.cLineIndex;
	}


	IEnumerator CheckEndOfPlay() {
		//남은 발사체 모두 사용 후 종료..
		while (ExistActiveProjectile()) {
			yield return new WaitForSeconds(0.1f);
		}


		// Loss is checked first; a win needs heroCount nonzero and monsterCount zero, and
		// otherwise nothing happens.
		if (heroCount == 0) {
			//LOSE..
			StartCoroutine(ReserveEndOfPlay(GameResultPanel.ResultType.Lose));

		} else if (monsterCount == 0) {
			//WIN..
            StartCoroutine(ReserveEndOfPlay(GameResultPanel.ResultType.Win));

		}
	}

    bool ExistActiveProjectile() {
        bool returnVal = false;

        // Scans only the direct children of the projectiles transform; one active child is enough
        // to report true.
        for (int i = 0; i < projectiles.childCount; i++) {
            if (projectiles.GetChild(i).gameObject.activeInHierarchy) {
                returnVal = true;
                break;
            }
        }

        return returnVal;
    }

	IEnumerator ReserveEndOfPlay(GameResultPanel.ResultType result) {
		//모든 Timer print 정지..
		GameTimer.SP.StopCount();
        DataBank.SaveHeroDatas();


		if (result == GameResultPanel.ResultType.Win) {
            // Waits frame by frame until no drop items remain; after the first pass, only lines
            // with a live hero are counted.
            int totalCount = DropItemSpawner.GetDropItemTotalCount();
            while(0 < totalCount)
            {
                totalCount = 0;
                for (int i = 0; i < liveHeroList.Count; i++)
                {
                    totalCount += DropItemSpawner.GetDropItemCount(liveHeroList[i].cLineIndex);
                }

                yield return null;
            }

            // The bonus is 1000 points per remaining second plus 10000 per live hero. For example,
            // countTime 60 with 45.5 s elapsed gives 14500, and 3 heroes give 30000; overtime is
            // clamped to 0.
            float remainTime = StageInfoSender.SP.GetStageInfoBundle().countTime - GameTimer.cTime;
            if (remainTime < 0) {
                remainTime = 0;
            }
            
            GameScorePanel.SP.AddScore((int)(remainTime * 1000));
            GameScorePanel.SP.AddScore(SP.GetLiveHeroCount() * 10000);

            //영웅 경험치 보상..
            Invoke("OfferClearExp", 1f);

			// Clear experience arrives one second later through Invoke by method name, so
			// OfferClearExp must keep its name; clear achievements are counted only in General
			// mode.
			if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
			{
                CheckAchievementForClear();
            }
        }

        //Game End State..
        SetAllCharactersMoveable(false, true);
        // Restores full animator speed, undoing PauseTime's 0.001, so the Win and Idle animations
        // set just above play normally.
        SetAllCharactersAnimatorSpeed(1f);

		if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
		{
            // Hands the achievements gathered during the stage to the achievement manager, only in
            // General mode.
            Singleton<AchievementManger>.instance.AddMultiTypeCount(achievementSender.container);
		}

        // The result window appears after 3 s, and the play count is added for both wins and
        // losses.
        GameSceneUI.SP.ReserveShowResultWindow(result, 3f);
		Singleton<InAppPurchase>.instance.AddPlayCount();
    }

	/// <summary>
	/// With finished set, this also applies the end pose: heroes play Win with the clear face, and
	/// monsters play Idle.
	/// </summary>
	public void SetAllCharactersMoveable(bool moveable, bool finished = false) {
		SetAllCharactersMoveableInList(liveHeroList, moveable, finished);
		SetAllCharactersMoveableInList(liveMonsterList1, moveable, finished);
		SetAllCharactersMoveableInList(liveMonsterList2, moveable, finished);
		SetAllCharactersMoveableInList(liveMonsterList3, moveable, finished);
		SetAllCharactersMoveableInList(liveMonsterList4, moveable, finished);
		SetAllCharactersMoveableInList(liveMonsterList5, moveable, finished);
	}

	void SetAllCharactersMoveableInList(List<GameCharacter> list, bool moveable, bool finished = false) {
		foreach (GameCharacter character in list) {
			character.SetMoveable(moveable);
			if (finished) {
                character.SetAnimationInteager(0);
                if (character.cModel.cEgoType == Character.EgoType.Hero) {
                    character.PlayAnimation("Win");
                    character.ChangeFace(FaceSlot.FaceType.Clear, true);
                } else {
                    character.PlayAnimation("Idle");
                }
			}
		}
	}
	
	public void SetAllCharactersAnimatorSpeed(float speed) {
		SetAllCharactersAnimatorSpeedInList(liveHeroList, speed);
		SetAllCharactersAnimatorSpeedInList(liveMonsterList1, speed);
		SetAllCharactersAnimatorSpeedInList(liveMonsterList2, speed);
		SetAllCharactersAnimatorSpeedInList(liveMonsterList3, speed);
		SetAllCharactersAnimatorSpeedInList(liveMonsterList4, speed);
		SetAllCharactersAnimatorSpeedInList(liveMonsterList5, speed);
	}

	void SetAllCharactersAnimatorSpeedInList(List<GameCharacter> list, float speed) {
		foreach (GameCharacter character in list) {
			character.SetAnimationSpeed(speed);
		}
	}

    /// <summary>
    /// Freezes everything, then lets only the target move and animate at full speed while the
    /// camera zooms onto it.
    /// </summary>
    public void StartZoomMode (GameCharacter target) {
        PauseTime();

		target.SetMoveable(true);
		target.SetAnimationSpeed(1);

        GameCamera.SP.StartZoom(target);

        //SkillName Show..
        SkillPanel.SP.ShowSkillName();
    }

    public void StopZoomMode(GameCharacter target) {
        ResumeTime();

        GameCamera.SP.StopZoom(target);

        //SkillName Hide..
        SkillPanel.SP.HideSkillName();
    }

	GameMonster travelMonster = null;
    
	public void StartTravelSelectMode (GameMonster target) {
		if (target == null) { 
			return;
		}

        // A running zoom is stopped first; the ResumeTime inside it is then overridden by the
        // PauseTime below.
        if (GameCamera.SP.IsZooming()) {
            StopZoomMode(GameCamera.SP.GetZoomingCharacter());
        }

		// A non-null travelMonster is the mode flag that isTravelSelectMode reads.
		travelMonster = target;
        PauseTime();

        LineTouchManager.SP.StartBossMode();
    }

	public void StopTravelSelectMode (int lineIndex) {
		if (travelMonster != null) {
			// Sends the stored monster to the chosen line, then resumes time and leaves the mode.
			travelMonster.StartTravel(lineIndex);
		}

        ResumeTime();

		travelMonster = null;
    }

	public bool isTravelSelectMode () {
		return (travelMonster != null) ? true : false;
    }
	
	public void PauseTime () {
        LineTouchManager.SP.CancelPointDown();
        FloatingTextManager.SP.PauseAllMessagesAnimation();

        SetAllCharactersMoveable(false);
		// Using 0.001 instead of 0 keeps the animators nearly still rather than stopped.
		SetAllCharactersAnimatorSpeed(0.001f); //Slow Pause..
        GameTimer.SP.cStopped = true;
    }

	public void ResumeTime () {
        FloatingTextManager.SP.ResumeAllMessagesAnimation();

        // Resuming re-enables movement for every live character at once, including one that was
        // zoomed on.
        SetAllCharactersMoveable(true);
        SetAllCharactersAnimatorSpeed(1f);
        GameTimer.SP.cStopped = false;
    }

	public void StartReviveRetry (float delay) {
		GameSceneUI.SP.ReserveHideResultWindow(0f);
		StartCoroutine(ReserveReviveRetry(delay));
	}

	IEnumerator ReserveReviveRetry (float delay) {
		yield return new WaitForSeconds(delay);

        // Each dead hero is prepared and then revived with no delay.
        for (int i = 0; i < deadHeroList.Count; i++)
		{
			GameHero hero = deadHeroList[i] as GameHero;
			hero.PrepareRevive();
			hero.ReserveRevive(true, 0f);
		}

		// After a 1 s grace period, live monsters become movable, regenerating and targetable
		// again, and the timer resumes.
		yield return new WaitForSeconds(1f);


		List<GameCharacter> liveMonsterList = GetAllLiveMonsterList(false);
        for (int i = 0; i < liveMonsterList.Count; i++)
        {
            GameMonster monster = liveMonsterList[i] as GameMonster;

            monster.SetMoveable(true);
            monster.SetRegeonable(true);
            monster.SetTargetable(true);
        }

		GameTimer.SP.ResumeCount();
		
		// With no live monsters left, this waits 0.5 s and then reruns CheckEndOfPlay; otherwise
		// the battle music resumes.
		if (GetAllLiveMonsterCount(false) == 0) {
			//LastMonster Revive & Dead Animation Finished..
			yield return new WaitForSeconds(0.5f);

			StartCoroutine(CheckEndOfPlay());
		} else {
            Singleton<SoundManager>.instance.ResumeBGM();
        }
    }



	public void StartJumpStage () {
        // Sets the score to the stage's star3Value and moves dead heroes into the live list, so
        // OfferClearExp rewards every hero before the win window opens after 0.1 s.
        GameScorePanel.SP.SetScore(StageInfoSender.SP.GetStageInfoBundle().star3Value);

        liveHeroList.AddRange(deadHeroList);
        deadHeroList.Clear();

        //영웅 경험치 보상..
        OfferClearExp();

        GameSceneUI.SP.ReserveShowResultWindow(GameResultPanel.ResultType.Win, 0.1f);
    }





    enum SideOpt{
        left = 0,
        right
    }



    /// <summary>
    /// Ignores inactive characters and those at zero HP, and returns null for a null, empty or
    /// fully ignored list. Left keeps the smallest x; for example, x values 3, -2 and 5 give the
    /// one at -2, and ties keep the earlier entry.
    /// </summary>
    GameCharacter GetSideEndOfList(List<GameCharacter> list, SideOpt opt) {
        GameCharacter sideEnd = null;

        if (list == null) {
            return sideEnd;
        }

        if (list.Count == 0) {
            return sideEnd;
        }
        
        foreach (GameCharacter character in list) {
            if (!character.gameObject.activeInHierarchy) {
                continue;
            }

            if (character.cHpGauge.cCurHP <= 0) {
                continue;
            }

            if (sideEnd == null) {
                sideEnd = character;
            } else if (opt == SideOpt.left) {
                if (character.transform.position.x < sideEnd.transform.position.x) {
                    sideEnd = character;
                }
            } else if (opt == SideOpt.right) {
                if (character.transform.position.x > sideEnd.transform.position.x) {
                    sideEnd = character;
                }
            }
        }

        return sideEnd;
    }


    /// <summary>
    /// none only registers the monster, place puts it at its line start, and replace puts it 20
    /// units further along x.
    /// </summary>
    public enum PlaceType
    {
        none = 0,
        place,
        replace
    }

	public void OfferKillExp (bool isBoss = false) {
        for (int i = 0; i < liveHeroList.Count; i++) {
			GameCharacter hero = liveHeroList[i];
			// cModel must be a Hero; AddKillExp reports whether this kill levelled the hero up.
			bool isLevelUp = (hero.cModel as Hero).AddKillExp(isBoss);
			if (isLevelUp) {
				Singleton<ParticleManager>.instance.ShowParticle(hero, Particle.ParticleType.ef_ch_levelup);
				Singleton<SoundManager>.instance.PlaySound(EffectSound.stage_lvUp, 1);

                // On level-up, equipment stat changes are restored before RemakeStet rebuilds the
                // stats and reapplied after it, then HP is recovered.
                if (hero.cWeapon != null) {
                    hero.cWeapon.RestoreOwnerStet();
                }
                if (hero.cArmor != null) {
                    hero.cArmor.RestoreOwnerStet();
                }

                (hero.cModel as Hero).RemakeStet();

                if (hero.cWeapon != null) {
                    hero.cWeapon.InitEquipEffects();
                }
                if (hero.cArmor != null) {
                    hero.cArmor.InitEquipEffects();
                }

                (hero as GameHero).RecoverHpForLevelUp();
            }
        }
    }

	/// <summary>
	/// Unlike kill experience, a clear level-up only plays the particle and sound, with no stat
	/// rebuild.
	/// </summary>
	void OfferClearExp () {
		for (int i = 0; i < liveHeroList.Count; i++) {
			GameCharacter hero = liveHeroList[i];
			bool isLevelUp = (hero.cModel as Hero).AddClearExp();
			if (isLevelUp) {
				Singleton<ParticleManager>.instance.ShowParticle(hero, Particle.ParticleType.ef_ch_levelup);
				Singleton<SoundManager>.instance.PlaySound(EffectSound.stage_lvUp, 1);
			}
		}
		// Hero data is saved once every live hero has received clear experience.
		DataBank.SaveHeroDatas();
	}


    public void CheckAchievementForKill(GameCharacter monster) {
        // lastAttacker holds a class name string, and each class counts its own kill achievement.
        if (monster.lastAttacker == "Warrior") {
            // The monster kind is read from substrings of the GameObject name.
            if (monster.gameObject.name.Contains("mon_0001")) {
                AddAchievementCount(AchievementType.warriorKillSlime);
            } else if (monster.gameObject.name.Contains("mon_0002")) {
                AddAchievementCount(AchievementType.warriorKillLizard);
            }
        } else if (monster.lastAttacker == "Wizard") {
            // Counts only when the monster's magic defence is strictly below its physical defence.
            if (monster.cModel.cStet.GetValue(Stet.StetType.MagDef) < monster.cModel.cStet.GetValue(Stet.StetType.PhysDef)) {
                AddAchievementCount(AchievementType.wizardKillLowMagDef);
            }
        } else if (monster.lastAttacker == "Druid") {
            AddAchievementCount(AchievementType.druidKillMon);
        } else if (monster.lastAttacker == "Archer") {
            AddAchievementCount(AchievementType.archerKillMon);
            if (monster.cModel.cStet.GetValue(Stet.StetType.PhysDef) < monster.cModel.cStet.GetValue(Stet.StetType.MagDef)) {
                AddAchievementCount(AchievementType.archerKillLowPhysDef);
            }
        } else if (monster.lastAttacker == "Thief") {
            if (monster.lastHitType == GameCharacter.HitType.Critical) {
                AddAchievementCount(AchievementType.ThiefCritKillMon);
            }
        }

        // Stun and freeze kills are counted whoever landed the blow.
        if (0 < monster.cEffector.faintingCount) {
            AddAchievementCount(AchievementType.killStunMon);
        } 
        if (0 < monster.cEffector.freezeCount) {
            AddAchievementCount(AchievementType.killFrozenMon);
        }
    }

    public void CheckAchievementForClear() {
        //Single Only..
        if (0 < deadMonsterList.Count) {
            if ((deadMonsterList[0].cModel as Monster).classType == Monster.ClassType.Boss) {
                AddAchievementCount(AchievementType.clearWithFirstBoss);
            }
            if ((deadMonsterList[deadMonsterList.Count - 1].cModel as Monster).classType == Monster.ClassType.Boss) {
                AddAchievementCount(AchievementType.clearWithLastBoss);
            }
        }

        // A count at or below 0 and a count of 30 or more are separate achievements; values in
        // between count for neither.
        if (GameTimer.SP.cCurrentCount <= 0) {
            AddAchievementCount(AchievementType.clearWithTimeZero);
        } else if (30 <= GameTimer.SP.cCurrentCount) {
            AddAchievementCount(AchievementType.clearWithTime30);
        }

        // Needs exactly 5 live heroes and a stage that has a boss panel.
        if (GetLiveHeroCount() == 5 && MonsterStatePanelGroup.SP.cBossMonsterIndex != -1) {
            AddAchievementCount(AchievementType.clearWithAllHero);
        }

        if (StageInfoSender.SP.GetStageNumber() == 2) {
            AddAchievementCount(AchievementType.clearStage02);
        }

        // currentNum is the stage number minus one, and every tenth stage counts its chapter. For
        // example, stage 20 gives currentNum 19 and chapter 1, hence clearChapter01 + 1, counted
        // only when DataBank.IsStageClear reports currentNum not yet cleared.
        int currentNum = StageInfoSender.SP.GetStageNumber() - 1;
        bool isTenthStage = (currentNum % 10 == 9) ? true : false;
        if (isTenthStage) {
            int chapterNum = currentNum / 10;
            AchievementType type = (AchievementType)((int)AchievementType.clearChapter01 + chapterNum);
            if (!DataBank.IsStageClear(currentNum)) {
                AddAchievementCount(type);
            }
        }
    }

    public void AddAchievementCount(AchievementType type) {
        achievementSender.AddChievementCount(type);
    }
}
