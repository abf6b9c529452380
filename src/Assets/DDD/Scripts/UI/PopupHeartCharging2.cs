/*
 * Heart-recharge popup variant that adds a watch-ad button beside the recharge button and has no
 * countdown text. Awake gives each button image its own material copy, so its grayscale value
 * stays local, and OnDestroy frees both copies. Start computes both button states, and
 * UpdateDisplay computes them again and also sets the count label; UpdateDisplay runs on enable
 * and whenever UIManager calls it after Start registers it. Start also holds the TrialHeart
 * tutorial hand-off used by the other variant. The three click handlers each check server and
 * network state before opening the heart request, the rewarded-ad or the store popup.
 */
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupHeartCharging2 : PopupNormal
{
    [SerializeField]
    protected TextMeshProUGUI heartCount_;
    [SerializeField]
    protected Button showAdsButton_;
    [SerializeField]
    protected Image showAdsButtonImage_;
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
        // Both images need their own copies before SetFloat is used, or the grayscale on one
        // button would spread to every image sharing the material.
        showAdsButtonImage_.material = new Material(showAdsButtonImage_.material);
        heartChargingButtonImage_.material = new Material(heartChargingButtonImage_.material);
    }

    void OnEnable()
    {
        UpdateDisplay(); 
    }

    void Start()
    {
        Singleton<UIManager>.instance.AddUpdateDisplay(UpdateDisplay);

        // The recharge button is disabled and grayed when hearts are full; the tutorial hint is
        // considered only in the other branch, so it always points at an active button.
        if (Singleton<GameManager>.instance.IsHeartCountMax)
        {
            heartChargingButton_.interactable = false;
            heartChargingButtonImage_.material.SetFloat("_GrayscaleAmount", 1);
        }
        else
        {
            heartChargingButton_.interactable = true;
            heartChargingButtonImage_.material.SetFloat("_GrayscaleAmount", 0);

            if (Singleton<GameManager>.instance.CurrentScene == Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE &&
               GameTutorial.SP.IsTutorialShown() &&
               !TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TrialHeart))
            {
                GameTutorial.SP.HideTutorial();
                Invoke("ShowTrialTutorial", 0.5f);
            }
        }

        // The ad button is enabled only without a fever-time item, and then only when hearts are
        // empty, or below one with no fixed-term item. For example, HeartCount 0 enables it, 0.5
        // enables it only without IsFixedTermItem, and 1 or more disables it.
        bool bShowAds = false;
        if (!Singleton<GameManager>.instance.IsFeverTimeItem)
        {
            if (Singleton<GameManager>.instance.HeartCount <= 0)
                bShowAds = true;
            else if (Singleton<GameManager>.instance.HeartCount < 1 && !Singleton<GameManager>.instance.IsFixedTermItem)
                bShowAds = true;
        }

        if (bShowAds == true)
        {
            showAdsButton_.interactable = true;
            showAdsButtonImage_.material.SetFloat("_GrayscaleAmount", 0);
        }
        else
        {
            showAdsButton_.interactable = false;
            showAdsButtonImage_.material.SetFloat("_GrayscaleAmount", 1);
        }
    }

    void ShowTrialTutorial()
    {
        // Reparents this popup's parent under the tutorial root at index 0; heartChargingButton_
        // needs a child named TutPos, whose position places the hint.
        transform.parent.SetParent(GameTutorial.SP.transform);
        transform.parent.SetSiblingIndex(0);

        TutorialManager.ShowTutorial(TutorialManager.TutorialKind.TrialHeart, 1, heartChargingButton_.transform.FindChild("TutPos").position, heartChargingButton_.transform);
    }
    

    void OnDestroy()
    {
        // UIManager can be destroyed first during teardown, so unregistering is skipped when it is
        // gone.
        if( Singleton<UIManager>.instance != null )
        {
            Singleton<UIManager>.instance.RemoveUpdateDisplay(UpdateDisplay);
        }
        // Only the two clones made in Awake are destroyed here; the materials assigned in the
        // editor stay untouched.
        Destroy(showAdsButtonImage_.material);
        Destroy(heartChargingButtonImage_.material);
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

        // Repeats Start's ad rule so the ad button follows heart and item changes after the popup
        // has opened.
        bool bShowAds = false;
        if (!Singleton<GameManager>.instance.IsFeverTimeItem)
        {
            if (Singleton<GameManager>.instance.HeartCount <= 0)
                bShowAds = true;
            else if (Singleton<GameManager>.instance.HeartCount < 1 && !Singleton<GameManager>.instance.IsFixedTermItem)
                bShowAds = true;
        }

        if (bShowAds == true)
        {
            showAdsButton_.interactable = true;
            showAdsButtonImage_.material.SetFloat("_GrayscaleAmount", 0);
        }
        else
        {
            showAdsButton_.interactable = false;
            showAdsButtonImage_.material.SetFloat("_GrayscaleAmount", 1);
        }

        // A whole count prints as an integer and a fractional one with one decimal place, so 2.0
        // gives "2" and 0.5 gives "0.5".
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
        // When offline or before the server is initialized, the offline alert opens with
        // CloseLastPopup as its callback and nothing else happens.
        if (!Singleton<ServerManager>.instance.Initialized() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<PopupManager>.instance.OpenMessage(Singleton<DataManager>.instance.GetVaule("alert_offline"), Singleton<PopupManager>.instance.CloseLastPopup);
            return;
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
        Singleton<PopupManager>.instance.OpenHeartsRequest();
    }

    public void ShowAds()
    {
        // Unlike the other two handlers, this one plays no click sound before opening the
        // heart-type benefit ad popup.
        if (!Singleton<ServerManager>.instance.Initialized() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<PopupManager>.instance.OpenMessage(Singleton<DataManager>.instance.GetVaule("alert_offline"), Singleton<PopupManager>.instance.CloseLastPopup);
            return;
        }

        Singleton<PopupManager>.instance.OpenBenefitADS(EnumClass.BenefitAdsType.heart);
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
