/*
 * Keeps the game's persistent player state for a Unity game: Awake loads settings, hearts, gems,
 * item counts, timed boost deadlines and badge flags from PlayerPrefs, and each property setter
 * writes its change straight back. Hearts refill against a deadline held as DateTime ticks, caught
 * up once at load by CalcHeart and then checked every frame in Update. Update also counts down the
 * fever and fixed-term boosts, copies server item counts while logged in and routes the Escape key
 * to popups or quit prompts. Scene changes fade out through UIManager before loading, and
 * OnLevelWasLoaded picks BGM, UI and fade from the old and new scene names.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Stores;

public class GameManager : Singleton<GameManager>
{
	public enum EnumNewIconType
	{
		heart,
		reward,
		notice,
		hero,
		monster,
		achievement,
		replay,
	}

	public enum EnumHeroNewIconType
	{
		hero,
		skill,
		weapon,
		armor,
	}

	public enum EnumAchievementNewIconType
	{
		challenge,
		progress,
	}

	/// <summary>
	/// Values of this enum are saved by member name, both in PlayerPrefs strings and inside the
	/// JSON badge dictionaries, so renaming a member changes how saved flags are read back.
	/// </summary>
	public enum EnumNewIcon
	{
		newIconOn,
		newIconOff,
	}

#region Key
	/// <summary>
	/// PlayerPrefs key names; changing any of them makes existing saves look absent, so the
	/// matching Init step writes defaults again.
	/// </summary>
	readonly string KEY_SFX = "SFX";
	readonly string KEY_BGM = "BGM";
	readonly string KEY_LANGUAGE = "LANGUAGE";
	readonly string KEY_FINALLY_SELECTED_STAGE = "FINALLY_SELECTED_STAGE";
	readonly string KEY_HEART_COUNT = "HEART_COUNT";
	readonly string KEY_HEART_TIMER = "HEART_TIME";
	readonly string KEY_GEM = "GEM";
	readonly string KEY_REVIVAL = "REVIVAL";
	readonly string KEY_TIMER = "TIMER";
	readonly string KEY_FIXEDTERM = "FIXEDTERM";
	readonly string KEY_FEVEVTIME = "FEVEVTIME";
	readonly string KEY_JUMP_USED_COUNT = "JUMP_USED_COUNT";
	readonly string KEY_NEXT_SHOW_REVIEW_STAGE = "NEXT_SHOW_REVIEW_STAGE";
	readonly string KEY_REVIEW_OK = "REVIEW_OK";
	readonly string KEY_NEW_ICON_HEART = "NEW_ICON_HEART";
	readonly string KEY_NEW_ICON_REWARD = "NEW_ICON_REWARD";
	readonly string KEY_NEW_ICON_NOTICE = "NEW_ICON_ALERT";
	readonly string KEY_NEW_ICON_HERO = "NEW_ICON_HERO";
	readonly string KEY_NEW_ICON_MONSTER = "NEW_ICON_MONSTER";
	readonly string KEY_NEW_ICON_ACHIEVEMENT = "NEW_ICON_ACHIEVEMENT";
	readonly string KEY_NEW_ICON_REPLAY = "NEW_ICON_REPLAY";

	public readonly string SCENE_NAME_TITLE_SCENE = "Title";
	public readonly string SCENE_NAME_STAGE_SCENE = "StageScene";
	public readonly string SCENE_NAME_GAME_SCENE = "GameScene";
	public readonly string SCENE_NAME_STRESS_SCENE = "StressScene";
	public readonly string SCENE_NAME_LEVEL_DISIGN_SCENE = "LevelDesign";

	/// <summary>
	/// A float because ConsumeHeart can take half a heart, so counts such as 4.5 occur.
	/// </summary>
	public readonly float HEART_COUNT_MAX = 5;
	/// <summary>
	/// Minutes added to the heart deadline per regenerated heart; 10 minutes is 6,000,000,000 ticks
	/// of 100 ns.
	/// </summary>
	public readonly float HEART_TIMER_VALUE = 10;		// n min

	public readonly string ADS_REVIVE_SHOWED = "ADS_REVIVE_SHOWED";
#endregion

	bool isSFX_ = true;
	bool isBGM_ = true;
	EnumClass.EnumLanguage language_;
	/// <summary>
	/// These three hold remaining durations rather than moments: a tick count measured from
	/// DateTime zero, so their minute and second fields read as time left.
	/// </summary>
	public DateTime heartRemainingTime_ = new DateTime(0);
	public DateTime fixedTermRemainingTime_ = new DateTime(0);
	public DateTime feverTimeRemainingTime_ = new DateTime(0);

	float heartCount_;
	/// <summary>
	/// Heart, fixed-term and fever deadlines are absolute DateTime.Now tick values, with 0 meaning
	/// no timer running.
	/// </summary>
	long heartTimer_;
	int gemCount_;
	int revivalCount_;
	int timerCount_;
	long fixedTerm_;
	long feverTime_;

	string currentScene_;
	string beforeScene_;

	////////////
	int currentGameFinallySelectedStage_ = -1;
	/// <summary>
	/// Kept in memory only; the FinallySelectedStage setter writes nothing to PlayerPrefs.
	/// </summary>
	int finallySelectedStage_ = -1;

	bool reservedMovingProfile_;
	bool reservedLoadingNextStage_;

	public bool isBackButtonEnable_ = true;
	////////////
	/// Play About
	GameObject appQuitPopup_;
	////////////

	////////////
	/// About being New icon 
	Dictionary<string, EnumNewIcon> heroNewIconContainer_;
	/// <summary>
	/// Badge flags keyed by a string built from the hero or monster index; each set call saves the
	/// whole dictionary as JSON.
	/// </summary>
	Dictionary<string, EnumNewIcon> monsterNewIconContainer_;
	////////////

	////////////
	/// About server data 
	Func<bool> receivedMailAction_;

	/// <summary>
	/// Latest mail figures reported through ReceivedMail, compared by IsNewMail against the values
	/// last saved as seen.
	/// </summary>
	int currentHeartMailCount_;
	int currentRewardMailCount_;
	string currentNoticeCreationTime_ = string.Empty;
	////////////

	// number of times jump item used
	int jumpUsedCount_;
	// min gem 
	public readonly int funcTimeMinGem = 200;
	public readonly int funcReviveMinGem = 200;
	public readonly int funcJumpMinGem = 400;

	public bool visibleDummy = true;

	/// <summary>
	/// Both scene names start as the scene this object wakes in, so the first OnLevelWasLoaded
	/// treats that scene as the previous one.
	/// </summary>
	void Awake()
	{
		currentScene_ = Application.loadedLevelName;
		beforeScene_ = Application.loadedLevelName;

		// InitSettings runs before InitItmes, and both run before the badge dictionaries load, so
		// any Update or badge query needs Awake to have finished.
		InitSettings();
		InitItmes();

		// A stored JSON string replaces the empty dictionary; with no key, badges start empty and
		// nothing is saved until the first SetNewHero or SetNewMonster.
		if ( PlayerPrefs.HasKey(KEY_NEW_ICON_HERO) )
			heroNewIconContainer_ = JsonManager.JsonDeserialize<Dictionary<string, EnumNewIcon>>(PlayerPrefs.GetString(KEY_NEW_ICON_HERO));
		else
			heroNewIconContainer_ = new Dictionary<string, EnumNewIcon>();

		if ( PlayerPrefs.HasKey(KEY_NEW_ICON_MONSTER) )
			monsterNewIconContainer_ = JsonManager.JsonDeserialize<Dictionary<string, EnumNewIcon>>(PlayerPrefs.GetString(KEY_NEW_ICON_MONSTER));
		else
			monsterNewIconContainer_ = new Dictionary<string, EnumNewIcon>();

		DataBank.LoadGameDatas();

		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// For each setting, a missing key is filled by assigning through the property, which also
	/// saves the default; a present key is read into the backing field directly so nothing is
	/// rewritten.
	/// </summary>
	void InitSettings()
	{
		if ( !PlayerPrefs.HasKey(KEY_SFX) )
		{
			IsSFX = isSFX_;
		}
		else
		{
			// Booleans are stored as the strings produced by bool.ToString, "True" or "False", and
			// parsed back with Convert.ToBoolean.
			isSFX_ = Convert.ToBoolean(PlayerPrefs.GetString(KEY_SFX));
		}

		if ( !PlayerPrefs.HasKey(KEY_BGM) )
		{
			IsBGM = isBGM_;
		}
		else
		{
			isBGM_ = Convert.ToBoolean(PlayerPrefs.GetString(KEY_BGM));
		}

		if ( !PlayerPrefs.HasKey(KEY_LANGUAGE) )
		{
			Language = GetDefaultLanguage();
		}
		else
		{
			// Language is stored by enum member name; Enum.Parse throws if the saved name no
			// longer matches a member.
			language_ = (EnumClass.EnumLanguage)Enum.Parse(typeof(EnumClass.EnumLanguage), PlayerPrefs.GetString(KEY_LANGUAGE));
		}

		Singleton<AchievementManger>.instance.Initialize();
	}

	/// <summary>
	/// Maps the device language to a supported game language, falling back to English for anything
	/// unlisted.
	/// </summary>
	EnumClass.EnumLanguage GetDefaultLanguage()
	{
		// SystemLanguage
		switch ( Application.systemLanguage )
		{
			case SystemLanguage.English: 	return EnumClass.EnumLanguage.english;
			case SystemLanguage.French: 	return EnumClass.EnumLanguage.french;
			case SystemLanguage.German: 	return EnumClass.EnumLanguage.german;
			case SystemLanguage.Spanish: 	return EnumClass.EnumLanguage.spanish;
			case SystemLanguage.Italian: 	return EnumClass.EnumLanguage.italian;
			case SystemLanguage.Portuguese: return EnumClass.EnumLanguage.portuguess;
			case SystemLanguage.Turkish: 	return EnumClass.EnumLanguage.turkish;
			case SystemLanguage.Russian: 	return EnumClass.EnumLanguage.russian;
			case SystemLanguage.Indonesian: return EnumClass.EnumLanguage.indonesian;
			case SystemLanguage.Arabic: 	return EnumClass.EnumLanguage.arabic;
			case SystemLanguage.Chinese: 	return EnumClass.EnumLanguage.chinese;
			case SystemLanguage.Japanese: 	return EnumClass.EnumLanguage.japanese;
			case SystemLanguage.Korean: 	return EnumClass.EnumLanguage.korean;
			case SystemLanguage.Vietnamese: return EnumClass.EnumLanguage.vietnamese;
			case SystemLanguage.Thai:	 	return EnumClass.EnumLanguage.thai;
			default:						return EnumClass.EnumLanguage.english;
		}
	}

	/// <summary>
	/// Same pattern as InitSettings: missing keys are seeded with defaults through the setters,
	/// existing ones read into fields.
	/// </summary>
	void InitItmes()
	{
		// Heart 관련
		if ( !PlayerPrefs.HasKey(KEY_HEART_COUNT) )
		{
			HeartCount = HEART_COUNT_MAX;
		}
		else
		{
			heartCount_ = PlayerPrefs.GetFloat(KEY_HEART_COUNT);
			// A saved count above the cap is cut back to HEART_COUNT_MAX in memory; the saved
			// value stays until the next HeartCount write.
			if ( HEART_COUNT_MAX < heartCount_ ) heartCount_ = HEART_COUNT_MAX;
		}

		if ( !PlayerPrefs.HasKey(KEY_HEART_TIMER) )
		{
			HeartTimer = 0;
		}
		else
		{
			// Tick values exceed int range and PlayerPrefs stores only int, float and string, so
			// long values are kept as decimal strings.
			heartTimer_ = Convert.ToInt64(PlayerPrefs.GetString(KEY_HEART_TIMER));
		}

		if ( !PlayerPrefs.HasKey(KEY_GEM) )
		{
			GemCount = 0;
		}
		else
		{
			gemCount_ = PlayerPrefs.GetInt(KEY_GEM);
		}

		if ( !PlayerPrefs.HasKey(KEY_REVIVAL) )
		{
			RevivalCount = 0;
		}
		else
		{
			revivalCount_ = PlayerPrefs.GetInt(KEY_REVIVAL);
		}

		if ( !PlayerPrefs.HasKey(KEY_TIMER) )
		{
			TimerCount = 0;
		}
		else
		{
			timerCount_ = PlayerPrefs.GetInt(KEY_TIMER);
		}

		if ( !PlayerPrefs.HasKey(KEY_FIXEDTERM) )
		{
			FixedTerm = 0;
		}
		else
		{
			fixedTerm_ = Convert.ToInt64(PlayerPrefs.GetString(KEY_FIXEDTERM));
		}

		if ( !PlayerPrefs.HasKey(KEY_FEVEVTIME) )
		{
			FeverTime = 0;
		}
		else
		{
			feverTime_ = Convert.ToInt64(PlayerPrefs.GetString(KEY_FEVEVTIME));
		}

		if ( !PlayerPrefs.HasKey(KEY_JUMP_USED_COUNT) )
		{
			JumpUsedCount = 0;	
		}
		else
		{
			jumpUsedCount_ = PlayerPrefs.GetInt(KEY_JUMP_USED_COUNT);	
		}

		// Runs last so that hearts earned while the app was closed are added against the loaded
		// deadline and count.
		CalcHeart();
	}

	/// <summary>
	/// Adds every heart whose deadline has passed, stopping at the cap or at the first deadline
	/// still ahead. With HeartTimer at 0 the deadline always reads as past, so each pass adds a
	/// heart until the cap is reached.
	/// </summary>
	void CalcHeart()
	{
		while ( HeartCount < HEART_COUNT_MAX )
		{
			if ( HeartTimer - DateTime.Now.Ticks < 0 )
			{
				AddTimerHeart();
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// The next deadline is built from the previous deadline, not from now, so missed intervals
	/// still count. Example: deadline 12:00, now 12:25, count 2: passes give 3 (next 12:10), 4
	/// (next 12:20), 5, then the cap clears the timer.
	/// </summary>
	public void AddTimerHeart()
	{
		HeartCount = Mathf.Min(HeartCount + 1, HEART_COUNT_MAX);

		// The sound plays only for a heart that leaves the count still under the cap; reaching the
		// cap stops the timer silently.
		if ( HeartCount < HEART_COUNT_MAX )
		{
			HeartTimer = (new DateTime(HeartTimer)).AddMinutes(HEART_TIMER_VALUE).Ticks;

			Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_heart);
		}
		else
		{
			HeartTimer = 0;
			heartRemainingTime_ = new DateTime(0);
		}
	}

	/// <summary>
	/// Returns false and changes nothing when already full. Otherwise adds count, which the
	/// HeartCount setter caps, e.g. 3 plus 5 stores 5 and clears the timer.
	/// </summary>
	public bool AddHeart(int count)
	{
		if ( HeartCount < HEART_COUNT_MAX )
		{
			HeartCount += count;

			if ( HeartCount >= HEART_COUNT_MAX )
			{
				HeartTimer = 0;
				heartRemainingTime_ = new DateTime(0);
			}
			else
				Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_heart);

			Singleton<UIManager>.instance.UpdateDisplay();

			return true;
		}

		return false;
	}

	/// <summary>
	/// An active fixed-term boost halves the cost to 0.5. Returns false without change when the
	/// count is below the cost.
	/// </summary>
	public bool ConsumeHeart()
	{
		float consumeHeart = IsFixedTermItem ? 0.5f : 1;

		if ( HeartCount < consumeHeart )
		{
			return false;
		}

		HeartCount -= consumeHeart;

		// Starts a fresh 10-minute deadline only when no timer is running, so spending a heart
		// while one is already counting leaves that deadline alone.
		if ( HeartCount < HEART_COUNT_MAX && HeartTimer == 0 )
		{
			HeartTimer = DateTime.Now.AddMinutes(HEART_TIMER_VALUE).Ticks;
		}

		return true;
	}

	public bool IsHeartCountMax { get { return heartCount_ >= HEART_COUNT_MAX; } }

	public void AddFixedTermItem(DateTime time)
	{
		// The DateTime's tick count is used as a duration, not as a point in time.
		AddFixedTermItem(time.Ticks);
	}

	/// <summary>
	/// Takes a duration in ticks: with no boost running it starts a deadline that far from now,
	/// otherwise it extends the current deadline.
	/// </summary>
	public void AddFixedTermItem(long ticks)
	{
		if ( FixedTerm == 0 )
		{
			FixedTerm = DateTime.Now.AddTicks(ticks).Ticks;
		}
		else
		{
			FixedTerm += ticks;
		}
	}

	/// <summary>
	/// Extends or starts the fever deadline and then the fixed-term deadline by the same duration,
	/// so fever always brings the fixed-term effect with it.
	/// </summary>
	public void AddFeverTimeItem(long ticks)
	{
		if ( FeverTime == 0 )
		{
			FeverTime = DateTime.Now.AddTicks(ticks).Ticks;
		}
		else
		{
			FeverTime += ticks;
		}

		AddFixedTermItem(ticks);
	}

	/// <summary>
	/// True while a deadline is stored; Update resets it to 0 once the deadline passes.
	/// </summary>
	public bool IsFixedTermItem
	{
		get
		{
			return FixedTerm > 0;
		}
	}

	public bool IsFeverTimeItem
	{
		get
		{
			return FeverTime > 0;
		}
	}

#region Get/Set
	/// <summary>
	/// Each setter below saves to PlayerPrefs at once, so in-memory and saved values stay equal
	/// after every assignment.
	/// </summary>
	public bool IsSFX { 
		get { return isSFX_; } 
		set {
			isSFX_ = value;
			PlayerPrefs.SetString(KEY_SFX, isSFX_.ToString());
		}
	}

	public bool IsBGM { 
		get { return isBGM_; } 
		set{ 
			isBGM_ = value;
			PlayerPrefs.SetString(KEY_BGM, isBGM_.ToString());
		}
	}

	public EnumClass.EnumLanguage Language { 
		get { return language_; } 
		set {
			language_ = value;
			PlayerPrefs.SetString(KEY_LANGUAGE, language_.ToString());
		}
	}

	public float HeartCount {
		get { return heartCount_; }
		set {
			// Caps at HEART_COUNT_MAX but has no lower bound; callers such as ConsumeHeart check
			// for enough hearts first.
			heartCount_ = Mathf.Min(value, HEART_COUNT_MAX);
			PlayerPrefs.SetFloat(KEY_HEART_COUNT, heartCount_);
		}
	}

	public long HeartTimer { 
		get { return heartTimer_; }
		set {
			heartTimer_ = value;
			PlayerPrefs.SetString(KEY_HEART_TIMER, heartTimer_.ToString());
		}
	}

	public int GemCount
	{
		get { return gemCount_; }
		set {
			gemCount_ = value;
			PlayerPrefs.SetInt(KEY_GEM, gemCount_);
		}
	}

	public int RevivalCount
	{
		get { return revivalCount_; }
		set {
			revivalCount_ = value;
			PlayerPrefs.SetInt(KEY_REVIVAL, revivalCount_);
		}
	}

	public int TimerCount
	{
		get { return timerCount_; }
		set {
			timerCount_ = value;
			PlayerPrefs.SetInt(KEY_TIMER, timerCount_);
		}
	}

	public long FixedTerm
	{
		get { return fixedTerm_; }
		set {
			fixedTerm_ = value;
			PlayerPrefs.SetString(KEY_FIXEDTERM, fixedTerm_.ToString());
		} 
	}

	public long FeverTime
	{
		get { return feverTime_; }
		set {
			feverTime_ = value;
			PlayerPrefs.SetString(KEY_FEVEVTIME, feverTime_.ToString());
		}
	}

	public int JumpUsedCount
	{
		get { return jumpUsedCount_; }
		set {
			jumpUsedCount_ = value;
			PlayerPrefs.SetInt(KEY_JUMP_USED_COUNT, jumpUsedCount_);
		}
	}

	public int FinallySelectedStage
	{
		get { return finallySelectedStage_; }
		set {
			finallySelectedStage_ = value;
		}
	}

	public bool ReservedMovingProfile {
		get { return reservedMovingProfile_; }
		set { reservedMovingProfile_ = value; }
	}

	public bool ReservedLoadingNextStage {
		get { return reservedLoadingNextStage_; }
		set { reservedLoadingNextStage_ = value; }
	}

	public string CurrentScene {
		get { return currentScene_; }
	}

	/// <summary>
	/// The first read saves "False" as the default, so the key exists from then on.
	/// </summary>
	public bool IsRivewOk
	{
		get {
			if ( !PlayerPrefs.HasKey(KEY_REVIEW_OK) )
			{
				PlayerPrefs.SetString(KEY_REVIEW_OK, false.ToString());
			}

			return Convert.ToBoolean(PlayerPrefs.GetString(KEY_REVIEW_OK));
		}
		set{ PlayerPrefs.SetString(KEY_REVIEW_OK, value.ToString()); }
	}

	public int NextShowReviewStage
	{
		get { 
			if ( !PlayerPrefs.HasKey(KEY_NEXT_SHOW_REVIEW_STAGE) )
			{
				// The first read seeds the value 10 before returning it.
				PlayerPrefs.SetInt(KEY_NEXT_SHOW_REVIEW_STAGE, 10);
			}

			return PlayerPrefs.GetInt(KEY_NEXT_SHOW_REVIEW_STAGE); 
		}
		set{ PlayerPrefs.SetInt(KEY_NEXT_SHOW_REVIEW_STAGE, value); }
	}

	public int CurrentHeartMailCount
	{
		get { return currentHeartMailCount_; }
		set { currentHeartMailCount_ = value; }
	}

	public int CurrentRewardMailCount
	{
		get { return currentRewardMailCount_; }
		set { currentRewardMailCount_ = value; }
	}

	public string CurrentNoticeCreationTime
	{
		get { return currentNoticeCreationTime_; }
		set { currentNoticeCreationTime_ = value; }
	}
#endregion

#region Scene Change

	public void ChangeSceneForTitle()
	{
		StartLoadGameScene();
	}

	void StartLoadGameScene()
	{
		StartCoroutine( AsyncLoadGameScene() );
	}

	/// <summary>
	/// Loads the level design scene in the background with activation held back. When the server is
	/// already initialized, each frame adds half of the load progress to the bar; otherwise the
	/// full progress. Example: async.progress 0.1 at scale 0.5 adds 0.05 per frame until the bar
	/// reaches 0.09.
	/// </summary>
	IEnumerator AsyncLoadGameScene()
	{
		yield return new WaitForSeconds(0.2f);	// 씬 로딩의 최소 시간

		// 스타트 화면 체크를 위해 화면을 백그라운드로 바뀌어 둔다.
		AsyncOperation async = Application.LoadLevelAsync(SCENE_NAME_LEVEL_DISIGN_SCENE);
		// With activation off, Unity keeps async.progress at or below 0.9 and the scene does not
		// become active until allowSceneActivation is set.
		async.allowSceneActivation = false;

		// 100% 로딩을 50%로 재조정
		float syncScale = 0.5f;
		if ( !Singleton<ServerManager>.instance.Initialized() )
		{
			syncScale = 1;
		}

		// 로딩바 9%까지 이동
		while ( Singleton<UIManager>.instance.GetLoadingProgress() < 0.09f )
		{
			float progress = Singleton<UIManager>.instance.GetLoadingProgress() + (async.progress * syncScale);

			if ( 1 < progress )
			{
				progress = 1;
			}

			Singleton<UIManager>.instance.SetLoadingProgress(progress);

			// Yielding a bool just waits one frame; the loop ends only when the bar value reaches
			// 0.09.
			yield return async.isDone;
		}

		Singleton<UIManager>.instance.SetLoadingProgress(1);
		// currentScene_ is set before activation so OnLevelWasLoaded sees the new scene name.
		currentScene_ = SCENE_NAME_LEVEL_DISIGN_SCENE;
		async.allowSceneActivation = true;
	}

	/// <summary>
	/// Loading waits for the fade-out callback, while the history string is cleared immediately.
	/// </summary>
	public void ChangeScene(string sceneName) 
	{
		Singleton<UIManager>.instance.FadeStart(UIManager.EnumFadeType.fadeOut, delegate { FadeOutComplete(sceneName); });

		Singleton<DataManager>.instance.KVHistory = string.Empty;
	}

	void FadeOutComplete(string sceneName)
	{
		// ExitScene receives the scene being left, since currentScene_ is updated only afterwards.
		Singleton<UIManager>.instance.ExitScene(currentScene_);
		Singleton<PopupManager>.instance.CloseAllPopup();
		currentScene_ = sceneName;
		Application.LoadLevel(sceneName);
	}

	/// <summary>
	/// Branches on the scene just left: from the title into the stage or level design scene it
	/// fades out again, hides the loading screen and then fades in; every other change fades
	/// straight in.
	/// </summary>
	void OnLevelWasLoaded()
	{
		if ( beforeScene_ == SCENE_NAME_TITLE_SCENE )
		{
			if ( currentScene_ == SCENE_NAME_STAGE_SCENE || currentScene_ == SCENE_NAME_LEVEL_DISIGN_SCENE )
			{
				Singleton<SoundManager>.instance.LoadSceneBGM(currentScene_, true);
				Singleton<UIManager>.instance.LoadScene(currentScene_);
				Singleton<UIManager>.instance.FadeStart(UIManager.EnumFadeType.fadeOut, delegate { Singleton<UIManager>.instance.SetActiveLoading(false); Singleton<UIManager>.instance.FadeStart(UIManager.EnumFadeType.fadeIn); });
			}
			else
			{
				Singleton<SoundManager>.instance.LoadSceneBGM(currentScene_, true);
				Singleton<UIManager>.instance.LoadScene(currentScene_);
				Singleton<UIManager>.instance.FadeStart(UIManager.EnumFadeType.fadeIn);
			}
		}
		else
		{
			Singleton<SoundManager>.instance.LoadSceneBGM(currentScene_, true);
			Singleton<UIManager>.instance.LoadScene(currentScene_); 
			Singleton<UIManager>.instance.FadeStart(UIManager.EnumFadeType.fadeIn);
		}

		// Server and purchase setup begin on the first arrival in the stage scene and are skipped
		// once already initialized.
		if ( currentScene_ == SCENE_NAME_STAGE_SCENE )
		{
			if ( !Singleton<ServerManager>.instance.Initialized() )
			{
				Singleton<ServerManager>.instance.Initilaize();
			}

			// 인게임 결재 상태 체크
			if ( !Singleton<InAppPurchase>.instance.IsInitialized() )
			{
				Singleton<InAppPurchase>.instance.Initialize();
			}

			Singleton<UIManager>.instance.UIRootComponent.UICamera.orthographicSize = 1;
		}

		if ( currentScene_ == SCENE_NAME_STAGE_SCENE || currentScene_ == SCENE_NAME_GAME_SCENE )
		{
			if ( Singleton<ServerManager>.instance.Initialized() )
			{
				Singleton<ServerManager>.instance.CheckAd();
			}
		}

		// Saved last so the next load can tell which scene it came from.
		beforeScene_ = currentScene_;
	}
#endregion

	/// <summary>
	/// Handlers are combined into one multicast delegate; removing a handler that was never added
	/// leaves the list unchanged.
	/// </summary>
	public void AddReceivedMailAction(Func<bool> action)
	{
		receivedMailAction_ += action;
	}

	public void RemoveReceivedMailAction(Func<bool> action)
	{
		receivedMailAction_ -= action;
	}

	/// <summary>
	/// Only the figure matching the mail type is updated. With a multicast Func&lt;bool&gt;, every
	/// handler runs and only the last one's return value is produced, and it is discarded here.
	/// </summary>
	public void ReceivedMail(EnumClass.EnumMailType type, int count, string creationTime)
	{
		switch ( type )
		{
			case EnumClass.EnumMailType.heart:
				CurrentHeartMailCount = count;
				break;
			case EnumClass.EnumMailType.reward:
				CurrentRewardMailCount = count;
				break;
			case EnumClass.EnumMailType.notice:
				CurrentNoticeCreationTime = creationTime;
				break;
			default:
				break;
		}

		if ( receivedMailAction_ != null )
		{
			receivedMailAction_();
		}
	}

	public void SetHeartMailCount(int heartMailCount)
	{
		PlayerPrefs.SetInt(KEY_NEW_ICON_HEART, heartMailCount);
		Singleton<UIManager>.instance.UpdateNewIcon();
	}

	/// <summary>
	/// Any difference from the last saved count counts as new, a drop included: saved 3, current 2
	/// gives true. With nothing saved, only a count above zero is new.
	/// </summary>
	public bool IsNewHeartMail(int heartMailCount)
	{
		if ( PlayerPrefs.HasKey(KEY_NEW_ICON_HEART) )
		{
			if ( PlayerPrefs.GetInt(KEY_NEW_ICON_HEART) != heartMailCount )
				return true;
			else
				return false;
		}
		else
		{
			if ( heartMailCount > 0 )
				return true;
		}

		return false;
	}

	public void SetRewardMailCount(int rewardMailCount)
	{
		PlayerPrefs.SetInt(KEY_NEW_ICON_REWARD, rewardMailCount);
		Singleton<UIManager>.instance.UpdateNewIcon();
	}

	public bool IsNewRewardMail(int rewardMailCount)
	{
		if ( PlayerPrefs.HasKey(KEY_NEW_ICON_REWARD) )
		{
			if ( PlayerPrefs.GetInt(KEY_NEW_ICON_REWARD) != rewardMailCount )
				return true;
			else
				return false;
		}
		else
		{
			if ( rewardMailCount > 0 )
				return true;
		}

		return false;
	}

	public void SetNoticeMailCreationTime(string creationTime)
	{
		PlayerPrefs.SetString(KEY_NEW_ICON_NOTICE, creationTime);
		Singleton<UIManager>.instance.UpdateNewIcon();
	}

	/// <summary>
	/// Compares creation time strings exactly; with nothing saved, any non-empty time is new, and
	/// the initial empty string is not.
	/// </summary>
	public bool IsNewNoticeMail(string creationTime)
	{
		if ( PlayerPrefs.HasKey(KEY_NEW_ICON_NOTICE) )
		{
			if ( !PlayerPrefs.GetString(KEY_NEW_ICON_NOTICE).Equals(creationTime) )
				return true;
			else
				return false;
		}
		else
		{
			if ( !string.IsNullOrEmpty(creationTime) )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Key is the index followed by the type name, e.g. hero 3 with skill gives "3skill". Passing
	/// newIconOff clears the badge but keeps the entry.
	/// </summary>
	public void SetNewHero(int heroIndex, EnumHeroNewIconType heroNewIconType, EnumNewIcon newIcon = EnumNewIcon.newIconOn)
	{
		// change Dictionary to json file
		string key = heroIndex.ToString() + heroNewIconType.ToString();
		if ( heroNewIconContainer_.ContainsKey(key) )
		{
			heroNewIconContainer_[key] = newIcon;
		}
		else
		{
			heroNewIconContainer_.Add(key, newIcon);
		}

		string json = JsonManager.JsonSerialize(heroNewIconContainer_);
		PlayerPrefs.SetString(KEY_NEW_ICON_HERO, json);
		Singleton<UIManager>.instance.UpdateNewIcon();
	}

	public bool IsNewHero(int heroIndex, EnumHeroNewIconType heroNewIconType)
	{
		// key
		string key = heroIndex.ToString() + heroNewIconType.ToString();
		// Get Container
		if ( heroNewIconContainer_.ContainsKey(key) )
		{
			if ( heroNewIconContainer_[key] == EnumNewIcon.newIconOn )
				return true;
		}

		return false;
	}

	/// <summary>
	/// True if any hero entry of any type is still on.
	/// </summary>
	public bool IsNewHero()
	{
		Dictionary<string, EnumNewIcon>.Enumerator enumer = heroNewIconContainer_.GetEnumerator();
		while( enumer.MoveNext() ) 
		{
			if ( enumer.Current.Value == EnumNewIcon.newIconOn )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Keyed by the monster index alone, e.g. "7"; saved and shown the same way as hero badges.
	/// </summary>
	public void SetNewMonster(int monsterIndex, EnumNewIcon newIcon = EnumNewIcon.newIconOn)
	{
		// key
		string key = monsterIndex.ToString();

		// change Dictionary to json file
		if ( monsterNewIconContainer_.ContainsKey(key) )
		{
			monsterNewIconContainer_[key] = newIcon;
		}
		else
		{
			monsterNewIconContainer_.Add(key, newIcon);
		}

		string json = JsonManager.JsonSerialize(monsterNewIconContainer_);
		PlayerPrefs.SetString(KEY_NEW_ICON_MONSTER, json);
		Singleton<UIManager>.instance.UpdateNewIcon();
	}

	public bool IsNewMonster(int monsterIndex)
	{
		// key
		string key = monsterIndex.ToString();

		// Get Container
		if ( monsterNewIconContainer_.ContainsKey(key) )
		{
			if ( monsterNewIconContainer_[key] == EnumNewIcon.newIconOn )
				return true;
		}

		return false;
	}

	public bool IsNewMonster()
	{
		Dictionary<string, EnumNewIcon>.Enumerator enumer = monsterNewIconContainer_.GetEnumerator();
		while( enumer.MoveNext() ) 
		{
			if ( enumer.Current.Value == EnumNewIcon.newIconOn )
				return true;
		}

		return false;
	}

	public void SetNewAchievement(EnumAchievementNewIconType achievementNewIconType, EnumNewIcon newIcon = EnumNewIcon.newIconOn)
	{
		// Each achievement type gets its own key, e.g. "NEW_ICON_ACHIEVEMENTchallenge", holding
		// the EnumNewIcon name.
		PlayerPrefs.SetString(KEY_NEW_ICON_ACHIEVEMENT + achievementNewIconType.ToString(), newIcon.ToString());
		Singleton<UIManager>.instance.UpdateNewIcon();
	}

	public bool IsNewAchievement(EnumAchievementNewIconType achievementNewIconType)
	{
		if ( PlayerPrefs.HasKey(KEY_NEW_ICON_ACHIEVEMENT + achievementNewIconType.ToString()) )
		{
			if ( PlayerPrefs.GetString(KEY_NEW_ICON_ACHIEVEMENT + achievementNewIconType.ToString()).Equals(EnumNewIcon.newIconOn.ToString()) )
				return true;
			else
				return false;
		}

		return false;
	}

	public void SetNewReplay(EnumNewIcon newIcon = EnumNewIcon.newIconOn)
	{
		PlayerPrefs.SetString(KEY_NEW_ICON_REPLAY, newIcon.ToString());
		Singleton<UIManager>.instance.UpdateNewIcon();
	}

	public bool IsNewReplay()
	{
		if ( PlayerPrefs.HasKey(KEY_NEW_ICON_REPLAY) )
		{
			if ( PlayerPrefs.GetString(KEY_NEW_ICON_REPLAY).Equals(EnumNewIcon.newIconOn.ToString()) )
				return true;
			else
				return false;
		}

		return false;
	}

	/// <summary>
	/// One key per stage, e.g. "ADS_REVIVE_SHOWED12" set to 1; no shown code clears it.
	/// </summary>
	public void SetAdsReviveShowed(int stageNumber)
	{
		PlayerPrefs.SetInt(ADS_REVIVE_SHOWED + stageNumber, 1);
	}

	public bool IsAdsReviveShowed(int stageNumber)
	{
		if ( PlayerPrefs.HasKey(ADS_REVIVE_SHOWED + stageNumber) )
		{
			if ( PlayerPrefs.GetInt(ADS_REVIVE_SHOWED + stageNumber) == 1 )
				return true;
			else
				return false;
		}

		return false;
	}

	/// <summary>
	/// Reports new mail only while ServerManager.IsConnecting is true, using the figures last
	/// delivered through ReceivedMail.
	/// </summary>
	public bool IsNewMail()
	{
		if ( Singleton<ServerManager>.instance.IsConnecting() )
		{
			if ( IsNewHeartMail(CurrentHeartMailCount) || IsNewRewardMail(CurrentRewardMailCount) || IsNewNoticeMail(CurrentNoticeCreationTime) )
				return true;
	}

		return false;
	}

	/// <summary>
	/// Aggregates every local badge source into one flag for the menu button.
	/// </summary>
	public bool IsNewMenu()
	{
		if ( IsNewHero() || IsNewMonster() || IsNewAchievement(EnumAchievementNewIconType.challenge) || IsNewAchievement(EnumAchievementNewIconType.progress) || IsNewReplay() )
			return true;

		return false;
	}

	/// <summary>
	/// Each frame handles Escape, the heart and boost countdowns, and copying server item counts,
	/// then refreshes the display at most once.
	/// </summary>
	void Update()
	{
		bool isRefreshDisplay = false;
		// BackButton 처리
		if ( isBackButtonEnable_ && Input.GetKeyDown(KeyCode.Escape) )
		{
			// GameScene을 제외한 나머지는 종료
			if ( Singleton<GameManager>.instance.CurrentScene.Equals(Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE) )
			{
				// 팝업이 없는 경우
				if ( appQuitPopup_ == null && Singleton<PopupManager>.instance.PopupCount == 0 )
				{
					appQuitPopup_ = Singleton<PopupManager>.instance.OpenApplicationQuit(delegate { Application.Quit(); } );
				}
				else
				{
					// 팝업이 있는 경우, 가장 위에 있는 팝업에 한해 버튼 클릭 이벤트가 실행되도록 한다.
					GameObject popupObject = Singleton<PopupManager>.instance.LastPopup;
					// The three button handlers are tried in order and evaluation stops at the
					// first that returns true; only when all three return false is the top popup
					// closed.
					if ( !popupObject.GetComponentInChildren<PopupNormal>().ExitButton() && !popupObject.GetComponentInChildren<PopupNormal>().LeftButton() && !popupObject.GetComponentInChildren<PopupNormal>().OneButton() )
					{
						Singleton<PopupManager>.instance.CloseLastPopup();
					}
				}
			}
			// GameScene인 경우
			else if ( Singleton<GameManager>.instance.CurrentScene.Equals(Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE) ) 
			{
				if ( Singleton<PopupManager>.instance.PopupCount == 0 )
				{
					GameSceneUI.SP.ShowExitCheckPopup();
				}
				else
				{
					// 팝업이 있는 경우, 가장 위에 있는 팝업에 한해 버튼 클릭 이벤트가 실행되도록 한다.
					GameObject popupObject = Singleton<PopupManager>.instance.LastPopup;

					// 컷신 팝업인 경우
					if ( popupObject.name.Equals("PopupCutScene") )
					{
						EnumClass.EnumCutScene cutSceneIndex = (EnumClass.EnumCutScene)(popupObject.GetComponentInChildren<PopupCutScene>().CutSceneIndex);
						if ( cutSceneIndex == EnumClass.EnumCutScene.ending )
						{
							appQuitPopup_ = Singleton<PopupManager>.instance.OpenApplicationQuit(delegate { Application.Quit(); } );
						}
						else
						{
							GameSceneUI.SP.ShowExitCheckPopup();
						}
					}
					else if ( !popupObject.GetComponentInChildren<PopupNormal>().ExitButton() && !popupObject.GetComponentInChildren<PopupNormal>().LeftButton() && !popupObject.GetComponentInChildren<PopupNormal>().OneButton() )
					{
						Singleton<PopupManager>.instance.CloseLastPopup();
					}
				}
			}
		}

		{
			// Heart 타이머
			if ( HeartCount < HEART_COUNT_MAX )
			{
				{
					// Below the cap the remaining time is refreshed every frame; when the deadline
					// passes, at most one heart is added per frame.
					long time = HeartTimer - DateTime.Now.Ticks;

					if ( time > 0 )
					{
						heartRemainingTime_ = new DateTime(time);
					}
					else
					{
						AddTimerHeart();
						isRefreshDisplay = true;
					}
				}
			}

			// While fever runs, the fixed-term display shows only the time beyond the fever
			// deadline. Example: fever ends in 5 minutes, fixed term in 15, so 10 minutes are
			// shown; a fixed term ending first is cleared.
			if ( FeverTime > 0 )
			{
				long currentTime = DateTime.Now.Ticks;
				long time = FeverTime - currentTime;

				if ( time > 0 )
				{
					feverTimeRemainingTime_ = new DateTime(time);

					if ( FixedTerm > 0 )
					{
						time = FixedTerm - currentTime - time;
						if ( time >= 0 )
							fixedTermRemainingTime_ = new DateTime(time);
						else
							FixedTerm = 0;
					}
				}
				else
				{
					feverTimeRemainingTime_ = new DateTime(0);
					FeverTime = 0;
				}
			}
			else if ( FixedTerm > 0 )
			{
				long time = FixedTerm - DateTime.Now.Ticks;

				if ( time > 0 )
				{
					fixedTermRemainingTime_ = new DateTime(time);
				}
				else
				{
					fixedTermRemainingTime_ = new DateTime(0);
					FixedTerm = 0;
				}
			}

			// While logged in, the server's gem, revive and time item counts overwrite and save
			// the local ones. The display refresh is inside this branch, so a heart gained while
			// logged out sets the flag but triggers no refresh here.
			if ( Singleton<ServerManager>.instance.IsLoggedIn() )
			{
				if ( GemCount != Singleton<ServerManager>.instance.GetGemCount() )
				{
					GemCount = Singleton<ServerManager>.instance.GetGemCount();
					isRefreshDisplay = true;
				}

				if ( RevivalCount != Singleton<ServerManager>.instance.GetReviveItemCount() )
				{
					RevivalCount = Singleton<ServerManager>.instance.GetReviveItemCount();
					isRefreshDisplay = true;
				}

				if ( TimerCount != Singleton<ServerManager>.instance.GetTimeItemCount() )
				{
					TimerCount = Singleton<ServerManager>.instance.GetTimeItemCount();
					isRefreshDisplay = true;
				}

				if ( isRefreshDisplay )
				{
					Singleton<UIManager>.instance.UpdateDisplay();
				}
			}
		}
	}
}
