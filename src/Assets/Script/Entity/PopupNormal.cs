/*
 * Base popup that fills its title, message and button labels from metadata and stores the left,
 * right, single and exit callbacks it receives. The Touch methods are the entry points for UI
 * buttons; the left, single and exit paths run their callback and click sound only when a callback
 * exists. PopupExit closes by reversing the scale tween, or at once when there is none. Subclasses
 * call this Init first and then read their own keys.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupNormal : Popup {

	[SerializeField]
	protected bool					autoHeightForMessage	= false;
	[SerializeField]
	protected TextMeshProUGUI		title_;
	[SerializeField]
	protected TextMeshProUGUI		message_;
	[SerializeField]
	protected TextMeshProUGUI		leftButtonText_;
	[SerializeField]
	protected TextMeshProUGUI		rightButtonText_;
	[SerializeField]
	protected TextMeshProUGUI		oneButtonText_;
	[SerializeField]
	protected int					autoHeightDefault		= 200;

	protected Action				leftButtonAction_;
	protected Action				rightButtonAction_;
	protected Action				oneButtonAction_;
	protected Action				exitButtonAction_;

	protected uTools.uTweenScale	tweenScale_;
	protected CanvasGroup			canvasGroup_;

	/// <summary>
	/// Components are fetched before base.Init, so they are set even when that call fails.
	/// </summary>
	public override bool Init(Metadata metadata) {
		tweenScale_		= GetComponent<uTools.uTweenScale>();
		canvasGroup_	= GetComponent<CanvasGroup>();

		if (!base.Init(metadata))
			return false;

		// Each key is applied only when its value is present and its target exists; as yields null
		// for a value of another type.
		if (metadata["title"] != null && title_ != null)
			title_.text = metadata["title"] as string;
		if (metadata["message"] != null && message_ != null)
			message_.text = metadata["message"] as string;
		if (metadata["leftButtonText"] != null && leftButtonText_)
			leftButtonText_.text = metadata["leftButtonText"].ToString();
		if (metadata["rightButtonText"] != null && rightButtonText_)
			rightButtonText_.text = metadata["rightButtonText"].ToString();
		if (metadata["oneButtonText"] != null && oneButtonText_)
			oneButtonText_.text = metadata["oneButtonText"].ToString();
		if (metadata["leftButtonAction"] != null)
			leftButtonAction_			= metadata["leftButtonAction"] as Action;
		if (metadata["rightButtonAction"] != null)
			rightButtonAction_			= metadata["rightButtonAction"] as Action;
		if (metadata["oneButtonAction"] != null)
			oneButtonAction_			= metadata["oneButtonAction"] as Action;
		if (metadata["exitButtonAction"] != null)
			exitButtonAction_			= metadata["exitButtonAction"] as Action;

		// A default of 200 and a message needing 120 give a height of 320; message_ must be
		// assigned when this option is on.
		if (autoHeightForMessage)
		{
			var parentRectTrans = transform as RectTransform;
			parentRectTrans.sizeDelta = new Vector2(parentRectTrans.sizeDelta.x, autoHeightDefault + message_.preferredHeight);
		}

		return true;
	}

	public void TouchLeftButton() {
		LeftButton();
	}

	public void TouchRightButton() {
		// Unlike the other buttons, the click sound plays even with no callback, and nothing is
		// returned.
		if (rightButtonAction_ != null)
			rightButtonAction_();
		Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
	}

	public void TouchOneButton() {
		OneButton();
	}

	public void TouchExitButton() {
		ExitButton();
	}

	/// <summary>
	/// Returns whether a callback ran, so callers can tell whether the press was handled.
	/// </summary>
	public bool OneButton() {
		if (oneButtonAction_ != null)
		{
			oneButtonAction_();
			Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
			return true;
		}
		return false;
	}

	public bool LeftButton() {
		if (leftButtonAction_ != null)
		{
			leftButtonAction_();
			Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
			return true;
		}
		return false;
	}

	public bool ExitButton() {
		if (exitButtonAction_ != null)
		{
			exitButtonAction_();
			Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1f, EnumClass.SoundChannel.System);
			return true;
		}
		return false;
	}

	public virtual void PopupExit(UnityAction closePopup) {
		// Input is blocked first so no button can fire while the popup is closing.
		if (canvasGroup_ != null)
			canvasGroup_.blocksRaycasts = false;

		if (tweenScale_ != null)
		{
			// closePopup runs when the reversed tween finishes; the close plays at half the
			// current duration.
			tweenScale_.onFinished.AddListener(closePopup);
			tweenScale_.duration *= 0.5f;
			tweenScale_.Play(uTools.PlayDirection.Reverse);
		}
		else
		{
			closePopup();
		}
	}

}
