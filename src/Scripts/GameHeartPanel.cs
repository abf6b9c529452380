/*
 * Shows the player's heart count as a row of fillable heart images with half-heart steps, plus a
 * flying heart that animates away when a heart is spent. UpdateDisplay is registered with
 * UIManager in Start and removed in OnDestroy, so it reruns on each UI refresh and reads
 * HeartCount from GameManager. CheckHeartLack, when hearts run short, opens either a trial
 * tutorial or an ad offer after a short delay. ConsumeHeart runs a coroutine that drains the gauge
 * over half a second while moving the flying heart to the point set through FlyingHeartArival,
 * then fades it out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameHeartPanel : MonoBehaviour 
{
    // Instance
    public static GameHeartPanel SP = null;

    // Connections
    [SerializeField] protected Image[] heartImageArray_;
    [SerializeField] protected GameObject heartPluseButton;
    [SerializeField] protected Image flyingHeart;

    /// <summary>
    /// Arrival point for the flying heart; ReduceHeart replaces its z with the start z.
    /// </summary>
    Vector3 flyingHeartArival;
    public Vector3 FlyingHeartArival
    {
        set { flyingHeartArival = value; }
    }
    
    //======================================================================//
    //                            Unity Lifecycle                           //
    //======================================================================//
    void Awake()
    {
        SP = this;
    }

    void Start()
    {
        // Registered first, then drawn once so the panel is correct before any refresh arrives.
        Singleton<UIManager>.instance.AddUpdateDisplay(UpdateDisplay);

        UpdateDisplay();
    }
    
    void OnDestroy()
    {
        // Unregisters only if the manager instance still exists.
        if (Singleton<UIManager>.instance != null)
            Singleton<UIManager>.instance.RemoveUpdateDisplay(UpdateDisplay);
    }
    
    //======================================================================//
    //                         Public Functions                         //
    //======================================================================//
    public void CheckHeartLack()
    {
        bool shouldShowAlert = false;
        // Zero or less always alerts; below one alerts only without a fixed-term item, since with
        // that item ReduceHeart spends just half a heart.
        if (Singleton<GameManager>.instance.HeartCount <= 0f)
        { 
            shouldShowAlert = true;
        }
        else
        {
            if (Singleton<GameManager>.instance.HeartCount < 1 &&
                Singleton<GameManager>.instance.IsFixedTermItem == false)
                shouldShowAlert = true;
        }


        if (shouldShowAlert)
        {
			bool needTutorial = false;
            // The tutorial is for trial-visible users who have not seen it, outside another
            // tutorial; otherwise the ad popup opens only when ads can be watched.
            if (GameTutorial.SP.IsTutorialShown() == false &&
                DataBank.IsTrialVisibleUser() == true &&
                TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TrialHeart) == false)
                needTutorial = true;

            if (needTutorial)
            {
                // Invoke calls by name, so these strings must match the method names.
                Invoke("ShowTrialTutorial", 0.1f);
            }
            else
            {
                if (Singleton<ServerManager>.instance.cWatchableAds == EnumClass.AdsWatchable.can)
                    Invoke("ShowAdsPopupForHeart", 0.1f);
            }
        }
    }

    // For trial
    void ShowTrialTutorial()
    {
        TutorialManager.ShowTutorial(TutorialManager.TutorialKind.TrialHeart, 0, transform.FindChild("TutPos").position);
    }
    void ShowAdsPopupForHeart()
    {
        Singleton<PopupManager>.instance.OpenBenefitADS(EnumClass.BenefitAdsType.heart);
    }

    public void UpdateDisplay()
    {
        UpdateHeart();
    }

    void UpdateHeart()
    {
        float currentHeartAmount = Singleton<GameManager>.instance.HeartCount;
        if (0 < currentHeartAmount)
        {
            // (int)(amount - 0.5) is the topmost filled heart: 3 and 2.5 both give index 2, 0.5
            // gives 0.
            flyingHeart.transform.position = heartImageArray_[(int)(currentHeartAmount - 0.5f)].transform.position;
            flyingHeart.fillAmount = 1f;
        }

        // At or above the maximum every image is full; a fixed-term item shows only the right half
        // of the flying heart.
        if (Singleton<GameManager>.instance.HEART_COUNT_MAX <= currentHeartAmount)
        {
            for (int index = 0; index < heartImageArray_.Length; ++index)
            {
                heartImageArray_[index].enabled = true;
                heartImageArray_[index].fillAmount = 1f;
            }

            if (Singleton<GameManager>.instance.IsFixedTermItem)
            {
                flyingHeart.fillOrigin = (int)Image.OriginHorizontal.Right;
                flyingHeart.fillAmount = 0.5f;
            }
        }
        else
        {
            for (int index = 0; index < heartImageArray_.Length; ++index)
                heartImageArray_[index].enabled = false;

            int index2 = 0;
            // 찬 하트가 0.5일 때
            if (((currentHeartAmount * 10f) % 10f) > 0)
            {
                for (index2 = 0; index2 < currentHeartAmount - 1; ++index2)
                {
                    heartImageArray_[index2].enabled = true;
                    heartImageArray_[index2].fillAmount = 1f;
                }

                heartImageArray_[index2].enabled = true;
                heartImageArray_[index2].fillAmount = 0.5f;

                if (Singleton<GameManager>.instance.IsFixedTermItem)
                {
                    flyingHeart.fillOrigin = (int)Image.OriginHorizontal.Left;
                    flyingHeart.fillAmount = 0.5f;
                }
            }
            // 찬 하트가 1일 때
            else
            {
                // Whole amount: 2.0 fills hearts 0 and 1 only.
                for (index2 = 0; index2 < currentHeartAmount; ++index2)
                {
                    heartImageArray_[index2].enabled = true;
                    heartImageArray_[index2].fillAmount = 1f;
                }

                if (Singleton<GameManager>.instance.IsFixedTermItem)
                {
                    flyingHeart.fillOrigin = (int)Image.OriginHorizontal.Right;
                    flyingHeart.fillAmount = 0.5f;
                }
            }
        }

        // Fever time overrides the fixed-term half display with a full flying heart.
        if (Singleton<GameManager>.instance.IsFeverTimeItem)
        {
            flyingHeart.fillAmount = 1f;
        }
    }

    // UI Button will communicate with below
    public void ShowHeartChargingPopup()
    {
        Singleton<PopupManager>.instance.OpenHeartCharging();
    }
    
    public void ConsumeHeart()
    {
        StartCoroutine(ReduceHeart());
    }
    
    IEnumerator ReduceHeart()
    {
        // The plus button is hidden here and not shown again by this coroutine.
        heartPluseButton.SetActive(false);
        
        // Same topmost-heart index as UpdateHeart; below 0.5 hearts it is negative and nothing
        // animates.
        int index = (int)(Singleton<GameManager>.instance.HeartCount - 0.5f);
        if (index < 0) 
            yield break;
        
        // 게이지가 있는 하트를 하나 가져옴
        Image heart = heartImageArray_[index];
        
        // 게이지 감소량
        float consumeAmount = 1f;
        if (Singleton<GameManager>.instance.IsFixedTermItem)
            consumeAmount = 0.5f;
        
        float timeToReduce = 0.5f;
        
        // 남은 감소량
        float consumeRemain = consumeAmount;
        
        Vector3 flyingHeartStart = flyingHeart.transform.position;
        flyingHeartArival = new Vector3(flyingHeartArival.x, flyingHeartArival.y, flyingHeartStart.z);
        // 비행 타임
        float flyingTime = 0f;
        
        while (0 < consumeRemain)
        {
            yield return null;
            
            // Rate is consumeAmount per 0.5 seconds, so the drain always lasts half a second: 1
            // heart at dt 0.02 removes 0.04 per frame over 25 frames.
            float reduce = Time.deltaTime * consumeAmount / timeToReduce;
            
            consumeRemain -= reduce;
            // Overshoot on the last frame is trimmed so the total drained equals consumeAmount.
            if (consumeRemain < 0)
            {
                reduce += consumeRemain;
                consumeRemain = 0f;
            }
            
            // Under fever time the gauges stay untouched while the flying heart still moves.
            if (Singleton<GameManager>.instance.IsFeverTimeItem == false)
            {
                // 하트 게이지 감소
                heart.fillAmount -= reduce;
                // 하트 게이지가 0이 되면
                if (heart.fillAmount <= 0f)
                {
                    // When this image empties with drain still left, draining carries on in the
                    // heart to its left.
                    float leftover = heart.fillAmount;
                    heart.fillAmount = 0f;
                    
                    if (0 < consumeRemain)
                    {
                        heart = heartImageArray_[index - 1];
                        heart.fillAmount += leftover;
                    }
                }
                
            }
            
            // Advances at the drain's rate, so the flight reaches the arrival point as draining
            // ends.
            flyingTime += Time.deltaTime / timeToReduce;
            flyingHeart.transform.position = Vector3.Lerp(flyingHeartStart, flyingHeartArival,
                                                          flyingTime);
        }
        
        // Fades at 2 alpha per second, about half a second from full; the colour is forced to
        // white.
        while (0 < flyingHeart.color.a)
        {
            yield return null;
            
            float alpha = flyingHeart.color.a;
            alpha -= Time.deltaTime * 2f;
            if (alpha < 0)
                alpha = 0f;
            flyingHeart.color = new Color(1f, 1f, 1f, alpha);
        }
    }
}
