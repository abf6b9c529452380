/*
 * A row of the settings popup whose button acts by SettingItemType. An inquiry row opens a mail
 * with the setting_info2 text, and a staffRoll row opens the credits. Every other type is read as
 * a cut scene to replay.
 */
using UnityEngine;
using TMPro;

// 설정 팝업의 정보/다시보기 항목: 문의 메일, 스태프 롤, 또는 본 컷씬 다시보기.
public class SettingItem : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI text_;

    [SerializeField] protected TextMeshProUGUI buttonText_;

    public EnumClass.EnumSettingItemType SettingItemType { get; set; }

    public string Text
    {
        set { text_.text = value; }
    }

    public string ButtonText
    {
        set { buttonText_.text = value; }
    }

    public void TouchButton()
    {
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);

        // Any type other than inquiry and staffRoll falls through to the cut-scene branch. That
        // branch converts the type by its offset from openingReplay, so a new setting type without
        // its own case here is played as a cut scene.
        if (SettingItemType == EnumClass.EnumSettingItemType.inquiry)
        {
            Singleton<ServerManager>.instance.SendEmail(Singleton<DataManager>.instance.GetVaule("setting_info2"), string.Empty);
        }
        else if (SettingItemType == EnumClass.EnumSettingItemType.staffRoll)
        {
            Singleton<PopupManager>.instance.OpenCredit(null);
        }
        else
        {
            // openingReplay(2) ~ endingReplay(22) → opening(0) ~ ending(21)
            CutSceneManager.ShowCutScene((EnumClass.EnumCutScene)((int)SettingItemType - (int)EnumClass.EnumSettingItemType.openingReplay), null);
        }
    }
}
