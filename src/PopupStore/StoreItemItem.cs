/*
 * TouchButton grants a free heart refill in trial mode and ends the tutorial. Otherwise it opens a
 * confirmation popup whose confirm callback closes it and calls Buy. Buy maps ItemList to a server
 * purchase request; values not in its switch do nothing. UpdatePriceColor compares the price text
 * with the player's gem count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// 상점 아이템 탭의 항목: 터치하면 구매 확인 팝업을 거쳐 서버에서 보석으로 산다.
// 자식 "TutPos"(튜토리얼 손 위치)와 "Button"(강조되는 버튼, onClick → TouchButton).
public class StoreItemItem : MonoBehaviour
{
	[SerializeField]
	protected TextMeshProUGUI	title_;
	[SerializeField]
	protected TextMeshProUGUI	message_;
	[SerializeField]
	protected TextMeshProUGUI	price_;
	[SerializeField]
	protected Image				itemImage_;

	private readonly Color		fontRed		= new Color(239f / 255f, 61f / 255f, 61f / 255f);

	public EnumClass.EnumStoreItemList ItemList { get; set; }

	// 하트 체험 튜토리얼: 무료로 하트를 채운다.
	public bool TrialMode { get; set; }

	public string Title
	{
		get { return title_.text; }
		set { title_.text = value; }
	}

	public string Message
	{
		set { message_.text = value; }
	}

	public string Price
	{
		get { return price_.text; }
		set { price_.text = value; }
	}

	public Sprite ItemSprite
	{
		set { itemImage_.sprite = value; }
	}

	// 가진 보석이 모자라면 가격을 빨간색으로
	public void UpdatePriceColor()
	{
		int price;
		// Non-numeric price text parses to 0, so it shows white.
		int.TryParse(price_.text, out price);
		price_.color = price <= GameManager.instance.GemCount ? Color.white : fontRed;
	}

	public void TouchButton()
	{
		SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);

		if (TrialMode)
		{
			// Cleared first so the free refill happens only once.
			TrialMode = false;
			// Refill amount is max minus current; for example, max 5 with 2 hearts adds 3.
			GameManager.instance.AddHeart((int)(GameManager.instance.HEART_COUNT_MAX - GameManager.instance.HeartCount));
			GameTutorial.SP.HideTutorial();
			GetComponentInParent<PopupStore>().ClearPreventTouchTab();
			return;
		}

		PopupManager.instance.OpenPurchaseItems(() =>
		{
			// The confirm callback closes the confirmation popup before buying.
			PopupManager.instance.CloseLastPopup();
			Buy();
		}, Title, Price);
	}

	protected virtual void Buy()
	{
		switch (ItemList)
		{
			case EnumClass.EnumStoreItemList.heartAdd:
				int heartCountUp = (int)(GameManager.instance.HEART_COUNT_MAX - GameManager.instance.HeartCount);
				// The request value is 3 + missing - 1: one missing heart gives enum value 3,
				// three missing give 5.
				ServerManager.instance.PurchaseFunction((EnumClass.PurchaseFunctionRequest)(3 + heartCountUp - 1));
				break;
			case EnumClass.EnumStoreItemList.timeAdd:
				ServerManager.instance.PurchaseItem(EnumClass.PurchaseItemRequest.item_time);
				break;
			case EnumClass.EnumStoreItemList.revival:
				ServerManager.instance.PurchaseItem(EnumClass.PurchaseItemRequest.item_revive);
				break;
			case EnumClass.EnumStoreItemList.fixedTerm_24:
				ServerManager.instance.PurchaseFunction(EnumClass.PurchaseFunctionRequest.func_half_heart_24);
				break;
		}
	}
}
