/*
 * SetStage gives the button its stage number and open state. A touch on an open button chooses the
 * game or stress scene name from GameManager and looks up the stage's StageInitialInfo by number.
 * It hands that info's bundle to StageInfoSender, then asks GameManager to change scene.
 */
using UnityEngine;
using TMPro;

// 로비 스테이지 버튼: 열린 스테이지(selectable)를 누르면 그 스테이지 정보를 StageInfoSender에 넘기고 게임 씬으로 간다.
public class StageButton : MonoBehaviour
{
    public bool selectable;
    public bool stressTest;

    [SerializeField]
    private TextMeshProUGUI numberText_;
    [SerializeField]
    private GameObject lock_;

    private int stageNumber_;

    /// <summary>
    /// Must run before a touch; until then stageNumber_ is 0.
    /// </summary>
    public void SetStage(int stageNumber, bool isOpen)
    {
        stageNumber_ = stageNumber;
        selectable = isOpen;
        numberText_.text = stageNumber.ToString();
        lock_.SetActive(!isOpen);
    }

    // Button.onClick
    public void TouchButton()
    {
        if (!selectable)
        {
            return;
        }

        if (stressTest)
        {
            LoadStressScene();
        }
        else
        {
            LoadGameScene();
        }
    }

    public void LoadGameScene()
    {
        LoadScene(Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE);
    }

    public void LoadStressScene()
    {
        LoadScene(Singleton<GameManager>.instance.SCENE_NAME_STRESS_SCENE);
    }

    void LoadScene(string sceneName)
    {
        // When no info exists for the number, the method returns without sound or scene change.
        StageInitialInfo stageInfo = StageInfoList.SP.GetStageInfo(stageNumber_);
        if (stageInfo == null)
        {
            return;
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        // 로비로 올 때 StageInfoSender는 없어진다: 게임 씬으로 가져갈 것을 새로 만든다.
        if (StageInfoSender.SP == null)
        {
            // AddComponent runs Awake at once, which sets StageInfoSender.SP, so the next line can
            // use it.
            new GameObject("StageInfoSender").AddComponent<StageInfoSender>();
        }
        // The sender builds a new bundle from this one rather than keeping the list's object.
        StageInfoSender.SP.SetStageInfoBundle(stageInfo.stageInfoBundle);
        Singleton<GameManager>.instance.ChangeScene(sceneName);
    }
}
