/*
 * Drives the in-game screen flow: starting play from the start popup, moving between the stage and
 * game scenes, showing the result window, and handling the exit-check and item popups. Other
 * scripts reach it through the static SP set in Awake. A round runs OpenGameStartPopup, then
 * StartPlay, then ReserveShowResultWindow. That coroutine waits out the delay, any open tutorial
 * and the score count-up before ShowResultWindow opens the panel and reports the outcome to the
 * server. The exit-check and item popups pause the game by setting Time.timeScale to 0 and set it
 * back to 1 when closed.
 */
using UnityEngine;
using System.Collections;

public class GameSceneUI : MonoBehaviour {

    // Singleton
    public static GameSceneUI SP = null;
    /// <summary>
    /// Each Awake overwrites SP, so the most recently awakened instance is the one other scripts
    /// reach.
    /// </summary>
    void Awake(){ SP = this; }

    // Manager
	public GameResultPanel resultPanel;
    public GameHeartPanel heartPanel;
    /// <summary>
    /// lineTouchGroup may be left unassigned for Start and StartPlayAction, which check it for
    /// null, but the exit-check methods use it directly and need it set.
    /// </summary>
    public GameObject startPanel, startPopup, exitButton, lineTouchGroup;
    public Transform popupRoot;
    /// <summary>
    /// Holds the popup returned by OpenItemInformation so CloseItemAcquirePopup can close that
    /// exact popup.
    /// </summary>
    private GameObject itemAcquirePopup;

    void Start()
    {
        // The line touch group stays hidden from scene start until StartPlayAction turns it on
        // when play begins.
        if (lineTouchGroup != null) lineTouchGroup.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
    }

    // 게임 시작
    public void StartPlay(bool consumeHeart)
    {
        StartCoroutine(StartPlayAction(consumeHeart));
    }
    /// <summary>
    /// With consumeHeart false, as from the first tutorial, no heart is taken and there is no 0.7 s
    /// wait. Otherwise the wait happens in every mode, even when no heart is actually spent.
    /// </summary>
    IEnumerator StartPlayAction(bool consumeHeart)
    {
        if (consumeHeart)
        {
            // A heart is spent only in General mode and only while the fever-time item is not
            // active.
            if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General && !Singleton<GameManager>.instance.IsFeverTimeItem)
            {
                Singleton<GameManager>.instance.ConsumeHeart();
            }

            yield return new WaitForSeconds(0.7f);
        }

        Singleton<PopupManager>.instance.ClosePopup(startPopup);

        PlayManager.SP.StartGamePlay();
        startPanel.GetComponent<GameStartPanel>().HideAllInfoButtons();
        startPanel.SetActive(false);
        heartPanel.gameObject.SetActive(false);

        exitButton.SetActive(true);
        if (lineTouchGroup != null)
        {
            lineTouchGroup.SetActive(true);
        }

