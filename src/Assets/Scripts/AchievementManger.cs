/*
 * Keeps per-achievement progress: one AchievementSaveData for each entry of the serialized
 * achievementData_ list, keyed by the achievement type's name and stored as JSON in PlayerPrefs.
 * Initialize must run before the other methods, because it loads the saved dictionary and then
 * adds any type that has no entry yet. Gameplay code raises counts through AddCount or its
 * wrappers. When a step's target is reached, the server and the new-icon state are notified, and
 * Google Play is too if the player is signed in. Reward claims go to the server via TakeRewarded,
 * and CompleteRewarded or SyncComplete then record the result locally and refresh the open popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManger : Singleton<AchievementManger>
{
    /// <summary>
    /// PlayerPrefs key under which the whole progress dictionary is stored as one JSON string.
    /// </summary>
    private readonly string KEY_ACHIEVEMENT = "ACHIEVEMENT";

    [SerializeField]
    AchievementDataList achievementData_;

    Dictionary<string, AchievementSaveData> achievementSaveDataContainer_;
    /// <summary>
    /// Creates an empty dictionary on first read, so callers never see null before Initialize; the
    /// setter replaces it wholesale when loading from JSON.
    /// </summary>
    public Dictionary<string, AchievementSaveData> AchievementSaveDataContainer
    {
        get
        {
            if (achievementSaveDataContainer_ == null)
            {
                achievementSaveDataContainer_ = new Dictionary<string, AchievementSaveData>();
            }
            return achievementSaveDataContainer_;
        }
        set { achievementSaveDataContainer_ = value; }
    }
    #region ContentPopup
    /// <summary>
    /// Popup currently showing achievements. When it is set, reward and sync changes ask it to
    /// redraw the affected item. It is only written from outside.
    /// </summary>
    PopupAchievement currentPopup_;
    public PopupAchievement CurrentPopup
    {
        set { currentPopup_ = value; }
    }
    #endregion
    /// <summary>
    /// Loads saved progress if there is any, then runs InitSaveData in both cases, so types present
    /// in achievementData_ but missing from the save still get a fresh entry. Loaded entries are
    /// kept as they are, and nothing is written back here.
    /// </summary>
    public void Initialize()
    {
        if (!PlayerPrefs.HasKey(KEY_ACHIEVEMENT))
        {
            instance.InitSaveData();
        }
        else
        {
            string json = PlayerPrefs.GetString(KEY_ACHIEVEMENT);
            AchievementSaveDataContainer = JsonManager.JsonDeserialize<Dictionary<string, AchievementSaveData>>(json);
            instance.InitSaveData();
        }
    }
    /// <summary>
    /// Resets all progress: empties the dictionary, rebuilds zeroed entries for every defined
    /// achievement and persists the result immediately.
    /// </summary>
    public void Clear()
    {
        AchievementSaveDataContainer.Clear();
        instance.InitSaveData();
        SaveData();
    }
    /// <summary>
    /// Adds a zero-count entry for each defined achievement whose type name is not yet a key.
    /// Challenge-group entries get three reward flags, one per step, and all others get one; a
    /// challenge type ends up with rewarded_ = {false, false, false}. If a type appears twice in
    /// the list, the first entry is kept.
    /// </summary>
    void InitSaveData()
    {
        //도전과제
        for (int i = 0; i < achievementData_.achievementDataList_.Count; i++)
        {
            AchievementSaveData sd = new AchievementSaveData();

            sd.achievementType_ = achievementData_.achievementDataList_[i].achievementType_;
            sd.achievementGroup_ = achievementData_.achievementDataList_[i].achievementGroup_;
            sd.totalCount_ = 0;
            if (sd.achievementGroup_ == EnumClass.AchievementGroup.challenge)
            {
                sd.rewarded_ = new bool[3];
            }
            else
            {
                sd.rewarded_ = new bool[1];
            }
            if (!AchievementSaveDataContainer.ContainsKey(sd.achievementType_.ToString()))
            {
                AchievementSaveDataContainer.Add(sd.achievementType_.ToString(), sd);
            }
        }
    }
    /// <summary>
    /// Serializes the whole dictionary and overwrites the stored string under KEY_ACHIEVEMENT.
    /// </summary>
    public void SaveData()
    {
        string json = JsonManager.JsonSerialize(AchievementSaveDataContainer);
        PlayerPrefs.SetString(KEY_ACHIEVEMENT, json);
    }
    /// <summary>
    /// Wrapper that adds count, one by default, and saves straight away.
    /// </summary>
    public void AddCountAndSaveData(EnumClass.AchievementType achievementType, int count = 1)
    {
        AddCount(achievementType, count, true);
    }
    /// <summary>
    /// Adds count to the current step of an achievement and caps totalCount_ at that step's
    /// completeCount_. Nothing changes once every reward is taken, when isCountReset_ is set, or
    /// when the step is already full. Example: step target 10, total 8, count 5 gives 13, which
    /// crosses the target, fires the completion notifications and stores 10. Pass isSave false to
    /// batch several updates before a single SaveData.
    /// </summary>
    public void AddCount(EnumClass.AchievementType achievementType, int count, bool isSave)
    {
        // Find returns the definition for the type; its type name is the key of the save entry
        // read next.
        var tem = achievementData_.achievementDataList_.Find(delegate (AchievementData param) { return param.achievementType_ == achievementType; });
        AchievementSaveData sd = AchievementSaveDataContainer[tem.achievementType_.ToString()];
        if (sd.IsTakeAllReward == false && tem.isCountReset_ == false)
        {
            // Step comes from the save data's own Step property and selects which per-step target
            // applies.
            int step = sd.Step;
            int completeCount = tem.achievementInfomation_[step].completeCount_;
            if (sd.totalCount_ < completeCount)
            {
                int totalCount = sd.totalCount_ + count;
                // Completion is reported only on the call that crosses the target, because a step
                // that is already full is skipped by the check above.
                if (completeCount <= totalCount)
                {
                    //completeCount 되었을 때 google play game achivement 보내주자

                    string achievementName = achievementType.ToString();
                    if (tem.achievementGroup_ == EnumClass.AchievementGroup.challenge)
                    {
                        // Challenge steps are reported with a 1-based suffix, so step 0 of a type
                        // becomes its name followed by _1.
                        achievementName = string.Format("{0}_{1}", achievementName, step + 1);
						GameManager.instance.SetNewAchievement (GameManager.EnumAchievementNewIconType.challenge, GameManager.EnumNewIcon.newIconOn);
                    }
					else
					{
						GameManager.instance.SetNewAchievement (GameManager.EnumAchievementNewIconType.progress, GameManager.EnumNewIcon.newIconOn);
					}
					ServerManager.instance.CompleteAchieve (achievementName);
                    // Google Play is updated only when signed in; the server call above runs
                    // either way.
                    if (IsLogin())
                    {
                        SendAchievementService((int)achievementType, tem.achievementGroup_, step);
                    }
                }
                // The clamp drops counts beyond the target instead of carrying them into the next
                // step.
                sd.totalCount_ = Mathf.Min(totalCount, completeCount);
            }
        }
        // Saving happens when asked, even if no count changed.
        if (isSave)
            SaveData();
    }

    /// <summary>
    /// Applies each type's accumulated count without saving, then writes once at the end. The
    /// dictionary has the same shape as AchievementSender.container.
    /// </summary>
    public void AddMultiTypeCount(Dictionary<EnumClass.AchievementType, int> dataContainer)
    {
        var enumetrator = dataContainer.GetEnumerator();
        while (enumetrator.MoveNext())
        {
            AddCount(enumetrator.Current.Key, enumetrator.Current.Value, false);
        }
        SaveData();
    }

    #region Button event
    /// <summary>
    /// Claims a reward by the plain type name, with no step suffix.
    /// </summary>
    public void TakeRewarded(EnumClass.AchievementType achievementType)
    {
        ServerManager.instance.ClaimAchieve(achievementType.ToString());
    }
    /// <summary>
    /// Claims a reward for one step. Challenge types use the same 1-based suffix as AddCount, so
    /// step 2 becomes name_3. Only the claim is sent here; the local reward flag is set by
    /// CompleteRewarded or SyncComplete.
    /// </summary>
    public void TakeRewarded(EnumClass.AchievementType achievementType, int step)
    {
        var tem = achievementData_.achievementDataList_.Find(delegate (AchievementData param) { return param.achievementType_ == achievementType; });

        string code = achievementType.ToString();
        if (tem.achievementGroup_ == EnumClass.AchievementGroup.challenge)
        {
            code = string.Format("{0}_{1}", code, step + 1);
        }
        ServerManager.instance.ClaimAchieve(code);

    }
    /// <summary>
    /// Marks the given step's reward as taken, saves, and refreshes that item in the open popup if
    /// there is one. The step must index rewarded_: 0 to 2 for challenges and 0 otherwise.
    /// </summary>
    public void CompleteRewarded(EnumClass.AchievementType achievementType, int step)
    {
        AchievementSaveData sd = AchievementSaveDataContainer[achievementType.ToString()];
        sd.rewarded_[step] = true;
        SaveData();

        if (currentPopup_ != null)
        {
            currentPopup_.ChangeContentItem(achievementType);
        }

    }
    //노드에서 완료여부 알때
    public bool IsStepComplete(EnumClass.AchievementType achievementType, int step = 0)
    {
        // Reports whether the reward flag for the step is set, not whether the count reached the
        // target.
        AchievementSaveData sd = AchievementSaveDataContainer[achievementType.ToString()];
        return sd.rewarded_[step];
    }
    //달성 할수 있는 도전과제인지 체크 ( 달성가능은 true, 불가능은 false)
    public bool IsRewardable(EnumClass.AchievementType achievementType, out int step, out bool isChallenge)
    {
        // Claimable means the current step's flag is unset and its count has reached the target.
        // Once the entry is found, step and isChallenge are filled in before those checks, so
        // callers get them even when the result is false.
        AchievementSaveData sd = AchievementSaveDataContainer[achievementType.ToString()];

        if (sd == null)
        {
            step = 0;
            isChallenge = false;
            return false;
        }

        step = sd.Step;

        isChallenge = sd.achievementGroup_ == EnumClass.AchievementGroup.challenge ? true : false;

        if (sd.rewarded_[step] == true)
        {
            return false;
        }

        var tem = achievementData_.achievementDataList_.Find(delegate (AchievementData param) { return param.achievementType_ == achievementType; });
        int count = tem.achievementInfomation_[step].completeCount_;
        // A count equal to the target is claimable; AddCount never stores more than the target.
        if (sd.totalCount_ < count)
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// Applies a step status given by the caller. Status 1 raises the count to the step's target;
    /// status 2 does that and also marks the reward taken; any other value returns at once. The
    /// popup is refreshed either way, and SaveData is not called here.
    /// </summary>
    public void SyncComplete(EnumClass.AchievementType achievementType, int step, int status)
    {
        if (!((status == 1) || (status == 2)))
            return;

        // dirty records whether local state changed; tutorials are marked played only in that
        // case.
        bool dirty = false;
        var tem = achievementData_.achievementDataList_.Find(delegate (AchievementData param) { return param.achievementType_ == achievementType; });
        AchievementSaveData sd = AchievementSaveDataContainer[achievementType.ToString()];
        int completeCount = tem.achievementInfomation_[step].completeCount_;

        // The count is only ever raised here, never lowered.
        if (sd.totalCount_ < completeCount)
        {
            sd.totalCount_ = completeCount;
            dirty = true;
        }

        if (status == 2)
        {
            sd.rewarded_[step] = true;
            dirty = true;
        }

        if (currentPopup_ != null)
        {
            currentPopup_.ChangeContentItem(achievementType);
        }

        if (dirty)
        {
            // Each tutorial achievement maps to the matching TutorialKind, which is marked played
            // if it is not already.
            if (achievementType == EnumClass.AchievementType.tutorialSummon)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Summon))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.Summon);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialPosion)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Posion))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.Posion);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialEquip)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Equip))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.Equip);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialSkill)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Skill))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.Skill);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialMissItem)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.MissItem))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.MissItem);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialStageFail)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.StageFail))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.StageFail);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialBoss)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Boss))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.Boss);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialTimeOut)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TimeOut))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.TimeOut);
            }
            else if (achievementType == EnumClass.AchievementType.tutorialRecoverHP)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.RecoverHP))
                    TutorialManager.SetTutorialPlayed(TutorialManager.TutorialKind.RecoverHP);
            }
        }
    }
    #region Publish
    /// <summary>
    /// Collects display data for the popup entry keyed by the type's name string: current step,
    /// count, target, reward amount and localized texts. isComplete is true once every reward is
    /// taken.
    /// </summary>
    public void GetPopupItemInfo(string achievementType, out string title, out string message, out int currentCount, out int completeCount, out int step, out int rewardCount, out bool isComplete)
    {
        AchievementSaveData sd = AchievementSaveDataContainer[achievementType];
        step = sd.Step;
        currentCount = sd.totalCount_;
        isComplete = sd.IsTakeAllReward;
        // Matches by comparing the enum's name to the string, the same form used for the
        // dictionary keys.
        var tem = achievementData_.achievementDataList_.Find(delegate (AchievementData param) { return param.achievementType_.ToString().Equals(achievementType); });

        completeCount = tem.achievementInfomation_[step].completeCount_;
		// Title and message are localization keys. A sub-key, when set, is localized if
		// DataManager knows it, otherwise used as literal text, and then fills the {0} slot; a
		// title "Reach {0}" with sub value "Stage 5" gives "Reach Stage 5".
		title = DataManager.instance.GetVaule(tem.achievementInfomation_[step].challengeTitle_);
		string titleSub = tem.achievementInfomation_[step].challengeTitleSub_;
		if (!string.IsNullOrEmpty(titleSub))
		{
			if (DataManager.instance.HasKey(titleSub))
			{
				titleSub = DataManager.instance.GetVaule(titleSub);
			}
			title = string.Format(title, titleSub);
		}

        message = DataManager.instance.GetVaule(tem.achievementInfomation_[step].challengeMessage_);
		string messageSub = tem.achievementInfomation_[step].challengeMessageSub_;
		if (!string.IsNullOrEmpty(messageSub))
		{
			if (DataManager.instance.HasKey(messageSub))
			{
				messageSub = DataManager.instance.GetVaule(messageSub);
			}
			message = string.Format(message, messageSub);
		}

        rewardCount = tem.achievementInfomation_[step].rewardCount_;
    }

    //도전과제에서 수행 가능한 항목이 있다면 true
    public bool IsCompletePossibleItem(EnumClass.AchievementGroup achievementGroup)
    {
        // Returns true as soon as one achievement of the group, with rewards still left, has its
        // current step's count exactly equal to the target. Because AddCount caps at the target,
        // equality means that step is full.
        for (int i = 0; i < achievementData_.achievementDataList_.Count; i++)
        {
            var tem = achievementData_.achievementDataList_[i];

            if (tem.achievementGroup_ == achievementGroup)
            {
                EnumClass.AchievementType achievementType = achievementData_.achievementDataList_[i].achievementType_;
                AchievementSaveData sd = AchievementSaveDataContainer[achievementType.ToString()];
                if (sd.IsTakeAllReward)
                    continue;

                int step = sd.Step;

                if (sd.totalCount_ == achievementData_.achievementDataList_[i].achievementInfomation_[step].completeCount_)
                    return true;
            }
        }

        return false;
    }
    #endregion
    #region Google Play Services
    /// <summary>
    /// Google Play sign-in state, read from GooglePlayGameServiceManager.
    /// </summary>
    bool IsLogin()
    {
        return Singleton<GooglePlayGameServiceManager>.instance.IsLogin;
    }
    /// <summary>
    /// Challenge steps increment the Play Games achievement by one for each completed step; other
    /// groups report 100 percent progress. index is the AchievementType cast to int and is used
    /// directly into AchievementList.achievementList.
    /// </summary>
    void SendAchievementService(int index, EnumClass.AchievementGroup achievementGroup, int step)
    {
        if (achievementGroup == EnumClass.AchievementGroup.challenge)
        {
            //Google Play function
            ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).IncrementAchievement(
                AchievementList.achievementList[index], 1, (bool success) => {
                    if (success)
                    {
                    }
                });
        }
        else
        {
            UnityEngine.Social.ReportProgress(AchievementList.achievementList[index],100, (bool success) =>{} );
        }
    }
    #endregion
}
