/*
 * Popup with three extra choices, ok, no and later, whose labels and callbacks come from metadata
 * on top of the keys PopupNormal reads. Each touch handler runs its callback if one was given and
 * plays the click sound either way.
 */
using System;
using UnityEngine;
using TMPro;
using uTools;

public class PopupReview : PopupNormal {

	[SerializeField]
	protected TextMeshProUGUI		okButtonText_;
	[SerializeField]
	protected TextMeshProUGUI		noButtonText_;
	[SerializeField]
	protected TextMeshProUGUI		laterButtonText_;

	protected Action				okButtonAction_;
	protected Action				noButtonAction_;
	protected Action				laterButtonAction_;

	public override bool Init(Metadata metadata) {
		// Fetched here as well as in the base Init, which runs next and reads the shared keys.
		tweenScale_		= GetComponent<uTweenScale>();
		canvasGroup_	= GetComponent<CanvasGroup>();

		if (!base.Init(metadata))
			return false;

		// Keys are optional; an absent key leaves the serialized label text, or a null callback.
		if (metadata["okButtonText"] != null && okButtonText_)
			okButtonText_.text = metadata["okButtonText"].ToString();
		if (metadata["noButtonText"] != null && noButtonText_)
			noButtonText_.text = metadata["noButtonText"].ToString();
		if (metadata["laterButtonText"] != null && laterButtonText_)
			laterButtonText_.text = metadata["laterButtonText"].ToString();
		if (metadata["okButtonAction"] != null)
			okButtonAction_			= metadata["okButtonAction"] as Action;
		if (metadata["noButtonAction"] != null)
			noButtonAction_			= metadata["noButtonAction"] as Action;
		if (metadata["laterButtonAction"] != null)
			laterButtonAction_			= metadata["laterButtonAction"] as Action;

		return true;
	}

	public void TouchOkButton() {
		// The sound plays even when no callback was supplied.
		if (okButtonAction_ != null)
			okButtonAction_();
		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
	}

	public void TouchNoButton() {
		if (noButtonAction_ != null)
			noButtonAction_();
		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
	}

	public void TouchLaterButton() {
		if (laterButtonAction_ != null)
			laterButtonAction_();
		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
	}

}
