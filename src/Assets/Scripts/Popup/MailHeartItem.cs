/*
 * Mail entry that holds heart mails, shows their count and a message built from the first mail,
 * and claims each mail through ServerManager when touched. RemoveMailWithId refreshes the count
 * and message. Mails added through MailList do not refresh them by themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Server;
using TMPro;

// 우편함 하트 탭의 항목: 같은 종류의 하트 메일을 최대 5통 묶어 보여주고, 터치하면 모두 받는다.
public class MailHeartItem : MonoBehaviour
{
    [SerializeField]
    protected RawImage[] thumbnails_;
    [SerializeField]
    protected TextMeshProUGUI message_;
    [SerializeField]
    protected TextMeshProUGUI heartCount_;

    private List<Mail> mailList_ = new List<Mail>();

    public List<Mail> MailList
    {
        get { return mailList_; }
    }

    public string HeartCount
    {
        set { heartCount_.text = value; }
    }

    public void SetThumbnail(int index, string url)
    {
        // index must lie within thumbnails_; the slot is shown before the texture fetch starts.
        thumbnails_[index].gameObject.SetActive(true);
        ServerManager.instance.StartFetchTexture(thumbnails_[index], url, true);
    }

    // 첫 보낸 사람 이름과 통 수로 안내문을 만든다. (하트 요청: mail_heart_msg1, 하트 선물: mail_heart_msg2)
    public void ResetMessage()
    {
        if (mailList_.Count == 0)
        {
            // With no mails, the previous message text is left as it was.
            return;
        }

        string key = mailList_[0].type == MailType.HeartRequest ? "mail_heart_msg1" : "mail_heart_msg2";
        // The format string gets the first sender's name as argument 0 and the mail count as
        // argument 1.
        message_.text = string.Format(DataManager.instance.GetVaule(key), mailList_[0].sender.name, mailList_.Count);
    }

    public bool ContainsMailWithId(string id)
    {
        return mailList_.Exists(obj => obj.ObjectId == id);
    }

    public void RemoveMailWithId(string id)
    {
        mailList_.RemoveAll(obj => obj.ObjectId == id);
        // The count follows the list after every mail with that id is removed.
        HeartCount = mailList_.Count.ToString();
        ResetMessage();
    }

    public void TouchButton()
    {
        SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);

        // Each mail is claimed in its own call; the list itself is not changed here.
        for (int i = 0; i < mailList_.Count; i++)
        {
            ServerManager.instance.ClaimMail(mailList_[i]);
        }
    }
}