        // Back-button handling is enabled only as the last step, after the play UI is in place.
        Singleton<GameManager>.instance.isBackButtonEnable_ = true;
    }

    // 씬 변경
    public void LoadStageScene()
    {
        // StageInfoSender 없앰
        if (StageInfoSender.SP != null) GameObject.Destroy(StageInfoSender.SP.gameObject);
        
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE);
    }

    public void LoadGameScene()
    {
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE);
    }

    public void LoadGameSceneForClear()
    {
        // Clearing advances to the stage numbered one above the current one. If StageInfoList
        // returns no info for it, the method does nothing.
        int nextStage = StageInfoSender.SP.GetStageNumber() + 1;
        StageInitialInfo nextStageInfo = StageInfoList.SP.GetStageInfo(nextStage);
        if (nextStageInfo != null)
        {
            if (!Singleton<GameManager>.instance.ReservedMovingProfile)
            {
                // Writing the next bundle into the surviving StageInfoSender is what makes the
                // reloaded scene build the next stage, since GameStageMaker reads the sender in
                // its Start.
                StageInfoSender.SP.SetStageInfoBundle(nextStageInfo.stageInfoBundle);
                LoadGameScene();
            }
            else
            {
                // StageScene에서 프로필 컷씬을 나타낸 다음 전환을 원활하게 수행하기 위하여
                Singleton<GameManager>.instance.ReservedLoadingNextStage = true;
                // In this branch the next bundle is not set here. The ReservedLoadingNextStage
                // flag is raised, and LoadStageScene, which also destroys the StageInfoSender,
                // takes over.
                LoadStageScene();

                return;
            }
        }
    }
    public void LoadGameSceneForRetry()
    {
        // The sender keeps its current stage and is prepared with PrepareStageRetry before the
        // game scene reloads. Unlike LoadGameScene, no button sound plays here.
        StageInfoSender.SP.PrepareStageRetry();

        Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE);
    }

    // 순차적으로 게임 결과창 표시
    public void ReserveShowResultWindow(GameResultPanel.ResultType result, float delay)
    {
        StartCoroutine(ShowResultWindow(result, delay));
    }
    /// <summary>
    /// The exit button is hidden for the whole wait. The delay uses scaled time, so it is held
    /// while timeScale is 0.
    /// </summary>
    IEnumerator ShowResultWindow(GameResultPanel.ResultType result, float delay)
    {
        exitButton.SetActive(false);

        yield return new WaitForSeconds(delay);

        // 튜토리얼이 나오는 경우, 튜토리얼이 해제된 상태에서 결과창을 띄움
        while (GameTutorial.SP.IsTutorialShown())
        {
            yield return null;
        }

        // Waits until the rolling score display has caught up with the real score, so the result
        // panel opens only after the shown number is final.
        while (!GameScorePanel.SP.IsScoreStable())
        {
            yield return null;
        }

        if (result == GameResultPanel.ResultType.Win)
        {
            int stageIndex = StageInfoSender.SP.GetStageNumber();
            // For a win, an end cutscene that exists and has not yet been played runs first, and
            // the result window opens from its callback. Every other case opens it directly.
            if (Singleton<CutSceneManager>.instance.ExistEndCutScene(stageIndex))
            {
                if (!Singleton<CutSceneManager>.instance.IsEndCutScenePlayed(stageIndex))
                {
                    Singleton<CutSceneManager>.instance.ShowEndCutScene(stageIndex, () =>
                    {
                        ShowResultWindow(result);
						return;
                    });
                }
                else
                {
                    ShowResultWindow(result);
                }
            }
            else
            {
                ShowResultWindow(result);
            }
        }
        else
        {
            ShowResultWindow(result);
        }
    }
    /// <summary>
    /// This overload does the work, and the coroutine of the same name calls it. The panel's
    /// buttons are hidden before the panel is activated and Show is called.
    /// </summary>
    public void ShowResultWindow(GameResultPanel.ResultType result)
    {
        resultPanel.HideButtons();
        resultPanel.gameObject.SetActive(true);
        resultPanel.Show(result);

        // Only General mode reports to the server. A win sends the final score and play time; any
        // other result sends only the play time.
        if (Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
        {
            if (result == GameResultPanel.ResultType.Win)
            {
                Singleton<ServerManager>.instance.CompleteGameStage(GameScorePanel.SP.GetScore(),
                                                                    GameTimer.SP.GetPlayTime());
            }
            else
            {
                Singleton<ServerManager>.instance.FailGameStage(GameTimer.SP.GetPlayTime());
            }
        }
    }

    public void ReserveHideResultWindow(float delay)
    {
        StartCoroutine(HideResultWindow(delay));
    }
    /// <summary>
    /// Undoes the exit-button hiding done by ShowResultWindow after the given delay, which is
    /// measured in scaled time.
    /// </summary>
    IEnumerator HideResultWindow(float delay)
    {
        yield return new WaitForSeconds(delay);

        resultPanel.gameObject.SetActive(false);

        exitButton.SetActive(true);
    }

    public void SetActiveExitButton(bool isActive)
    {
        exitButton.gameObject.SetActive(isActive);
    }

    public void ShowExitCheckPopup()
    {
        // A timeScale of 0 freezes deltaTime-driven play and WaitForSeconds coroutines until
        // ExitCheckYes or ExitCheckNo sets it back to 1.
        Time.timeScale = 0.0f;

        lineTouchGroup.SetActive(false);

        // The first callback answers Yes and the second No. The message text comes from
        // DataManager under the key ingame_pause.
        Singleton<PopupManager>.instance.OpenYesOrNo(
            () => { ExitCheckYes(); },
            () => { ExitCheckNo(); },
            Singleton<DataManager>.instance.GetVaule("ingame_pause"));

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
    }

    /// <summary>
    /// Time and touches are restored before leaving because timeScale is global. Without this, the
    /// stage scene would start with time still stopped.
    /// </summary>
    public void ExitCheckYes()
    {
        Time.timeScale = 1.0f;

        lineTouchGroup.SetActive(true);

        Singleton<PopupManager>.instance.CloseLastPopup();

        LoadStageScene();
    }

    /// <summary>
    /// Resumes the round with the same restore as Yes, but stays in the game scene.
    /// </summary>
    public void ExitCheckNo()
    {
        Time.timeScale = 1.0f;

        lineTouchGroup.SetActive(true);

        Singleton<PopupManager>.instance.CloseLastPopup();
    }

    /// <summary>
    /// GameStageMaker calls this once the stage is built, passing the stage number and the stars
    /// already earned (0 outside General mode).
    /// </summary>
    public void OpenGameStartPopup(int index, int star)
    {
        SetActiveExitButton(false);

        Singleton<PopupManager>.instance.AddLocalPopup(startPopup);
        // After the popup is reparented under popupRoot, its local scale and position are reset,
        // so it sits centered at unit size.
        startPopup.transform.SetParent(popupRoot);
        startPopup.transform.localScale = Vector3.one;
        startPopup.transform.localPosition = Vector3.zero;
        PopupGameStart popup = startPopup.GetComponentInChildren<PopupGameStart>();
        popup.SetTitle(index);
        popup.UpdateDisplay();
        popup.SetExitButtonNomal();
        startPopup.SetActive(true);

        if (popup != null)
            popup.StartBubbleStar(star);
    }
    
    /// <summary>
    /// Opens the information popup for an acquired item and pauses the game until the popup's
    /// button is clicked.
    /// </summary>
    public void OpenItemAcquirePopup(Item item)
    {
        System.Action onClick = () =>
        {
            CloseItemAcquirePopup();
        };

        itemAcquirePopup = Singleton<PopupManager>.instance.OpenItemInformation(onClick, item, true);

        // Time stays frozen until CloseItemAcquirePopup sets it back to 1.
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Restores timeScale to 1 even when no popup was stored.
    /// </summary>
    public void CloseItemAcquirePopup()
    {
        if (itemAcquirePopup != null)
        {
            Singleton<PopupManager>.instance.ClosePopup(itemAcquirePopup);
        }

        Time.timeScale = 1f;
    }
}
