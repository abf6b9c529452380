/*
 * Builds the end-of-stage result screen and drives it from setup to the player's next move.
 * Initialize must run before Show. It records which hero classes took part, gives each one a panel
 * slot, and captures each hero's level and experience before the rewards. Show then plays the win
 * or lose feedback, fills in the messages, hero faces and score, and saves stage progress. After
 * that, coroutines animate the stars and the experience bars. When the last experience bar
 * finishes, the buttons are enabled and laid out, and the tutorials are checked. Further calls
 * then act on the player's choice: reviving, jumping, retrying, continuing or linking Facebook to
 * load a stage ranking.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Server;

public class GameResultPanel : MonoBehaviour
{
    public enum ResultType
    {
        Win,
        Lose,
    }

    /// <summary>
    /// Set by Initialize and read by nearly every other method, so any call before Initialize has
    /// no stage to work with.
    /// </summary>
    private StageInfoBundle stageInfoBundle;
    [SerializeField] private GameObject winBg;
    [SerializeField] private GameObject winStar;
    [SerializeField] private TextMeshProUGUI resultTitleText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI loseMessageText;
    [SerializeField] private TextMeshProUGUI devilMessageText;
    [SerializeField] private GameObject facebookInterlocked;
    [SerializeField] private GameObject facebookInterlockedButton;
    [SerializeField] private Transform resultRankingParent;
    [SerializeField] private GameObject resultRankingItem;
    [SerializeField] private Image starOn1;
    [SerializeField] private Image starOn2;
    [SerializeField] private Image starOn3;
    /// <summary>
    /// The five hero lists below are indexed by panel slot. Slots are filled in order, counting
    /// only the heroes that were usable.
    /// </summary>
    [SerializeField] private List<Image> heroFaceImageList;
    [SerializeField] private List<Image> heroExpFillImageList;
    [SerializeField] private List<GameObject> heroLevelUpBgList;
    [SerializeField] private List<GameObject> heroLevelUpTextList;
    [SerializeField] private List<Image> heroAcquiredImageList;
    [SerializeField] private List<TextMeshProUGUI> heroLevelTextList;
    /// <summary>
    /// Unlike the slot lists, this list is indexed by hero class, because InitHeroImages reads it
    /// with the class index i.
    /// </summary>
    [SerializeField] private List<Sprite> heroFaceSpriteList;
    [SerializeField] private GameObject nextButton;
    [SerializeField] private GameObject retryButton;
    [SerializeField] private GameObject reviveButton;
    [SerializeField] private GameObject jumpButton;
    [SerializeField] private GameObject adsButton;
    [SerializeField] private GameObject passButton;
    [SerializeField] private Image reviveItemImage;
    [SerializeField] private Image jumpItemImage;
    [SerializeField] private TextMeshProUGUI reviveItemCount;
    [SerializeField] private TextMeshProUGUI jumpItemCount;
    [SerializeField] private Sprite reviveIcon;
    [SerializeField] private Sprite gemIcon;

    /// <summary>
    /// Names already in this list are skipped by onStageInfo, so the same player is not added
    /// twice.
    /// </summary>
    private List<ResultRankingItem> rankingItemList = new List<ResultRankingItem>();
    private ResultType resultType;
    private bool[] heroUsables = new bool[5] { false, false, false, false, false }; // 히어로 사용 여부
    /// <summary>
    /// Indexed by hero class. It maps a class to its panel slot, and a class that was not usable
    /// keeps -1.
    /// </summary>
    private int[] heroIndexHash = new int[5] { -1, -1, -1, -1, -1}; // 실제 히어로의 인덱스 저장
    /// <summary>
    /// This array and heroExpHash are indexed by slot. They hold the level and experience from
    /// before the rewards, which is where BubbleExp starts counting.
    /// </summary>
    private int[] heroLevelHash = new int[5] { 1, 1, 1, 1, 1 }; // 실제 히어로의 초기 레벨 저장
    private double[] heroExpHash = new double[5] { 0, 0, 0, 0, 0 };
    /// <summary>
    /// Counts the usable heroes and is only set in InitHeroImages. RefreshMessages uses it to pick
    /// the special messages for small parties.
    /// </summary>
    private int heroCount = 0;
    /// <summary>
    /// Set when the free revive tutorial is shown. While it is set, TryReviveRetry revives at once
    /// without asking for a cost.
    /// </summary>
    private bool reviveTutorialMode = false;
    private string localizeLevel = string.Empty;
    /// <summary>
    /// Used to colour a gem price when the player holds fewer gems than that price.
    /// </summary>
    private readonly Color fontRed = new Color(239f / 255f, 61f / 255f, 61f / 255f);

    /// <summary>
    /// Registers UpdateDisplay with the UIManager's display refresh callbacks; OnDestroy removes it
    /// so the manager keeps no callback to a destroyed panel.
    /// </summary>
    private void Awake()
    {
        if (UIManager.instance != null)
            UIManager.instance.AddUpdateDisplay(UpdateDisplay);
    }

    private void OnDestroy()
    {
        if (UIManager.instance != null)
            UIManager.instance.RemoveUpdateDisplay(UpdateDisplay);
    }
    /// <summary>
    /// Skips the refresh while the panel is hidden, so button layout only changes while the result
    /// is on screen.
    /// </summary>
    private void UpdateDisplay()
    {
        if (gameObject.activeInHierarchy)
            RefreshButtons();
    }

    /// <summary>
    /// The classes are written by their enum value, so heroUsables[k] is true exactly when the hero
    /// of class k took part.
    /// </summary>
    public void Initialize(StageInfoBundle infoBundle)
    {
        stageInfoBundle = infoBundle;
        heroUsables[(int)Hero.ClassType.Warrior] = stageInfoBundle.warriorInfo.usable;
        heroUsables[(int)Hero.ClassType.Wizard] = stageInfoBundle.wizardInfo.usable;
        heroUsables[(int)Hero.ClassType.Druid] = stageInfoBundle.druidInfo.usable;
        heroUsables[(int)Hero.ClassType.Archer] = stageInfoBundle.archerInfo.usable;
        heroUsables[(int)Hero.ClassType.Thief] = stageInfoBundle.thiefInfo.usable;

        // Read once here, and later used as the prefix of every level label, for example the
        // prefix followed by " 7".
        localizeLevel = DataManager.instance.GetVaule("character_level");

        InitHeroImages();
    }

    /// <summary>
    /// RefreshMessages relies on heroCount from Initialize. SaveStageData runs after the display
    /// work and uses the resultType stored on the next line.
    /// </summary>
    public void Show(ResultType result)
    {
        resultType = result;

        // 무슨 결과든 BGM은 정지한다.
        // 스테이지 진행 중 플레이어 업적/보상 알림 BGM에서 일정 시간 유지시키기 때문에 이곳에서 정지시켜줌
        SoundManager.instance.PauseBGM();

        if (result == ResultType.Lose)
        {
            winBg.SetActive(false);
            winStar.SetActive(false);
            SoundManager.instance.PlaySound(EnumClass.EffectSound.stage_lose, 1f, EnumClass.SoundChannel.System);
        }
        else
        {
            winBg.SetActive(true);
            winStar.SetActive(true);
            SoundManager.instance.PlaySound(EnumClass.EffectSound.stage_win, 1f, EnumClass.SoundChannel.System);
        }
        
        // RefreshScore starts both the star and experience coroutines. The buttons stay as they
        // are until the last experience bar finishes.
        RefreshMessages();
        RefreshHeroImages();
        RefreshScore();

        SaveStageData();

        // The Facebook prompt only shows when the player is not logged in.
        if (ServerManager.instance.IsFacebookLoggedIn())
            facebookInterlocked.SetActive(false);
        else
            facebookInterlocked.SetActive(true);
    }

    // 스테이지 클리어 / 패배 메시지 갱신
    private void RefreshMessages()
    {
        string resultMessage = string.Empty;
        // Numeric suffix added to "gameresult_label" to pick the devil message key.
        int devilMessageForm = 0;

        if (resultType == ResultType.Win)
        {
            resultMessage = DataManager.instance.GetVaule("gameresult_title1").ToString();
            // Random.Range with int bounds excludes the upper bound. A win on stage 1 or 2 with
            // fewer than two heroes gets fixed forms 24 or 25, and any other win gets a form from
            // 3 to 12.
            if (stageInfoBundle.stageNumber == 1 && heroCount < 2)
                devilMessageForm = 24;
            else if (stageInfoBundle.stageNumber == 2 && heroCount < 2)
                devilMessageForm = 25;
            else
                devilMessageForm = UnityEngine.Random.Range(3, 13);


            loseMessageText.gameObject.SetActive(false);
        }
        else if (resultType == ResultType.Lose)
        {
            resultMessage = DataManager.instance.GetVaule("gameresult_title2").ToString();

            // A loss on stage 1 or 2 with fewer than two heroes picks a form from 17 to 20; any
            // other loss picks from 13 to 22.
            if (stageInfoBundle.stageNumber <= 2 && heroCount < 2)
                devilMessageForm = UnityEngine.Random.Range(17, 21);
            else
                devilMessageForm = UnityEngine.Random.Range(13, 23);

            loseMessageText.text = DataManager.instance.GetVaule("gameresult_label2").ToString();
            loseMessageText.gameObject.SetActive(true);
        }

        // The title text is a format string whose {0} placeholder takes the stage number.
        resultTitleText.text = string.Format(resultMessage, stageInfoBundle.stageNumber);
        devilMessageText.text = DataManager.instance.GetVaule("gameresult_label" + devilMessageForm.ToString()).ToString();
    }

    /// <summary>
    /// Hides all six action buttons. RefreshButtons calls this first and then shows only what
    /// applies.
    /// </summary>
    public void HideButtons()
    {
        nextButton.SetActive(false);
        retryButton.SetActive(false);
        reviveButton.SetActive(false);
        jumpButton.SetActive(false);
        adsButton.SetActive(false);
        passButton.SetActive(false);
    }

    /// <summary>
    /// Covers five buttons; the ads button's interactable state is left unchanged. It is set to
    /// false before any scene load or purchase, and to true after the experience animation ends.
    /// </summary>
    public void SetInteractiveButtons(bool enable)
    {
        nextButton.GetComponent<Button>().interactable = enable;
        retryButton.GetComponent<Button>().interactable = enable;
        reviveButton.GetComponent<Button>().interactable = enable;
        jumpButton.GetComponent<Button>().interactable = enable;
        passButton.GetComponent<Button>().interactable = enable;
    }

    /// <summary>
    /// Lays out the buttons from the stored resultType. It runs when the last experience bar
    /// finishes, and again on each UIManager display update while the panel is active.
    /// </summary>
    private void RefreshButtons()
    {
        HideButtons();

        if (resultType == ResultType.Win)
        {
            retryButton.SetActive(true);

            // The next button only appears when stage info exists for stageNumber + 1.
            if (StageInfoList.SP.isExistInfo(stageInfoBundle.stageNumber + 1))
                nextButton.SetActive(true);

            // The review popup opens whenever this runs for a won stage that equals the stage set
            // as NextShowReviewStage.
            if (stageInfoBundle.stageNumber == GameManager.instance.NextShowReviewStage)
            {
                PopupManager.instance.OpenReview();
            }

        }
        else if (resultType == ResultType.Lose)
        {
            retryButton.SetActive(true);
            reviveButton.SetActive(true);

            // Resets the colour first, because only the gem branch below may turn it red.
            reviveItemCount.color = new Color(1f, 1f, 1f);
            // A stored revive item or a fever time item shows the revive icon. The label reads "0"
            // under fever time and "1" otherwise, so no gems are shown.
            if (0 < GameManager.instance.RevivalCount
                || GameManager.instance.IsFeverTimeItem)
            {
                reviveItemImage.sprite = reviveIcon;
                reviveItemCount.gameObject.SetActive(true);
                if (GameManager.instance.IsFeverTimeItem)
                    reviveItemCount.text = "0";
                else
                    reviveItemCount.text = "1";

            }
            else
            {
                // The price comes from the func_revive item on the server, or funcReviveMinGem
                // when that item is missing. It is scaled by the difficulty price value and
                // doubled for each earlier gem revive. For example, price 10, factor 1 and two
                // earlier revives give 10 × 1 × 2² = 40. TryReviveRetry works out the same
                // formula.
                float requireGemCount = GameManager.instance.funcReviveMinGem;
                DataFuncItem item = Server.System.inst.funcItems.Find(obj => obj.dataId == EnumClass.PurchaseFunctionRequest.func_revive.ToString());
                if (item != null)
                {
                    requireGemCount = item.price;
                }

                float difficultFactor = ServerManager.instance.GetPriceValueForDifficulty();	//(요청) 난이도 변경 효과
                requireGemCount *= difficultFactor;

                requireGemCount *= Mathf.Pow(2, PlayManager.SP.cFuncReviveCount);

                reviveItemImage.sprite = gemIcon;
                reviveItemCount.gameObject.SetActive(true);
                // The displayed price is truncated toward zero, so 40.9 shows as 40.
                reviveItemCount.text = ((int)requireGemCount).ToString();
                if (GameManager.instance.GemCount < requireGemCount)
                    reviveItemCount.color = fontRed;
            }
            

            // Stages whose number is below the count of saved stage datas get the pass button.
            // Only the last stage falls through to the ads or jump choices below.
            if (stageInfoBundle.stageNumber < DataBank.stageDatas.Count)
            {
                passButton.SetActive(true);
            }
            else if (GameManager.instance.IsAdsReviveShowed(stageInfoBundle.stageNumber) == false
                && ServerManager.instance.cWatchableAds == EnumClass.AdsWatchable.can)
            {
                // 광고 부활 아이콘 표시
                if (CommonMath.RandomIsUnderProbability(30f))
                    adsButton.SetActive(true);
            }
            else
            {
                // 스테이지 패스 아이콘 표시
                // 스테이지 패스는 일단 클리어를 한 사람만 가능

                int failCount = 0;
                // The count read here is the stage's cFirstClearCount, which SaveStageData
                // increments on every loss. It stays 0 outside General mode, so the jump offer
                // never appears there.
                if (ModeManager.instance.CurrentMode == ModeManager.PlayMode.General)
                    failCount = DataBank.GetSatageData(stageInfoBundle.stageNumber - 1).cFirstClearCount;

                // Needs at least five counted attempts. The chance then depends on the average
                // attempts reported for the stage.
                if (failCount >= 5)
                {
                    float average = ServerManager.instance.GetAverageTryOfCurrentStage();

                    float rate = 0f;
                    // With no average the chance is 10. Below the average it is 0. Between the
                    // average and twice the average it climbs linearly from 50 toward 80, and at
                    // twice the average or more it is 80. For example, average 10 and count 15
                    // give 15 / 20 × 60 + 20 = 65, and that result is then scaled by the
                    // difficulty factor.
                    if (average == 0)
                        rate = 10f;
                    else if (failCount < average)
                        rate = 0f;
                    else if (average <= failCount && failCount < (average * 2f))
                        rate = ((failCount / (average * 2f)) * 60f) + 20f;
                    else
                        rate = 80f;

                    rate *= ServerManager.instance.GetDifficultyFactor();

                    if (CommonMath.RandomIsUnderProbability(rate))
                    {
                        // Same price rule as TryStageJump. The func_stage_pass price (or
                        // funcJumpMinGem) times the difficulty price value times
                        // log2(JumpUsedCount + 2). So the first jump costs the base price and,
                        // after two jumps, twice the base.
                        float jumpGemCount = GameManager.instance.funcJumpMinGem;
                        DataFuncItem item = Server.System.inst.funcItems.Find(obj => obj.dataId == EnumClass.PurchaseFunctionRequest.func_stage_pass.ToString());
                        if (item != null)
                        {
                            jumpGemCount = item.price;
                        }
                        float difficultFactor = ServerManager.instance.GetPriceValueForDifficulty();	//(요청) 난이도 변경 효과
                        jumpGemCount *= difficultFactor;
                        jumpGemCount *= Mathf.Log( (float)GameManager.instance.JumpUsedCount + 2, 2);

                        jumpItemCount.text = ((int)jumpGemCount).ToString();
                        if (GameManager.instance.GemCount < jumpGemCount)
                            jumpItemCount.color = fontRed;
                        else
                            jumpItemCount.color = new Color(1f, 1f, 1f);

                        jumpButton.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// index only moves forward for usable heroes, so the used slots are packed from 0 in class
    /// order. For example, if only classes 1 and 3 are usable, they take slots 0 and 1, and
    /// heroIndexHash becomes [-1, 0, -1, 1, -1].
    /// </summary>
    private void InitHeroImages()
    {
        int index = 0;
        for (int i = 0; i < heroUsables.Length; ++i)
        {
            if (heroUsables[i] == false)
            {
                continue;
            }

            heroCount++;

            // 영웅 얼굴 초기 세팅
            Image faceImage = heroFaceImageList[index];
            // Copies the shared material per face, so the grayscale value set later changes only
            // this hero's image and not every image using that material.
            if (faceImage.material != null)
            {
                faceImage.material = new Material(faceImage.material);
            }
            faceImage.sprite = heroFaceSpriteList[i];

            // 영웅 레벨
            int heroLv = 0;
            double heroExp = 0;

            // In General mode the level and experience come from saved hero data. In DesignTest
            // the level comes from the stage's hero info and experience stays 0. In any other mode
            // the level stays 0.
            if (ModeManager.instance.CurrentMode == ModeManager.PlayMode.General)
            {
                HeroData heroData = DataBank.GetHeroData((Hero.ClassType)i);
                heroLv = heroData.cLevelR;
                heroExp = heroData.cExpR;
            }
            else if (ModeManager.instance.CurrentMode == ModeManager.PlayMode.DesignTest)
            {
                heroLv = stageInfoBundle.GetStageHeroInfoList()[i].level;
            }
            

            heroExpFillImageList[index].transform.parent.gameObject.SetActive(true);
            // The bar shows progress within the current level, for example 30 out of a 120 maximum
            // gives a fill of 0.25.
            heroExpFillImageList[index].fillAmount = (float)(heroExp / ExpCalculator.GetMaxExpForNextLevel(heroLv));
            heroLevelTextList[index].transform.parent.gameObject.SetActive(true);
            heroLevelTextList[index].text = localizeLevel + string.Format(" {0}", heroLv);

            // 영웅 레벨과 경험치 저장.(경험치는 지속적으로 바뀌기 때문에 미리 셋팅해 놓는다)
            heroLevelHash[index] = heroLv;
            // The snapshot is taken before rewards are applied, so BubbleExp animates from the old
            // values to the new ones.
            heroExpHash[index] = heroExp;

            heroIndexHash[i] = index;
            ++index;
        }
    }

    private static int liveHeroCount = 0;
    private static int heroExpUpCount = 0;
    /// <summary>
    /// Heroes in the list returned for true (held as deadList) are drawn fully grayscale, and all
    /// others are drawn with none. Each hero's class must have a slot in heroIndexHash; a class
    /// left at -1 would index the slot lists out of range.
    /// </summary>
    private void RefreshHeroImages()
    {
        List<GameCharacter> deadList = PlayManager.SP.GetLiveHeroList(true);
        List<GameCharacter> liveList = PlayManager.SP.GetLiveHeroList(false);
        List<GameCharacter> allList = new List<GameCharacter>();
        allList.AddRange(deadList);
        allList.AddRange(liveList);

        // 현재 살아있는 영웅 실제 이미지만 그레이스케일아웃
        for (int i = 0; i < allList.Count; ++i)
        {
            GameHero gameHero = allList[i] as GameHero;
            // Assumes every entry is a GameHero whose model is a Hero; the as casts would give
            // null otherwise.
            Hero hero = gameHero.cModel as Hero;
            Hero.ClassType heroClass = hero.cClassType;

            int tempIndex = heroIndexHash[(int)heroClass];

            if (deadList.Contains(allList[i]))
                heroFaceImageList[tempIndex].material.SetFloat("_GrayscaleAmount", 1f);
            else
                heroFaceImageList[tempIndex].material.SetFloat("_GrayscaleAmount", 0f);

            Item item = gameHero.acquiredItem;
            // 아이템 이미지 갱신
            if (item != null)
            {
                heroAcquiredImageList[tempIndex].sprite = item.cProfileSprite;
                heroAcquiredImageList[tempIndex].gameObject.SetActive(true);

                // In General mode, the item type shifted by one picks the new-icon type, and the
                // hero's class gets its new-icon marker switched on.
                if (ModeManager.instance.CurrentMode == ModeManager.PlayMode.General)
                    GameManager.instance.SetNewHero((int)hero.cClassType, (GameManager.EnumHeroNewIconType)((int)item.cItemType + 1), GameManager.EnumNewIcon.newIconOn);
            }
        }
    }

    /// <summary>
    /// Stars are only animated on a win. The experience animation runs for both results, and its
    /// end is what enables the buttons.
    /// </summary>
    private void RefreshScore()
    {
        if (resultType == ResultType.Win)
        {
            scoreText.gameObject.SetActive(true);
            scoreText.text = GameScorePanel.SP.GetScore().ToString();

            // 별점 (별입자 효과, 크리스탈 지급 효과 포함)
            StartBubbleStar();
        }
        else
        {
            scoreText.gameObject.SetActive(false);
        }

        StartBubbleExp();
    }

    private void StartBubbleStar()
    {
        StartCoroutine(BubbleStar());
    }

    /// <summary>
    /// The star count is chosen from the highest threshold reached, checked from star3Value down,
    /// so a score at or above star3Value gives 3 even when the lower checks would also pass.
    /// </summary>
    private IEnumerator BubbleStar()
    {
        yield return new WaitForSeconds(0.3f);

        bool bubbleStarFinished = false;
        int starCount = 0;
        int score = GameScorePanel.SP.GetScore();
        if (stageInfoBundle.star3Value <= score)
            starCount = 3;
        else if (stageInfoBundle.star2Value <= score)
            starCount = 2;
        else if (stageInfoBundle.star1Value <= score)
            starCount = 1;

        // Each pass fills the first star that is not yet full, as long as that star is earned,
        // then plays its effect and waits 0.25 s. The loop ends at the first star that is not full
        // and not earned. For example, a score between star2Value and star3Value fills stars 1 and
        // 2 and then stops at star 3.
        while(!bubbleStarFinished)
        {
            Image targetStar = null;
            if (starOn1.fillAmount < 1f)
            {
                if (1 <= starCount)
                    targetStar = starOn1;
            }
            else if (starOn2.fillAmount < 1f)
            {
                if (2 <= starCount)
                    targetStar = starOn2;
            }
            else if (starOn3.fillAmount < 1f && starCount == 3)
                targetStar = starOn3;

            if (targetStar != null)
            {
                targetStar.fillAmount = 1;
                ParticleManager.instance.ShowParticle(targetStar.transform.parent.FindChild("Particle"), Particle.ParticleType.ef_stage_star_get, 0, 0);
                SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_star, 1f, EnumClass.SoundChannel.System);
                yield return new WaitForSeconds(0.25f);
            }
            else
                bubbleStarFinished = true;

            yield return null;
        }

        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// The static counters are reset here. Each hero's coroutine adds one when it ends, and the one
    /// that brings the count to the total runs the final steps. With no heroes no coroutine ends,
    /// so only UpdateDisplay will lay out the buttons.
    /// </summary>
    private void StartBubbleExp()
    {
        List<GameCharacter> deadList = PlayManager.SP.GetLiveHeroList(true);
        List<GameCharacter> liveList = PlayManager.SP.GetLiveHeroList(false);
        List<GameCharacter> allList = new List<GameCharacter>();
        allList.AddRange(deadList);
        allList.AddRange(liveList);

        liveHeroCount = allList.Count;
        heroExpUpCount = 0;

        for (int i = 0; i < allList.Count; ++i)
        {
            Hero hero = allList[i].cModel as Hero;
            StartCoroutine(BubbleExp(hero));
        }
    }

    /// <summary>
    /// cGainExp is fed into the bar a frame at a time, at half of the current level's maximum per
    /// second. The bar fills a full level in about two seconds, whatever that level's size.
    /// </summary>
    private IEnumerator BubbleExp(Hero hero)
    {
        int index = heroIndexHash[(int)hero.cClassType];
        int level = heroLevelHash[index];
        double currentExp = heroExpHash[index];
        double remainExp = hero.cGainExp;
        double maxExp = ExpCalculator.GetMaxExpForNextLevel(level);
        float speed = 0.5f;
        // Multiplied by currentExp to get the bar fill, and worked out again after each level up.
        double expRatio = 1f / maxExp;
        Image gaugeImage = heroExpFillImageList[index];

        SoundManager.instance.PlaySound(EnumClass.EffectSound.stage_gotExp, 1f, EnumClass.SoundChannel.System);

        // With zero gained experience the loop is skipped and the coroutine counts itself done at
        // once. The last step may overshoot remainExp slightly, which adds a little extra to the
        // bar.
        while (0 < remainExp)
        {
            double expValue = Time.deltaTime * speed * maxExp;
            remainExp -= expValue;
            currentExp += expValue;

            // At most one level up is handled per frame; the leftover experience carries over into
            // the next level's bar. For example, a max of 100 with 103 accumulated leaves 3 on the
            // new level.
            if (maxExp <= currentExp)
            {
                ++level;
                currentExp -= maxExp;

                maxExp = ExpCalculator.GetMaxExpForNextLevel(level);
                expRatio = 1f / maxExp;

                heroLevelUpTextList[index].gameObject.SetActive(true);
                heroLevelUpBgList[index].gameObject.SetActive(true);
                heroLevelTextList[index].text = localizeLevel + string.Format(" {0}", level);

                ParticleManager.instance.ShowParticle(heroFaceImageList[index].transform.FindChild("Particle"), Particle.ParticleType.ef_levelup, 0, 0);
                SoundManager.instance.PlaySound(EnumClass.EffectSound.stage_lvUp, 1f, EnumClass.SoundChannel.System);
            }

            gaugeImage.fillAmount = (float)(expRatio * currentExp);

            yield return null;
        }

        heroExpUpCount++;

        // Only the coroutine that finishes last does this, after a 0.2 s pause. It turns the
        // buttons on, lays them out, and then checks for tutorials.
        if (liveHeroCount == heroExpUpCount)
        {
            yield return new WaitForSeconds(0.2f);

            SetInteractiveButtons(true);
            RefreshButtons();

            CheckTutorial();
        }
    }

    /// <summary>
    /// Only runs after a loss. The StageFail tutorial comes first. The trial revive tutorial is
    /// only considered once that one has played, and only for users the trial is visible to.
    /// </summary>
    private void CheckTutorial()
    {
        if (resultType == ResultType.Lose)
        {
            if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.StageFail))
            {
                TutorialManager.ShowTutorial(TutorialManager.TutorialKind.StageFail, 0, heroExpFillImageList[0].transform.FindChild("TutPos").position);
            }
            else if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TrialRevive) && DataBank.IsTrialVisibleUser())
            {
                // 승리하지 않았고 한 명을 부활시키면 잡을 수 있는지 확인한다.
                List<GameCharacter> heroList = PlayManager.SP.GetLiveHeroList(true);
                // monsterHp starts from the remaining total shown in the monster panels and then
                // adds the max HP of each monster in the list from GetAllLiveMonsterList(false).
                List<GameCharacter> monsterList = PlayManager.SP.GetAllLiveMonsterList(false);
                float heroHp = 0f;
                float monsterHp = MonsterStatePanelGroup.SP.GetRemainMonstersTotalHp();
                // Sums max HP over all but the last entry in the list from GetLiveHeroList(true).
                // For example, entries of 300, 200 and 150 give 500. With one entry or none the
                // sum stays 0.
                for (int i = 0; i < heroList.Count - 1; ++i)       //1명은 부활을 못 시키니까 -1
                {
                    heroHp += heroList[i].cHpGauge.cMaxHP;
                }
                for (int i = 0; i < monsterList.Count; ++i)
                {
                    monsterHp += monsterList[i].cHpGauge.cMaxHP;
                }

                // The tutorial is shown when that hero sum is at least the monster total. The
                // revive button then shows only the revive icon with no count, and the next revive
                // is free through reviveTutorialMode.
                if (monsterHp <= heroHp)
                {
                    // 부활하면 잡을 수 있으니까 부활 아이템을 튜토리얼에서 알려준다.
                    TutorialManager.ShowTutorial(TutorialManager.TutorialKind.TrialRevive, 0, reviveButton.transform.FindChild("TutPos").position);
                    reviveTutorialMode = true;

                    reviveItemImage.sprite = reviveIcon;
                    reviveItemCount.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Progress is only saved in General mode. The stage data is found at stageNumber - 1, so stage
    /// numbers count from 1.
    /// </summary>
    private void SaveStageData()
    {
        if (ModeManager.instance.CurrentMode == ModeManager.PlayMode.General)
        {
            StageData clearedStage = DataBank.GetSatageData(stageInfoBundle.stageNumber - 1);

            bool existNextStage = StageInfoList.SP.isExistInfo(stageInfoBundle.stageNumber + 1);
            if (resultType == ResultType.Win)
            {
                // The first win on a stage marks it cleared and adds one to cFirstClearCount. It
                // also reserves the profile move when a following stage exists. Each win raises
                // cTotalClearCount and keeps the higher of the old and new best scores.
                if (clearedStage.cCleared == false)
                {
                    clearedStage.cCleared = true;
                    clearedStage.cFirstClearCount++;

                    if(existNextStage == true)
                        GameManager.instance.ReservedMovingProfile = true;
                }

                clearedStage.cTotalClearCount++;

                if (GameScorePanel.SP.GetScore() > clearedStage.cBestScore)
                    clearedStage.cBestScore = GameScorePanel.SP.GetScore();

                if (existNextStage == true)
                {
                    StageData nextStage = DataBank.GetSatageData(stageInfoBundle.stageNumber);
                    CharacterManager.PrepareCharacterForLastStage();
                }
            }
            else if (resultType == ResultType.Lose)
            {
                // Every loss adds one to the same counter, so it keeps counting attempts;
                // RefreshButtons reads it for the jump offer.
                clearedStage.cFirstClearCount++;
            }

            // Writes the stage datas after each change in General mode.
            DataBank.SaveStageDatas();
        }
    }

    /// <summary>
    /// Three ways to pay for a revive are tried in order: a fever time item (free, after a
    /// confirm), a stored revive item (used through the server), and gems.
    /// </summary>
    public void TryReviveRetry()
    {
        // The tutorial revive skips any confirm. It disables the buttons, starts the revive with a
        // 0.5 argument, hides the tutorial and clears the flag so only one revive is free.
        if (reviveTutorialMode)
        {
            SetInteractiveButtons(false);
            PlayManager.SP.StartReviveRetry(0.5f);
            GameTutorial.SP.HideTutorial();
            reviveTutorialMode = false;
        }
        else
        {
            //피버타임으로 부활하는지 물어보기
            if (GameManager.instance.IsFeverTimeItem == true)
            {
                Action YesEvent = () =>
                {
                    SetInteractiveButtons(false);
                    PopupManager.instance.CloseLastPopup();
                    PlayManager.SP.StartReviveRetry(0.5f);
                };

                Action NoEvent = () =>
                {
                    PopupManager.instance.CloseLastPopup();
                };

                string messageText = DataManager.instance.GetVaule("shop_buy_msg_0012");
                //부활하시겠습니까?
                string check = DataManager.instance.GetVaule("addtime_msg_01_btn"); //"Yes"로 표시.

                PopupManager.instance.OpenFunctionConfirm(YesEvent, NoEvent, messageText, check, 0, EnumClass.ConfirmButtonType.reivive);
            }
            // 부활 아이템을 사용하여 루틴 추적 시작
            else if (1 <= GameManager.instance.RevivalCount)
            {
                Action YesEvent = () =>
                {
                    SetInteractiveButtons(false);

                    ServerManager.instance.UseItem(ItemType.Revive);

                    PopupManager.instance.CloseLastPopup();
                };

                Action NoEvent = () =>
                {
                    PopupManager.instance.CloseLastPopup();
                };

                string messageText = string.Format(DataManager.instance.GetVaule("revive_msg_01"), DataManager.instance.GetVaule("name_shop_item_0004"));
                string check = DataManager.instance.GetVaule("addtime_msg_01_btn");

                PopupManager.instance.OpenFunctionConfirm(YesEvent, NoEvent, messageText, check, 1, EnumClass.ConfirmButtonType.reivive);
            }
            else
            {
                // Same price formula as the one shown by RefreshButtons, with the doubling per
                // earlier revive.
                float requireGemCount = GameManager.instance.funcReviveMinGem;
                DataFuncItem item = Server.System.inst.funcItems.Find(obj => obj.dataId == EnumClass.PurchaseFunctionRequest.func_revive.ToString());
                if (item != null)
                {
                    requireGemCount = item.price;
                }

                float difficultFactor = ServerManager.instance.GetPriceValueForDifficulty();	//(요청) 난이도 변경 효과
                requireGemCount *= difficultFactor;

                requireGemCount *= Mathf.Pow(2, PlayManager.SP.cFuncReviveCount);


                // The purchase is only offered when the truncated price is below the gem count.
                // Otherwise the gem lack popup shows the shortfall, price minus gems held.
                if ((int)requireGemCount < GameManager.instance.GemCount)
                {
                    Action YesEvent = () =>
                    {
                        SetInteractiveButtons(false);
                        PopupManager.instance.CloseLastPopup();
                        ServerManager.instance.PurchaseFunction(EnumClass.PurchaseFunctionRequest.func_revive, 1, (int)requireGemCount);
                    };

                    Action NoEvent = () =>
                    {
                        PopupManager.instance.CloseLastPopup();
                    };

                    string messageText = string.Format(DataManager.instance.GetVaule("revive_msg_02"), ((int)requireGemCount));
                    string check = DataManager.instance.GetVaule("addtime_msg_01_btn");

                    PopupManager.instance.OpenFunctionConfirm(YesEvent, NoEvent, messageText, check, (int)requireGemCount, EnumClass.ConfirmButtonType.gem);
                }
                else
                {
                    PopupManager.instance.OpenGemLack((int)requireGemCount - GameManager.instance.GemCount, DataManager.instance.GetVaule("revive_msg_03"));
                }
            }
        }
    }

    /// <summary>
    /// Works out the jump price with the logarithmic growth shown in RefreshButtons. The player
    /// then either confirms a gem purchase of func_stage_pass or gets the gem lack popup with the
    /// shortfall.
    /// </summary>
    public void TryStageJump()
    {
        float requireGemCount = GameManager.instance.funcJumpMinGem;
		DataFuncItem item = Server.System.inst.funcItems.Find(obj => obj.dataId == EnumClass.PurchaseFunctionRequest.func_stage_pass.ToString());
		if(item != null)
			requireGemCount = item.price;

        float difficultFactor = ServerManager.instance.GetPriceValueForDifficulty();	//(요청) 난이도 변경 효과
        requireGemCount *= difficultFactor;
        requireGemCount *= Mathf.Log( (float)GameManager.instance.JumpUsedCount + 2, 2);


		if ((int)requireGemCount < GameManager.instance.GemCount)
        {
            Action YesEvent = () =>
            {
                SetInteractiveButtons(false);
                PopupManager.instance.CloseLastPopup();
				ServerManager.instance.PurchaseFunction(EnumClass.PurchaseFunctionRequest.func_stage_pass,1,(int)requireGemCount);
            };

            Action NoEvent = () =>
            {
                PopupManager.instance.CloseLastPopup();
            };

			string messageText = string.Format(DataManager.instance.GetVaule("stagejump_msg_001"), (int)requireGemCount );
            string check = DataManager.instance.GetVaule("addtime_msg_01_btn");

			PopupManager.instance.OpenFunctionConfirm(YesEvent, NoEvent, messageText, check, (int)requireGemCount, EnumClass.ConfirmButtonType.gem);
        }
        else
        {
			PopupManager.instance.OpenGemLack((int)requireGemCount - GameManager.instance.GemCount, DataManager.instance.GetVaule("stagejump_msg_002"));
        }
    }

    public void ShowBenefitAdsPopup()
    {
        PopupManager.instance.OpenBenefitADS(EnumClass.BenefitAdsType.revive);
    }

    /// <summary>
    /// Each scene change below first disables the buttons, so the same load cannot be started twice
    /// while the first is in progress.
    /// </summary>
    public void LoadStageScene()
    {
        SetInteractiveButtons(false);
        GameSceneUI.SP.LoadStageScene();
    }

    public void LoadRetryStage()
    {
        SetInteractiveButtons(false);
        GameSceneUI.SP.LoadGameSceneForRetry();
    }

    public void LoadNextStage()
    {
        SetInteractiveButtons(false);
        GameSceneUI.SP.LoadGameSceneForClear();
    }

    /// <summary>
    /// SetParent keeps the world position by default, so the local scale and position are reset
    /// afterwards to place the item under the ranking parent.
    /// </summary>
    private void AddRankingItem(string text)
    {
        Transform itemObj = Instantiate(resultRankingItem).transform;
        itemObj.SetParent(resultRankingParent);
        itemObj.localScale = Vector3.one;
        itemObj.localPosition = Vector3.zero;

        ResultRankingItem rankingItem = itemObj.GetComponent<ResultRankingItem>();
        rankingItem.Name = text;
        rankingItemList.Add(rankingItem);
    }

    /// <summary>
    /// Same set-up as the text overload. The item then takes its fields from a server score, and
    /// onStageInfo later compares its Name to skip duplicates.
    /// </summary>
    private void AddRankingItem(Server.Score score)
    {
        Transform itemObj = Instantiate(resultRankingItem).transform;
        itemObj.SetParent(resultRankingParent);
        itemObj.localScale = Vector3.one;
        itemObj.localPosition = Vector3.zero;

        ResultRankingItem rankingItem = itemObj.GetComponent<ResultRankingItem>();
        rankingItem.SetScoreInfo(score);
        rankingItemList.Add(rankingItem);
    }

    private void ClearRankingItems()
    {
    }

    #region SERVER
    /// <summary>
    /// An uninitialized server or no network shows the offline alert and stops. Otherwise a login
    /// starts when needed, and the button hides until errorLinkFacebook shows it again.
    /// </summary>
    public void TouchFacebookButton()
    {
        if (ServerManager.instance.Initialized() == false || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Action YesEvent = () =>
            {
                PopupManager.instance.CloseLastPopup();
            };

            PopupManager.instance.OpenMessage(DataManager.instance.GetVaule("alert_offline"), YesEvent);

            return;
        }

        if (ServerManager.instance.IsFacebookLoggedIn() == false)
        {
            ServerManager.instance.FacebookLogin();
            facebookInterlockedButton.SetActive(false);
        }
    }

    public void onLinkFacebook()
    {
        StartCoroutine(LinkCheck());
    }

    /// <summary>
    /// Waits a frame, then until data syncing ends, then starts the server wait with a 15 argument
    /// and pauses 2 s. Only then does it hide the Facebook prompt and request the ranking.
    /// </summary>
    IEnumerator LinkCheck()
    {
        yield return null;
        while(ServerManager.instance.SyncingDatas)
            yield return null;
        ServerManager.instance.StartWaitingServer(15);
        yield return new WaitForSeconds(2.0f);
        facebookInterlocked.SetActive(false);

        GetStageInfo();
    }

    public void errorLinkFacebook(object data)
    {
        facebookInterlockedButton.SetActive(true);
    }

    /// <summary>
    /// Success and error callbacks for stage completion and failure all go to GetStageInfo, so the
    /// ranking loads either way.
    /// </summary>
    public void onStageComplete()
    {
        GetStageInfo();
    }

    public void errorStageComplete(object data)
    {
        GetStageInfo();
    }

    public void onStageFail()
    {
        GetStageInfo();
    }

    public void errorStageFail(object data)
    {
        GetStageInfo();
    }


    /// <summary>
    /// Rankings are only requested for Facebook users.
    /// </summary>
    void GetStageInfo()
    {
        if (ServerManager.instance.IsFacebookLoggedIn())
            ServerManager.instance.GetStageInfo(stageInfoBundle.stageNumber);
    }

    /// <summary>
    /// The server wait is ended before the null check, so it is ended even when the response has no
    /// scores.
    /// </summary>
    public void onStageInfo(Server.Response.StageInfo info)
    {
        ServerManager.instance.EndWaitingServer();

        List<Server.Score> scoreDatas = info.scores;
        if (scoreDatas == null)
            return;

        for (int i = 0; i < scoreDatas.Count; ++i)
        {
            Server.Score score = scoreDatas[i];

            // Adds a ranking item only for players with a positive best score whose name is not
            // already listed.
            if (rankingItemList.Find(obj => obj.Name == score.player.name) == null
                && 0 < score.scoreMax)
                AddRankingItem(scoreDatas[i]);
        }
    }
    #endregion
}
