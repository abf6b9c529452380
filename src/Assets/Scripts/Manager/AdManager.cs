/*
 * Shows rewarded video ads from three networks, Unity Ads, AdColony and Vungle, and grants a
 * benefit through the server when a view qualifies. ShowAd records the requested benefit, picks at
 * random among the networks reporting an ad ready, pauses background music and starts a coroutine
 * that waits for that network and plays the ad. Each network's finish callback calls
 * ServerManager.PlayAd on a qualifying view and then AdFinished, which resumes music and clears
 * the pending benefit. Initialization runs in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : Singleton<AdManager>
{
    public  enum EnumAdType
    {
        unity,
        adcolony,
        vungle,
        none,
    }
    /// <summary>
    /// Play options passed to Vungle, built in InitAd.
    /// </summary>
    Dictionary<string, object> vungleAdOptions;

    EnumAdType currentAdsType_ = EnumAdType.none;
    public EnumAdType CurrentAdsType
    {
        get { return currentAdsType_; }
        set { currentAdsType_ = value; }
    }

    [SerializeField]
    string adcolonyIOS_AppId = string.Empty;
    [SerializeField]
    string adcolonyIOS_ZoneId = string.Empty;

    [SerializeField]
    string adcolonyAndroid_AppId = string.Empty;
    [SerializeField]
    string adcolonyAndroid_ZoneId = string.Empty;

    /// <summary>
    /// Active AdColony IDs, used for the availability checks and for showing videos.
    /// </summary>
    string adcolonyAppID = string.Empty;
    string adcolonyZoneID = string.Empty;

    [SerializeField]
    string vungleIOS_AppId = string.Empty;
    [SerializeField]
    string vungleAndroid_AppId = string.Empty;


    /// <summary>
    /// Benefit waiting for a qualifying view; it is held from ShowAd until the finish callback
    /// reads it.
    /// </summary>
    EnumClass.BenefitAdsType benefitType = EnumClass.BenefitAdsType.None;

    private void Start()
    {
        InitAd();
    }
    void InitAd()
    {
        Advertisement.Initialize("UNITY_ADS_GAME_ID", true);

        // The Android app and zone IDs are the ones configured here; the iOS fields are not read.
        adcolonyAppID = adcolonyAndroid_AppId;
        adcolonyZoneID = adcolonyAndroid_ZoneId;

        AdColony.Configure("1.0f",
                           adcolonyAppID,
                           adcolonyZoneID);
        AdColony.OnVideoStarted = OnAdcolonyAdStarted;
        AdColony.OnVideoFinished = OnAdcolonyAdFinished;

        Vungle.init(vungleAndroid_AppId, vungleIOS_AppId, string.Empty);
        Vungle.adPlayableEvent += OnVungleAdPlayable;
        Vungle.onAdStartedEvent += OnVungleAdStarted;
        Vungle.onAdFinishedEvent += OnVungleAdFinished;

        // The options dictionary is created only if it does not exist yet.
        if (vungleAdOptions == null)
        {
            vungleAdOptions = new Dictionary<string, object>();

            vungleAdOptions.Add("incentivized", true);
            vungleAdOptions.Add("orientation", true);

        }
    }

    /// <summary>
    /// Returns before pausing music when no network is ready, so there is nothing to resume in that
    /// case.
    /// </summary>
    public void ShowAd(EnumClass.BenefitAdsType type)
    {
        Debug.Log(type);
        benefitType = type;
        if (CheckAdType() == false)
        {
            return;
        }
        SoundManager.instance.PauseBGM();
        if(CurrentAdsType == EnumAdType.unity)
        {
            StartCoroutine( ShowUnityAdsWhenReady());
        }
        else if (CurrentAdsType == EnumAdType.adcolony)
        {
            StartCoroutine(ShowAdColonyWhenReady());
        }
        else if (CurrentAdsType == EnumAdType.vungle)
        {
            StartCoroutine(ShowVungleWhedReady());
        }
    }


    /// <summary>
    /// Builds the list of networks with an ad ready and picks one uniformly; with two ready,
    /// Random.Range(0, 2) returns 0 or 1. When the list is empty it sets CurrentAdsType to none and
    /// returns false.
    /// </summary>
    bool CheckAdType()
    {
        List<EnumAdType> adList = new List<EnumAdType>();
        
        if (Advertisement.IsReady())
        {
            adList.Add(EnumAdType.unity);
        }
        if (AdColony.IsVideoAvailable(adcolonyZoneID))
        {
            adList.Add(EnumAdType.adcolony);
        }
        if (Vungle.isAdvertAvailable())
        {
            adList.Add(EnumAdType.vungle);
        }

        if (adList.Count == 0)
        {
            CurrentAdsType = EnumAdType.none;
            return false;
        }
        int pick = Random.Range(0, adList.Count);
        CurrentAdsType = adList[pick];
        return true;
    }

    /// <summary>
    /// Waits frame by frame with no timeout, then shows the default placement; the result arrives
    /// in UnityAdsResultCallback.
    /// </summary>
    IEnumerator ShowUnityAdsWhenReady()
    {
        while (!Advertisement.IsReady())
            yield return null;

        var opt = new ShowOptions();
        opt.resultCallback = UnityAdsResultCallback;
        Advertisement.Show(null, opt);
    }
    /// <summary>
    /// Only a finished view grants the benefit; failed and skipped views just end the ad.
    /// </summary>
    void UnityAdsResultCallback(ShowResult showResult)
    {
        switch (showResult)
        {
            case ShowResult.Failed:
                {
                    break;
                }
            case ShowResult.Skipped:
                {
                    break;
                }
            case ShowResult.Finished:
                {
                    ServerManager.instance.PlayAd(benefitType);
                    break;
                }
            default:
                break;
        }
        AdFinished();
    }
    /// <summary>
    /// Polls each frame for up to five seconds of Time.time and shows the video only if it became
    /// available.
    /// </summary>
    IEnumerator ShowAdColonyWhenReady()
    {
        float stopTime = Time.time+5;
        while (!AdColony.IsVideoAvailable(adcolonyZoneID)  && Time.time < stopTime)
        {
            yield return null;
        }
        if (AdColony.IsVideoAvailable(adcolonyZoneID))
        {
            AdColony.ShowVideoAd(adcolonyZoneID);
        }
    }
    void OnAdcolonyAdStarted()
    {
    }
    /// <summary>
    /// Grants the benefit only when AdColony reports that the ad was shown.
    /// </summary>
    void OnAdcolonyAdFinished(bool ad_shown)
    {
        if (ad_shown == true)
        {
            ServerManager.instance.PlayAd(benefitType);
        }
        AdFinished();
    }

    #region Vungle
    /// <summary>
    /// Same five-second wait as AdColony, then plays with the incentivized options.
    /// </summary>
    IEnumerator ShowVungleWhedReady()
    {
        float stopTime = Time.time + 5;
        while (!Vungle.isAdvertAvailable() && Time.time < stopTime)
        {
            yield return null;
        }
        if (Vungle.isAdvertAvailable())
        {
            Vungle.playAdWithOptions(vungleAdOptions);
        }
    }
    /// <summary>
    /// Forwards Unity's pause and resume events to the Vungle SDK.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Vungle.onPause();
        }
        else
        {
            Vungle.onResume();
        }
    }
    void OnVungleAdPlayable(bool playable)
    {
    }
    void OnVungleAdStarted()
    {
    }
    /// <summary>
    /// A click-through or a completed view grants the benefit; the else-if means a view that is
    /// both grants it once.
    /// </summary>
    void OnVungleAdFinished(AdFinishedEventArgs args)
    {
        if (args.WasCallToActionClicked)
        {
            ServerManager.instance.PlayAd(benefitType);
        }
        else if (args.IsCompletedView)
        {
            ServerManager.instance.PlayAd(benefitType);
        }
        AdFinished();
    }
    #endregion

    /// <summary>
    /// Shared end step for every network's result path.
    /// </summary>
    void AdFinished()
    {
        SoundManager.instance.ResumeBGM();
        benefitType = EnumClass.BenefitAdsType.None;
    }
}
