/*
 * Shows a confirmation popup for using an item. Init chooses an icon from the metadata button
 * type. For other types it hides the icon, the count and the one-button label, and shows the
 * label's text on a separate text field. It registers UpdateDisplay with UIManager and removes it
 * on destroy. For gem confirmations, the count turns red when it exceeds the player's gem count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class PopupUseItemConfirm : PopupNormal
{
	[SerializeField]
	protected Image		itemImage;

	[SerializeField]
	protected Sprite	gemSprite;
	[SerializeField]
	protected Sprite	timeSprite;
	[SerializeField]
	protected Sprite	reviveSprite;

	[SerializeField]
	protected TextMeshProUGUI	countText;
	[SerializeField]
	protected TextMeshProUGUI	noneButtonText;	



	private EnumClass.ConfirmButtonType confirmType;
	private Int32 itemCount;
	/// <summary>
	/// RGB 239, 61, 61 scaled to 0–1, with alpha left at 1.
	/// </summary>
	private readonly Color fontRed = new Color(239.0f / 255.0f, 61.0f / 255.0f, 61.0f / 255.0f);

	public override bool Init(Metadata metadata)
	{
		if (!base.Init(metadata))
		{
			return false;
		}

		if (metadata["buttonType"] != null && itemImage != null)
		{
			// Unboxing cast; it throws if the stored object's type does not match.
			confirmType = (EnumClass.ConfirmButtonType)metadata["buttonType"];
			if (confirmType == EnumClass.ConfirmButtonType.gem)
			{
				itemImage.sprite = gemSprite;
			}
			else if (confirmType == EnumClass.ConfirmButtonType.time)
			{
				itemImage.sprite = timeSprite;
			}
			else if (confirmType == EnumClass.ConfirmButtonType.reivive)
			{
				itemImage.sprite = reviveSprite;
			}
			else
			{
				oneButtonText_.gameObject.SetActive(false);
				itemImage.gameObject.SetActive(false);
				countText.gameObject.SetActive(false);
				noneButtonText.text = oneButtonText_.text;
				noneButtonText.gameObject.SetActive(true); 
			}
		}

		if (metadata["itemCount"] != null && countText != null)
		{
			itemCount = (Int32)metadata["itemCount"];
			countText.text = itemCount.ToString();
		}

		if (UIManager.instance != null)
		{
			// Pairs with the removal in OnDestroy, so UIManager no longer calls back after the
			// popup is gone.
			UIManager.instance.AddUpdateDisplay(UpdateDisplay);
		}

		UpdateDisplay();
		return true;
	}

	void OnDestroy()
	{
		if (UIManager.instance != null)
		{
			UIManager.instance.RemoveUpdateDisplay(UpdateDisplay);
		}
	}

	public override void UpdateDisplay()
	{
		// Non-gem confirmations keep countText's existing colour.
		if (confirmType != EnumClass.ConfirmButtonType.gem)
		{
			return;
		}
		// For example, 50 needed with 40 gems owned shows red, and 40 needed shows white.
		if (itemCount <= GameManager.instance.GemCount)
		{
			countText.color = Color.white;
		}
		else
		{
			countText.color = fontRed;
		}
	}
}
