/*
 * Connects the game to the server layer and keeps local progress in step with it. Awake loads or
 * creates the stored ids and starts Server.System. Login then runs as a chain: onServerInit,
 * Initilaize, Login, onLoginComplete, Connect and onUserConnect. onUserConnect or onLinkFacebook
 * starts a sync coroutine, which fills a FetchCheck through onScoreSync and onCharacterSync and
 * then pushes data one way or the other. The public on... and error... methods are never called by
 * this class itself; they update the pending-request fields and end the shared waiting state. That
 * state is a WaitingServer coroutine that shows a connection image, times out, and lets
 * EndWaitingServer show a result popup only while it is active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

using Pathfinding.Serialization.JsonFx;


public class ServerManager : Singleton<ServerManager> {

	/// <summary>
	/// PlayerPrefs keys, so the ids below survive app restarts; Awake reads them back.
	/// </summary>
	readonly string USER_ID = "user_id";
	readonly string USER_KEY = "user_key";
	readonly string FB_ID = "fb_id";

	/// <summary>
	/// userId and userKey are random GUIDs created on first launch. fbId stays empty until a
	/// Facebook-side sync records the linked id.
	/// </summary>
	string userId = String.Empty;
	string userKey = String.Empty;
	string fbId = String.Empty;
	
	/// <summary>
	/// -1 means no stage run is active. CompleteGameStage and FailGameStage send nothing while it
	/// is -1, and errorGameStart resets it. currentPlayKey stays empty until onGameStartApproved
	/// stores the server's key.
	/// </summary>
	int currentPlayNumber = -1;
	string currentPlayKey = String.Empty;
	readonly string LAST_RECEIPT = "last_receipt";
	string lastReceipt = String.Empty;
	/// <summary>
	/// Write-only: each assignment is also saved to PlayerPrefs so the receipt outlives a crash.
	/// Reads go through the field, which Awake restores.
	/// </summary>
	string LastReceipt {
		set {
			this.lastReceipt = value;
			PlayerPrefs.SetString(LAST_RECEIPT, lastReceipt);
		}
	}

	/// <summary>
	/// Set per stage by onDifficultyGet. While it is null, the difficulty getters return their
	/// default values.
	/// </summary>
	Server.Difficulty currentDifficulty;

	List<Server.FBFriend> fbFriends = new List<Server.FBFriend>();

	/// <summary>
	/// Stage completions waiting to be sent. SyncStage fills it and Update drains it.
	/// </summary>
	Queue<CompletedStageData> completeStageDataQueue = new Queue<CompletedStageData>();

	/// <summary>
	/// Direction of a progress sync. FetchToClientFromServer wipes local stage and hero data and
	/// rebuilds it from the server. FetchToServerFromClient sends local records that the server
	/// lacks or holds with a different score.
	/// </summary>
	public enum SyncMode {
		None,
		FetchToClientFromServer,
		FetchToServerFromClient,
	}

	#region server control

	/// <summary>
	/// waitingServer is true while a WaitingServer coroutine runs. waitingFailed is set when that
	/// wait times out, and the sync coroutines poll it to abort.
	/// </summary>
	bool waitingServer;
	bool waitingFailed;
	/// <summary>
	/// initialized becomes true in onUserConnect. initializing keeps Initilaize from starting a
	/// second login while one is under way.
	/// </summary>
	bool initialized;
	bool initializing;
	bool syncingDatas;
	bool syncingMails;
	/// <summary>
	/// Replaced at the start of each sync and filled by onScoreSync and onCharacterSync.
	/// </summary>
	FetchCheck fetchCheck;

	/// <summary>
	/// Remember which purchase or ad is in flight, so the response handler knows what to grant.
	/// Each handler resets its field to None afterwards.
	/// </summary>
	EnumClass.PurchaseGemRequest currentGemRequest = EnumClass.PurchaseGemRequest.None;
	EnumClass.PurchaseItemRequest currentItemRequest = EnumClass.PurchaseItemRequest.None;
	EnumClass.PurchaseFunctionRequest currentFunctionRequest = EnumClass.PurchaseFunctionRequest.None;
	EnumClass.AdsWatchable watchableAds;
	EnumClass.BenefitAdsType currentAdsBenefitType = EnumClass.BenefitAdsType.None;
	
	public bool Initializing {
		get {
			return initializing;
		}
	}

	public bool SyncingDatas {
		get {
			return syncingDatas;
		}
	}
	
	public bool SyncingMails {
		get {
			return this.syncingMails;
		}
	}

	public List<Server.FBFriend> cFbFriends {
		get {
			return this.fbFriends;
		}
	}

	public EnumClass.AdsWatchable cWatchableAds {
		get {
			return this.watchableAds;
		}
	}
	#endregion
	
	#region main code interaction
	/// <summary>
	/// Runs before the server system exists. initializing is set true here so Initilaize refuses to
	/// log in until onServerInit clears it.
	/// </summary>
	void Awake() {
		if (PlayerPrefs.HasKey(USER_ID)) {
			this.userId = PlayerPrefs.GetString(USER_ID);
		} else {
			this.userId = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString(USER_ID, this.userId);
		}

		if (PlayerPrefs.HasKey(USER_KEY)) {
			this.userKey = PlayerPrefs.GetString(USER_KEY);
		} else {
			this.userKey = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString(USER_KEY, this.userKey);
		}

		if (PlayerPrefs.HasKey(FB_ID)) {
			this.fbId = PlayerPrefs.GetString(FB_ID);
		}

		if (PlayerPrefs.HasKey(LAST_RECEIPT)) {
			this.lastReceipt = PlayerPrefs.GetString(LAST_RECEIPT);
		}

		this.initializing = true;
		// The server system's GameObject is renamed and kept across scene loads. Its callbacks
		// must keep reaching this object after scene changes.
		Server.System.init();
		Server.System.inst.gameObject.name = "ServerSystem";
		DontDestroyOnLoad(Server.System.inst.gameObject);
	}

	/// <summary>
	/// Caps how many stage-completion requests from the queue may be outstanding at once.
	/// </summary>
	const int maxCount = 10;
	int syncingCompleteDataCount;
	/// <summary>
	/// Sends at most one queued completion per frame, and only while fewer than 10 are unanswered.
	/// With 25 queued, frames 1 to 10 send ten requests, then sending pauses until onStageComplete
	/// or errorStageComplete lowers the count.
	/// </summary>
	void Update() {
		if(this.completeStageDataQueue.Count > 0 && this.syncingCompleteDataCount < maxCount) {
			var cd = this.completeStageDataQueue.Dequeue();
			Server.Request.completeStage(cd.key, cd.stageNumber, cd.bestScore, cd.time, cd.characterList);
			this.syncingCompleteDataCount++;
		}
	}
	#endregion
	
	#region server control
	/// <summary>
	/// Clears the flag set in Awake, so the following Initilaize call is allowed to proceed to
	/// Login.
	/// </summary>
	public void onServerInit() {
		this.initializing = false;
		this.Initilaize();
		Singleton<UIManager>.instance.SetLoadingProgress(0.01f);
	}

	/// <summary>
	/// Returns without doing anything if already initialized, if a login is running, or if the
	/// device is offline. When offline no flag is changed, so a later call can try again.
	/// </summary>
	public void Initilaize() {
		if(true == this.initialized) {
			return;
		}
		if(true == this.initializing) {
			return;
		}
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		this.initializing = true;
		
		Login();
	}
	
	public bool Initialized() {
		return initialized;
	}

	public void Login() {
		Server.Request.login(userId, userKey);
	}

	public void onLoginBegin() {
		Singleton<UIManager>.instance.SetLoadingProgress(0.02f);
	}

	/// <summary>
	/// Clearing initializing lets Initilaize start a fresh login attempt later.
	/// </summary>
	public void errorLogin() {
		this.initializing = false;
	}

	/// <summary>
	/// Requests shop items and rewards, then calls Connect 0.1 s later. Invoke finds Connect by its
	/// name string, so renaming Connect breaks this step.
	/// </summary>
	public void onLoginComplete() {
		Server.Request.requestShopItem();
		GetReward();
		Invoke("Connect", 0.1f);
		Singleton<UIManager>.instance.SetLoadingProgress(0.3f);
		
	}
	
	public void onLoginFailed() {
		this.initializing = false;
		Singleton<UIManager>.instance.SetLoadingProgress(0.5f);
	}

	public bool IsLoggedIn() {
		return Server.System.inst.isLoginned();
	}

	void Logout() {
		Server.Request.logout();
	}
	
	public void onLogoutComplete() {
	}
	
	public void Connect() {
		Server.Request.connect();
		Singleton<UIManager>.instance.SetLoadingProgress(0.4f);
	}
	
	/// <summary>
	/// Marks the client as initialized. When Facebook is logged in, initializing stays true and
	/// nothing more happens here; onLinkFacebook later clears it and starts the sync. Otherwise the
	/// achievement, reward and notice fetches start here, plus a play-data sync with a 180-second
	/// timeout unless a sync is already running.
	/// </summary>
	public void onUserConnect() {
		this.initialized = true;
		//Facebook
		if (this.IsFacebookLoggedIn()) {
			//nothing
		} else {
			this.initializing = false;
			GetAchieves();
			GetReward();
			GetNotice();
			if (false == this.syncingDatas) {
				this.StartWaitingServer(60*3);
				StartCoroutine(this.SyncPlayData());
			}
		}
		Singleton<UIManager>.instance.SetLoadingProgress(0.5f);
	}
	
	public void errorUserConnect(System.Object data) {
		this.initializing = false;
		Singleton<UIManager>.instance.SetLoadingProgress(0.5f);
	}

	/// <summary>
	/// Checks only local state: initialization finished and the OS reports some network route. It
	/// does not test the server connection.
	/// </summary>
	public bool IsConnecting() {
		if (this.Initialized() == true && Application.internetReachability != NetworkReachability.NotReachable) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Starts a 180-second wait before asking the server to link. onLinkFacebook or
	/// errorLinkFacebook follow.
	/// </summary>
	public void FacebookLogin() {
		this.StartWaitingServer(60 * 3);
		Server.Request.link();
	}

	/// <summary>
	/// Same follow-up as the non-Facebook branch of onUserConnect, plus GetMail, because mail is
	/// fetched only when linked. If a sync is already running, it ends the wait that FacebookLogin
	/// started.
	/// </summary>
	public void onLinkFacebook() {
		this.initializing = false;
		GetAchieves();
		GetReward();
		GetNotice();
		GetMail();
		if (false == this.syncingDatas) {
			this.StartWaitingServer(60 * 3);
			StartCoroutine(this.SyncPlayData());
		}
	}

	public void errorLinkFacebook(System.Object data) {
		this.EndWaitingServer();
	}

	/// <summary>
	/// Sends the unlink request and logs out of the Facebook SDK locally at once, without waiting
	/// for the server reply.
	/// </summary>
	public void FacebookLogOut() {
		this.StartWaitingServer(60 * 3);
		Server.Request.unlink();
		Facebook.Unity.FB.LogOut();
	}
	
	/// <summary>
	/// Drops cached friends and then pulls the guest account's progress back down through
	/// SyncPlayDataForLogout, unless a sync is already running.
	/// </summary>
	public void onUnlinkFacebook() {
		this.fbFriends.Clear();
		Server.System.friends.unsync();

		if (false == this.syncingDatas) {
			StartCoroutine(this.SyncPlayDataForLogout());
		}
	}
	
	public void errorUnlinkFacebook(System.Object data) {
		this.EndWaitingServer();
	}
	
	public bool IsFacebookLoggedIn() {
		return Facebook.Unity.FB.IsLoggedIn;
	}

	/// <summary>
	/// Waits frame by frame until the server user has an id: the Facebook id when linked, otherwise
	/// the username. It then requests progress and polls fetchCheck until both parts arrive. It
	/// aborts if the wait times out (waitingFailed) or a response cancels it. Every exit path
	/// clears syncingDatas and ends the wait, so the caller's loading indicator never stays up.
	/// </summary>
	IEnumerator SyncPlayData() {
		this.syncingDatas = true;
		
		string id = string.Empty;

		if (this.IsFacebookLoggedIn()) {
			id = Server.System.inst.currentUser.player.facebookId;
			while (string.IsNullOrEmpty(id)) {
				id = Server.System.inst.currentUser.player.facebookId;
				yield return null;
			}
		} else {
			id = Server.System.inst.currentUser.Username;
			while (string.IsNullOrEmpty(id)) {
				id = Server.System.inst.currentUser.Username;
				yield return null;
			}
		}
		this.fetchCheck = new FetchCheck();
		
		this.TrySyncDatas();
		
		while (false == this.fetchCheck.Completed) {
			if (true == this.waitingFailed) {
				this.syncingDatas = false;
				this.EndWaitingServer();
				yield break;
			}
			yield return null;
		}
		
		if (true == this.fetchCheck.Canceled) {
			this.syncingDatas = false;
			this.EndWaitingServer();
			yield break;
		}

		// The scores are sorted by stage in onScoreSync, so the last entry holds the highest
		// stage. serverStage is 0 when the list is empty.
		int serverStage = fetchCheck.scores.Count == 0 ? 0 : this.fetchCheck.scores[this.fetchCheck.scores.Count-1].stage;
		int clientStage = DataBank.stageDatas.Count;

		// Normalises serverStage to the next stage the player can reach. A stage-0 entry is
		// dropped and counted off, and a cleared last stage adds one; the result is capped at 100.
		// Scores for stages 1 to 5, with 5 cleared, give 6. Scores for 0 to 5 give 5 - 1 + 1 = 5.
		if (0 < serverStage) {
			if(this.fetchCheck.scores[0].stage == 0) {
				this.fetchCheck.scores.Remove(this.fetchCheck.scores[0]);
				serverStage--;
			}
			if(0 < this.fetchCheck.scores[this.fetchCheck.scores.Count-1].countSuccess) {
				serverStage++;
			}
			if(100 < serverStage) {
				serverStage = 100;
			}			
		}

		// With Facebook: if both sides are at stage 1 or lower, nothing moves. On the first link
		// (fbId empty), the id is stored and upload wins ties. With the same id, whichever side is
		// ahead wins and a tie stays None. With a different id, the id is replaced and server data
		// always overwrites local data.
		var syncMode = SyncMode.None;

		if (this.IsFacebookLoggedIn()) {
			if (clientStage <= 1 && serverStage <= 1) {
				syncMode = SyncMode.None;
			} else if (true == string.IsNullOrEmpty(this.fbId)) {
				this.fbId = id;
				PlayerPrefs.SetString(FB_ID, fbId);
				if (serverStage <= clientStage) {
					syncMode = SyncMode.FetchToServerFromClient;
				} else if (clientStage < serverStage) {
					syncMode = SyncMode.FetchToClientFromServer;
				}
			} else if (true == this.fbId.Equals(id)) {				
				if (serverStage < clientStage) {
					syncMode = SyncMode.FetchToServerFromClient;
				} else if (clientStage < serverStage) {
					syncMode = SyncMode.FetchToClientFromServer;
				} 
			} else {
				this.fbId = id;
				PlayerPrefs.SetString(FB_ID, fbId);
				syncMode = SyncMode.FetchToClientFromServer;
			}
		} else {
			if (true == this.userId.Equals(id)) {		
				if (clientStage <= 1 && serverStage <= 1) {
					syncMode = SyncMode.None;
				} else if (serverStage < clientStage) {
					syncMode = SyncMode.FetchToServerFromClient;
				} else if (clientStage < serverStage) {
					syncMode = SyncMode.FetchToClientFromServer;
				}
			}
		}
		
		// Fallback when no direction was chosen. Upload if the server has fewer score entries than
		// its highest stage number; stages 1, 2 and 5 give Count 3, which is less than 5. Also
		// upload if any local stage is marked cleared with a best score of 0. Setting i to Count
		// ends the loop at the first such stage.
		if (syncMode == SyncMode.None) {		
			if (clientStage <= 1 && serverStage <= 1) {
				syncMode = SyncMode.None;
			} else if (fetchCheck.scores.Count < fetchCheck.scores[fetchCheck.scores.Count-1].stage) {
				syncMode = SyncMode.FetchToServerFromClient;
			} else {
				for (int i = 0; i < DataBank.stageDatas.Count; i++) {
					StageData sd = DataBank.stageDatas[i];
					if (true == sd.cCleared && 0 == sd.cBestScore) {
						syncMode = SyncMode.FetchToServerFromClient;
						i = DataBank.stageDatas.Count;
					}
				}
			}
		}

		if (syncMode == SyncMode.None) {
			this.syncingDatas = false;
			this.EndWaitingServer();
			yield break;
		}
		// SyncStage reads star3Value from StageInfoList, so the sync waits until that list exists.
		while (StageInfoList.SP == null) {
			yield return null;
		}
		SyncStage(syncMode);
		SyncCharacter(syncMode);
		CharacterManager.PrepareCharacterForLastStage();
		
		this.syncingDatas = false;
		this.EndWaitingServer();
		// After a download while the stage scene is open, pending GameManager reservations are
		// cleared and the scene is reloaded so it shows the replaced data.
		if (syncMode == SyncMode.FetchToClientFromServer && Application.loadedLevelName == Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE) {
			Singleton<GameManager>.instance.FinallySelectedStage = -1;
			Singleton<GameManager>.instance.ReservedMovingProfile = false;
			Singleton<GameManager>.instance.ReservedLoadingNextStage = false;
			Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE);
		}
	}
	
	/// <summary>
	/// Same fetch flow as SyncPlayData, but keyed only on the username. It always downloads when
	/// the username equals userId, with no stage comparison, and closes the top popup before
	/// reloading the stage scene.
	/// </summary>
	IEnumerator SyncPlayDataForLogout() {
		this.syncingDatas = true;

		string id = Server.System.inst.currentUser.Username;
		while (string.IsNullOrEmpty(id)) {
			id = Server.System.inst.currentUser.Username;
			yield return null;
		}
		this.fetchCheck = new FetchCheck();
		

		this.TrySyncDatas();
		
		while (false == this.fetchCheck.Completed) {
			if (true == this.waitingFailed) {
				this.syncingDatas = false;
				this.EndWaitingServer();
				yield break;
			}
			yield return null;
		}

		if (true == this.fetchCheck.Canceled) {
			this.syncingDatas = false;
			this.EndWaitingServer();
			yield break;
		}

		SyncMode syncMode = SyncMode.None;

		if (true == this.userId.Equals(id)) {
			syncMode = SyncMode.FetchToClientFromServer;
		}

		if (syncMode == SyncMode.None) {
			this.syncingDatas = false;
			this.EndWaitingServer();
			yield break;
		}
		while (StageInfoList.SP == null) {
			yield return null;
		}
		SyncStage(syncMode);
		SyncCharacter(syncMode);
		CharacterManager.PrepareCharacterForLastStage();

		this.syncingDatas = false;
		this.EndWaitingServer();
		if (syncMode == SyncMode.FetchToClientFromServer && Application.loadedLevelName == Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE) {
			Singleton<PopupManager>.instance.CloseLastPopup();
			Singleton<GameManager>.instance.FinallySelectedStage = -1;
			Singleton<GameManager>.instance.ReservedMovingProfile = false;
			Singleton<GameManager>.instance.ReservedLoadingNextStage = false;
			Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE);
		} 
	}

	/// <summary>
	/// Stage numbers are 1-based and DataBank indexes are stage - 1. The StringBuilder only
	/// collects log text.
	/// </summary>
	void SyncStage(SyncMode syncMode) {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("Stage sync logs Start.");
		// Download: resets local stages and character appearance, then walks the scores in
		// ascending order. A jump of two or more from the previous stage counts as lost stages in
		// between. Those are marked cleared with star3Value as their best score and queued to be
		// sent back. After stage 3, a score for stage 6 fills stages 4 and 5.
		if (syncMode == SyncMode.FetchToClientFromServer) {
			sb.AppendLine("Start sync stage to Client from Server.");
			sb.AppendLine("target stage count = " + this.fetchCheck.scores.Count);
			DataBank.InitializeStageDatas();
			CharacterManager.InitCharacterAppearance();
			CutSceneManager.SetCutScenePlayed(EnumClass.EnumCutScene.opening);
			int lastClearedStage = 0;
			StageInitialInfo sii = null;
			for (int i = 0; i < this.fetchCheck.scores.Count; i++) {
				var score = this.fetchCheck.scores[i];
				if (2 <= score.stage - lastClearedStage) {
					for (int j = lastClearedStage + 1; j < score.stage; j++) {
						int stageNumber = j;
						StageData lostStage = DataBank.GetSatageData(stageNumber - 1);
						lostStage.cCleared = true;
						sii = StageInfoList.SP.GetStageInfo(stageNumber);
						if (null != sii) {
							lostStage.cBestScore = sii.stageInfoBundle.star3Value;
							this.completeStageDataQueue.Enqueue(new CompletedStageData(string.Empty, stageNumber, sii.stageInfoBundle.star3Value, 0, new List<Server.Character>()));
						}
						sb.AppendLine("Lost stage recovered = " + stageNumber + " score = " + lostStage.cBestScore);
					}
				}
				lastClearedStage = score.stage;
				// lastClearedStage is updated before this range check, so a stage-0 or
				// out-of-range entry still moves the gap baseline.
				if (0 >= lastClearedStage || 100 < lastClearedStage) {
					continue;
				}
				StageData sd = DataBank.GetSatageData(lastClearedStage - 1);
				sb.AppendLine("stage number : {" + lastClearedStage + "} sync began.");
				// A stage is marked cleared only when the server counts at least one success.
				// Appearance is applied for every in-range stage, cleared or not.
				if (0 < score.countSuccess) {
					sd.cCleared = true;
					sd.cBestScore = score.scoreMax;
					if (i == this.fetchCheck.scores.Count - 1 && lastClearedStage < 100) {
						StageData nextStageData = DataBank.GetSatageData(lastClearedStage);
					}
					CutSceneManager.SetCutScenePlayed(lastClearedStage);
					sb.AppendLine("stage number : {" + lastClearedStage + "} sync success.");
				} else {
					sb.AppendLine("stage number : {" + lastClearedStage + "} sync success. but not cleared!!");
				}
				sii = StageInfoList.SP.GetStageInfo(lastClearedStage);
				if (null != sii) {
					CharacterManager.SetAppearanceForStage(new StageInfoBundle(sii.stageInfoBundle));
				}
			}
			sb.AppendLine("End sync stage to Client from Server.");
			sb.AppendLine("Last ceared stage number" + lastClearedStage);
			DataBank.SaveStageDatas();
		} else if (syncMode == SyncMode.FetchToServerFromClient) {
			List<StageData> localStageDatas = DataBank.stageDatas;
			sb.AppendLine("Start sync stage to Server from Client.");
			sb.AppendLine("target stage count = " + localStageDatas.Count);
			StageData sd;
			int stageNumber;
			int scoreMax;
			int lastClearedStageNumber = 0;
			for (int i = 0; i < localStageDatas.Count; i++) {
				sd = localStageDatas[i];
				stageNumber = sd.cIndex + 1;
				scoreMax = (int)sd.cBestScore;
				// A zero best score on a cleared stage, or on any entry but the last, is replaced
				// by that stage's star3Value. The new value is also written back to the local
				// data.
				if (0 == scoreMax && (true == sd.cCleared || i < localStageDatas.Count-1)) {
					StageInitialInfo sii = StageInfoList.SP.GetStageInfo(stageNumber);
					if (null != sii) {
						scoreMax = sii.stageInfoBundle.star3Value;
						sd.cBestScore = scoreMax;
					}
				} 
				var score = this.fetchCheck.scores.Find(delegate(Server.Score obj) {
					return obj.stage == stageNumber;
				});
				if (null != score && score.scoreMax == scoreMax) {
					sb.AppendLine("stage number : {" + stageNumber + "} pass.");
					continue;
				}
				sb.AppendLine("stage number : {" + stageNumber + "} sync began.");
				// The last local entry is the stage still in progress, and it is not sent while it
				// is uncleared.
				if (false == sd.cCleared && i == localStageDatas.Count-1) {
					sb.AppendLine("stage number : {" + stageNumber + "} stage is not cleared.");
					continue;
				}
				this.completeStageDataQueue.Enqueue(new CompletedStageData(string.Empty, stageNumber, scoreMax, 0, new List<Server.Character>()));
				lastClearedStageNumber = stageNumber;
				sb.AppendLine("stage number : {" + stageNumber + "} sync success. best score : {" + scoreMax + "}.");
			} 
			sb.AppendLine("End sync stage to Server from Client.");
			sb.AppendLine("Last ceared stage number" + lastClearedStageNumber);
		}
		sb.AppendLine("Stage sync logs End.");
	}

	/// <summary>
	/// Download: rebuilds hero data only from server characters that have a type. Enum.Parse throws
	/// on a type name that Hero.ClassType lacks. Upload: merges every local hero into
	/// fetchCheck.characters, adding any the server lacks. It then sends one completeStage with
	/// score 0 whose only job is to carry the list. The stage number is the highest stage minus
	/// one, at least 1: highest 7 gives 6, highest 1 gives 1.
	/// </summary>
	void SyncCharacter(SyncMode syncMode) {
		var heroDatas = DataBank.heroDatas;
		if (syncMode == SyncMode.FetchToClientFromServer) {
			DataBank.InitializeHeroDatas();
			for (int i = 0; i < fetchCheck.characters.Count; i++) {
				var dc = fetchCheck.characters[i];
				if (string.IsNullOrEmpty(dc.type)) {
					continue;
				}
				Hero.ClassType ct = (Hero.ClassType)Enum.Parse(typeof(Hero.ClassType), dc.type);
				HeroData hd = DataBank.MakeHeroData(ct);
				hd.cUsable = true;
				hd.cLevelW = dc.level;
				hd.cWeapon = dc.weapon;
				hd.cArmor = dc.armor;
				hd.cSkill = dc.skill;
			}
		} else if (syncMode == SyncMode.FetchToServerFromClient) {
			for(int i=0;i<heroDatas.Count;i++) {
				var clientHero = heroDatas[i];
				var serverHero = fetchCheck.characters.Find(delegate(Server.Character obj) {
					return obj.type == clientHero.classType.ToString();
				});
				if(null == serverHero) {
					serverHero = new Server.Character { type = clientHero.classType.ToString() };
					this.fetchCheck.characters.Add(serverHero);
				}
				serverHero.level = clientHero.cLevelR;
				serverHero.weapon = clientHero.cWeapon;
				serverHero.armor = clientHero.cArmor;
				serverHero.skill = clientHero.cSkill;
			}
			int stageNumber = Mathf.Max(1, DataBank.GetPlayHighestStage() - 1);
			Server.Request.completeStage(string.Empty, stageNumber, 0, 0, fetchCheck.characters);
		} 
	}
	
	/// <summary>
	/// The replies are expected in onScoreSync and onCharacterSync, which fill the FetchCheck that
	/// the sync coroutines poll.
	/// </summary>
	public void TrySyncDatas() {
		Server.Request.syncProgress();
	}
	
	/// <summary>
	/// A null response or null list cancels the whole sync. Otherwise scores are appended and
	/// sorted ascending by stage; SyncPlayData and SyncStage depend on that order.
	/// </summary>
	public void onScoreSync(Server.Response.SyncScore syncScore) {
		if (null == syncScore) {
			this.fetchCheck.Canceled = true;
			return;
		}
		if (null == syncScore.scores) {
			this.fetchCheck.Canceled = true;
			return;
		}
		foreach (var score in syncScore.scores) {
			this.fetchCheck.scores.Add(score);
		}
		this.fetchCheck.scores.Sort(delegate(Server.Score x, Server.Score y) {
			return (x.stage.CompareTo(y.stage));
		});
		this.fetchCheck.CompleteStage = true;
	}

	/// <summary>
	/// Same cancel rule as onScoreSync. Characters are appended as received, with no sorting.
	/// </summary>
	public void onCharacterSync(Server.Response.SyncCharacter syncCharacter) {
		if (null == syncCharacter) {
			this.fetchCheck.Canceled = true;
			return;
		}
		if (null == syncCharacter.characters) {
			this.fetchCheck.Canceled = true;
			return;
		}
		foreach (var character in syncCharacter.characters) {
			this.fetchCheck.characters.Add(character);
		}
		this.fetchCheck.CompleteCharacter = true;
	}

	public List<Server.Friend> GetDDDFriendsList() {
		return Server.System.friends.list;
	}

	public void RequestHeart(Server.Friend friend) {
		Server.Request.requestHeart(friend);
	}
	
	/// <summary>
	/// Stores the stage number at once and also requests that stage's difficulty. The play key
	/// arrives later through onGameStartApproved.
	/// </summary>
	public void GameStageStart(int number) {
		this.currentPlayNumber = number;
		Server.Request.startStage(this.currentPlayNumber);
		GetDifficulty(this.currentPlayNumber);
	}
	
	public void onGameStartApproved(object data) {
		this.currentPlayKey = data.ToString();
	}

	public void errorGameStart(object data) {
		this.currentPlayNumber = -1;
		this.currentPlayKey = String.Empty;
	}

	/// <summary>
	/// Skipped when offline, before initialization, or with no started stage. Otherwise it sends
	/// the run's key and score together with a snapshot of every local hero.
	/// </summary>
	public void CompleteGameStage(int score, int time) {
		if (false == this.initialized || Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		if (this.currentPlayNumber == -1) {
			return;
		}
		var heroDatas = DataBank.heroDatas;
		var characterList = new List<Server.Character>();
		for (int i = 0; i < heroDatas.Count; i++) {
			var heroData = heroDatas[i];
			characterList.Add(new Server.Character { owner = Server.System.inst.currentUser.player, type = heroData.classType.ToString(), level = heroData.cLevelR, weapon = heroData.cWeapon, armor = heroData.cArmor, skill = heroData.cSkill });
		}
		Server.Request.completeStage(currentPlayKey, currentPlayNumber, score, time, characterList);
	}

	/// <summary>
	/// The lower bound keeps the in-flight counter from dropping below zero.
	/// </summary>
	public void onStageComplete() {
		if(0 < this.syncingCompleteDataCount) {
			this.syncingCompleteDataCount--;
		}
	}
	
	public void errorStageComplete(object data) {
		if(0 < this.syncingCompleteDataCount) {
			this.syncingCompleteDataCount--;
		}
	}
	
	public void FailGameStage(int time) {
		if (false == this.initialized || Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		if (this.currentPlayNumber == -1) {
			return;
		}
		Server.Request.failStage(this.currentPlayKey, this.currentPlayNumber, time);
	}
	
	public void errorStageFail(object data) {
		PrintErrorMessage("errorStageFail", data.ToString());
	}

	/// <summary>
	/// Saves the raw receipt before anything else. It then reads the Store, TransactionID and
	/// Payload fields from the receipt JSON and forwards them with the matching store. For any
	/// other store value no request is sent, but the product is still recorded.
	/// </summary>
	public void PurchaseGem(string receipt, EnumClass.PurchaseGemRequest product) {
		this.LastReceipt = receipt;
		var purchaseDict = JsonReader.Deserialize<Dictionary<string, object>>(receipt);
		string store = purchaseDict["Store"] as string;
		string tranId = purchaseDict["TransactionID"] as string;
		string storeSpecific = purchaseDict["Payload"] as string;
		if (store.Equals("GooglePlay")) {
			Server.Request.purchaseCash(Server.Store.Google, tranId, storeSpecific);
		} else if (store.Equals("AppleAppStore")) {
			Server.Request.purchaseCash(Server.Store.Apple, tranId, storeSpecific);
		}
		currentGemRequest = product;
	}
	
	/// <summary>
	/// Sends only the product id. It neither starts a wait nor records currentGemRequest.
	/// </summary>
	public void PurchaseGem(EnumClass.PurchaseGemRequest product) {
		Server.Request.purchaseCash(product.ToString());
	}
	
	/// <summary>
	/// The success popup appears only if a wait is active, as EndWaitingServer requires. The
	/// recorded product is counted as a purchase.
	/// </summary>
	public void onPurchaseCash(object data) {
		EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_001"), String.Empty, null);
		Singleton<InAppPurchase>.instance.AddPurchaseCount(this.currentGemRequest);
		Singleton<InAppPurchase>.instance.ResetPlayCount();
		currentGemRequest = EnumClass.PurchaseGemRequest.None;
	}

	public void errorPurchaseCash(object data) {
		PrintErrorMessage("errorPurchaseCash", data.ToString());
		EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_event_exception_title"), "billing check fail", null);
		currentGemRequest = EnumClass.PurchaseGemRequest.None;
	}
	
	public void PurchaseItem(EnumClass.PurchaseItemRequest type) {
		Server.Request.purchaseItem(type.ToString());
		StartWaitingServer();
		currentItemRequest = type;
	}
	
	/// <summary>
	/// Each package grants a fixed-term item whose length matches the hours in its message. Starter
	/// is 1 hour, master 24 hours (1 day) and hall of fame 96 hours (4 days). Hall of fame adds a
	/// popup button that opens a support mail draft. The purchase sound plays even when no item
	/// request was pending.
	/// </summary>
	public void onPurchase() {
		string result = string.Empty;
		string subText = string.Empty;
		string btnText = string.Empty;
		Action action = null;
		if (currentItemRequest != EnumClass.PurchaseItemRequest.None) {
			if (currentItemRequest == EnumClass.PurchaseItemRequest.item_starter_pkg) {
				TimeSpan span = new TimeSpan(0, 1, 0, 0);
				Singleton<GameManager>.instance.AddFixedTermItem(span.Ticks);
				result = string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_006"), 1);
			} else if (currentItemRequest == EnumClass.PurchaseItemRequest.item_master_pkg) {
				TimeSpan span = new TimeSpan(1, 0, 0, 0);
				Singleton<GameManager>.instance.AddFixedTermItem(span.Ticks);
				result = string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_006"), 24);
			} else if (currentItemRequest == EnumClass.PurchaseItemRequest.item_halloffame_pkg) {
				TimeSpan span = new TimeSpan(4, 0, 0, 0);
				Singleton<GameManager>.instance.AddFixedTermItem(span.Ticks);
				result = string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_006"), 96);
				subText = Singleton<DataManager>.instance.GetVaule("shop_buy_msg_011");
				btnText = Singleton<DataManager>.instance.GetVaule("btn4");
				action = delegate {
					SendEmail(Singleton<DataManager>.instance.GetVaule("mail_msg_03"), Singleton<DataManager>.instance.GetVaule("mail_msg_04"));
				};
			} else {
				result = Singleton<DataManager>.instance.GetVaule("shop_buy_msg_004");
			}
			currentItemRequest = EnumClass.PurchaseItemRequest.None;
		}
		EndWaitingServer(result, subText, btnText, action);
		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_purchase, 1, EnumClass.SoundChannel.System);
	}

	public void PurchaseFunction(EnumClass.PurchaseFunctionRequest type) {
		Server.Request.purchaseFunction(type.ToString());
		StartWaitingServer();
		currentFunctionRequest = type;
	}

	public void PurchaseFunction(EnumClass.PurchaseFunctionRequest type, int count, int price) {
		Server.Request.purchaseFunction(type.ToString(), count, price);
		StartWaitingServer();
		currentFunctionRequest = type;
	}

	/// <summary>
	/// Matches the returned function name against the result enum. time_plus, revive and stage_pass
	/// take effect only in the popup button action, so they run once the player dismisses the
	/// popup. Because EndWaitingServer shows the popup only during an active wait, the effect needs
	/// that wait too. Fever items add 5 hearts plus 15, 30 or 60 minutes, the same minutes shown in
	/// the message.
	/// </summary>
	public void onExecuteFunction(object data) {
		Server.Response.Function response = data as Server.Response.Function;
		if (response.function == EnumClass.PurchaseFunctionResult.time_plus.ToString()) {
			Action action = delegate {
				GameTimer.SP.RefillTime();
				PlayManager.SP.cFuncTimeCount++;
			};
			EndWaitingServer(string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_008"), 20), string.Empty, string.Empty, action);
		}
		else if (response.function == EnumClass.PurchaseFunctionResult.heart_fill.ToString()) {
			Singleton<GameManager>.instance.AddHeart(5);
			EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_003"), string.Empty, null);
		} else if (response.function == EnumClass.PurchaseFunctionResult.revive.ToString()) {
			Action action = delegate {
				PlayManager.SP.StartReviveRetry(0.5f);
				PlayManager.SP.cFuncReviveCount++;
			};
			EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_0012"), string.Empty, string.Empty, action);
		} else if (response.function == EnumClass.PurchaseFunctionResult.stage_pass.ToString()) {
			Action action = delegate {
				Singleton<GameManager>.instance.JumpUsedCount = Singleton<GameManager>.instance.JumpUsedCount + 1;
				// Adding a jump runs after a 0.01 s coroutine delay, so the popup has already
				// closed when StartJumpStage runs.
				this.StartReserveAction(0.01f, PlayManager.SP.StartJumpStage);
			};
			EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_009"), string.Empty, string.Empty, action);
		} else if (response.function == EnumClass.PurchaseFunctionResult.half_heart_24.ToString()) {
			TimeSpan span = new TimeSpan(1, 0, 0, 0);
			Singleton<GameManager>.instance.AddFixedTermItem(span.Ticks);
			EndWaitingServer(string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_005"), 24), string.Empty, null);
		} else if (response.function == EnumClass.PurchaseFunctionResult.fever_30m.ToString()) {
			Singleton<GameManager>.instance.AddHeart(5);
			TimeSpan span = new TimeSpan(0, 0, 15, 0);
			Singleton<GameManager>.instance.AddFeverTimeItem(span.Ticks);
			EndWaitingServer(string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_010"), string.Format(Singleton<DataManager>.instance.GetVaule("name_shop_item_0011"), 15), Singleton<DataManager>.instance.GetVaule("mail_tap1"), Singleton<DataManager>.instance.GetVaule("name_shop_item_0003"), Singleton<DataManager>.instance.GetVaule("name_shop_item_0004")), string.Empty, null);
		} else if (response.function == EnumClass.PurchaseFunctionResult.fever_1h.ToString()) {
			Singleton<GameManager>.instance.AddHeart(5);
			TimeSpan span = new TimeSpan(0, 0, 30, 0);
			Singleton<GameManager>.instance.AddFeverTimeItem(span.Ticks);
			EndWaitingServer(string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_010"), string.Format(Singleton<DataManager>.instance.GetVaule("name_shop_item_0011"), 30), Singleton<DataManager>.instance.GetVaule("mail_tap1"), Singleton<DataManager>.instance.GetVaule("name_shop_item_0003"), Singleton<DataManager>.instance.GetVaule("name_shop_item_0004")), string.Empty, null);
		} else if (response.function == EnumClass.PurchaseFunctionResult.fever_2h.ToString()) {
			Singleton<GameManager>.instance.AddHeart(5);
			TimeSpan span = new TimeSpan(0, 1, 0, 0);
			Singleton<GameManager>.instance.AddFeverTimeItem(span.Ticks);
			EndWaitingServer(string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_010"), string.Format(Singleton<DataManager>.instance.GetVaule("name_shop_item_0011"), 60), Singleton<DataManager>.instance.GetVaule("mail_tap1"), Singleton<DataManager>.instance.GetVaule("name_shop_item_0003"), Singleton<DataManager>.instance.GetVaule("name_shop_item_0004")), string.Empty, null);
		}
		currentFunctionRequest = EnumClass.PurchaseFunctionRequest.None;
		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_purchase, 1, EnumClass.SoundChannel.System);
	}

	/// <summary>
	/// If a time-plus purchase fails while the game timer is stopped, the popup button resumes the
	/// timer. Both pending request fields are cleared whatever failed.
	/// </summary>
	public void errorPurchase(object data) {
		Action action = null;
		if (this.currentFunctionRequest == EnumClass.PurchaseFunctionRequest.func_time_plus && GameTimer.SP.cStopped) {
			action = delegate {
				PlayManager.SP.ResumeTime();
			};
		}
		EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_event_exception_title"), data as string, string.Empty, action);
		currentItemRequest = EnumClass.PurchaseItemRequest.None;
		currentFunctionRequest = EnumClass.PurchaseFunctionRequest.None;
	}

	/// <summary>
	/// Offline or before initialization, the state becomes unknown without asking the server.
	/// onCheckAd and errorCheckAd set it to can or cannot.
	/// </summary>
	public void CheckAd() {
		if (false == this.initialized || Application.internetReachability == NetworkReachability.NotReachable) {
			this.watchableAds = EnumClass.AdsWatchable.unknown;
			return;
		}
		Server.Request.checkAd();
	}

	public void onCheckAd() {
		this.watchableAds = EnumClass.AdsWatchable.can;
	}

	public void errorCheckAd(System.Object data){
		this.watchableAds = EnumClass.AdsWatchable.cannot;
	}

	/// <summary>
	/// Records which benefit to grant before the request, because onPlayAd receives no details.
	/// </summary>
	public void PlayAd(EnumClass.BenefitAdsType type) {
		this.currentAdsBenefitType = type;
		this.StartWaitingServer();
		Server.Request.playAd();
	}

	/// <summary>
	/// Popups are opened directly rather than through EndWaitingServer, so they appear even without
	/// an active wait. The gem count is read from the server's cash item with the gem_ad id and is
	/// 0 if that item is missing. Ad availability is checked again afterwards.
	/// </summary>
	public void onPlayAd() {
		if (this.currentAdsBenefitType == EnumClass.BenefitAdsType.gem) {
			int count = 0;
			var gemItem = Server.System.inst.cashItems.Find(delegate(Server.DataCashItem obj) {
				return obj.dataId == EnumClass.PurchaseGemRequest.gem_ad.ToString();
			});
			if (null != gemItem) {
				count = gemItem.count;
			}
			this.ShowMessagePopup(string.Format(Singleton<DataManager>.instance.GetVaule("ads_get_msg"), count), string.Empty, string.Empty, null);
		} else if (this.currentAdsBenefitType == EnumClass.BenefitAdsType.revive) {
			this.ShowMessagePopup(Singleton<DataManager>.instance.GetVaule("shop_buy_msg_0012"), string.Empty, string.Empty, delegate {
				PlayManager.SP.StartReviveRetry(0.5f);
			});
		} else if (this.currentAdsBenefitType == EnumClass.BenefitAdsType.heart) {
			this.ShowMessagePopup(Singleton<DataManager>.instance.GetVaule("advertise_msg_005"), string.Empty, string.Empty, delegate {
				Singleton<GameManager>.instance.AddHeart(1);
			});
		}
		this.EndWaitingServer();
		this.currentAdsBenefitType = EnumClass.BenefitAdsType.None;
		this.CheckAd();
	}

	public void errorPlayAd(object data) {
		EndWaitingServer(Singleton<DataManager>.instance.GetVaule("alert_cancel_video"), data.ToString(), null);
		this.currentAdsBenefitType = EnumClass.BenefitAdsType.None;
	}

	/// <summary>
	/// Always asks the server to use one item. onItemUse applies the effect according to the type
	/// name it gets back.
	/// </summary>
	public void UseItem(Server.ItemType type) {
		Server.Request.useItem(type, 1);
	}

	public void onItemUse(object data) {
		string itemType = data.ToString();
		if (itemType == Server.ItemType.Revive.ToString()) {
			PlayManager.SP.StartReviveRetry(0.5f);
		} else if (itemType == Server.ItemType.Time.ToString()) {
			GameTimer.SP.RefillTime();
		}
	}

	/// <summary>
	/// Pauses the game timer and resumes it from the error popup's button.
	/// </summary>
	public void errorItemUse(object data) {
		string targetType = data.ToString();
		PlayManager.SP.PauseTime();
		Action action = delegate {
			PlayManager.SP.ResumeTime();
		};
		EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_event_exception_title"), targetType, string.Empty, action);
	}

	/// <summary>
	/// Prevents a second achievement request while one is outstanding; both response handlers clear
	/// it.
	/// </summary>
	public bool syncingAchieve;
	public void GetAchieves() {
		if(syncingAchieve) {
			return;
		}
		syncingAchieve = true;
		Server.Request.getAchieves();
	}
	
	/// <summary>
	/// An id containing an underscore is read as a stepped achievement. Its last character is the
	/// 1-based step and the final two characters are removed, so "x_3" gives type "x", step 2. Only
	/// one trailing digit is supported. Status 1 or 2 marks the step complete locally unless it
	/// already is.
	/// </summary>
	public void onAchieveGet(Server.Response.AchieveGet respAchieve) {
		syncingAchieve = false;
		for(int i=0;i<respAchieve.achieves.Count;i++) {
			var achieve  = respAchieve.achieves[i];
			string typeName = achieve.achieveId;
			int step = 0;
			if(typeName.Contains("_")) {
				step = System.Convert.ToInt32(new string(typeName[typeName.Length-1], 1))-1;
				typeName = typeName.Substring(0, typeName.Length-2);
			}
			EnumClass.AchievementType achievementType = (EnumClass.AchievementType)Enum.Parse(typeof(EnumClass.AchievementType), typeName);
			if(1 == achieve.status || 2 == achieve.status) {
				if(false == Singleton<AchievementManger>.instance.IsStepComplete(achievementType, step)) {
					Singleton<AchievementManger>.instance.SyncComplete(achievementType, step, achieve.status);
				}
			}
		}
		// Reverse pass: every achievement the local data calls rewardable but the server list
		// lacks is reported as complete. The id is built in the same form the parse above reads.
		for(int i=0;i<(int)EnumClass.AchievementType.max;i++) {
			EnumClass.AchievementType achievementType = (EnumClass.AchievementType)i;
			int step = 0;
			bool isChallenge = false;
			if(true == Singleton<AchievementManger>.instance.IsRewardable(achievementType, out step, out isChallenge)) {
				string achieveId = isChallenge==true ? string.Format("{0}_{1}", achievementType.ToString(), step+1) : achievementType.ToString();
				var item = respAchieve.achieves.Find(delegate(Server.Achieve obj) {
					return obj.achieveId == achieveId;	
				});
				if(null == item) {
					CompleteAchieve(achieveId);
				}
			}
		}
		Singleton<AchievementManger>.instance.SaveData();
	}
	
	public void errorAchieveGet(object data) {
		syncingAchieve = false;
		PrintErrorMessage("errorAchieveGet", data.ToString());
	}
	
	/// <summary>
	/// Dropped silently when offline or before initialization, so no retry happens.
	/// </summary>
	public void CompleteAchieve(string id) {
		if (false == this.initialized || Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		Server.Request.completeAchieve(id);
	}
	
	public void onAchieveComplete(System.Object data) {
	}
	
	public void errorAchieveComplete(System.Object data) {
		PrintErrorMessage("errorAchieveComplete", data.ToString());
	}
	
	public void ClaimAchieve(string id) {
		this.StartWaitingServer();
		Server.Request.claimAchieve(id);
	}

	/// <summary>
	/// Parses the claimed id the same way as onAchieveGet before marking the reward collected.
	/// </summary>
	public void onAchieveClaim(object data) {
		string id = data.ToString();
		int step = 0;
		if(id.Contains("_")) {
			step = System.Convert.ToInt32(new string(id[id.Length-1], 1))-1;
			id = id.Substring(0, id.Length-2);
		}
		EnumClass.AchievementType type = (EnumClass.AchievementType)Enum.Parse(typeof(EnumClass.AchievementType), id);
		Singleton<AchievementManger>.instance.CompleteRewarded(type, step);
		this.EndWaitingServer();
	}
	
	public void errorAchieveClaim(object data) {
		PrintErrorMessage("errorAchieveClaim", data.ToString());
		this.EndWaitingServer();
	}

	/// <summary>
	/// Mail is fetched only when Facebook is linked. The coroutine ends the wait once all three
	/// fetch flags have cleared.
	/// </summary>
	public void SyncMailbox() {
		this.StartWaitingServer();
		if(this.IsFacebookLoggedIn()) {
			GetMail();
		}
		GetReward();
		GetNotice();
		StartCoroutine(CheckingSyncMailbox());
	}

	IEnumerator CheckingSyncMailbox() {
		while (this.syncingMail || this.syncingReward || this.syncingNotice) {
			yield return null;
		}
		this.EndWaitingServer();
	}

	/// <summary>
	/// Each of the syncingMail, syncingReward and syncingNotice flags blocks a duplicate request,
	/// and both its success and error handlers clear it; CheckingSyncMailbox polls them.
	/// </summary>
	public bool syncingMail = false;
	public void GetMail() {
		if(this.syncingMail) {
			return;
		}
		this.syncingMail = true;
		Server.Request.getMail();
	}
	
	/// <summary>
	/// Reports the number of received mails to GameManager as heart mail and refreshes the new-item
	/// icon.
	/// </summary>
	public void onMailGet(Server.Response.MailGet respMail) {
		this.syncingMail = false;
		if(null == respMail) {
			return;
		}
		if(null == respMail.mails) {
			return;
		}
		Singleton<GameManager>.instance.ReceivedMail(EnumClass.EnumMailType.heart, respMail.mails.Count, null);
		Singleton<UIManager>.instance.UpdateNewIcon();
	}
	
	public void errorMailGet(System.Object data) {
		this.syncingMail = false;
	}
	
	/// <summary>
	/// Maps a mail's ObjectId to its type, so onMailClaim, which receives only the id, knows
	/// whether to add a heart. The first entry for an id is kept, and entries are removed only on
	/// success.
	/// </summary>
	Dictionary<string, Server.MailType> mailTypeContainer = new Dictionary<string, Server.MailType>();
	public void ClaimMail(Server.Mail mail) {
		this.StartWaitingServer();
		if (false == this.mailTypeContainer.ContainsKey(mail.ObjectId)) {
			this.mailTypeContainer.Add(mail.ObjectId, mail.type);
		}
		Server.Request.claimMail(mail);
	}
	
	public void onMailClaim(object data) {
		string id = data.ToString();
		if (true == this.mailTypeContainer.ContainsKey(id)) {
			if (this.mailTypeContainer[id] == Server.MailType.HeartSend) {
				Singleton<GameManager>.instance.AddHeart(1);
			}
			this.mailTypeContainer.Remove(id);
		}
		this.EndWaitingServer();
	}
	
	public void errorMailClaim(object data) {
		PrintErrorMessage("mailClaim", data.ToString());
		this.EndWaitingServer();
	} 
	
	public bool syncingReward = false;
	public void GetReward() {
		if(this.syncingReward) {
			return;
		}
		this.syncingReward = true;
		Server.Request.getReward();
	}

	public void onRewardGet(Server.Response.RewardGet respReward) {
		this.syncingReward = false;
		if(null == respReward) {
			return;
		}
		if(null == respReward.rewards) {
			return;
		}
		Singleton<GameManager>.instance.ReceivedMail(EnumClass.EnumMailType.reward, respReward.rewards.Count, null);
		Singleton<UIManager>.instance.UpdateNewIcon();
	}
	
	public void errorRewardGet(System.Object data) {
		this.syncingReward = false;
	}
	
	public void ClaimReward(Server.Reward reward) {
		this.StartWaitingServer();
		Server.Request.claimReward(reward);
	}
	
	public void onRewardClaim(object data) {
		this.EndWaitingServer();
	}
	
	public void errorRewardClaim(object data) {
		PrintErrorMessage("rewardClaim", data.ToString());
		this.EndWaitingServer();
	} 
	
	public bool syncingNotice = false;
	public void GetNotice() {
		if(this.syncingNotice) {
			return;
		}
		this.syncingNotice = true;
		Server.Request.getNotices();
	}
	
	/// <summary>
	/// Finds the newest CreatedAt among the notices. The values are nullable, so a null date never
	/// replaces the current one. The date goes to GameManager as text, with a count of 0.
	/// </summary>
	public void onNoticeGet(Server.Response.NoticeGet respNotice) {
		this.syncingNotice = false;
		if(null == respNotice) {
			return;
		}
		if(null == respNotice.notices) {
			return;
		}
		if(0 < respNotice.notices.Count) {
			DateTime? latestNotice = respNotice.notices[0].CreatedAt;
			for(int i=1;i<respNotice.notices.Count;i++) {
				if (latestNotice < respNotice.notices[i].CreatedAt) {
					latestNotice = respNotice.notices[i].CreatedAt;
				}
			}
			Singleton<GameManager>.instance.ReceivedMail(EnumClass.EnumMailType.notice, 0, latestNotice.ToString());
			Singleton<UIManager>.instance.UpdateNewIcon();
		}
	}
	
	public void errorNoticeGet(System.Object data) {
		this.syncingNotice = false;
	}
	
	private void GetDifficulty(int stage) {
		Server.Request.getDifficulty(stage);
	}

	public void onDifficultyGet(Server.Difficulty difficulty) {
		this.currentDifficulty = difficulty;
	}

	public void errorDifficultyGet() {
		this.currentDifficulty = null;
	}

	/// <summary>
	/// A rank of null, zero or less, or above 100 falls back to 100, so valid results lie in (0,
	/// 100].
	/// </summary>
	public float GetDifficultyRank() {
		if (null == this.currentDifficulty) {
			return 100f;
		}
		if (this.currentDifficulty.rank <= 0) {
			return 100f;
		} else if (this.currentDifficulty.rank > 100) {
			return 100f;
		}
		return this.currentDifficulty.rank;
	}

	/// <summary>
	/// No difficulty gives 1; a factor of zero or less gives 0.
	/// </summary>
	public float GetDifficultyFactor() {
		if (null == this.currentDifficulty) {
			return 1f;
		}
		if (this.currentDifficulty.factor <= 0) {
			return 0;
		}
		return this.currentDifficulty.factor;
	}

	/// <summary>
	/// Maps rank onto [1, 2): rank 100 gives 1.0, rank 40 gives 1.6.
	/// </summary>
	public float GetPriceValueForDifficulty() {
		return 1f + ((100f - GetDifficultyRank()) / 100);
	}

	public float GetAverageTryOfCurrentStage() {
		if (null == this.currentDifficulty) {
			return 1f;
		}
		return this.currentDifficulty.avgTry;
	}

	public void GetStageInfo(int stage) {
		Server.Request.getStageInfo(stage);
	}
	public void onStageInfo(Server.Response.StageInfo info) {
	}
	#endregion

	#region resource interaction
	/// <summary>
	/// These values come straight from the server's current user; nothing is cached here.
	/// </summary>
	public int GetGemCount() {
		return Server.System.inst.currentUser.money;
	}

	public int GetReviveItemCount() {
		return Server.System.inst.currentUser.itemRevive;
	}
	
	public int GetTimeItemCount() {
		return Server.System.inst.currentUser.itemTime;
	}
	#endregion	
	
	#region waiting control
	float waitingStart = 0;

	/// <summary>
	/// The default timeout is 15 s. A call during an active wait is ignored, so the first wait's
	/// timeout stays in force.
	/// </summary>
	public void StartWaitingServer(float waitingTime = 15f) {
		if (false == this.waitingServer) {
			StartCoroutine(WaitingServer(waitingTime));
		}
	}

	/// <summary>
	/// Clearing the flag lets the WaitingServer loop exit on its next frame and hide the connection
	/// image.
	/// </summary>
	public void EndWaitingServer() {
		this.waitingServer = false;
	}
	
	/// <summary>
	/// The popup is shown only when a wait was active, so a late or repeated response after a
	/// timeout shows no message.
	/// </summary>
	public void EndWaitingServer(string text, string subText = "", string btnText = null, Action buttonAction = null) {
		if (this.waitingServer) {
			this.ShowMessagePopup(text, subText, btnText, buttonAction);
		}
		this.waitingServer = false;
	}

	/// <summary>
	/// subText is added on a new line. The confirm action closes the top popup and then runs
	/// buttonAction. The subText "MoneyNotEnough" swaps the message for a store prompt whose button
	/// opens the store popup on its third tab. An empty btnText uses the default button.
	/// </summary>
	public void ShowMessagePopup(string text, string subText, string btnText, Action buttonAction = null) {
		string result = text;
		Action confirmAction = null;
		if (false == string.IsNullOrEmpty(subText)) {
			result += "\n" + subText;
		}
		if(null == buttonAction) {
			confirmAction = delegate {
				Singleton<PopupManager>.instance.CloseLastPopup();
			};
		} else {
			confirmAction = delegate {
				Singleton<PopupManager>.instance.CloseLastPopup();
				buttonAction();
			};
		}
		if(subText.Equals("MoneyNotEnough")) {
			Action action = delegate {
				confirmAction();
				GameObject go = Singleton<PopupManager>.instance.FindPopup("PopupStore");
				var ps = go.GetComponentInChildren<PopupStore>();
				ps.TouchTabButton03();
			};
			Singleton<PopupManager>.instance.OpenSmallUntitle3(Singleton<DataManager>.instance.GetVaule("shop_cantbuy_msg"), Singleton<DataManager>.instance.GetVaule("shop_cantbuy_btn"), action);
		} else if (true == string.IsNullOrEmpty(btnText)) {
			Singleton<PopupManager>.instance.OpenMessage(result, confirmAction);
		} else {
			Singleton<PopupManager>.instance.OpenMessage(result, btnText, confirmAction);
		}
	}

	/// <summary>
	/// Resets waitingFailed at the start of each wait. On timeout it sets the flag and shows the
	/// offline alert, and EndWaitingServer also ends the loop.
	/// </summary>
	IEnumerator WaitingServer(float waitingTime) {
		this.waitingServer = true;
		this.waitingFailed = false;
		waitingStart = Time.time;
		Singleton<UIManager>.instance.ShowConnentImage();
		while(this.waitingServer) {
			if(waitingStart + waitingTime < Time.time) {
				this.waitingFailed = true;
				EndWaitingServer( Singleton<DataManager>.instance.GetVaule("alert_offline"),String.Empty, null);
			}
			yield return null;
		}
		Singleton<UIManager>.instance.HideConnectImage();
		yield return null;
	}
	
	void StartReserveAction(float delay, Action action) {
		StartCoroutine(ReserveAction(delay, action));
	}
	
	/// <summary>
	/// Runs the action after the delay, skipping a null action.
	/// </summary>
	IEnumerator ReserveAction(float delay, Action action) {
		yield return new WaitForSeconds(delay);
		if (null != action) {
			action();
		}
	}
	#endregion
	
	#region Etc
	/// <summary>
	/// Opens a mailto link. The body holds the bundle version, the three characters before the last
	/// one of the version text, the userId and the message. Subject and body are escaped
	/// separately.
	/// </summary>
	public void SendEmail(string title, string message) {
		
		string mailto = "support@game-studio.example";
		string mailTitle = EscapeURL(title);
		StringBuilder sb = new StringBuilder();
		string ver = DeviceManager.SP.GetVersionText();
		ver = ver.Substring(ver.Length - 4, 3);
		sb.AppendLine(string.Format("v{0} ({1})", DeviceManager.SP.GetBundleVersion(), ver));
		sb.AppendLine(string.Format("[{0} - User_Id:{1}]", Singleton<DataManager>.instance.GetVaule("mail_msg_01"), this.userId));
		sb.AppendLine(message);
		string mailMessage = sb.ToString();
		mailMessage = EscapeURL(mailMessage);
		
		Application.OpenURL("mailto:" + mailto + "?subject=" + mailTitle + "&body=" + mailMessage);
	}
	
	public string EscapeURL(string url) {
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	public void PrintErrorMessage(string func, string res) {
	}
	#endregion

	#region Profile UI Control
	/// <summary>
	/// Starts once and never stops. Each frame it begins at most one queued fetch while fewer than
	/// 10 are running. Every exit path of the fetch coroutines lowers fetchTextureCount.
	/// </summary>
	IEnumerator CheckFetchTexture() {
		while(true) {
			if(0 < this.fetchSetQueue.Count && this.fetchTextureCount < 10) {
				this.fetchTextureCount++;
				this.FetchTexture(this.fetchSetQueue.Dequeue());
			}
			yield return null;
		}
	}
	int fetchTextureCount = 0;
	Queue<FetchTextureSet> fetchSetQueue;
	/// <summary>
	/// An empty URL is ignored. The queue and its pump coroutine are created on the first call.
	/// </summary>
	public void StartFetchTexture(RawImage image, string url, bool redirect) {
		if(string.IsNullOrEmpty(url)) {
			return;
		}
		if(null == this.fetchSetQueue) {
			this.fetchSetQueue = new Queue<FetchTextureSet>();
			StartCoroutine(CheckFetchTexture());
		}
		this.fetchSetQueue.Enqueue(new FetchTextureSet(image, url, redirect));
	}
	public struct FetchTextureSet {
		public RawImage mImage;
		public string mURL;
		public bool mRedirect;
		public FetchTextureSet(RawImage image, string url, bool redirect) {
			this.mImage = image;
			this.mURL = url;
			this.mRedirect = redirect;
		}
	}

	/// <summary>
	/// Unity's overloaded equality makes a destroyed RawImage compare equal to null. The request is
	/// then dropped and its slot released.
	/// </summary>
	public void FetchTexture(FetchTextureSet fts) {
		if(fts.mImage.Equals(null)) {
			this.fetchTextureCount--;
			return;
		}
		if(false == fts.mRedirect) {
			StartCoroutine(this.FetchTexture(fts.mImage, fts.mURL));
		} else {
			// A redirect fetch first asks for JSON that holds the image's direct URL, using the
			// query appended here.
			StartCoroutine(this.FetchTextureRedirect(fts.mImage, fts.mURL+"?type=small&redirect=false"));
		}
	}

	IEnumerator FetchTexture(RawImage image, string url) {
		WWW www = new WWW(url);
		yield return www;
		// The image may have been destroyed during the download. The texture is then discarded and
		// the slot released.
		if(image.Equals(null)) {
			this.fetchTextureCount--;
			yield break;
		}
		image.texture = www.texture;
		// After loading, the image material's _GrayscaleAmount is set to 0.
		if(www.isDone && null != image.material) {
			image.material.SetFloat("_GrayscaleAmount", 0);
		}
		this.fetchTextureCount--;
	}

	IEnumerator FetchTextureRedirect(RawImage image, string url) {
		WWW www = new WWW(url);
		yield return www;
		if(image.Equals(null)) {
			this.fetchTextureCount--;
			yield break;
		}
		string directUrl;
		// Any failure to parse the JSON or find data.url ends the fetch quietly and releases its
		// slot.
		try {
			var dict = JsonReader.Deserialize<Dictionary<string, object>>(www.text);
			var dataDict = dict["data"] as Dictionary<string, object>;
			directUrl = (string)dataDict["url"];
		} catch(Exception) {
			this.fetchTextureCount--;
			yield break;
		}

		www = new WWW(directUrl);
		yield return www;
		if(image.Equals(null)) {
			this.fetchTextureCount--;
			yield break;
		}
		image.texture = www.texture;
		if(www.isDone && null != image.material) {
			image.material.SetFloat("_GrayscaleAmount", 0);
		}
		this.fetchTextureCount--;
	}
	#endregion
}
