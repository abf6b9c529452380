/*
 * Shows the score as a number that counts up toward the real score, fills a gauge, and lights up
 * to three stars at threshold scores. Game code sets or adds to currentScore. RefreshScore starts
 * one second after Start and loops for the object's lifetime, moving textScore toward currentScore
 * each frame and updating the text, gauge and stars. Initialize resets the display and places the
 * unlit stars along the gauge at each threshold's share of the maximum score.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class GameScorePanel : MonoBehaviour {

    // Singleton
    public static GameScorePanel SP = null;
    void Awake() { SP = this; }

    public GameObject starOff1, starOff2, starOff3, starOn1, starOn2, starOn3;
    public Image scoreGage;
    public TextMeshProUGUI scoreCount;
    private int currentScore = 0;
    private int textScore = 0;
    /// <summary>
    /// This is the base count-up rate in points per second; RefreshScore scales it by the remaining
    /// gap.
    /// </summary>
    private float scoreUpSpeed = 1000f;

    private int firstScore = 0, secondScore = 0, thirdScore = 0, MaxScore = 0;
    /// <summary>
    /// Highest star reached by the shown score, from 0 to 3. Initialize does not reset it.
    /// </summary>
    public int startCount = 0;


    void Start()
    {
        StartCoroutine(DelayStartUpdateScore());
    }
    
    IEnumerator DelayStartUpdateScore()
    {
        yield return new WaitForSeconds(1.0f);

        StartUpdateScore();
    }
    
    public void Initialize(StageInfoBundle infoBundle)
    {
        starOn1.SetActive(false);
        starOn2.SetActive(false);
        starOn3.SetActive(false);
        currentScore = 0;
        textScore = 0;
        scoreGage.fillAmount = 0;
        // MaxScore is set first, so the threshold setters that follow place the stars against the
        // new maximum.
        SetMaxScore(infoBundle.CalculateMaxScore());
        SetFirstScore(infoBundle.star1Value);
        SetSecondScore(infoBundle.star2Value);
        SetThirdScore(infoBundle.star3Value);
    }

	// Update is called once per frame
	void Update () {
        
    }

    public void StartUpdateScore()
    {
        StartCoroutine(RefreshScore());
    }

    public void SetMaxScore(int score)
    {
        MaxScore = score;
        RefreshStarPosition();
    }
    public void SetFirstScore(int score)
    {
        firstScore = score;
        RefreshStarPosition();
    }
    public void SetSecondScore(int score)
    {
        secondScore = score;
        RefreshStarPosition();
    }
    public void SetThirdScore(int score)
    {
        thirdScore = score;
        RefreshStarPosition();
    }
    public void RefreshStarPosition()
    {
        // Each unlit star sits at the gauge's x plus its threshold's share of the gauge width.
        // With x 0, width 400, MaxScore 10000 and firstScore 3000, star one lands at 120.
        float x = scoreGage.rectTransform.localPosition.x;
        float W = scoreGage.rectTransform.sizeDelta.x;
        RectTransform r = starOff1.transform as RectTransform;
        r.anchoredPosition = new Vector2(x + W * firstScore / MaxScore, r.anchoredPosition.y);
        r = starOff2.transform as RectTransform;
        r.anchoredPosition = new Vector2(x + W * secondScore / MaxScore, r.anchoredPosition.y);
        r = starOff3.transform as RectTransform;
        r.anchoredPosition = new Vector2(x + W * thirdScore / MaxScore, r.anchoredPosition.y);
    }

	IEnumerator RefreshScore()
	{
		while (true)
		{
			yield return null;

			while (textScore < currentScore)
			{
				int remain = currentScore - textScore;
				// Above a 500-point gap, each frame adds about three times the gap per second, so
				// a 3000 gap at 60 fps adds about 150. At or below 500 it adds about 1000 per
				// second, around 16 per frame. The int cast truncates each step.
				if (500 < remain)
				{
					textScore += (int)(Time.deltaTime * scoreUpSpeed * (remain * 0.003));
				}
				else
				{
					textScore += (int)(Time.deltaTime * scoreUpSpeed);
				}

				// Clamps overshoot so the shown score never passes the real score.
				if (currentScore < textScore) textScore = currentScore;

				if (textScore < 1000)
				{
					scoreCount.text = $"{textScore}";
				}
				else if (textScore < 1000000)
				{
					// A score of 12345 splits into 12 and 345 and shows as 12,345. A score of
					// 1234567 or more splits in three and shows as 1,234,567.
					int first = (int)(textScore * 0.001f);
					int second = textScore - first * 1000;
					scoreCount.text = $"{first},{second:000}";
				}
				else
				{
					scoreCount.text = $"{textScore / 1000000},{textScore / 1000 % 1000:000},{textScore % 1000:000}";
				}

				// The gauge is only written while the shown score is below a nonzero MaxScore.
				if(MaxScore != 0 && textScore < MaxScore)
				{
					scoreGage.fillAmount = (float)textScore / (float)MaxScore;
				}
				// The checks are nested, so a star lights only once the lower ones have, and
				// startCount ends at the highest threshold reached.
				if(firstScore <= textScore)
				{
					starOn1.SetActive(true);
					startCount = 1;
					if(secondScore <= textScore)
					{
						starOn2.SetActive(true);
						startCount = 2;
						if (thirdScore <= textScore)
						{
							starOn3.SetActive(true);
							startCount = 3;
						}
					}
				}

				yield return null;
			}
		}
	}

	public void SetScore(int score)
	{
		currentScore = score;
	}

	public int GetScore()
	{
		return currentScore;
	}

	public string GetScoreText()
	{
		return scoreCount.text;

	}

	public void AddScore(int score)
	{
		currentScore += score;
	}

    /// <summary>
    /// Returns true once the count-up has reached currentScore; ShowResultWindow waits on this.
    /// </summary>
    public bool IsScoreStable()
    {
        if (currentScore == textScore)
        {
            return true;
        }

        return false;
    }
}
