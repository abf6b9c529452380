using TMPro;
using UnityEngine;

// 텍스트 오브젝트에 붙어 key_의 현재 언어 문자열을 언어별 폰트와 외곽선(underlay) 색 재질로 보여준다.
public class LocalizeText : MonoBehaviour
{
	[SerializeField] string key_;
	[SerializeField] Color outlineColor_ = Color.black;
	TextMeshProUGUI text_;

	TextMeshProUGUI Text
	{
		get
		{
			if (text_ == null) text_ = GetComponent<TextMeshProUGUI>();
			return text_;
		}
	}

	void Start()
	{
		EnumClass.EnumLanguage language = Singleton<GameManager>.instance.Language;
		Text.font = Singleton<FontManager>.instance.GetTMPFontOfLanguage(language);

		if (!string.IsNullOrEmpty(key_))
		{
			string value = Singleton<DataManager>.instance.GetVaule(key_);
			Text.text = language == EnumClass.EnumLanguage.arabic ? Singleton<DataManager>.instance.ArabicString(value) : value;
		}

		ReserOutlineMaterial();
	}

	// 탭 전환 등으로 다시 보일 때 폰트의 외곽선 재질을 다시 입힌다.
	public void ReserOutlineMaterial()
	{
		Text.fontSharedMaterial = FontMaterialManager.GetColorMaterial(Text.font, outlineColor_);
	}
}
