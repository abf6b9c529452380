/*
 * The spirit stays inactive until Summon, which starts a countdown of effect.seconds. Update
 * lowers the countdown by GameTimer's delta and hides the spirit when time runs out or the owner's
 * HP reaches 0. cEffect and cOwner must be set before Initialize or Summon, and SetMoveable(false)
 * freezes the countdown.
 */
using UnityEngine;

// 장비 효과(SummonSpirit)로 소환되는 정령. 주인 곁에 effect.seconds 동안 머문다.
public class GameSpirit : MonoBehaviour
{
    EquipEffect effect;
    GameCharacter owner;
    bool visible;
    bool moveable = true;
    float remainTime;

    public EquipEffect cEffect
    {
        get { return effect; }
        set { effect = value; }
    }

    public GameCharacter cOwner
    {
        get { return owner; }
        set { owner = value; }
    }

    public bool cVisible
    {
        get { return visible; }
    }

    public void Initialize()
    {
        if (visible) return;    // 레벨업으로 장비 효과를 다시 초기화할 때, 소환되어 있는 정령은 그대로 둔다
        // Parenting at local origin makes the spirit follow its owner.
        transform.SetParent(owner.transform);
        transform.localPosition = Vector3.zero;
        visible = false;
        gameObject.SetActive(false);
    }

    public void Summon()
    {
        remainTime = effect.seconds;
        visible = true;
        gameObject.SetActive(true);
    }

    public void SetMoveable(bool enable)
    {
        moveable = enable;
    }

    void Update()
    {
        if (!moveable)
            return;

        remainTime -= GameTimer.cDeltaTime;
        // With seconds 5, the spirit hides after 5 timer-seconds unless the owner's HP hits 0
        // first.
        if (remainTime <= 0 || owner.cHpGauge.cCurHP == 0)
        {
            visible = false;
            gameObject.SetActive(false);
        }
    }
}
