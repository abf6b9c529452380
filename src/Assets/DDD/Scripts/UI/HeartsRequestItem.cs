/*
 * A friend row in the heart request list shows a name and picture and holds the Friend or FBFriend
 * it stands for. It reports only the user's toggle changes through ToggleIsOn: ToggleButton sets
 * isToggleScriptOn_ around its own change, so TouchToggle ignores that change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// 하트 요청 팝업의 친구 항목: 이름, 사진, 선택 토글. 사용자가 토글을 바꾸면 ToggleIsOn으로 알린다.
public class HeartsRequestItem : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI nickname_;
    [SerializeField]
    protected RawImage thumbnail_;
    [SerializeField]
    protected Toggle toggle_;

    /// <summary>
    /// True only while ToggleButton is setting the toggle.
    /// </summary>
    bool isToggleScriptOn_ = false;

    public Action<bool> ToggleIsOn { get; set; }
    public Server.Friend Friend { get; set; }
    public Server.FBFriend FBFriend { get; set; }

    public string Nickname
    {
        set { nickname_.text = value; }
    }

    public RawImage Thumbnail
    {
        get { return thumbnail_; }
    }

    public bool IsOn
    {
        get { return toggle_.isOn; }
    }

    // 전체 선택 토글이 바꿀 때는 ToggleIsOn을 부르지 않는다.
    public bool ToggleButton
    {
        set
        {
            isToggleScriptOn_ = true;
            // Changing isOn raises onValueChanged at once into TouchToggle, which is why the flag
            // is set on either side of this line.
            toggle_.isOn = value;
            isToggleScriptOn_ = false;
        }
    }

    // Toggle.onValueChanged
    public void TouchToggle(bool isOn)
    {
        if (isToggleScriptOn_)
        {
            return;
        }

        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1, EnumClass.SoundChannel.System);
        if (ToggleIsOn != null)
        {
            ToggleIsOn(isOn);
        }
    }
}
