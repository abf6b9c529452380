/*
 * Shows one reward in the mailbox's reward tab and keeps the Reward it stands for. A touch plays
 * the button sound and passes that Reward, as set, to ServerManager.ClaimReward, so Reward must be
 * assigned before the button can be used.
 */
using UnityEngine;
using Server;
using TMPro;

// 우편함 보상 탭의 항목: 보상 사유와 보석 수, 터치하면 받는다.
public class MailRewardItem : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI message_;
    [SerializeField]
    protected TextMeshProUGUI gemCount_;

    public Reward Reward { get; set; }

    public string Message
    {
        set { message_.text = value; }
    }

    public string GemCount
    {
        set { gemCount_.text = value; }
    }

    public void TouchButton()
    {
        SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
        ServerManager.instance.ClaimReward(Reward);
    }
}
