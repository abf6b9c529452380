/*
 * Runs a three-tab mailbox popup for heart mail, reward mail and notices. Init fills the tab
 * labels and localized texts, shows the Facebook-link panel when the player is not logged in, asks
 * the server to sync the mailbox and hides the new-mail badges. The server replies arrive through
 * the on...Get handlers, which destroy and rebuild a tab's rows and keep the received lists
 * (mailList, rewardList, noticeList) beside the row lists. The claim handlers then remove an entry
 * from both and report the remaining count to GameManager. The tab buttons switch the visible
 * panel, clear the opened tab's badge and show the shared empty-mail text when that tab has no
 * rows.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Server;
using System;
using TMPro;

#endregion

public class PopupMailbox : PopupNormal
{
    [SerializeField]
    protected TabButtonController tabButtonController_;
    [SerializeField]
    protected TextMeshProUGUI tabButtonText01_;
    [SerializeField]
    protected TextMeshProUGUI tabButtonText02_;
    [SerializeField]
    protected TextMeshProUGUI tabButtonText03_;
    [SerializeField]
    protected TextMeshProUGUI adviceText_;
    [SerializeField]
    protected TextMeshProUGUI faceBookText_;
    [SerializeField]
    protected TextMeshProUGUI noMailText_;
    [SerializeField]
    protected GameObject facebookInterlocked_;
    [SerializeField]
    protected GameObject heartsGameObject_;
    [SerializeField]
    protected GameObject rewardGameObject_;
    [SerializeField]
    protected GameObject noticeGameObject_;
    [SerializeField]
    protected Transform contentHeartParent_;
    [SerializeField]
    protected GameObject contentHeartItem_;
    [SerializeField]
    protected Transform contentRewardParent_;
    [SerializeField]
    protected GameObject contentRewardItem_;
    [SerializeField]
    protected Transform contentNoticeParent_;
    [SerializeField]
    protected GameObject contentNoticeItem_;
    [SerializeField]
    protected Image heartNewIcon_;
    [SerializeField]
    protected Image rewardNewIcon_;
    [SerializeField]
    protected Image noticeNewIcon_;
    /// <summary>
    /// Toggles the text component's enabled flag, not its GameObject. One text serves all three
    /// tabs, so each tab handler first sets it to false and turns it on only for its own empty
    /// case.
    /// </summary>
    protected bool IsShhowNoMailText
    {
        get { return noMailText_.enabled; }
        set { noMailText_.enabled = value; }
    }

    /// <summary>
    /// Row components for each tab, in creation order. A heart row holds a group of up to five
    /// mails.
    /// </summary>
    private List<MailHeartItem> mailHeartList_ = new List<MailHeartItem>();

    private List<MailRewardItem> mailRewardList_ = new List<MailRewardItem>();

    private List<MailNoticeItem> mailNoticeList_ = new List<MailNoticeItem>();

    /// <summary>
    /// The latest server lists. They stay null until the matching Get reply arrives, and the claim
    /// handlers shrink them to get the remaining counts.
    /// </summary>
    private List<Mail> mailList;
    private List<Reward> rewardList;
    private List<Notice> noticeList;

    public override bool Init(Metadata metadata)
    {
        if (!base.Init(metadata)) return false;

        // A tab label is replaced only when the metadata has the key and the text reference is
        // assigned. Otherwise the prefab text stays.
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

        SetText();

        if (!ServerManager.instance.IsFacebookLoggedIn())
        { // 로그인 전 페이스북 연동 메세지 출력
            facebookInterlocked_.SetActive(true);
        }
        else
        { // 로그인 후 하트메일 리스트 노출
            facebookInterlocked_.SetActive(false);
        }

        // The Facebook panel state is set before the sync request because onMailGet and
        // TouchTabButton01 read facebookInterlocked_.activeInHierarchy to decide on the empty
        // text.
        ServerManager.instance.SyncMailbox();

        // The badges start hidden. Each one is set again when its Get reply is handled.
        heartNewIcon_.enabled = false;
        rewardNewIcon_.enabled = false;
        noticeNewIcon_.enabled = false;

        IsShhowNoMailText = false;

        return true;
    }

    /// <summary>
    /// Each text is null-checked, so a popup without one of these fields still initializes.
    /// </summary>
    private void SetText()
    {
        if (adviceText_ != null)
        {
            adviceText_.text = DataManager.instance.GetVaule("heart_label2");
        }
        if (faceBookText_ != null)
        {
            faceBookText_.text = DataManager.instance.GetVaule("facebook_interlocked");
        }
        if (noMailText_ != null)
        {
            noMailText_.text = DataManager.instance.GetVaule("mail_nonemsg");
        }
    }

    /// <summary>
    /// Empties and nulls the row lists. With the lists null, a Get reply that arrives after
    /// destruction returns at its null check.
    /// </summary>
    private void OnDestroy()
    {
        mailHeartList_.RemoveRange(0, mailHeartList_.Count);
        mailHeartList_ = null;
        mailRewardList_.RemoveRange(0, mailRewardList_.Count);
        mailRewardList_ = null;
        mailNoticeList_.RemoveRange(0, mailNoticeList_.Count);
        mailNoticeList_ = null;
    }

    /// <summary>
    /// Builds one heart row from a group of mails. The loop index picks the thumbnail slot, which
    /// is why onMailGet passes groups of at most five. HeartCount shows the group size as text, so
    /// a group of 3 shows "3".
    /// </summary>
    public void AddItemHeart(List<Mail> mails, MailType type)
    {
        Transform t = Instantiate(contentHeartItem_).transform;
        // Scale and position are reset after parenting, so the row sits at the content origin at
        // unit scale whatever the parent's transform.
        t.SetParent(contentHeartParent_);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;

        MailHeartItem item = t.GetComponent<MailHeartItem>();

        for (int i = 0; i < mails.Count; i++)
        {
            Mail mail = mails[i];
            item.SetThumbnail(i, mail.sender.picture);
            item.MailList.Add(mail);
        }
        item.ResetMessage();
        item.HeartCount = mails.Count.ToString();
        mailHeartList_.Add(item);
    }

    /// <summary>
    /// Picks the message key from the reward type string. An unlisted type leaves the prefab
    /// message unchanged. The Reward is stored on the row so onRewardClaim can match it by
    /// ObjectId.
    /// </summary>
    public void AddItemReward(Reward reward)
    {
        Transform t = Instantiate(contentRewardItem_).transform;
        t.SetParent(contentRewardParent_);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;

        MailRewardItem item = t.GetComponent<MailRewardItem>();

        if (reward.type == "daily")
        {
            item.Message = DataManager.instance.GetVaule("mail_msg_002");
        }
        else if (reward.type == "return")
        {
            item.Message = DataManager.instance.GetVaule("mail_msg_003");
        }
        else if (reward.type == "bug")
        {
            item.Message = DataManager.instance.GetVaule("mail_msg_004");
        }
        else if (reward.type == "server")
        {
            item.Message = DataManager.instance.GetVaule("mail_msg_005");
        }
        else if (reward.type == "pay")
        {
            item.Message = DataManager.instance.GetVaule("mail_msg_006");
        }
        else if (reward.type == "event")
        {
            item.Message = DataManager.instance.GetVaule("mail_msg_001");
        }

        item.GemCount = reward.money.ToString();
        item.Reward = reward;

        mailRewardList_.Add(item);
    }

    public void AddItemNotice(Notice notice)
    {
        Transform t = Instantiate(contentNoticeItem_).transform;
        t.SetParent(contentNoticeParent_);
        t.localScale = Vector3.one;
        t.localPosition = Vector3.zero;
        
        // The cast maps by underlying integer value, so EnumLanguage and EnumLanguageCode must
        // keep matching orders. The code's name is the key for getTitle and getContents.
        string lang = ((EnumClass.EnumLanguageCode)GameManager.instance.Language).ToString();

        string title = notice.getTitle(lang);
        string substance = notice.getContents(lang) + "\n";

        // Only an empty title triggers the "eng" fallback, and then both title and contents are
        // replaced. A notice with a title but empty contents keeps its empty contents plus the
        // newline.
        if(string.IsNullOrEmpty(title)) {
            title = notice.getTitle("eng");
            substance = notice.getContents("eng") + "\n";
        }

        MailNoticeItem item = t.GetComponent<MailNoticeItem>();
        // The Arabic conversion runs after the fallback, so English fallback text also passes
        // through ArabicString.
        if(GameManager.instance.Language == EnumClass.EnumLanguage.arabic) {
            title = DataManager.instance.ArabicString(title);
            substance = DataManager.instance.ArabicString(substance);
        }
        
        item.Title = title;
        item.Message = substance;
        
        mailNoticeList_.Add(item);
    }

    /// <summary>
    /// Selects tab 0 and activates only the hearts panel. The outline materials of its LocalizeText
    /// children are reset before the panel is shown.
    /// </summary>
    public void TouchTabButton01()
    {
        IsShhowNoMailText = false;

        // Falls back to a TabButtonController on the same object when none was assigned in the
        // inspector.
        if (tabButtonController_ == null)
        {
            tabButtonController_ = GetComponent<TabButtonController>();
        }

        tabButtonController_.SelectTabButton(0);

        LocalizeText[] localizeTexts = heartsGameObject_.GetComponentsInChildren<LocalizeText>();
        for (int i = 0; i < localizeTexts.Length; i++)
        {
            localizeTexts[i].ReserOutlineMaterial();
        }

        SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);

        heartsGameObject_.SetActive(true);
        rewardGameObject_.SetActive(false);
        noticeGameObject_.SetActive(false);

        // Only when the badge is showing, the current heart count is stored through
        // SetHeartMailCount and the badge is hidden.
        if (heartNewIcon_.enabled)
        {
            GameManager.instance.SetHeartMailCount(GameManager.instance.CurrentHeartMailCount);
            heartNewIcon_.enabled = false;
        }

        // The empty text stays hidden while the Facebook panel is shown, even if there are no
        // heart rows.
        if (!(facebookInterlocked_.activeInHierarchy) && mailHeartList_.Count == 0)
        {
            IsShhowNoMailText = true;
        }
    }

    /// <summary>
    /// Same steps as TouchTabButton01 for tab 1, except that the empty check ignores the Facebook
    /// panel.
    /// </summary>
    public void TouchTabButton02()
    {
        IsShhowNoMailText = false;

        if (tabButtonController_ == null)
        {
            tabButtonController_ = GetComponent<TabButtonController>();
        }

        tabButtonController_.SelectTabButton(1);

        LocalizeText[] localizeTexts = rewardGameObject_.GetComponentsInChildren<LocalizeText>();
        for (int i = 0; i < localizeTexts.Length; i++)
        {
            localizeTexts[i].ReserOutlineMaterial();
        }

        SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);

        heartsGameObject_.SetActive(false);
        rewardGameObject_.SetActive(true);
        noticeGameObject_.SetActive(false);

        if (rewardNewIcon_.enabled)
        {
            GameManager.instance.SetRewardMailCount(GameManager.instance.CurrentRewardMailCount);
            rewardNewIcon_.enabled = false;
        }


        if (mailRewardList_.Count == 0)
        {
            IsShhowNoMailText = true;
        }
    }

    /// <summary>
    /// Same steps for tab 2. Here the badge is cleared by storing the current notice creation time
    /// rather than a count.
    /// </summary>
    public void TouchTabButton03()
    {
        IsShhowNoMailText = false;

        if (tabButtonController_ == null)
        {
            tabButtonController_ = GetComponent<TabButtonController>();
        }

        tabButtonController_.SelectTabButton(2);

        LocalizeText[] localizeTexts = noticeGameObject_.GetComponentsInChildren<LocalizeText>();
        for (int i = 0; i < localizeTexts.Length; i++)
        {
            localizeTexts[i].ReserOutlineMaterial();
        }

        SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);

        heartsGameObject_.SetActive(false);
        rewardGameObject_.SetActive(false);
        noticeGameObject_.SetActive(true);

        if (noticeNewIcon_.enabled)
        {
            GameManager.instance.SetNoticeMailCreationTime(GameManager.instance.CurrentNoticeCreationTime);
            noticeNewIcon_.enabled = false;
        }

        if (mailNoticeList_.Count == 0)
        {
            IsShhowNoMailText = true;
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed calls in the Get handlers.
    /// It recomputes all three badges from GameManager's current values.
    /// </summary>
    void UpdateNewIcon()
    {
        heartNewIcon_.enabled = GameManager.instance.IsNewHeartMail(GameManager.instance.CurrentHeartMailCount);
        rewardNewIcon_.enabled = GameManager.instance.IsNewRewardMail(GameManager.instance.CurrentRewardMailCount);
        noticeNewIcon_.enabled = GameManager.instance.IsNewNoticeMail(GameManager.instance.CurrentNoticeCreationTime);
    }

    /// <summary>
    /// When the server is not initialized or the network is unreachable, it opens an offline
    /// message whose callback closes the last popup. When already logged in, it does nothing.
    /// </summary>
    public void TouchFacebookButton()
    {
        if (ServerManager.instance.Initialized() == false || Application.internetReachability == NetworkReachability.NotReachable)
            PopupManager.instance.OpenMessage(DataManager.instance.GetVaule("alert_offline"), PopupManager.instance.CloseLastPopup);
        else if (!ServerManager.instance.IsFacebookLoggedIn())
        {
            SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);

            ServerManager.instance.FacebookLogin();

            // The panel is hidden right after starting the login. errorLinkFacebook shows it again
            // if linking fails.
            facebookInterlocked_.SetActive(false);
        }
    }
    public void errorLinkFacebook(object data)
    {
        facebookInterlocked_.SetActive(true);
    }

    #region Mail

    /// <summary>
    /// The list is stored before the null check. If the rows are gone the handler returns, and if
    /// the reply has no mails the existing rows stay. Otherwise it rebuilds the heart rows from
    /// HeartRequest and HeartSend mails and drops other types. Request rows come before send rows.
    /// </summary>
    public void onMailGet(Server.Response.MailGet respMail)
    {
        mailList = respMail.mails;

        if (mailHeartList_ == null || mailList == null) return;
        mailHeartList_.ForEach(obj => Destroy(obj.gameObject));
        mailHeartList_.Clear();

        List<Mail> request = new List<Mail>();
        List<Mail> send = new List<Mail>();
        for (int i = 0; i < mailList.Count; i++)
        {
            Mail mail = mailList[i];
            if (mail.type == MailType.HeartRequest)
            {
                request.Add(mail);
            }
            else if (mail.type == MailType.HeartSend)
            {
                send.Add(mail);
            }
        }

        int totalMail = request.Count;
        int offset = 0;
        // Cuts the list into groups of five. For example, 12 requests give groups of 5, 5 and 2 at
        // offsets 0, 5 and 10. The loop ends when totalMail reaches 0, and an empty list adds no
        // rows.
        while (totalMail > 0)
        {
            int groupCount = 0;
            if (totalMail < 5)
            {
                groupCount = totalMail;
                totalMail = 0;
            }
            else
            {
                groupCount = 5;
                totalMail -= groupCount;
            }

            AddItemHeart(request.GetRange(offset, groupCount), MailType.HeartRequest);
            offset += groupCount;
        }

        // The offset is reset, so GetRange indexes the send list from its own start.
        totalMail = send.Count;
        offset = 0;
        while (totalMail > 0)
        {
            int groupCount = 0;
            if (totalMail < 5)
            {
                groupCount = totalMail;
                totalMail = 0;
            }
            else
            {
                groupCount = 5;
                totalMail -= groupCount;
            }

            AddItemHeart(send.GetRange(offset, groupCount), MailType.HeartRequest);
            offset += groupCount;
        }

        // 하트 팝업 열 때 다시 업데이트
        heartNewIcon_.enabled = GameManager.instance.IsNewHeartMail(GameManager.instance.CurrentHeartMailCount);
        // When the badge is on while the hearts panel is visible, the count is stored at once, and
        // UpdateNewIcon runs 0.5 s later to turn the badge off.
        if (heartNewIcon_.enabled && heartsGameObject_.activeInHierarchy)
        {
            GameManager.instance.SetHeartMailCount(GameManager.instance.CurrentHeartMailCount);
            Invoke("UpdateNewIcon", 0.5f);
        }

        // Empty text rule as in TouchTabButton01, applied only while the hearts panel is visible.
        if (!(facebookInterlocked_.activeInHierarchy) && heartsGameObject_.activeInHierarchy && mailHeartList_.Count == 0)
        {
            IsShhowNoMailText = true;
        }
    }

    /// <summary>
    /// The data is the claimed mail's id as a string. The id is removed from its row, and a row
    /// left empty is destroyed. It is then removed from mailList, which onMailGet must already have
    /// set, and the remaining count is passed to GameManager.
    /// </summary>
    public void onMailClaim(object data)
    {
        string id = data.ToString();

        MailHeartItem item = FindHeartItem(id);
        if (item != null)
        {
            item.RemoveMailWithId(id);
            if (item.MailList.Count == 0)
            {
                mailHeartList_.Remove(item);
                Destroy(item.gameObject);
            }
        }

        Mail mail = mailList.Find(obj => { return obj.ObjectId == id; });
        if (mail != null)
        {
            mailList.Remove(mail);

            Singleton<GameManager>.instance.ReceivedMail(EnumClass.EnumMailType.heart, mailList.Count, null);
            GameManager.instance.SetHeartMailCount(mailList.Count);
        }

        if (!(facebookInterlocked_.activeInHierarchy) && heartsGameObject_.activeInHierarchy && mailHeartList_.Count == 0)
        {
            IsShhowNoMailText = true;
        }

        // Refreshes the main display after the count change.
        UIManager.instance.UpdateDisplay();
    }

    public void errorMailClaim(object data)
    {

    }

    #endregion Mail

    #region Reward Mail

    /// <summary>
    /// Stores the reply and, unless it or the row list is null, replaces all reward rows with one
    /// row per reward in server order.
    /// </summary>
    public void onRewardGet(Server.Response.RewardGet respReward)
    {
        rewardList = respReward.rewards;

        if (mailRewardList_ == null || rewardList == null)
            return;
        mailRewardList_.ForEach(obj => Destroy(obj.gameObject));
        mailRewardList_.Clear();

        for (int i = 0; i < rewardList.Count; i++)
        {
            AddItemReward(rewardList[i]);
        }

        // Badge handling matches onMailGet, using the reward count and the reward panel.
        rewardNewIcon_.enabled = GameManager.instance.IsNewRewardMail(GameManager.instance.CurrentRewardMailCount);
        if(rewardNewIcon_.enabled && rewardGameObject_.activeInHierarchy) {
            GameManager.instance.SetRewardMailCount(GameManager.instance.CurrentRewardMailCount);
            Invoke("UpdateNewIcon", 0.5f);
        }
    }

    public void errorRewardGet(object data)
    {

    }

    /// <summary>
    /// Matches the row by its stored Reward's ObjectId and the data entry by ObjectId. The two are
    /// removed separately, and only a data match updates the counts.
    /// </summary>
    public void onRewardClaim(object data)
    {
        string id = data.ToString();

        MailRewardItem item = mailRewardList_.Find(obj => { return obj.Reward.ObjectId == id; });
        if (item != null)
        {
            mailRewardList_.Remove(item);
            Destroy(item.gameObject);
        }

        Reward reward = rewardList.Find(obj => { return obj.ObjectId == id; });
        if (reward != null)
        {
            rewardList.Remove(reward);
            Singleton<GameManager>.instance.ReceivedMail(EnumClass.EnumMailType.reward, rewardList.Count, null);
            GameManager.instance.SetRewardMailCount(rewardList.Count);
        }

        // The empty text is shown only while the reward panel is visible.
        if (mailRewardList_.Count == 0 && rewardGameObject_.activeInHierarchy)
        {
            IsShhowNoMailText = true;
        }
    }

    public void errorRewardClaim(object data)
    {

    }

    #endregion Reward Mail
    
    #region Notice

    /// <summary>
    /// Rebuilds the notice rows like onRewardGet. The badge is keyed to the current notice creation
    /// time instead of a count.
    /// </summary>
    public void onNoticeGet(Server.Response.NoticeGet respNotice)
    {
        noticeList = respNotice.notices;

        if (mailNoticeList_ == null || noticeList == null)
            return;
        mailNoticeList_.ForEach(obj => Destroy(obj.gameObject));
        mailNoticeList_.Clear();

        for (int i = 0; i < noticeList.Count; i++)
        {
            AddItemNotice(noticeList[i]);
        }

        noticeNewIcon_.enabled = GameManager.instance.IsNewNoticeMail(GameManager.instance.CurrentNoticeCreationTime);
        if (noticeNewIcon_.enabled && noticeGameObject_.activeInHierarchy)
        {
            GameManager.instance.SetNoticeMailCreationTime(GameManager.instance.CurrentNoticeCreationTime);
            Invoke("UpdateNewIcon", 0.5f);
        }
    }

    public void errorNoticeGet(object data)
    {

    }

    #endregion Notice

    /// <summary>
    /// A linear search that returns the first heart row containing the id, or null when no row
    /// does.
    /// </summary>
    MailHeartItem FindHeartItem(string id)
    {
        MailHeartItem ret = null;

        for (int i = 0; i < mailHeartList_.Count; i++)
        {
            if (mailHeartList_[i].ContainsMailWithId(id))
            {
                ret = mailHeartList_[i];
                break;
            }
        }

        return ret;
    }

}
