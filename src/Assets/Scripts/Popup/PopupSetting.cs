/*
 * Runs a settings popup with three tab panels: general settings (language, sound effects, music
 * and Facebook link), an information list and a replay list. Init applies optional tab labels from
 * metadata and shows the replay badge. It then localizes the labels, syncs the two sound toggle
 * sprites and builds the language, information and replay rows from prefabs. Tab handlers activate
 * one panel and hide the other two. Toggle handlers write flags on the GameManager singleton and
 * then re-read them to pick sprites, while language changes and Facebook logout wait for a
 * confirmation popup.
 */
using Smile.Web;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupSetting : PopupNormal
{
    [SerializeField] protected TabButtonController tabButtonController_;

    [SerializeField] protected TextMeshProUGUI tabButtonText01_;

    [SerializeField] protected TextMeshProUGUI tabButtonText02_;

    [SerializeField] protected TextMeshProUGUI tabButtonText03_;

    [SerializeField] protected TextMeshProUGUI languageText_;

    [SerializeField] protected TextMeshProUGUI soundText_;

    [SerializeField] protected TextMeshProUGUI sfxText_;

    [SerializeField] protected TextMeshProUGUI bgmText_;

    [SerializeField] protected TextMeshProUGUI interlockedText_;

    [SerializeField] protected TextMeshProUGUI saveHelpText_;

    [SerializeField] protected TextMeshProUGUI faceBookText_;

    /// <summary>
    /// Hidden as soon as a Facebook login or logout starts; the three link callbacks at the end of
    /// the class set it active again.
    /// </summary>
    [SerializeField] protected GameObject facebookInterlocked_;

    [SerializeField] protected GameObject settingGameObject_;

    [SerializeField] protected GameObject informationGameObject_;

    [SerializeField] protected GameObject replayGameObject_;

    [SerializeField] protected ChangeSpriteButtonImage sfxImage_;

    [SerializeField] protected ChangeSpriteButtonImage bgmImage_;

    [SerializeField] protected Transform contentLanguageParent_;

    /// <summary>
    /// Row prefab for the language list; it must carry a SettingLanguageItem component, which
    /// AddItemLanguage fetches with GetComponent.
    /// </summary>
    [SerializeField] protected GameObject contentLanguageItem_;

    [SerializeField] protected Transform contentInformationParent_;

    [SerializeField] protected Transform contentReplayParent_;

    /// <summary>
    /// Shared row prefab for both the information and the replay lists; it must carry a SettingItem
    /// component.
    /// </summary>
    [SerializeField] protected GameObject contentSettingItem_;

    /// <summary>
    /// Indexed by the integer value of EnumLanguage, so it needs at least EnumLanguage.max entries
    /// in that order.
    /// </summary>
    [SerializeField] protected List<Sprite> languageSpriteList_;

    /// <summary>
    /// Badge on the third tab, shown while GameManager reports an unseen replay.
    /// </summary>
    [SerializeField] protected Image replayNewIcon_;
    
    /// <summary>
    /// Keeps the language rows built by AddItemLanguage so that LanguageButton can switch every
    /// toggle off except the chosen one.
    /// </summary>
    private List<SettingLanguageItem> settingLanguageList_ = new List<SettingLanguageItem>();

    /// <summary>
    /// If the base popup fails to initialize, this returns false before any field is touched.
    /// </summary>
    public override bool Init(Metadata metadata)
    {
        if (false == base.Init(metadata))
        {
            return false;
        }

        // Each tab label is overwritten only when its metadata key is present and the text field
        // is assigned; otherwise the prefab text stays.
        if (metadata["tabButtonText01"] != null && tabButtonText01_)
        {
            tabButtonText01_.text = metadata["tabButtonText01"].ToString();
        }

        if (metadata["tabButtonText02"] != null && tabButtonText02_)
        {
            tabButtonText02_.text = metadata["tabButtonText02"].ToString();
        }

        if (metadata["tabButtonText03"] != null && tabButtonText03_)
        {
            tabButtonText03_.text = metadata["tabButtonText03"].ToString();
        }

        replayNewIcon_.enabled = Singleton<GameManager>.instance.IsNewReplay();
        SetText();
        SetSFXImage();
        SetBGMImage();
        // Each builder appends new rows on every call, so calling them again would duplicate the
        // lists.
        AddItemLanguage();
        AddItemInformation();
        AddItemReplay();
        return true;
    }

    /// <summary>
    /// Null text fields are skipped, so a layout may leave any of these labels unassigned.
    /// </summary>
    private void SetText()
    {
        if (languageText_ != null)
        {
            languageText_.text = Singleton<DataManager>.instance.GetVaule("setup_label_001");
        }

        if(soundText_ != null)
        {
            soundText_.text = Singleton<DataManager>.instance.GetVaule("setup_label_002");
        }

        if (interlockedText_ != null)
        {
            interlockedText_.text = Singleton<DataManager>.instance.GetVaule("setup_label_003");
        }

        if (saveHelpText_ != null)
        {
            saveHelpText_.text = Singleton<DataManager>.instance.GetVaule("setup_label_004");
        }

        if (sfxText_ != null)
        {
            sfxText_.text = Singleton<DataManager>.instance.GetVaule("setting_sound1");
        }

        if (bgmText_ != null)
        {
            bgmText_.text = Singleton<DataManager>.instance.GetVaule("setting_sound2");
        }

        SetFacebookText();
    }

    /// <summary>
    /// The label depends on the current login state, so this is re-run from the link callbacks
    /// after the state changes.
    /// </summary>
    void SetFacebookText()
    {
        if (faceBookText_ != null)
        {
            if (!Singleton<ServerManager>.instance.IsFacebookLoggedIn())
            {
                faceBookText_.text = Singleton<DataManager>.instance.GetVaule("facebook_interlocked");
            }
            else
            {
                faceBookText_.text = Singleton<DataManager>.instance.GetVaule("setting_facebook2");
            }
        }
    }

    // クリア
    void OnDestroy()
    {
        // Only the list references are released here; the row GameObjects stay under their parent
        // transforms.
        settingLanguageList_.RemoveRange(0, settingLanguageList_.Count);
        settingLanguageList_ = null;
    }

    public void AddItemLanguage()
    {
        // One row per language; i is used both as the EnumLanguage value and as the sprite index.
        for (int i = 0; i < (int)EnumClass.EnumLanguage.max; i++)
        {
            Transform contentItem = Instantiate(contentLanguageItem_).transform;
            // SetParent keeps world position by default, so the local scale and position are reset
            // afterwards to fit the layout.
            contentItem.SetParent(contentLanguageParent_);
            contentItem.localScale = Vector3.one;
            contentItem.localPosition = Vector3.zero;
            SettingLanguageItem settingLanguageItem = contentItem.GetComponent<SettingLanguageItem>();
            settingLanguageItem.Language = languageSpriteList_[i];
            settingLanguageItem.LanguageType = (EnumClass.EnumLanguage)i;
            // Toggling a row on calls LanguageButton with that row.
            settingLanguageItem.ToggleOnAction = LanguageButton;
            // Only the row matching the current GameManager language starts switched on.
            if (i == (int)Singleton<GameManager>.instance.Language)
            {
                settingLanguageItem.ToggleButton = true;
            }
            else
            {
                settingLanguageItem.ToggleButton = false;
            }
            settingLanguageList_.Add(settingLanguageItem);
        }
    }

    public void AddItemInformation()
    {
        // The bound is inclusive, so a row is built for every type value from 0 through staffRoll;
        // these rows are not stored in any list.
        for (int i = 0; i <= (int)EnumClass.EnumSettingItemType.staffRoll; i++)
        {
            Transform contentItem = Instantiate(contentSettingItem_).transform;
            contentItem.SetParent(contentInformationParent_);
            contentItem.localScale = Vector3.one;
            contentItem.localPosition = Vector3.zero;
            SettingItem settingItem = contentItem.GetComponent<SettingItem>();
            settingItem.ButtonText = Singleton<DataManager>.instance.GetVaule("look_at");
            settingItem.SettingItemType = (EnumClass.EnumSettingItemType)i;
            // Only inquiry and staffRoll receive text here; any other type in that range keeps the
            // prefab text.
            switch ((EnumClass.EnumSettingItemType)i)
            {
                case EnumClass.EnumSettingItemType.inquiry:
                    settingItem.Text = Singleton<DataManager>.instance.GetVaule("setting_info2");
                    break;

                case EnumClass.EnumSettingItemType.staffRoll:
                    settingItem.Text = Singleton<DataManager>.instance.GetVaule("setting_info3");
                    break;
            }
        }
    }

    public void AddItemReplay()
    {
        // Both format strings are fetched once and filled with the chapter number for each row.
        string chapterStart = Singleton<DataManager>.instance.GetVaule("setting_info5");
        string chapterEnd = Singleton<DataManager>.instance.GetVaule("setting_info7");
        // イベントムービーフラグ
        for (int i = (int)EnumClass.EnumSettingItemType.openingReplay; i < (int)EnumClass.EnumSettingItemType.max; i++)
        {
            // The cut scene index is the offset from openingReplay: openingReplay checks cut scene
            // 0, the next type checks 1, and so on. The method returns at the first unplayed
            // scene, so only the played scenes before it are listed, even if later scenes were
            // played.
            if (CutSceneManager.IsCutScenePlayed((EnumClass.EnumCutScene)(i - (int)EnumClass.EnumSettingItemType.openingReplay)) == false)
            {
                return;
            }

            Transform contentItem = Instantiate(contentSettingItem_).transform;
            contentItem.SetParent(contentReplayParent_);
            contentItem.localScale = Vector3.one;
            contentItem.localPosition = Vector3.zero;
            SettingItem settingItem = contentItem.GetComponent<SettingItem>();
            settingItem.ButtonText = Singleton<DataManager>.instance.GetVaule("look_at");
            settingItem.SettingItemType = (EnumClass.EnumSettingItemType)i;
            switch ((EnumClass.EnumSettingItemType)i)
            {
                case EnumClass.EnumSettingItemType.openingReplay:
                    settingItem.Text = Singleton<DataManager>.instance.GetVaule("setting_info4");
                    break;

                case EnumClass.EnumSettingItemType.chapterStartRePlay01:
                case EnumClass.EnumSettingItemType.chapterStartRePlay02:
                case EnumClass.EnumSettingItemType.chapterStartRePlay03:
                case EnumClass.EnumSettingItemType.chapterStartRePlay04:
                case EnumClass.EnumSettingItemType.chapterStartRePlay05:
                case EnumClass.EnumSettingItemType.chapterStartRePlay06:
                case EnumClass.EnumSettingItemType.chapterStartRePlay07:
                case EnumClass.EnumSettingItemType.chapterStartRePlay08:
                case EnumClass.EnumSettingItemType.chapterStartRePlay09:
                case EnumClass.EnumSettingItemType.chapterStartRePlay10:
                    // The chapter number comes from integer division on the enum value, e.g. a
                    // value of 4 gives (4 + 1 - 2) / 2 = 1 and a value of 5 gives 2.
                    settingItem.Text = string.Format(chapterStart, (i + 1 - 2) / 2);
                    break;

                case EnumClass.EnumSettingItemType.chapterEndRePlay01:
                case EnumClass.EnumSettingItemType.chapterEndRePlay02:
                case EnumClass.EnumSettingItemType.chapterEndRePlay03:
                case EnumClass.EnumSettingItemType.chapterEndRePlay04:
                case EnumClass.EnumSettingItemType.chapterEndRePlay05:
                case EnumClass.EnumSettingItemType.chapterEndRePlay06:
                case EnumClass.EnumSettingItemType.chapterEndRePlay07:
                case EnumClass.EnumSettingItemType.chapterEndRePlay08:
                case EnumClass.EnumSettingItemType.chapterEndRePlay09:
                    // Uses the same integer division as the start rows, with the end format
                    // string.
                    settingItem.Text = string.Format(chapterEnd, (i + 1 - 2) / 2);
                    break;
                
                case EnumClass.EnumSettingItemType.endingReplay:
                    settingItem.Text = Singleton<DataManager>.instance.GetVaule("setting_info6");
                    break;
            }
        }
    }

    public void TouchTabButton01()
    {
        if (tabButtonController_ == null)
        {
            // Falls back to a TabButtonController on the same GameObject when none was assigned in
            // the inspector; the other two tab handlers do the same.
            tabButtonController_ = GetComponent<TabButtonController>();
        }
        tabButtonController_.SelectTabButton(0);
        // Outline materials are reset on the localized texts of the panel about to be shown,
        // before the panels are switched.
        var text = settingGameObject_.GetComponentsInChildren<LocalizeText>();
        
        for(int i = 0; i < text.Length; i++)
        {
            text[i].ReserOutlineMaterial();
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        // After each tab handler exactly one of the three panels is active.
        settingGameObject_.SetActive(true);
        informationGameObject_.SetActive(false);
        replayGameObject_.SetActive(false);
    }

    public void TouchTabButton02()
    {
        if (tabButtonController_ == null)
        {
            tabButtonController_ = GetComponent<TabButtonController>();
        }

        tabButtonController_.SelectTabButton(1);
        var text = informationGameObject_.GetComponentsInChildren<LocalizeText>();

        for (int i = 0; i < text.Length; i++)
        {
            text[i].ReserOutlineMaterial();
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        settingGameObject_.SetActive(false);
        informationGameObject_.SetActive(true);
        replayGameObject_.SetActive(false);
    }

    public void TouchTabButton03()
    {
        // The new-replay flag is cleared on GameManager and the badge is hidden only the first
        // time the tab is opened while the badge shows.
        if (replayNewIcon_.enabled)
        {
            Singleton<GameManager>.instance.SetNewReplay(GameManager.EnumNewIcon.newIconOff);

            replayNewIcon_.enabled = false;
        }

        if (tabButtonController_ == null)
        {
            tabButtonController_ = GetComponent<TabButtonController>();
        }
        tabButtonController_.SelectTabButton(2);
        var text = replayGameObject_.GetComponentsInChildren<LocalizeText>();

        for (int i = 0; i < text.Length; i++)
        {
            text[i].ReserOutlineMaterial();
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        settingGameObject_.SetActive(false);
        informationGameObject_.SetActive(false);
        replayGameObject_.SetActive(true);
    }

    /// <summary>
    /// Nothing changes until the player confirms; the "no" callback is null.
    /// </summary>
    public void LanguageButton(SettingLanguageItem touchedItem)
    {
        Singleton<PopupManager>.instance.OpenYesOrNo(() =>
        {
            // On confirm, the language is stored, the toggles are updated so only the touched row
            // is on, all popups are closed and the game returns to the title scene.
            Singleton<GameManager>.instance.Language = touchedItem.LanguageType;
            for (int i = 0; i < settingLanguageList_.Count; i++)
            {
                SettingLanguageItem settingLanguageItem = settingLanguageList_[i];
                if (settingLanguageItem == touchedItem)
                {
                    settingLanguageItem.ToggleButton = true;
                }
                else
                {
                    settingLanguageItem.ToggleButton = false;
                }
            }
            Singleton<PopupManager>.instance.CloseAllPopup();
            Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_TITLE_SCENE);
            return;
        },
        null,
        Singleton<DataManager>.instance.GetVaule("notice_textchange"));
    }

    public void TouchFacebookButton()
    {
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);

        if (!Singleton<ServerManager>.instance.IsFacebookLoggedIn())
        {
            // If the server manager is not initialized or there is no network, an offline alert is
            // shown and no login is attempted.
            if (!Singleton<ServerManager>.instance.Initialized() || Application.internetReachability == NetworkReachability.NotReachable)
            {
                Singleton<PopupManager>.instance.OpenMessage(Singleton<DataManager>.instance.GetVaule("alert_offline"), Singleton<PopupManager>.instance.CloseLastPopup);
                return;
            }

            Singleton<ServerManager>.instance.FacebookLogin();
            // Hidden right after the login request; onLinkFacebook or errorLinkFacebook shows it
            // again.
            facebookInterlocked_.SetActive(false);
        }
        else
        {
            // On confirm, the dialog is closed before logging out, and the link object is hidden
            // until onUnlinkFacebook runs.
            Action yesAction = () =>
            {
                Singleton<PopupManager>.instance.CloseLastPopup();
                Singleton<ServerManager>.instance.FacebookLogOut();
                facebookInterlocked_.SetActive(false);
            };

            // Declining only closes the confirmation dialog and leaves the login untouched.
            Action noAction = () =>
            {
                Singleton<PopupManager>.instance.CloseLastPopup();
            };

            string desc = Singleton<DataManager>.instance.GetVaule("setting_facebook4");
            string yesButtonName = Singleton<DataManager>.instance.GetVaule("setting_facebook2");
            EnumClass.ConfirmButtonType buttonType = EnumClass.ConfirmButtonType.None;

            Singleton<PopupManager>.instance.OpenFunctionConfirm(yesAction, noAction, desc, yesButtonName, 0, buttonType);
        }
    }

    public void TouchSFXButton()
    {
        bool isSFX = false;
        // The flag is flipped on GameManager, and the new value is also kept locally for the check
        // below.
        Singleton<GameManager>.instance.IsSFX = isSFX = !Singleton<GameManager>.instance.IsSFX;
        if (!isSFX)
        {
            // Turning effects off stops the sounds that are already playing.
            Singleton<SoundManager>.instance.StopSound();
        }
        SetSFXImage();
        // The click sound is requested after the flag change, so it goes out under the new
        // setting.
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
    }

    /// <summary>
    /// The sprite is chosen from the GameManager flag, not from an argument, so this can be called
    /// at any time to resync the button.
    /// </summary>
    void SetSFXImage()
    {
        if (Singleton<GameManager>.instance.IsSFX)
        {
            sfxImage_.button_.image.sprite = sfxImage_.on_;
        }
        else
        {
            sfxImage_.button_.image.sprite = sfxImage_.off_;
        }
    }

    public void TouchBGMButton()
    {
        // Turning music off stops the BGM; turning it on restarts the current scene's BGM.
        if (Singleton<GameManager>.instance.IsBGM == true)
        {
            Singleton<GameManager>.instance.IsBGM = false;
            Debug.Log(Singleton<GameManager>.instance.IsBGM);
            Singleton<SoundManager>.instance.StopBGM(0.0f);
        }
        else
        {
            Singleton<GameManager>.instance.IsBGM = true;
            Debug.Log(Singleton<GameManager>.instance.IsBGM);
            Singleton<SoundManager>.instance.PlaySceneBGM(false);
        }
        SetBGMImage();
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        Debug.Log(Singleton<GameManager>.instance.IsBGM);
    }

    void SetBGMImage()
    {
        if (Singleton<GameManager>.instance.IsBGM)
        {
            bgmImage_.button_.image.sprite = bgmImage_.on_;
        }
        else
        {
            bgmImage_.button_.image.sprite = bgmImage_.off_;
        }
    }

    /// <summary>
    /// Refreshes the button label for the new login state and shows the link object again after a
    /// successful link.
    /// </summary>
    public void onLinkFacebook()
    {
        SetFacebookText();
        facebookInterlocked_.SetActive(true);
    }

    /// <summary>
    /// Same as onLinkFacebook; the error payload is ignored.
    /// </summary>
    public void errorLinkFacebook(object data)
    {
        SetFacebookText();
        facebookInterlocked_.SetActive(true);
    }

    /// <summary>
    /// Runs after an unlink and refreshes the label in the same way as the other two callbacks.
    /// </summary>
    public void onUnlinkFacebook()
    {
        SetFacebookText();
        facebookInterlocked_.SetActive(true);
    }
}
