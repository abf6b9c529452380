/*
 * Tracks max HP, current HP and shield. InitGage sets them, and SubHP drains shield before HP and
 * lowers a three-step boss threshold. Every change calls Refresh to redraw the fill amounts.
 * Fading runs only after StartUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

// 캐릭터 머리 위의 HP 게이지. HP가 가득하거나 0이면 서서히 사라진다.
// gaugeCount 줄로 나누어 보여주고, HP가 1/3씩 줄 때마다 보스 트리거를 켠다.
public class HPGauge : MonoBehaviour
{
    public Image bgImage;
    public Image hpImage;
    public Image shieldImage;
    public float fadeSpeed = 3f;

    float maxHP;
    float curHP;
    float shield;
    int gaugeCount = 1;
    int bossStep;
    bool bossTriggered;
    bool updating;
    float alpha = 1f;

    public float cMaxHP
    {
        get { return maxHP; }
    }

    public float cCurHP
    {
        get { return curHP; }
    }

    public bool cBossTriggered
    {
        get { return bossTriggered; }
        set { bossTriggered = value; }
    }

    public void InitGage(float max, int count)
    {
        maxHP = max;
        curHP = max;
        gaugeCount = count;
        // 3 is the step for full HP; SubHP lowers it as HP falls past each third.
        bossStep = 3;
        bossTriggered = false;
        EndShieldMode();
    }

    public void ResetForLevelUp(float max)
    {
        maxHP = max;
        curHP = max;
        Refresh();
    }

    public void AddHP(float value)
    {
        curHP = Mathf.Min(maxHP, curHP + value);
        Refresh();
    }

    public void SubHP(float value)
    {
        // Shield absorbs first: with shield 30, a hit of 50 leaves shield 0 and takes 20 HP.
        float absorbed = Mathf.Min(shield, value);
        shield -= absorbed;
        curHP = Mathf.Max(0f, curHP - (value - absorbed));

        // Step is the ceiling of HP in thirds: max 300 and HP 150 give ceil(1.5) = 2. A step below
        // the stored one triggers once, even if several thirds were skipped. Reaching 0 HP sets
        // step 0 without a trigger.
        int step = Mathf.CeilToInt(curHP / maxHP * 3f);
        if (step < bossStep)
        {
            bossTriggered = 0 < curHP;
            bossStep = step;
        }
        Refresh();
    }

    public void StartShieldMode(float value)
    {
        shield = value;
        Refresh();
    }

    public void EndShieldMode()
    {
        shield = 0f;
        Refresh();
    }

    public void StartUpdate()
    {
        updating = true;
    }

    public void SetHpGaugeAlphaMin()
    {
        SetAlpha(0f);
    }

    public bool IsInvisible()
    {
        return alpha <= 0f;
    }

    void Update()
    {
        if (!updating)
        {
            return;
        }

        // Alpha heads to 1 only while alive and either damaged or shielded.
        float target = (0 < curHP && (curHP < maxHP || 0 < shield)) ? 1f : 0f;
        SetAlpha(Mathf.MoveTowards(alpha, target, Time.deltaTime * fadeSpeed));
    }

    void SetAlpha(float value)
    {
        alpha = value;
        // All three images are needed here; they share one alpha.
        foreach (Image image in new Image[] { bgImage, hpImage, shieldImage })
        {
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }

    void Refresh()
    {
        // 현재 줄의 남은 양
        float lines = curHP / maxHP * gaugeCount;
        // Shows the fraction of the current line. With gaugeCount 3 at 50% HP, lines is 1.5,
        // giving 1.5 - 2 + 1 = 0.5. At exactly 2.0, the result is 2 - 2 + 1 = 1, a full line.
        hpImage.fillAmount = lines <= 0f ? 0f : lines - Mathf.Ceil(lines) + 1f;
        // Shield is drawn relative to maxHP, not to one line.
        shieldImage.fillAmount = shield / maxHP;
    }
}
