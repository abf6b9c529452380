/*
 * Opens, tracks and closes UI popups built from prefabs under a Resources path. OpenPopup
 * instantiates a prefab and AddPopup parents it under the object tagged PopupRoot and appends it
 * to popupList_, which acts as a stack whose last element is the topmost popup. Each public Open
 * method fills a Metadata set of localized strings from DataManager plus button callbacks, and the
 * popup's Init reads them. Closing removes the entry at once, then destroys the object after
 * PopupNormal.PopupExit finishes its exit effect. Awake must create the list and Start must find
 * the root before any popup opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using System.Linq;

public class PopupManager : Singleton<PopupManager> {

    /// <summary>
    /// Kept in opening order. Entries are removed as soon as a close starts, so a popup still
    /// playing its exit effect is no longer counted or found.
    /// </summary>
    List<GameObject> popupList_;
    Transform rootPopup_;
    /// <summary>
    /// Shared default for exit buttons. When it runs it closes whichever popup is last at that
    /// moment, not necessarily the one whose button invoked it.
    /// </summary>
    Action exitAction_;
    bool isPopupClosing_;
    /// <summary>
    /// Prefix relative to a Resources folder; for example, OpenMailbox loads
    /// "Prefab/UI/Popup/PopupMailbox".
    /// </summary>
    readonly string POPUP_PATH = "Prefab/UI/Popup/";

    public Transform PopupRoot
    {
        get { return rootPopup_; }
    }

    public int PopupCount
    {
        get 
        { 
            // Guards reads made before Awake has created the list.
            if(popupList_ == null)
                return 0;
            
            return popupList_.Count; 
        }
    }

    public GameObject LastPopup
    {
        get
        {
            // Returns the most recently opened popup still registered, or null when none is open.
            if(popupList_.Count > 0)
            {
                return popupList_[popupList_.Count-1];
            }

            return null;
        }
    }

    void Awake()
    {
        popupList_ = new List<GameObject>();

        exitAction_ = () => {
            CloseLastPopup();
        };
    }

	IEnumerator Start () {
        // The scene must contain an object tagged PopupRoot. AddPopup parents every popup under
        // this transform, so opening a popup before Start has run leaves it without that parent.
        rootPopup_ = GameObject.FindGameObjectWithTag("PopupRoot").transform;

        // Waits 0.1 seconds and then one more frame; no further setup runs after the waits.
        yield return new WaitForSeconds(0.1f);

        yield return null;
	}

    // 팝업 오픈
    GameObject OpenPopup(string path, Metadata metadata)
    {
        // Loads the prefab by its full Resources path and makes a new instance of it.
        GameObject popup = Instantiate(Resources.Load<GameObject>(path));

        if(popup != null)
        {
            // The popup is registered and parented before Init, so its Init runs on an object
            // already under the root and counted in PopupCount.
            AddPopup(popup);
            // Init looks up the first Popup component in the hierarchy, so the prefab must carry
            // one on itself or a child.
            popup.GetComponentInChildren<Popup>().Init(metadata);
            return popup;
        }

        return null;
    }

    void AddPopup(GameObject go)
    {
        // After reparenting, local position and scale are reset so the popup sits at the root's
        // origin at unit scale.
        go.transform.SetParent(rootPopup_);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.layer = rootPopup_.gameObject.layer;
        // With zero anchored position and zero sizeDelta, a RectTransform whose anchors stretch to
        // the parent's edges covers the root exactly.
        go.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        go.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        // Strips the instance suffix so that "PopupMailbox(Clone)" becomes "PopupMailbox", which
        // is the name that ClosePopup(string), FindPopup and FindPopupName compare against.
        go.transform.name = go.transform.name.Replace("(Clone)", string.Empty);

        popupList_.Add(go);
    }

    /// <summary>
    /// Registers an object created elsewhere; unlike OpenPopup, it calls no Init and passes no
    /// metadata.
    /// </summary>
    public void AddLocalPopup(GameObject go)
    {
        AddPopup(go);
    }

    // 팝업 닫기
    // 팝업 이펙트(애니메이션) 종료후 삭제
    public void ClosePopup(GameObject target)
    {
        // Remove returns false for a popup that is not registered, so a second close of the same
        // popup does nothing. Destroy waits for the exit callback.
        if(target != null && popupList_.Remove(target))
        {
            // Requires a PopupNormal component in the popup's hierarchy to run the exit effect.
            target.GetComponentInChildren<PopupNormal>().PopupExit(() => {
                Destroy(target);
            });
        }
    }

    // 팝업 닫기(String값 일치하는 팝업만 닫기)
    public void ClosePopup(string name)
    {
        if(popupList_.Count == 0)
            return;
        
        // Find returns the first match in opening order, so with two popups of the same name only
        // the older one closes.
        GameObject target = popupList_.Find(param => param.gameObject.name.Equals(name));

        if(target != null && popupList_.Remove(target))
        {
            target.GetComponentInChildren<PopupNormal>().PopupExit(() => {
                Destroy(target);
            });
        }
    }

    // 마지막 오픈한 팝업 닫기
    public void CloseLastPopup()
    {
        if(popupList_.Count > 0)
        {
            // Closes the top of the stack; the same route exitAction_ uses.
            ClosePopup(popupList_.Last());
        }
    }

    // 열려있는 팝업 닫기
    public void CloseAllPopup()
    {
        if(popupList_.Count > 0)
        {
            // Walks backward because each ClosePopup removes its entry. For a list of 3 the
            // indices go 2, 1, 0, and each index is still valid when it is reached.
            for(int i = popupList_.Count - 1;i >= 0;i--)
            {
                ClosePopup(popupList_[i]);
            }
        }
    }

    public bool FindPopupName(string name)
    {
        // The comparison is exact and case-sensitive against the name with "(Clone)" already
        // stripped.
        return popupList_.Find(list => list.name.Equals(name)) != null;
    }

    public GameObject FindPopup(string name)
    {
        return popupList_.Find(list => list.name.Equals(name));
    }

    public bool ExistOpenedPopup()
    {
        if(0 < popupList_.Count)
            return true;

        return false;
    }

    // 업데이트 안내 팝업 오픈
    public GameObject OpenUpdateNotice(Action confirmAction)
    {
        GameObject popup = null;

        // The single button runs the caller's action; no exit action is supplied for this popup.
        popup = OpenPopup(POPUP_PATH + "PopupUpdateNotice",
            new Metadata {
            {"title", Singleton<DataManager>.instance.GetVaule("notice")},
            {"message", Singleton<DataManager>.instance.GetVaule("update_msg")},
            {"oneButtonText", Singleton<DataManager>.instance.GetVaule("update_btn")},
            {"oneButtonAction", confirmAction}});

        return popup;
    }

    // 하트 요청 팝업 오픈
    public GameObject OpenHeartsRequest()
    {
        GameObject popup = null;

        // The tab labels come from DataManager keys, and the exit button closes the top popup.
        popup = OpenPopup(POPUP_PATH + "PopupHeartsRequest",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("heart_title")},
                {"tabButtonText01", Singleton<DataManager>.instance.GetVaule("heart_request_tab1")},
                {"tabButtonText02", Singleton<DataManager>.instance.GetVaule("heart_request_tab2")},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 우편함 팝업 오픈
    public GameObject OpenMailbox()
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupMailbox",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("mail_tilte")},
                {"tabButtonText01", Singleton<DataManager>.instance.GetVaule("mail_tap1")},
                {"tabButtonText02", Singleton<DataManager>.instance.GetVaule("mail_tap2")},
                {"tabButtonText03", Singleton<DataManager>.instance.GetVaule("mail_tap3")},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 업적 팝업 오픈
    public GameObject OpenAchievement()
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupAchievement",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("achivement_title")},
                {"tabButtonText01", Singleton<DataManager>.instance.GetVaule("achivement_tap1")},
                {"tabButtonText02", Singleton<DataManager>.instance.GetVaule("achivement_tap2")},
                {"exitButtonAction", exitAction_}});
        // Hands the popup's PopupAchievement component to AchievementManger so that manager can
        // reach the open popup.
        Singleton<AchievementManger>.instance.CurrentPopup = popup.GetComponentInChildren<PopupAchievement>();

        return popup;
    }

    // 셋팅 팝업 오픈
    public GameObject OpenSetting()
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupSetting", 
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("setting_title")},
                {"tabButtonText01", Singleton<DataManager>.instance.GetVaule("setting_title")},
                {"tabButtonText02", Singleton<DataManager>.instance.GetVaule("setting_tap2")},
                {"tabButtonText03", Singleton<DataManager>.instance.GetVaule("setting_tap3")},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 몬스터 도감 팝업 오픈
    public GameObject OpenMonsterInformation(bool isLobby)
    {
        // Opens with the first entry selected (index 0).
        return OpenMonsterInformation(isLobby, 0);
    }
    /// <summary>
    /// isLobby and selectIndex are passed through in the metadata unchanged for the popup to read.
    /// </summary>
    public GameObject OpenMonsterInformation(bool isLobby, int selectIndex)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupMonsterInfo",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("monster_information")},
                {"isLobby", isLobby},
                {"selectIndex", selectIndex},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 영웅 도감 팝업 오픈
    public GameObject OpenHeroInformation(bool isLobby)
    {
        // Opens with the first entry selected (index 0).
        return OpenHeroInformation(isLobby, 0);
    }
    public GameObject OpenHeroInformation(bool isLobby, int selectIndex)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupHeroInfo",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("warrior_information")},
                {"isLobby", isLobby},
                {"selectIndex", selectIndex},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 상점 팝업 오픈
    public GameObject OpenStore(PopupStore.EnumInitTabButton initTabButton = PopupStore.EnumInitTabButton.item, Action exitAction = null, bool useLongTab = false)
    {
        GameObject popup = null;

        // A caller-supplied exit action replaces the default close-top-popup behaviour.
        popup = OpenPopup(POPUP_PATH + "PopupStore",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("shop_title")},
                {"tabButtonText01", Singleton<DataManager>.instance.GetVaule("shop_tap_item")},
                {"tabButtonText02", Singleton<DataManager>.instance.GetVaule("shop_tap_package")},
                {"tabButtonText03", Singleton<DataManager>.instance.GetVaule("shop_tap_cash")},
                {"initTabButton", initTabButton},
                {"useLongTab", useLongTab},
                {"exitButtonAction", exitAction == null ? exitAction_ : exitAction}});

        return popup;
    }

    // 아이템 설명 팝업 오픈
    public GameObject OpenItemInformation(Action confirmAction, Item item, bool isAcquire)
    {
        GameObject popup = null;

        string titleUIString = string.Empty;
        // The title key is gameresult_label1 when the item was just acquired. Otherwise it is
        // ingame_title2 for skills and ingame_title1 for every other type.
        if(isAcquire)
        {
            titleUIString = Singleton<DataManager>.instance.GetVaule("gameresult_label1");
        }
        else
        {
            if(item.cItemType == Item.ItemType.Skill)
                titleUIString = Singleton<DataManager>.instance.GetVaule("ingame_title2");
            else
                titleUIString = Singleton<DataManager>.instance.GetVaule("ingame_title1");
        }

        popup = OpenPopup(POPUP_PATH + "PopupItemInfo",
            new Metadata {
                {"title", titleUIString},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("btn3")},
                {"oneButtonAction", confirmAction},
                {"keyword", item.keyword},
                {"itemProfileImage", item.cProfileSprite},
                {"itemKindText", Singleton<DataManager>.instance.GetVaule(string.Format("ingame_label{0}", (int)item.cItemType + 1))},
                {"isAcquire", isAcquire}});

        return popup;
    }

    public GameObject OpenItemInformation(Action confirmAction, ItemInfo itemInfo, bool isAcquire)
    {
        GameObject popup = null;

        string titleUIString = string.Empty;
        if(isAcquire)
        {
            titleUIString = Singleton<DataManager>.instance.GetVaule("gameresult_label1");
        }
        else
        {
            if(itemInfo.itemType == Item.ItemType.Skill)
                titleUIString = Singleton<DataManager>.instance.GetVaule("ingame_title2");
            else
                titleUIString = Singleton<DataManager>.instance.GetVaule("ingame_title1");
        }

        string itemTypeString = string.Empty;
        // This overload maps types explicitly: Skill to label1, Weapon to label2, Armor to label3
        // and Posion to label7. Any other type leaves the kind text empty.
        if(itemInfo.itemType == Item.ItemType.Skill)
        {
            itemTypeString = Singleton<DataManager>.instance.GetVaule("ingame_label1");    
        }
        else if(itemInfo.itemType == Item.ItemType.Weapon)
        {
            itemTypeString = Singleton<DataManager>.instance.GetVaule("ingame_label2");    
        }
        else if(itemInfo.itemType == Item.ItemType.Armor)
        {
            itemTypeString = Singleton<DataManager>.instance.GetVaule("ingame_label3");    
        }
        else if(itemInfo.itemType == Item.ItemType.Posion)
        {
            itemTypeString = Singleton<DataManager>.instance.GetVaule("ingame_label7");    
        }

        popup = OpenPopup(POPUP_PATH + "PopupItemInfo",
            new Metadata {
                {"title", titleUIString},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("btn3")},
                {"oneButtonAction", confirmAction},
                {"keyword", itemInfo.keyword},
                {"itemProfileImage", itemInfo.profileSprite},
                {"itemKindText", itemTypeString},
                {"isAcquire", isAcquire}});

        return popup;
    }

    // 게임 시작 팝업
    public GameObject OpenGameStart(Action confirmAction, Action exitAction, int stageIndex)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupGameStart",
            new Metadata {
                {"title", string.Format("{0} {1}", Singleton<DataManager>.instance.GetVaule("ingame_start_title"), stageIndex)},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("ingame_start_btn1")},
                {"prossessText", Singleton<DataManager>.instance.GetVaule("ingame_start_label1")},
                {"tipText", Singleton<DataManager>.instance.GetVaule("ingame_start_label2")},
                {"oneButtonAction", confirmAction},
                {"exitButtonAction", exitAction}});

        return popup;
    }

    // 광고 팝업 오픈
    public GameObject OpenADS(Action confirmAction, int gemCount)
    {
        GameObject popup = null;

        // gemCount is formatted into the message and also passed on as a raw number.
        popup = OpenPopup(POPUP_PATH + "PopupADS",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("ads")},
                {"message", string.Format(Singleton<DataManager>.instance.GetVaule("ads_msg"), gemCount)},
                {"gemCount", gemCount},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("ads_btn")},
                {"oneButtonAction", confirmAction},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    public GameObject OpenADSRewarded(Action confirmAction, int gemCount)
    {
        GameObject popup = null;

        // Uses the same PopupADS prefab as OpenADS but with the "get" message and button keys.
        popup = OpenPopup(POPUP_PATH + "PopupADS",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("ads")},
                {"message", string.Format(Singleton<DataManager>.instance.GetVaule("ads_get_msg"), gemCount)},
                {"gemCount", gemCount},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("ads_get_btn")},
                {"oneButtonAction", confirmAction},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 무료 동영상 시청 팝업 오픈
    public GameObject OpenBenefitADS(EnumClass.BenefitAdsType type)
    {
        GameObject popup = null;

        string title = string.Empty;
        string message = string.Empty;

        // A type other than gem or heart leaves both title and message empty.
        if(type == EnumClass.BenefitAdsType.gem)
        {
            title = Singleton<DataManager>.instance.GetVaule("advertise_title_001");
            message = Singleton<DataManager>.instance.GetVaule("advertise_msg_001");
        }
        else if(type == EnumClass.BenefitAdsType.heart)
        {
            title = Singleton<DataManager>.instance.GetVaule("advertise_title_002");
            message = Singleton<DataManager>.instance.GetVaule("advertise_msg_002");
        }

        // Normalizes line breaks in the title, in order. A space before \r is dropped first, then
        // \r\n becomes a space, then any remaining \n becomes a space. For example, "Free
        // \r\ngems" becomes "Free\r\ngems" and then "Free gems".
        if(title.Contains(" \r"))
        {
            title = title.Replace(" \r", "\r");
        }
        if(title.Contains("\r\n"))
        {
            title = title.Replace("\r\n", " ");
        }
        if(title.Contains("\n"))
        {
            title = title.Replace("\n", " ");
        }

        popup = OpenPopup(POPUP_PATH + "PopupBenefitADS",
            new Metadata {
                {"title", title},
                {"message", message},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("ads_btn")},
                {"exitButtonAction", exitAction_},
                {"benefitType", type.ToString()}});
        
        return popup;
    }

    // 상점 아이템 구매확인 팝업 오픈
    public GameObject OpenPurchaseItems(Action confirmAction, string name, string gemCount)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupStoreItemConfirm", 
            new Metadata {
            {"message", string.Format(Singleton<DataManager>.instance.GetVaule("shop_buy_msg"), name, gemCount)},
            {"oneButtonText", gemCount},
            {"oneButtonAction", confirmAction},
            {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 하트 전송, 아이템 사용 확인
    public GameObject OpenFunctionConfirm(Action confirmAction, Action exitAction, string textMessage, string buttonMessage, int itemCount, EnumClass.ConfirmButtonType buttonType)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupUseItemConfirm", 
            new Metadata {  
            {"message", textMessage},
            {"oneButtonText", buttonMessage},
            {"oneButtonAction", confirmAction},
            {"exitButtonAction", exitAction},
            {"buttonType", buttonType},
            {"itemCount", itemCount}});

        return popup;
    }

    // 하트 충전 오픈
    public GameObject OpenHeartCharging()
    {
        // 비디오 광고 시청 조건
        bool isReward = false;
        // isReward is set only when no fever-time item is active. HeartCount must also be 0 or
        // less, or below 1 with no fixed-term item held.
        if (Singleton<GameManager>.instance.IsFeverTimeItem == false)
        {
            if (Singleton<GameManager>.instance.HeartCount <= 0)
            {
                isReward = true;
            }
            else if (Singleton<GameManager>.instance.HeartCount < 1 && !Singleton<GameManager>.instance.IsFixedTermItem)
            {
                isReward = true;
            }
        }

        // The video-ad variant opens only when the server also reports that ads can be watched;
        // otherwise the normal charging popup opens.
        if (isReward && Singleton<ServerManager>.instance.cWatchableAds == EnumClass.AdsWatchable.can)
        {
            return OpenHeartCharging2();
        }

        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupHeartCharging",
            new Metadata {  
                {"title", Singleton<DataManager>.instance.GetVaule("heartleft_label")},
                {"leftButtonText", Singleton<DataManager>.instance.GetVaule("heartleft_btn")},
                {"rightButtonText", Singleton<DataManager>.instance.GetVaule("heart_charging")},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    public GameObject OpenHeartCharging2()
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupHeartCharging2",
            new Metadata {  
                {"title", Singleton<DataManager>.instance.GetVaule("heartleft_label")},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 젬 구매시 보너스 지급 팝업 오픈
    public GameObject OpenGemPurchaseBouns()
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupGemPurchaseBonus",
            new Metadata {  
                {"title", Singleton<DataManager>.instance.GetVaule("notice_event_msg_title")},
                {"message", Singleton<DataManager>.instance.GetVaule("notice_event_msg_02")},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("addtime_msg_03_btn")},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 젬 부족시 팝업 오픈
    public GameObject OpenGemLack(int lackCount, string message, Action exitAction = null)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupGemLack",
            new Metadata {
            {"title", Singleton<DataManager>.instance.GetVaule("addtime_msg_title_2")},
            {"message", message},
            {"oneButtonText", Singleton<DataManager>.instance.GetVaule("addtime_msg_03_btn")},
            {"exitButtonAction", exitAction == null ? exitAction_ : exitAction},
            {"lackCount", lackCount.ToString()}});

        return popup;
    }

    // 예, 아니오 선택되는 팝업 오픈
    public GameObject OpenYesOrNo(Action yesAction, Action noAction, string message)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupYesOrNo",
            new Metadata {
            {"message", message},
            {"leftButtonText", Singleton<DataManager>.instance.GetVaule("btn2")},
            {"rightButtonText", Singleton<DataManager>.instance.GetVaule("btn1")},
            {"leftButtonAction", noAction == null ? exitAction_ : noAction},
            {"rightButtonAction", yesAction}});

        return popup;
    }

    // 단순 메세지 프린팅 팝업 오픈
    public GameObject OpenMessage(string message, Action exitAction)
    {
        GameObject popup = null;
        
        // No exit action is set here; the caller's action is bound only to the single button.
        popup = OpenPopup(POPUP_PATH + "PopupMessage", 
            new Metadata {  
                {"message", message},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("btn1")},
                {"oneButtonAction", exitAction}});

        return popup;
    }

    // 단순 메세지 프린팅 팝업 오픈
    public GameObject OpenMessage(string message, string btnText, Action exitAction)
    {
        GameObject popup = null;
        
        popup = OpenPopup(POPUP_PATH + "PopupMessage", 
            new Metadata {  
                {"message", message},
                {"oneButtonText", btnText},
                {"oneButtonAction", exitAction}});

        return popup;
    }

    // 하나의 버튼과 꾸밈 요소가 없는 스몰 팝업 오픈
    public GameObject OpenSmallUntitle3(string message, string btnText, Action confirmAction)
    {
        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupSmallUntitle3",
            new Metadata {  
                {"message", message},
                {"oneButtonText", btnText},
                {"oneButtonAction", confirmAction},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    // 리뷰 팝업 오픈
    public GameObject OpenReview()
    {
        // 너무 가끔 꺼졌는데 강제 종료 할 때마다 리뷰창이 뜨는것 방지.
        if (Singleton<GameManager>.instance.IsRivewOk)
        {
            return null;
        }

        // Accepting sets IsRivewOk so the prompt never reopens, opens the store listing through a
        // market URI, and then closes the top popup.
        Action okAction = () => {
            Singleton<GameManager>.instance.IsRivewOk = true;
            Application.OpenURL("market://details?id=com.example.devildecides");
            exitAction_();
        };

        Action laterAction = () => {
            // Postponing moves the next review stage 10 further on, for example from 20 to 30,
            // without setting IsRivewOk.
            Singleton<GameManager>.instance.NextShowReviewStage += 10;
            exitAction_();
        };

        Action noAciton = () => {
            // Declining also sets IsRivewOk, which suppresses the prompt for good.
            Singleton<GameManager>.instance.IsRivewOk = true;
            exitAction_();
        };

        GameObject popup = null;

        popup = OpenPopup(POPUP_PATH + "PopupReview",
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("request_title")},
                {"message", Singleton<DataManager>.instance.GetVaule("request_msg")},
                {"okButtonText", Singleton<DataManager>.instance.GetVaule("request_btn_03")},
                {"noButtonText", Singleton<DataManager>.instance.GetVaule("request_btn_01")},
                {"laterButtonText", Singleton<DataManager>.instance.GetVaule("request_btn_02")},
                {"okButtonAction", okAction},
                {"noButtonAction", noAciton},
                {"laterButtonAction", laterAction}});

        return popup;
    }

    public void OpenCutScene(EnumClass.EnumCutScene cutScene, Action finishAction)
    {
        // With no fade running, the popup opens inside the FadeOutIn callback. During a fade it
        // opens immediately. Either way the popup object is not returned to the caller.
        if(Singleton<UIManager>.instance.FadeType == UIManager.EnumFadeType.none)
        {
            Singleton<UIManager>.instance.FadeOutIn(() => {
                OpenPopup(POPUP_PATH + "PopupCutScene",
                new Metadata {
                    {"EnumCutScene", cutScene},
                    {"FinishAction", finishAction}});
            }, null);    
        }
        else
        {
            OpenPopup(POPUP_PATH + "PopupCutScene",
                new Metadata {
                    {"EnumCutScene", cutScene},
                    {"FinishAction", finishAction}});
        }
    }

    public void OpenCredit(Action finishAction)
    {
        // Follows the same fade rule as OpenCutScene; only the finish action is passed.
        if(Singleton<UIManager>.instance.FadeType == UIManager.EnumFadeType.none)
        {
            Singleton<UIManager>.instance.FadeOutIn(() => {
                OpenPopup(POPUP_PATH + "PopupCredit",
                    new Metadata {{"FinishAction", finishAction}});
            }, null);    
        }
        else
        {
            OpenPopup(POPUP_PATH + "PopupCredit",
                new Metadata {{"FinishAction", finishAction}});
        }
    }

    // 종료 확인창 오픈
    public GameObject OpenApplicationQuit(Action confirmAction)
    {
        GameObject popup = null;
        
        // The quit confirmation reuses the PopupMiddleConfirm prefab with the game-over texts, and
        // the button runs the caller's action.
        popup = OpenPopup(POPUP_PATH + "PopupMiddleConfirm", 
            new Metadata {
                {"title", Singleton<DataManager>.instance.GetVaule("gameover_title")},
                {"message", Singleton<DataManager>.instance.GetVaule("gameover_msg")},
                {"oneButtonText", Singleton<DataManager>.instance.GetVaule("btn3")},
                {"oneButtonAction", confirmAction},
                {"exitButtonAction", exitAction_}});

        return popup;
    }

    public void UpdateDisplay()
    {
        // Refreshes each registered popup in opening order; popups already closing are no longer
        // in the list and are skipped.
        for(int i = 0;i < popupList_.Count;i++)
        {
            popupList_[i].GetComponentInChildren<Popup>().UpdateDisplay();
        }
    }
}
