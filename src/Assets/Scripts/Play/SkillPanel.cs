/*
 * Fades a skill-name banner in and out. ShowSkillName and HideSkillName only set a flag, while
 * Update moves one shared alpha toward 1 or 0 by fadeSpeed per second and writes it to both the
 * background image and the text. The banner text comes from SetSkillKeyword's DataManager lookup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SkillPanel : MonoBehaviour {
    public static SkillPanel SP = null;

    public Image skillBgImage;
    public TextMeshProUGUI skillNameText;

    private bool visible;
    private Color bgColor;
    private Color textColor;
    /// <summary>
    /// Alpha starts at 0 while the colours keep their authored alpha, so nothing changes on screen
    /// until the first show.
    /// </summary>
    private float alpha;

    public float fadeSpeed = 20.0f;


    void Awake() {
        SP = this;

        bgColor = skillBgImage.color;
        // Colours are cached once, so afterwards only their alpha changes.
        textColor = skillNameText.color;
    }

    public void SetSkillKeyword(string keyword) {
        skillNameText.text = Singleton<DataManager>.instance.GetVaule("name_" + keyword);
    }

    public void ShowSkillName() {
        visible = true;
    }

    public void HideSkillName() {
        visible = false;
    }

    void Update() {
        if (visible) {
            if (alpha < 1) {
                // With fadeSpeed 20, a full fade takes 0.05 s; the value is clamped so it never
                // overshoots 1, and likewise 0 below.
                alpha += Time.deltaTime * fadeSpeed;
                if (1 < alpha) {
                    alpha = 1;
                }

                bgColor.a = alpha;
                textColor.a = alpha;
                skillBgImage.color = bgColor;
                skillNameText.color = textColor;
            }
        } else {
            if (0 < alpha) {
                alpha -= Time.deltaTime * fadeSpeed;
                if (alpha < 0) {
                    alpha = 0;
                }

                bgColor.a = alpha;
                textColor.a = alpha;
                skillBgImage.color = bgColor;
                skillNameText.color = textColor;
            }
        }
    }
}
