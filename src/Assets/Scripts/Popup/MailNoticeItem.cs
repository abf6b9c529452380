/*
 * Shows one notice in the mailbox's notice tab; Title and Message are write-only and write
 * straight into their serialized labels.
 */
using UnityEngine;
using TMPro;

// 우편함 공지 탭의 항목: 제목과 내용.
public class MailNoticeItem : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI title_;
    [SerializeField]
    protected TextMeshProUGUI message_;

    public string Title
    {
        set { title_.text = value; }
    }

    public string Message
    {
        set { message_.text = value; }
    }
}
