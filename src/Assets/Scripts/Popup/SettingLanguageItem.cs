/*
 * A language row of the settings popup whose toggle the player never flips directly. TouchToggle
 * undoes each tap at once. When the tap turned the toggle on, it hands the row to ToggleOnAction,
 * which has to set ToggleButton itself for the mark to change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 설정 팝업의 언어 항목: 국기 이미지와 토글. 다른 언어를 누르면 ToggleOnAction으로 묻고, 토글은 확인된 뒤에만 바뀐다.
public class SettingLanguageItem : MonoBehaviour
{
    [SerializeField] protected Image languageImage_;

    [SerializeField] protected Toggle toggle_;

    private bool isToggleScriptOn_ = false;

    public EnumClass.EnumLanguage LanguageType { get; set; }

    public Action<SettingLanguageItem> ToggleOnAction { get; set; }

    public Sprite Language
    {
        set { languageImage_.sprite = value; }
    }

    public bool ToggleButton
    {
        set
        {
            // Setting Toggle.isOn raises onValueChanged synchronously. The flag makes that call
            // return early in TouchToggle, so a scripted change is not undone as if it were a tap.
            isToggleScriptOn_ = true;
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

        // Tapping an already-on row gives isOn false. This line turns it back on, and no action is
        // invoked.
        ToggleButton = !isOn;
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
        if (isOn && ToggleOnAction != null)
        {
            ToggleOnAction(this);
        }
    }
}
