/*
 * Drives a heart-recharge popup by keeping the heart count label and the recharge button's enabled
 * and grayscale state in step with GameManager, and by rewriting a countdown or a full-hearts
 * message every frame. Awake gives the button image its own material copy, so the grayscale change
 * stays local, and OnDestroy frees that copy. Start registers UpdateDisplay with UIManager so
 * outside refreshes redraw the popup, and OnDestroy unregisters it. In the game scene, when
 * another tutorial is showing and TrialHeart has not been played, Start hides it and later shows
 * the TrialHeart hint on the recharge button. Both click handlers check server and network state
 * before opening the heart request or store popup.
 */
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupHeartCharging : PopupNormal
{
    [SerializeField]
    protected TextMeshProUGUI heartCount_;
    [SerializeField]
    protected TextMeshProUGUI heartTimerText_;
    [SerializeField]
    protected Button heartChargingButton_;
    [SerializeField]
    protected Image heartChargingButtonImage_;
    
    public override bool Init(Metadata metadata)
    {
        if(!base.Init(metadata))
        {
            return false;
        }

        return true;
    }

    void Awake()
    {
        // The material is cloned before any SetFloat call; without the copy, setting
        // _GrayscaleAmount would change the shared material and gray out every image that uses it.
        heartChargingButtonImage_.material = new Material(heartChargingButtonImage_.material);
    }

    void OnEnable()
    {
        // Start runs only once, so redrawing here keeps the labels and button current each time
        // the popup is enabled again.
        UpdateDisplay(); 
    }

    void Start()
    {
        Singleton<UIManager>.instance.AddUpdateDisplay(UpdateDisplay);

        // Uses the same enable and gray rule as UpdateDisplay; the tutorial check sits in the
        // not-full branch, so the button the hint points at is interactable.
        if(Singleton<GameManager>.instance.IsHeartCountMax)
        {
            heartChargingButton_.interactable = false;
            heartChargingButtonImage_.material.SetFloat("_GrayscaleAmount", 1);
        }
        else
        {
            heartChargingButton_.interactable = true;
            heartChargingButtonImage_.material.SetFloat("_GrayscaleAmount", 0);

            if(Singleton<GameManager>.instance.CurrentScene == Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE &&
               GameTutorial.SP.IsTutorialShown() &&
               !TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TrialHeart))
            {
                GameTutorial.SP.HideTutorial();
                // Invoke finds ShowTrialTutorial by its string name, so renaming the method breaks
                // this delayed call.
                Invoke("ShowTrialTutorial", 0.5f);
            }
        }
    }

    void ShowTrialTutorial()
    {
        // Moves this popup's parent under the tutorial root at sibling index 0, the first child
        // there; the button must have a child named TutPos, whose position is where the hint is
        // placed.
        transform.parent.SetParent(GameTutorial.SP.transform);
        transform.parent.SetSiblingIndex(0);

        TutorialManager.ShowTutorial(TutorialManager.TutorialKind.TrialHeart, 1, heartChargingButton_.transform.FindChild("TutPos").position, heartChargingButton_.transform);
    }
    

    void OnDestroy()
    {
        // UIManager may already be gone during teardown, so the check avoids calling into a
        // missing singleton.
        if( Singleton<UIManager>.instance != null )
        {
            Singleton<UIManager>.instance.RemoveUpdateDisplay(UpdateDisplay);
        }
        Destroy(heartChargingButtonImage_.material);
    }

    void Update()
    {
        // Runs every frame. With full hearts it shows a fixed message; otherwise it shows a label
        // followed by the remaining time as two-digit minutes and seconds, so 4 min 7 s shows as
        // the label plus "04:07".
        if (Singleton<GameManager>.instance.IsHeartCountMax)
        {
            heartTimerText_.text = Singleton<DataManager>.instance.GetVaule("Progress_Message_010");
        }
        else
        {
            heartTimerText_.text = string.Format("{0}{1:D2}:{2:D2}", Singleton<DataManager>.instance.GetVaule("heartleft_label2"),
                                     Singleton<GameManager>.instance.heartRemainingTime_.Minute, Singleton<GameManager>.instance.heartRemainingTime_.Second);
        }
    }

    public override void UpdateDisplay()
    {
        if(Singleton<GameManager>.instance.IsHeartCountMax)
        {
            heartChargingButton_.interactable = false;
            heartChargingButtonImage_.material.SetFloat("_GrayscaleAmount", 1);
        }
        else
        {
            heartChargingButton_.interactable = true;
            heartChargingButtonImage_.material.SetFloat("_GrayscaleAmount", 0);
        }

        // Whole counts print without decimals and fractional ones with one decimal place, so 3.0
        // shows "3" and 2.5 shows "2.5"; N1 also follows the current culture's separators.
        if (Singleton<GameManager>.instance.HeartCount - (int)Singleton<GameManager>.instance.HeartCount == 0)
        {
            heartCount_.text = string.Format("{0}", Singleton<GameManager>.instance.HeartCount);
        }
        else
        {
            heartCount_.text = string.Format("{0:N1}", Singleton<GameManager>.instance.HeartCount);
        }
    }

    public void ShowHeartRequirePopup()
    {
        // When offline or before the server is initialized, the popup shows the offline alert,
        // whose callback closes the last popup, and stops without playing the click sound.
        if (!Singleton<ServerManager>.instance.Initialized() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<PopupManager>.instance.OpenMessage(Singleton<DataManager>.instance.GetVaule("alert_offline"), Singleton<PopupManager>.instance.CloseLastPopup);
            return;
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
        Singleton<PopupManager>.instance.OpenHeartsRequest();
    }

    public void ShowStorePopup()
    {
        if (!Singleton<ServerManager>.instance.Initialized() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<PopupManager>.instance.OpenMessage(Singleton<DataManager>.instance.GetVaule("alert_offline"), Singleton<PopupManager>.instance.CloseLastPopup);
            return;
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
        Singleton<PopupManager>.instance.OpenStore(PopupStore.EnumInitTabButton.item);
    }
}
