/*
 * Shows one tutorial step at a time from tutorialSetList, looked up by id. ShowTutorial hides any
 * current step, checks the step's stage and starts DelayShowTutorial. That coroutine may pause
 * time and moves the step's UI under tutorialRoot, saving each original parent and sibling index.
 * It places the hand and message box, then after a one-frame wait keeps the message box inside the
 * canvas. HideTutorial restores the saved hierarchy, turns the overlay off and tells
 * TutorialManager the step is done. The touch handlers ignore input until touchEnableTime, then
 * may resume time, hide the step and chain to the next step by id. A currentIndex of -1 means no
 * step is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



/** @brief   게임의 튜토리얼 매니저....
    @remark  TutorialSet instance를 배열에 담고 있다가, 이용하여 출력한다. */
public class GameTutorial : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; GameTimer reaches this component through it to hide the trial tutorial and
    /// resume time.
    /// </summary>
    public static GameTutorial SP = null;

    /// <summary>
    /// Parent that the step's UI and highlighted UI are moved under while a step is shown.
    /// </summary>
    public Transform    tutorialRoot;

    public GameObject   bgBlack;            ///< root.bgBlack

    public GameObject   hand;
    public UnityEngine.UI.Image handImage;
    public Transform    touchNomalPos;

    public GameObject   normalSet;

    /// <summary>
    /// Each entry is found by its id string; FindIndex returns the first match.
    /// </summary>
    public List<TutorialSet> tutorialSetList;   ///< root.tutorialSet[]

    public GameObject   messageBox;

    
    /// <summary>
    /// DelayShowTutorial overwrites this with an absolute time, Time.time + 0.5, so any Inspector
    /// value is replaced once a step is shown.
    /// </summary>
    public float        touchEnableTime;    ///< 튜토리얼이 다 표시된 후에 화면을 터치 허용하는 시간

    /// <summary>
    /// Index into tutorialSetList of the step on screen, or -1 when none; HideTutorial and both
    /// touch handlers return early on -1.
    /// </summary>
    private int currentIndex = -1;

    /// <summary>
    /// The UI currently lifted above the overlay for highlighting, or null.
    /// </summary>
    private Transform   hilightedUi = null;

    // To be recovered
    private Transform   tutorialUI1Parent;
    /// <summary>
    /// Original parents and sibling indexes of ts.ui, ts.ui2 and the highlighted UI. HideTutorial
    /// puts them back, then clears them to null and 0.
    /// </summary>
    private Transform   tutorialUI2Parent;
    private Transform   tutorialUI3Parent;
    private int         tutorialUI1Sibling;
    private int         tutorialUI2Sibling;
    private int         tutorialUI3Sibling;

    /// <summary>
    /// Handle to the running hand flicker, kept so HideTutorial can stop it.
    /// </summary>
    private IEnumerator flicker;

    void Awake()
    {
        SP = this;
    }

    /// <summary>
    /// Returns false when the list is null, the id is unknown, or the step's stageNumber is neither
    /// 0 (any stage) nor the current stage. The step before it is hidden in every case, and
    /// TutorialManager is told it is done. True means the coroutine started; the step itself
    /// appears a frame later.
    /// </summary>
    public bool ShowTutorial(string id, Vector3 position, Transform hilightUi = null)
    {
        if(tutorialSetList == null) return false;

        HideTutorial();

        currentIndex = FindIndex(id);
        if(currentIndex == -1) return false;

        TutorialSet ts = tutorialSetList[currentIndex];
        if(ts.stageNumber != 0 && ts.stageNumber != StageInfoSender.SP.GetStageNumber())
        {
            currentIndex = -1;
            return false;
        }

        StartCoroutine(DelayShowTutorial(ts, position, hilightUi));
        return true;
    }

    private IEnumerator DelayShowTutorial(TutorialSet ts, Vector3 position, Transform hilightUi = null)
    {
        // Pausing happens at once, before any UI is moved.
        if(ts.useTimePause) PauseTime();

        if (ts.ui != null)
        {
            tutorialUI1Parent = ts.ui.parent;
            tutorialUI1Sibling = ts.ui.GetSiblingIndex();
            ts.ui.SetParent(tutorialRoot);
        }
        if (ts.ui2 != null)
        {
            tutorialUI2Parent = ts.ui2.parent;
            tutorialUI2Sibling = ts.ui2.GetSiblingIndex();
            ts.ui2.SetParent(tutorialRoot);
        }

        // A highlight passed by the caller takes priority over the one configured on the step.
        if(hilightUi != null)
            hilightedUi = hilightUi;
        else if(ts.hilightUi != null)
            hilightedUi = ts.hilightUi;

        if(hilightedUi != null)
        {
            tutorialUI3Parent = hilightedUi.parent;
            tutorialUI3Sibling = hilightedUi.GetSiblingIndex();
            hilightedUi.SetParent(tutorialRoot);

            // Puts the hand over the highlighted UI; with no highlight it goes to touchNomalPos.
            hand.transform.position = hilightedUi.position;
        }
        else
        {
            hand.transform.position = touchNomalPos.position;
        }

        if(ts.useBlackBG) bgBlack.SetActive(true);      
        if(ts.useHandImage) {
            // Drag animation shows the hand at once. Otherwise the idle animation plays, and the
            // Flicker coroutine starts blinking the hand after five seconds.
            if(ts.useHandAnim){
                handImage.enabled = true;
                handImage.gameObject.GetComponent<Animator>().Play ("TutorialHandDrag");  
            }
            else{
                handImage.gameObject.GetComponent<Animator>().Play ("TutorialHandIdle");  
                flicker = Flicker();
                StartCoroutine(flicker);
            }
        }

        // Taps in the first half second after a step is shown are ignored by both touch handlers.
        touchEnableTime = Time.time + 0.5f;

        // Includes inactive children, since the message box may still be hidden here.
        TMPro.TextMeshProUGUI messageText = messageBox.transform.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
        if(messageText != null)
            messageText.text = Singleton<DataManager>.instance.GetVaule(ts.keyword);

        yield return null; // Wait for 1 frames

        // A non-zero position moves the step's "Set" child in x and y and keeps its z;
        // Vector3.zero leaves it where it is.
        Transform setTransform = ts.tutorial.transform.FindChild("Set");
        if (setTransform != null)
        {
            if (position != Vector3.zero)
                setTransform.position = new Vector3(position.x, position.y, setTransform.position.z);

            RectTransform messageLocation = setTransform.FindChild("MessageLocation") as RectTransform;
            if (messageLocation != null)
            {
                RectTransform messageTransform = messageBox.transform as RectTransform;
                // The message box copies the pivot and position of the step's MessageLocation
                // marker.
                messageTransform.pivot = messageLocation.pivot;
                messageTransform.position = messageLocation.position;

                // message box auto size by message contents
                float preferredHeight = messageText.preferredHeight;
                // Height is 48 plus the text's preferred height, with a floor of 60. Example: a
                // preferred height of 40 becomes 60, giving a box 108 high.
                preferredHeight = preferredHeight < 60f ? 60f : preferredHeight;
                messageTransform.sizeDelta = new Vector2(messageTransform.sizeDelta.x, 48 + preferredHeight);

                RectTransform canvas_rect = GetComponentInParent<Canvas>().transform as RectTransform;

                // Box edges in the canvas's centred local space, each widened by a 5-unit margin.
                float left = messageTransform.localPosition.x + messageTransform.rect.xMin - 5.0f;
                float right = messageTransform.localPosition.x + messageTransform.rect.xMax + 5.0f;
                float bottom = messageTransform.localPosition.y + messageTransform.rect.yMin - 5.0f;
                float top = messageTransform.localPosition.y + messageTransform.rect.yMax + 5.0f;

                float halfWidth = canvas_rect.sizeDelta.x * 0.5f;
                float halfHeight = canvas_rect.sizeDelta.y * 0.5f;

                Vector3 adjust = Vector3.zero;

                // Shifts by the overflow on each side. Example: with a canvas 1080 wide, halfWidth
                // is 540, so a left edge of -560 gives adjust.x = 20.
                if (left < -halfWidth)
                {
                    adjust.x += -halfWidth - left;
                }
                if (halfWidth < right)
                {
                    adjust.x += halfWidth - right;
                }

                if (bottom < -halfHeight)
                {
                    adjust.y += -halfHeight - bottom;
                }
                if (halfHeight < top)
                {
                    adjust.y += halfHeight - top;
                }

                // The step and the message box move by the same offset, so they stay aligned.
                setTransform.localPosition += adjust;
                messageTransform.localPosition += adjust;
            }
        }

        messageBox.SetActive(true);

        // The step is activated last, after positions and sizes are set.
        ts.tutorial.SetActive(true);        
    }

    /// <summary>
    /// Returns false when nothing is shown. Otherwise it restores the hierarchy, clears the
    /// overlay, the hand and the message, and calls SetCurrentTutorialDone.
    /// </summary>
    public bool HideTutorial()
    {
        if(currentIndex == -1) return false;

        TutorialSet ts = tutorialSetList[currentIndex];

        ts.tutorial.SetActive(false);
        
        // To be recovered
        if (ts.ui != null && tutorialUI1Parent != null)
        {
            ts.ui.SetParent(tutorialUI1Parent);
            ts.ui.SetSiblingIndex(tutorialUI1Sibling);
        }
        if (ts.ui2 != null && tutorialUI2Parent != null)
        {
            ts.ui2.SetParent(tutorialUI2Parent);
            ts.ui2.SetSiblingIndex(tutorialUI2Sibling);
        }
        if (hilightedUi != null && tutorialUI3Parent != null)
        {
            hilightedUi.SetParent(tutorialUI3Parent);
            hilightedUi.SetSiblingIndex(tutorialUI3Sibling);
            // Scale is reset because SetParent keeps world scale, which can change localScale
            // under a differently scaled parent.
            hilightedUi.localScale = Vector3.one;
        }
        hilightedUi = null;

        tutorialUI1Parent = null;
        tutorialUI2Parent = null;
        tutorialUI3Parent = null;
        tutorialUI1Sibling = 0;
        tutorialUI2Sibling = 0;
        tutorialUI3Sibling = 0;
        
        bgBlack.SetActive(false);

        handImage.enabled = false;

        if(flicker != null)
        {
            StopCoroutine(flicker);
            flicker = null;
        }

        messageBox.SetActive(false);
        currentIndex = -1;

        // Runs on every successful hide, including the one at the start of ShowTutorial.
        TutorialManager.SetCurrentTutorialDone();

        return true;
    }

    private int FindIndex(string id)
    {
        int rst = -1;
        for(int ii = 0; ii < tutorialSetList.Count; ++ii) 
        {
            if(tutorialSetList[ii].id == id)
            {
                rst = ii;
                break;
            }
        }

        return rst;
    }

    public bool IsTutorialShown()
    {
        if(currentIndex != -1) return true;
        return false;
    }

    public int GetCurrentTutorialSet()
    {
        return currentIndex;
    }

    /// <summary>
    /// Uses GameTimer's stopped flag as the paused state and calls PlayManager only when it would
    /// change that state.
    /// </summary>
    public void PauseTime()
    {
        if(GameTimer.SP.cStopped) return;

        PlayManager.SP.PauseTime();

    }
    public void ResumeTime()
    {
        if(!GameTimer.SP.cStopped) return;

        PlayManager.SP.ResumeTime();
    }

    public void OnPointDownTutorials()
    {
        // Both touch handlers share this guard, plus a check that a step is shown.
        if(Time.time < touchEnableTime) return;

        // 정상적으로 표시된 것이 아닐 경우 아무것도 하지 말자.
        if(currentIndex == -1) return;

        if(tutorialSetList[currentIndex].useHandImage == false) return;

        string idName = tutorialSetList[currentIndex].id;
        if (idName == "Summon_5")
        {

        }
        else if (idName == "Posion_2")
        {

        }
        else if (idName == "Equip_2")
        {

        }
    }

    public void OnPointUpTutorials()
    {
        if(Time.time < touchEnableTime) return;
        // 정상적으로 표시된 것이 아닐 경우 아무것도 하지 말자.
        if(currentIndex == -1) return;

        // The id is read before HideTutorial because hiding sets currentIndex to -1, which would
        // make later list lookups fail.
        string idName = tutorialSetList[currentIndex].id;

        // Resume and hide come before chaining, so the next ShowTutorial starts from a hidden
        // state.
        if(tutorialSetList[currentIndex].useTimeResume) ResumeTime();

        if(tutorialSetList[currentIndex].useTouchHide) HideTutorial();

        if (idName == "Summon_1")
        {
            // Summon steps 1 to 3 each open the next Summon step when tapped.
            TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Summon, 1, Vector2.zero);
        }
        else if (idName == "Summon_2")
        {
            TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Summon, 2, Vector2.zero);
        }
        else if (idName == "Summon_3")
        {
            TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Summon, 3, Vector2.zero);
        }
        else if (idName == "Summon_4")
        {

        }
        else if (idName == "Summon_5")
        {

        }
        else if (idName == "Summon_6")
        {

        }
        else if (idName == "TimeOut_1")
        {
            // Mobilizes the monsters once the time-out tutorial is dismissed, matching what
            // GameTimer does directly when no tutorial is shown.
            MonsterStatePanelGroup.SP.MobilizeAllMonsterList();
        }
        else if (idName == "Posion_1")
        {

        }
        else if (idName == "Posion_2")
        {

        }
        else if (idName == "Posion_3")
        {

        }
        else if (idName == "Posion_4")
        {

        }
        else if (idName == "Equip_1")
        {
            TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Equip, 1, Vector2.zero);
        }
        else if (idName == "Equip_2")
        {

        }
        else if (idName == "Equip_3")
        {

        }
        else if (idName == "Skill_1")
        {
            TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Skill, 1, Vector2.zero);
        }
        else if (idName == "Skill_2")
        {

        }
        else if (idName == "Skill_3")
        {

        }
        else if (idName == "Skill_4")
        {

        }
        else if (idName == "MissItem_1")
        {
         
        }
        else if(idName == "Boss_1")
        {
        }
        else if(idName == "Boss_2")
        {
            // Play resumes after Boss_2 only outside travel-select mode.
            if (!PlayManager.SP.isTravelSelectMode())
            {
                ResumeTime();
            }
        }
        else if (idName == "StageFail_1")
        {

        }
        else if (idName == "RecoverHP_1")
        {

        }
        else if (idName == "TrialHeart_1")
        {

        }
        else if (idName == "TrialHeart_2")
        {

        }
        else if (idName == "TrialHeart_3")
        {

        }
        else if (idName == "TrialHeart_4")
        {

        }
        else if (idName == "TrialRevive_1")
        {

        }
         else if (idName == "TrialTime_1")
        {

        }
    }

    /// <summary>
    /// Waits five seconds, then toggles the hand image every second until no step is shown or
    /// HideTutorial stops it.
    /// </summary>
    private IEnumerator Flicker()
    {
        yield return new WaitForSeconds(5.0f);
        while(currentIndex != -1)
        {
            handImage.enabled = handImage.enabled ? false : true;
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void SetHandPosition(Vector2 position)
    {
        hand.transform.position = position;
    }
}
