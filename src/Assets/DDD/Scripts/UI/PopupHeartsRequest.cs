/*
 * Lists friends who can be asked for hearts in two tabs and sends the requests first as Facebook
 * app requests, then to the game server. Init sets the labels; without a Facebook login it shows
 * the link prompt and hides the request controls, otherwise CheckFriends waits for the friend list
 * and AddAllItem builds the rows over several frames. Each row is tracked in itemList_ and
 * itemIsOnCount_, which the select-all toggle and the per-row callback keep matched.
 * TouchRequestButton collects the Facebook ids of selected visible rows, RequestHeartToFacebook
 * sends them in batches of up to 50, and each successful callback maps the returned ids to server
 * friends before sending the next batch. After the last batch, RequestHeart sends one server
 * request per friend, and onHeartRequest and errorHeartRequest count the replies down to close the
 * popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Facebook.Unity;
using TMPro;
using UnityEngine.UI;
using Server;

public class PopupHeartsRequest : PopupNormal
{
    [SerializeField]
    protected TabButtonController tabButtonController_;
    [SerializeField]
    protected TextMeshProUGUI tabButtonText01_;	// Facebook
    [SerializeField]
    protected TextMeshProUGUI tabButtonText02_;	// DDD
    [SerializeField]
    protected GameObject fbGameObject_;
    [SerializeField]
    protected GameObject dddGameObject_;
    [SerializeField]
    protected TextMeshProUGUI adviceText_;
    [SerializeField]
    protected TextMeshProUGUI faceBookText_;
    [SerializeField]
    protected TextMeshProUGUI requestText_;
    [SerializeField]
    protected TextMeshProUGUI selectAllText_;
    [SerializeField]
    protected GameObject facebookInterlocked_;
    [SerializeField]
    protected GameObject request_;
    [SerializeField]
    protected GameObject requestButton_;
    [SerializeField]
    protected Toggle toggleButton_;
    [SerializeField]
    protected Transform fbContentParent_;
    [SerializeField]
    protected Transform dddContentParent_;
    [SerializeField]
    protected GameObject contentItem_;

    /// <summary>
    /// Holds every row created by the Add methods in both tabs; select-all and the request scan
    /// both walk this list.
    /// </summary>
    List<HeartsRequestItem> itemList_;

    /// <summary>
    /// Number of rows whose toggle is on. Each Add counts its new row as on, and the value is
    /// compared with itemList_.Count to decide the select-all state.
    /// </summary>
    int itemIsOnCount_;
    /// <summary>
    /// Raised just before ItemToggleButtonIsOn changes toggleButton_.isOn itself; the next
    /// ToggleButton set then leaves the rows alone and lowers the flag.
    /// </summary>
    bool isToggleButtonScriptOn_ = false;
    /// <summary>
    /// Facebook ids still waiting to be sent; batches are taken from the front and removed.
    /// </summary>
    List<string> facebookRequestList = new List<string>();
    /// <summary>
    /// Server friends confirmed by successful Facebook callbacks, built up across batches and then
    /// sent to the server in one pass.
    /// </summary>
    List<Server.Friend> serverRequestList = new List<Server.Friend>();
    /// <summary>
    /// Number of server requests not yet answered; both reply handlers count it down and finish
    /// when it reaches zero.
    /// </summary>
    int requestedCount;
    int requestSuccessCount;

    public override bool Init(Metadata metadata)
    {
        if (!base.Init(metadata))
        {
            return false;
        }

        if (metadata["tabButtonText01"] != null && tabButtonText01_)
        {
            tabButtonText01_.text = metadata["tabButtonText01"].ToString();
        }

        if (metadata["tabButtonText02"] != null && tabButtonText02_)
        {
            tabButtonText02_.text = metadata["tabButtonText02"].ToString();
        }

        // The select-all toggle starts on, and each Add counts its row as on, so the two begin in
        // agreement.
        toggleButton_.isOn = true;

        itemList_ = new List<HeartsRequestItem>();

        SetText();

        // Without a Facebook login no rows are built; the request button and select-all toggle
        // stay hidden until AddAllItem finishes on a later sync.
        if (!Singleton<ServerManager>.instance.IsFacebookLoggedIn())
        {
            facebookInterlocked_.SetActive(true);
            requestButton_.SetActive(false);
            toggleButton_.gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(CheckFriends());
        }

        return true;
    }

    void OnDestroy()
    {
        itemList_.RemoveRange(0, itemList_.Count);
        itemList_ = null;
    }

    IEnumerator AddAllItem()
    {
        // DDD 친구
        List<Server.Friend> friendsList = Singleton<ServerManager>.instance.GetDDDFriendsList();
        // Each server friend gets a row in both tabs. The coroutine yields a frame after each
        // friend, plus extra frames at i = 10, 20, ..., to spread the instantiation cost.
        for (int i = 0; i < friendsList.Count; i++)
        {
            AddFBItem(friendsList[i]);
            AddDDDItem(friendsList[i]);
            yield return null;

            if (0 < i && i % 10 == 0)
                yield return null;

            if (0 < i && i % 10 == 0)
                yield return null;
        }

        // FB 친구
        List<Server.FBFriend> fbFriendsList = Singleton<ServerManager>.instance.cFbFriends;
        // Facebook friends are capped at 200. Above that, 200 distinct indexes are drawn at random
        // by removing each pick from the pool, so 250 friends give 200 random, non-repeating rows;
        // at or below 200, every friend is used in order.
        int max = fbFriendsList.Count < 200 ? fbFriendsList.Count : 200;
        List<int> countListResult = new List<int>(); 
        if(max < fbFriendsList.Count)
        {
            List<int> countList = new List<int>();

            for(int i = 0; i < fbFriendsList.Count; ++i)
            {
                countList.Add(i);
            }

            for(int i = 0; i < max; ++i)
            {
                int index = Random.Range(0, countList.Count);
                countListResult.Add(countList[index]);
                countList.RemoveAt(index);
            }
        }
        else
        {
            for(int i = 0; i < max; ++i)
            {
                countListResult.Add(i);
            }
        }
        
        // Yields one frame after every tenth row (i = 10, 20, ...) so large lists do not stall a
        // single frame.
        for (int i = 0; i < max; i++)
        {
            AddFBItem(fbFriendsList[countListResult[i]]);
            if (0 < i && i % 10 == 0)
                yield return null;
        }

        // The request controls appear only after every row exists, so a request cannot start from
        // a half-built list.
        requestButton_.SetActive(true);
        toggleButton_.gameObject.SetActive(true);
    }

    public void AddDDDItem(Server.Friend friend)
    {
        // Null friends are skipped before anything is created, so they neither add a row nor
        // change itemIsOnCount_.
        if (friend == null)
        {
            return;
        }

        // Each row is a clone of contentItem_ placed under its tab; scale and position are reset
        // after SetParent. The row's toggle reports back through ItemToggleButtonIsOn.
        Transform contentItem = Instantiate(contentItem_).transform;
        contentItem.SetParent(dddContentParent_);
        contentItem.localScale = Vector3.one;
        contentItem.localPosition = Vector3.zero;

        HeartsRequestItem item = contentItem.GetComponent<HeartsRequestItem>();
        item.ToggleIsOn = ItemToggleButtonIsOn;
        item.Friend = friend;
        item.Nickname = friend.name;
        itemList_.Add(item);

        // The avatar loads into the row's Thumbnail from the friend's picture, passing true here
        // as for every server-friend row.
        Singleton<ServerManager>.instance.StartFetchTexture(item.Thumbnail, friend.picture, true);

        itemIsOnCount_++;
    }

    /// <summary>
    /// Puts a server friend in the Facebook tab with the same setup as AddDDDItem; the row keeps
    /// the Server.Friend, so a request uses its friendee's Facebook id.
    /// </summary>
    public void AddFBItem(Server.Friend friend)
    {
        if (friend == null)
        {
            return;
        }

        Transform contentItem = Instantiate(contentItem_).transform;
        contentItem.SetParent(fbContentParent_);
        contentItem.localScale = Vector3.one;
        contentItem.localPosition = Vector3.zero;

        HeartsRequestItem item = contentItem.GetComponent<HeartsRequestItem>();
        item.ToggleIsOn = ItemToggleButtonIsOn;
        item.Friend = friend;
        item.Nickname = friend.name;
        itemList_.Add(item);

        Singleton<ServerManager>.instance.StartFetchTexture(item.Thumbnail, friend.picture, true);

        itemIsOnCount_++;
    }

    /// <summary>
    /// Facebook-only rows store FBFriend instead of Friend; the picture is fetched only when a URL
    /// is present, and false is passed where the server-friend rows pass true.
    /// </summary>
    public void AddFBItem(Server.FBFriend friend)
    {
        if (friend == null)
        {
            return;
        }

        Transform contentItem = Instantiate(contentItem_).transform;
        contentItem.SetParent(fbContentParent_);
        contentItem.localScale = Vector3.one;
        contentItem.localPosition = Vector3.zero;

        HeartsRequestItem item = contentItem.GetComponent<HeartsRequestItem>();
        item.ToggleIsOn = ItemToggleButtonIsOn;
        item.FBFriend = friend;
        item.Nickname = friend.name;
        itemList_.Add(item);

        if (!string.IsNullOrEmpty(friend.picture))
        {
            Singleton<ServerManager>.instance.StartFetchTexture(item.Thumbnail, friend.picture, false);
        }

        itemIsOnCount_++;
    }

    /// <summary>
    /// Adds a placeholder row with no Friend or FBFriend, so TouchRequestButton never adds an id
    /// for it, though it still counts toward select-all.
    /// </summary>
    public void AddTestItem()
    {
        Transform contentItem = Instantiate(contentItem_).transform;
        contentItem.SetParent(dddContentParent_);
        contentItem.localScale = Vector3.one;
        contentItem.localPosition = Vector3.zero;

        HeartsRequestItem item = contentItem.GetComponent<HeartsRequestItem>();
        item.ToggleIsOn = ItemToggleButtonIsOn;
        item.Nickname = "Test";
        Singleton<ServerManager>.instance.StartFetchTexture(item.Thumbnail, "https://graph.facebook.com/1000000000000000/picture", true);

        itemList_.Add(item);

        itemIsOnCount_++;
    }

    /// <summary>
    /// Each text reference is optional; missing ones are skipped, and the strings come from
    /// DataManager keys.
    /// </summary>
    void SetText()
    {
        if (adviceText_ != null)
        {
            adviceText_.text = Singleton<DataManager>.instance.GetVaule("heart_label2");
        }

        if (faceBookText_ != null)
        {
            faceBookText_.text = Singleton<DataManager>.instance.GetVaule("facebook_interlocked");
        }

        if (requestText_ != null)
        {
            requestText_.text = Singleton<DataManager>.instance.GetVaule("heart_btn2");
        }

        if (selectAllText_ != null)
        {
            selectAllText_.text = Singleton<DataManager>.instance.GetVaule("heart_btn1");
        }
    }

    /// <summary>
    /// Tab 0 shows the Facebook list and hides the server list. If no controller is assigned, it is
    /// looked up on this object first.
    /// </summary>
    public void TouchTabButton01()
    {
        if (tabButtonController_ == null)
        {
            tabButtonController_ = GetComponent<TabButtonController>();
        }

        tabButtonController_.SelectTabButton(0);

        // Outline materials of the tab's LocalizeText children are reset each time the tab is
        // shown.
        LocalizeText[] localizeTexts = fbGameObject_.GetComponentsInChildren<LocalizeText>();
        for (int i = 0; i < localizeTexts.Length; i++)
        {
            localizeTexts[i].ReserOutlineMaterial();
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
        fbGameObject_.SetActive(true);
        dddGameObject_.SetActive(false);
    }

    /// <summary>
    /// Mirrors TouchTabButton01 for tab 1, showing the server friends list and hiding the Facebook
    /// one.
    /// </summary>
    public void TouchTabButton02()
    {
        if (tabButtonController_ == null)
        {
            tabButtonController_ = GetComponent<TabButtonController>();
        }

        tabButtonController_.SelectTabButton(1);

        LocalizeText[] localizeTexts = dddGameObject_.GetComponentsInChildren<LocalizeText>();
        for (int i = 0; i < localizeTexts.Length; i++)
        {
            localizeTexts[i].ReserOutlineMaterial();
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
        fbGameObject_.SetActive(false);
        dddGameObject_.SetActive(true);
    }

    public void TouchRequestButton()
    {
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
        // The batch state is reset so an earlier press cannot leave queued ids or confirmed
        // friends behind.
        requestedCount = 0;
        facebookRequestList.Clear();
        serverRequestList.Clear();

        // Facebook 서버에 요청한 사람들의 Friend 리스트 가져오기
        for (int i = 0; i < itemList_.Count; i++)
        {
            // Only rows that are on and active in the hierarchy count, so selected rows in the
            // hidden tab are left out. Server-friend rows give their friendee's Facebook id and
            // Facebook rows give their own id.
            if (itemList_[i].gameObject.activeInHierarchy && itemList_[i].IsOn)
            {
                // DDD 친구라면
                if (itemList_[i].Friend != null)
                {
                    facebookRequestList.Add(itemList_[i].Friend.friendee.facebookId);
                }
                // FB 친구라면
                else if (itemList_[i].FBFriend != null)
                {
                    facebookRequestList.Add(itemList_[i].FBFriend.id);
                }
            }
        }

        RequestHeartToFacebook();
    }

    void RequestHeartToFacebook()
    {
        // An empty queue sends nothing and RequestHeart is never reached, so a request with
        // nothing selected ends silently.
        if (facebookRequestList == null)
        {
            return;
        }

        if (facebookRequestList.Count == 0)
        {
            return;
        }

        // Takes up to 50 ids from the front of the queue; for example, 120 ids go out as 50, 50
        // and then 20, with each batch sent only after the previous callback succeeds.
        int count = facebookRequestList.Count < 50 ? facebookRequestList.Count : 50;
        List<string> listToRequest = facebookRequestList.GetRange(0, count);

        facebookRequestList.RemoveRange(0, count);

        if (0 < listToRequest.Count)
        {
            FB.AppRequest(Singleton<DataManager>.instance.GetVaule("request_heart"), listToRequest, null, null, 0, string.Empty, string.Empty, FacebookRequestCallback);
        }
    }

    void FacebookRequestCallback(IAppRequestResult result)
    {
        // A cancelled or failed request ends the chain: the remaining ids stay queued and no
        // server request is sent.
        if (result.Cancelled != true && string.IsNullOrEmpty(result.Error))
        {
            // Facebook을 통해서 요청한 친구들을 ServerRequestList에 저장
            List<Server.Friend> agreeFriends_ = Singleton<ServerManager>.instance.GetDDDFriendsList();
            foreach (string resultId in result.To)
            {
                // Only recipients matching a server friend by Facebook id are kept, so plain
                // Facebook friends get only the Facebook request and no server request.
                Server.Friend serverFriend = agreeFriends_.Find(obj => obj.friendee.facebookId.Equals(resultId));
                if (serverFriend != null)
                {
                    serverRequestList.Add(serverFriend);
                }
            }

            // Facebook 요청 리스트가 남아있으면 계속 요청
            if (0 < facebookRequestList.Count)
            {
                RequestHeartToFacebook();
            }
            else
            {
                RequestHeart();
            }
        }
    }

    void RequestHeart()
    {
        requestSuccessCount = 0;
        // requestedCount is set to the number of server calls before any is sent, so the replies
        // bring it to zero only after all have answered.
        requestedCount = serverRequestList.Count;

        if (0 < serverRequestList.Count)
        {
            // The waiting state opened here is closed by EndWaitingServer in whichever reply
            // handler brings the count to zero.
            Singleton<ServerManager>.instance.StartWaitingServer(15);
            for (int i = 0; i < serverRequestList.Count; i++)
            {
                Singleton<ServerManager>.instance.RequestHeart(serverRequestList[i]);
            }
        }
        else
        {
            // When no selected friend matched a server friend, a message popup is shown instead of
            // any server call.
            Singleton<ServerManager>.instance.ShowMessagePopup(Singleton<DataManager>.instance.GetVaule("heart_label1"), string.Empty, null, null);
        }
    }

    /// <summary>
    /// Handles a success reply. On the last reply it closes this popup, ends the wait with the
    /// success message, and adds one askHeart achievement count when that step is incomplete and no
    /// reward is pending.
    /// </summary>
    public void onHeartRequest()
    {
        requestedCount--;
        requestSuccessCount++;

        if (requestedCount == 0)
        {
            Singleton<PopupManager>.instance.CloseLastPopup();
            Singleton<ServerManager>.instance.EndWaitingServer(Singleton<DataManager>.instance.GetVaule("heartrequest_msg"));

            if (!Singleton<AchievementManger>.instance.IsStepComplete(EnumClass.AchievementType.askHeart))
            {
                int step = 0;
                bool isChallenge = false;
                if (!Singleton<AchievementManger>.instance.IsRewardable(EnumClass.AchievementType.askHeart, out step, out isChallenge))
                {
                    Singleton<AchievementManger>.instance.AddCountAndSaveData(EnumClass.AchievementType.askHeart);
                }
            }
        }
    }

    /// <summary>
    /// Handles a failure reply; a MailAlreadyExists error still counts as a success. If an error is
    /// the last reply, the success message is shown when any reply succeeded, and an error title
    /// otherwise. For example, 1 success, 1 MailAlreadyExists and a last other error give
    /// successCount 2 and the success message.
    /// </summary>
    public void errorHeartRequest(object data)
    {
        requestedCount--;
        if (data.ToString() == Error.ErrorCode.MailAlreadyExists.ToString())
        {
            requestSuccessCount++;
        }

        Debug.Log("errorHeartRequest : " + data.ToString());

        if (requestedCount == 0)
        {
            Singleton<PopupManager>.instance.CloseLastPopup();

            if (0 < requestSuccessCount)
            {
                Singleton<ServerManager>.instance.EndWaitingServer(Singleton<DataManager>.instance.GetVaule("heartrequest_msg"));
            }
            else
            {
                Singleton<ServerManager>.instance.EndWaitingServer(Singleton<DataManager>.instance.GetVaule("shop_event_exception_title"));
            }
        }
    }

    /// <summary>
    /// The getter reads the select-all toggle. The setter plays a click only when the value
    /// changes; unless the flag is raised, it resets itemIsOnCount_ to all rows or none and pushes
    /// the value to every row.
    /// </summary>
    public bool ToggleButton
    {
        get 
        {
            return toggleButton_.isOn;
        }
        set
        {
            if (toggleButton_.isOn != value)
            {
                Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
            }

            toggleButton_.isOn = value;
            // NOTE : Toggle 버튼이 Item On/Off에 영향을 받아서 재변경되서는 안되므로 isToggleButtonScriptOn_를 통해 스크립트 On/off를 체크, true일 경우에는 재변경 되지 않게 한다.
            if (itemList_ != null && !isToggleButtonScriptOn_)
            {
                if (value)
                {
                    itemIsOnCount_ = itemList_.Count;
                }
                else
                {
                    itemIsOnCount_ = 0;
                }

                for (int i = 0; i < itemList_.Count; i++)
                {
                    itemList_[i].ToggleButton = value;
                }
            }
            isToggleButtonScriptOn_ = false;
        }
    }

    /// <summary>
    /// Keeps itemIsOnCount_ matched to one row's toggle and flips select-all when the rows become
    /// all on or no longer all on. For example, with 5 rows and 4 on, turning the fifth on makes
    /// the count 5 and sets select-all on. The flag is raised first so this change does not push
    /// back to the rows.
    /// </summary>
    public void ItemToggleButtonIsOn(bool isOn)
    {
        // NOTE : ItemToggleButton isOn값이 true일 경우 아이템 전체 갯수 체크
        if (isOn)
        {
            itemIsOnCount_++;
        }
        // NOTE : ItemToggleButton isOn값이 false일 경우 아이템 전체 갯수 체크
        else
        {
            itemIsOnCount_--;
        }

        if (!toggleButton_.isOn && itemIsOnCount_ == itemList_.Count)
        {
            isToggleButtonScriptOn_ = true;
            toggleButton_.isOn = true;
        }
        else if (toggleButton_.isOn && itemIsOnCount_ != itemList_.Count)
        {
            isToggleButtonScriptOn_ = true;
            toggleButton_.isOn = false;
        }
    }

    public void TouchFacebookButton()
    {
        // When offline or before the server is initialized, the offline alert is shown and no
        // login is tried.
        if (!Singleton<ServerManager>.instance.Initialized() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<PopupManager>.instance.OpenMessage(Singleton<DataManager>.instance.GetVaule("alert_offline"), Singleton<PopupManager>.instance.CloseLastPopup);
            return;
        }

        if (!Singleton<ServerManager>.instance.IsFacebookLoggedIn())
        {
            Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
            // Login starts only when not already logged in; the link prompt is hidden at once, and
            // errorLinkFacebook shows it again.
            Singleton<ServerManager>.instance.FacebookLogin();
            facebookInterlocked_.SetActive(false);
        }
    }

    public void onFriendSyncComplete()
    {
        // Starts the same wait-then-build path that Init uses when already logged in.
        StartCoroutine(CheckFriends());
    }

    IEnumerator CheckFriends()
    {
        // Polls every half second until Server.System.friends.list has entries, then waits another
        // half second before building rows; while the list stays empty, polling continues as long
        // as the coroutine runs.
        while(Server.System.friends.list.Count == 0)
        {
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(AddAllItem());
    }

    public void errorLinkFacebook(object data)
    {
        facebookInterlocked_.SetActive(true);
    }
}
