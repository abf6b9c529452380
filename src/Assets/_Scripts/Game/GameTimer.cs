/*
 * Runs the stage countdown and the plus button that buys extra time. Update advances a static play
 * clock exposed through cTime and cDeltaTime, and, once StartCount has been called, lowers
 * curCount each frame until it reaches zero; it then greys out the button and mobilizes all
 * monsters, either directly or after the time-out tutorial. SetTimeText redraws the number,
 * switches to the emergency look at ten seconds or less, and may show the trial-time tutorial,
 * which puts the timer in trial mode. TryRefillTime decides how a button press is paid for: trial
 * mode and the fever-time item refill at once, otherwise the game pauses and a popup offers a held
 * item or gems. RefillTime adds twenty seconds and clears the warning state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;

public class GameTimer : MonoBehaviour
{
    /// <summary>
    /// Set to the instance that last ran Awake; other classes reach the timer through it, as
    /// GameTutorial does when it reads cStopped.
    /// </summary>
    public static GameTimer SP = null;

    public TextMeshProUGUI timeText, itemCount;
    public Image bgImage;
    public GameObject button; // 플러스 버튼
    public Transform particle; // 타임 슬롯 룰렛 돌때 나옴

    readonly Color nomalColor = new Color(255f, 255f, 255f);
    readonly Color emergencyColor = CommonMath.HexToColor("E5233E");

    /// <summary>
    /// Seconds since StartCount. Unlike time, it keeps growing while the timer is stopped, and
    /// GetPlayTime truncates it.
    /// </summary>
    float playTime;
    bool flicker;

    [SerializeField] private Sprite bgNomal;
    [SerializeField] private Sprite bgEmergency;

    /// <summary>
    /// Seconds remaining. Update clamps it at zero and RefillTime raises it.
    /// </summary>
    float curCount;
    /// <summary>
    /// Static clock that StartCount resets. It advances only on frames where the timer is not
    /// stopped.
    /// </summary>
    static float time;
    static float deltaTime;
    /// <summary>
    /// countBegin is only ever set by StartCount. countEnd gates the countdown: it is set when the
    /// count hits zero or by StopCount, and cleared by ResumeCount or StartCount.
    /// </summary>
    bool countBegin;
    bool countEnd; // 무한 돌지 않도록 막는다

    bool stopped;
    /// <summary>
    /// Set when the trial-time tutorial is shown, which makes the next TryRefillTime free.
    /// </summary>
    bool isTrialMode;
    /// <summary>
    /// Limits the time-over sound to one play per low-time stretch; RefillTime clears it so the
    /// sound can play again.
    /// </summary>
    bool emergencyPlayed;

    public float cCurrentCount
    {
        get { return curCount; }
    }

    public static float cTime
    {
        get { return time; }
    }

    public static float cDeltaTime
    {
        get { return deltaTime; }
    }

    public bool cCountEnd
    {
        get { return countEnd; }
    }

    public bool cStopped
    {
        get { return stopped; }
        set { stopped = value; }
    }

    void Awake()
    {
        SP = this;

        // 버튼의 회색 재질을 새로 만들지 않으면
        // 이전 스테이지에서 설정한 것이 이후 스테이지에서도 채용된다.
        {
            var img = button.GetComponent<Image>();
            img.material = new Material(img.material);
            // The copy starts fully coloured, and Update raises the value to 1 at time-out.
            img.material.SetFloat("_GrayscaleAmount", 0.0f);
        }
    }

    void Start ()
    {
        bgImage.sprite = bgNomal;

        // Registers with UIManager so the item count refreshes when it changes; OnDestroy
        // unregisters.
        Singleton<UIManager>.instance.AddUpdateDisplay(UpdateDisplay);
        // Invoke looks the method up by its name string, so renaming UpdateDisplay breaks this
        // first refresh.
        Invoke("UpdateDisplay", 0.01f);
    }

    void OnDestroy()
    {
        if (Singleton<UIManager>.instance != null)
        {
            Singleton<UIManager>.instance.RemoveUpdateDisplay(UpdateDisplay);
        }
    }

    void Update ()
    {
		// Zeroed before the stopped check, so readers of cDeltaTime see 0 on any frame where the
		// timer is stopped.
		deltaTime = 0;
		playTime += Time.deltaTime;

        if(stopped) return;

		deltaTime = Time.deltaTime;
        time += deltaTime;

        if(countBegin && !countEnd)
        {
			// Example: curCount 10.2 with a 0.3 s frame becomes 9.9, and (int) makes the display
			// show 9.
			curCount -= Time.deltaTime;

			if(curCount < 0)
				curCount = 0;

			SetTimeText((int)curCount);

			// An exact comparison works here because the clamp above sets the value to exactly 0.
			if(curCount == 0)
            {
                // Setting countEnd keeps this block from running again on later frames.
                countEnd = true;

                // 버튼을 회색으로
                {
                    button.GetComponent<Image>().material.SetFloat("_GrayscaleAmount", 1f);
                    button.GetComponent<Button>().interactable = false;
                    // 튜토리얼 체크 (if not shown, below functions run when tutorial closed)
                    if(!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TimeOut))
                    {
                        // ShowTutorial reports false when it shows nothing, and the monsters are
                        // then mobilized immediately.
                        bool hasTutorial = TutorialManager.ShowTutorial(TutorialManager.TutorialKind.TimeOut, 0, transform.FindChild("TutPos").position);
                        if(!hasTutorial)
                            MonsterStatePanelGroup.SP.MobilizeAllMonsterList();
                    }
                    else
                        MonsterStatePanelGroup.SP.MobilizeAllMonsterList();
                }
            }
        }
    }

    /// <summary>
    /// Receives whole seconds, so the display reads 10 anywhere from 10.0 up to just under 11.
    /// </summary>
    void SetTimeText(int count)
    {
        timeText.text = count.ToString();

        // 시계 색 바꾸고
        if(count <= 10)
        {
            // This branch runs on every frame at ten seconds or less, and the flicker flag set
            // inside FlickerPlusButton keeps only one flicker coroutine running.
            bgImage.sprite = bgEmergency;
            timeText.color = emergencyColor;

            if(!emergencyPlayed)
            {
                emergencyPlayed = true;
                Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.stage_timeover);
            }

            // 플러스 버튼 번쩍이게 하고
            if(!this.flicker) StartCoroutine(FlickerPlusButton());
        }
		else
		{
            bgImage.sprite = bgNomal;
            timeText.color = nomalColor;
		}

        // 튜토리얼 체크
        if(timeText.text == "1" && !TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TrialTime)
            && MonsterStatePanelGroup.SP.ExistMobilizableMonsters() && 3 <= StageInfoSender.SP.GetStageNumber() && DataBank.IsTrialVisibleUser())
        {
            // Fires when the displayed text is "1", the trial tutorial has not been played,
            // mobilizable monsters exist, the stage number is 3 or more and DataBank allows trial
            // for this user.
            bool bRst = TutorialManager.ShowTutorial(TutorialManager.TutorialKind.TrialTime, 0, button.transform.FindChild("TutPos").position);

            if (bRst)
            {
                isTrialMode = true;
                // The displayed item count goes up by one to stand for the free refill, and
                // TryRefillTime takes it back off.
                itemCount.text = (System.Convert.ToInt32(itemCount.text) + 1).ToString();
            }
        }
    }

    /// <summary>
    /// Sets the remaining seconds and redraws at once, without waiting for the next countdown
    /// frame.
    /// </summary>
    public void SetTime(int count)
    {
        curCount = count;
        SetTimeText(count);
    }

    /// <summary>
    /// Resets both clocks, so cTime and GetPlayTime count from this call.
    /// </summary>
    public void StartCount()
    {
        countBegin = true;
        countEnd = false;
		playTime = 0;
        time = 0;
    }

    public void StopCount()
    {
        // Only halts the countdown; it leaves stopped alone, so time and playTime keep advancing.
        countEnd = true;
    }

    public void ResumeCount()
    {
        countEnd = false;
    }

    // z버튼을 눌러서 타임을 보충하려는 시도
    public void TryRefillTime()
    {
        // 시간이 남아 있을 때만 작동한다
        if (curCount == 0.0f) return;

        // A trial refill adds time, closes the trial tutorial, resumes play and undoes the +1
        // shown on the item count.
        if (isTrialMode)
        {
            RefillTime();

            isTrialMode = false;
            GameTutorial.SP.HideTutorial();
            GameTutorial.SP.ResumeTime();

            itemCount.text = (System.Convert.ToInt32(itemCount.text) - 1).ToString();
        }
        else
        {
            // While the fever-time item is active, time is added without pausing and without any
            // popup.
            if (Singleton<GameManager>.instance.IsFeverTimeItem == true)
            {
                RefillTime();
                return;
            }

            // 아래로는 일반 모드이다.

            // 게임 진행을 멈춘다
            PlayManager.SP.PauseTime();

            // 서버 이슈가 반환된 순간 서버가 강종된 상태라면, 
            // 팝업을 띄우기 전에 nodecool에서 강종 처리하는 과정에서
            // TryRefillTime() 함수가 호출될 수 있다,
            if (!Singleton<ServerManager>.instance.Initialized()
                || Application.internetReachability == NetworkReachability.NotReachable)
            {
                // When offline or the server is not initialized, a message is shown instead, and
                // closing it resumes play.
                Singleton<PopupManager>.instance.OpenMessage(Singleton<DataManager>.instance.GetVaule("alert_offline"), delegate
                {
                    Singleton<PopupManager>.instance.CloseLastPopup();
                    PlayManager.SP.ResumeTime();
                });

                return;
            }

            // 회복제를 갖고 있는 경우
            if (1 <= Singleton<GameManager>.instance.TimerCount)
            {
                // Confirming only asks the server to use a time item and closes the popup; it
                // neither adds time nor resumes play here.
                System.Action callBack = delegate
                {
                    Singleton<ServerManager>.instance.UseItem(Server.ItemType.Time);
                    Singleton<PopupManager>.instance.CloseLastPopup();
                };

                // Cancelling closes the popup and resumes the game that was paused above.
                System.Action closeCallBack = delegate
                {
                    Singleton<PopupManager>.instance.CloseLastPopup();
                    PlayManager.SP.ResumeTime();
                };

                string messageText = string.Format(Singleton<DataManager>.instance.GetVaule ("addtime_msg_01"), Singleton<DataManager>.instance.GetVaule ("name_shop_item_0003"));
                string buttonText = Singleton<DataManager>.instance.GetVaule ("addtime_msg_01_btn");

                Singleton<PopupManager>.instance.OpenFunctionConfirm(callBack, closeCallBack, messageText, buttonText, 1, EnumClass.ConfirmButtonType.time);
            }

            // 회복제가 없는 경우 보석으로 구매
            else
            {
                // Price: the default minimum, replaced by the server's func_time_plus price when
                // one exists, times the difficulty multiplier, times 2 raised to
                // PlayManager.SP.cFuncTimeCount. Example: price 10, multiplier 1.5, count 2 gives
                // 10 × 1.5 × 4 = 60 gems.
                float requireGemCount = Singleton<GameManager>.instance.funcTimeMinGem;
                Server.DataFuncItem dataFuncItem = Server.System.inst.funcItems.Find(x => x.dataId == EnumClass.PurchaseFunctionRequest.func_time_plus.ToString());
                if (dataFuncItem != null) requireGemCount = dataFuncItem.price;
                float multiply = Singleton<ServerManager>.instance.GetPriceValueForDifficulty ();
                requireGemCount *= multiply;
                requireGemCount *= Mathf.Pow(2.0f, PlayManager.SP.cFuncTimeCount);

                System.Action callBack = delegate
                {
                    // The gem check uses the truncated price and the balance at the moment of
                    // confirming. Example: needing 60 with 45 held opens the gem-lack popup for
                    // 15.
                    if ((int)requireGemCount <= Singleton<GameManager>.instance.GemCount)
                    {
                        Singleton<PopupManager>.instance.CloseLastPopup();
                        Singleton<ServerManager>.instance.PurchaseFunction(EnumClass.PurchaseFunctionRequest.func_time_plus, 1, 	(int)requireGemCount);
                    }
                    else
                    {
                        System.Action callBack2 = delegate
                        {
                            // Closes only the gem-lack popup; the game stays paused and the
                            // confirm popup remains underneath.
                            Singleton<PopupManager>.instance.CloseLastPopup();
                        };
                        Singleton<PopupManager>.instance.OpenGemLack((int)requireGemCount - Singleton<GameManager>.instance.GemCount, Singleton<DataManager>.instance.GetVaule ("addtime_msg_05"), callBack2);
                    }
                };

                System.Action closeCallBack = delegate
                {
                    Singleton<PopupManager>.instance.CloseLastPopup();
                    PlayManager.SP.ResumeTime();
                };

                string messageText = string.Format(Singleton<DataManager>.instance.GetVaule ("addtime_msg_02"), (int)requireGemCount);
                string buttonText = Singleton<DataManager>.instance.GetVaule ("addtime_msg_01_btn");

                Singleton<PopupManager>.instance.OpenFunctionConfirm(callBack, closeCallBack, messageText, buttonText, (int)requireGemCount, EnumClass.ConfirmButtonType.gem);
            }
        }
    }

    public void RefillTime()
    {
        // Resumes play if it is stopped, so a refill made while paused also restarts the game.
        if (SP.cStopped) PlayManager.SP.ResumeTime();

        curCount += 20.0f;
        // Shows one more than the truncated count. Example: 3.4 s becomes 23.4 s and shows 24, and
        // the next Update redraws it as 23.
        SetTimeText((int)curCount + 1);

        // Clearing flicker makes the running FlickerPlusButton loop exit at its next check.
        flicker = false;
        emergencyPlayed = false;
        Singleton<ParticleManager>.instance.ShowParticle(this.particle, Particle.ParticleType.ef_use_increasingTime);

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.stage_addTime);
    }

    public int GetPlayTime()
    {
		return (int)playTime;
    }

    public void UpdateDisplay()
    {
        if (Singleton<GameManager>.instance.IsFeverTimeItem == true)
        {
            // While the fever-time item is active, the count shows infinity instead of the held
            // timer count.
            itemCount.text = "∞";
        }
        else
        {
            itemCount.text = Singleton<GameManager>.instance.TimerCount.ToString();
        }
    }

    /// <summary>
    /// Toggles the plus button's alpha and the item count's parent every half second while flicker
    /// is set and time remains. While the timer is stopped, both are made visible and the loop
    /// waits until play resumes.
    /// </summary>
    IEnumerator FlickerPlusButton()
	{
		flicker = true;

		var plusImage = button.GetComponent<Image>();

        yield return new WaitForSeconds(0.5f);

        bool visible = true;

		while(flicker && 0 < curCount)
		{
            if(stopped)
            {
                if(!visible)
                {
                    plusImage.color = new Color(1f, 1f, 1f, 1f);
                    itemCount.transform.parent.gameObject.SetActive(true);
                    visible = true;
                }

                // 일쩐 동안 stop 상태에 머문다
                while(stopped) yield return null;
            }

			yield return new WaitForSeconds(0.5f);

            // Under one second, visible is forced to false so that the branch below shows both
            // objects.
            if(curCount < 1.0f)
            {
                visible = false;
            }

            if(visible)
            {
                plusImage.color = new Color(1f, 1f, 1f, 0f);
                itemCount.transform.parent.gameObject.SetActive(false);
                visible = false;
            }
            else
            {
                plusImage.color = new Color(1f, 1f, 1f, 1f);
                itemCount.transform.parent.gameObject.SetActive(true);
                visible = true;
            }
        }

        // 이제 곧 타임 소진이 되므로
        // 두 객체 모두 visible 상태에 강제로 맞춘다
        plusImage.color = new Color(1f, 1f, 1f, 1f);
        // Whatever state the loop ended in, both objects are left visible.
        itemCount.transform.parent.gameObject.SetActive(true);
	}
}
