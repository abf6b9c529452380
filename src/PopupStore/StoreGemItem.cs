/*
 * Setters write straight to the assigned UI parts. Product must be set before a touch, since
 * TouchButton plays the button sound and then passes it to InAppPurchase. BonusMode reads back the
 * tag object's own active state, so it reflects that object rather than a stored flag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// 상점 보석 탭의 항목: 터치하면 InAppPurchase로 결제한다. 보너스 상품이면 보너스 표시를 켠다.
public class StoreGemItem : MonoBehaviour
{
	[SerializeField]
	protected TextMeshProUGUI	title_;
	[SerializeField]
	protected TextMeshProUGUI	message_;
	[SerializeField]
	protected TextMeshProUGUI	price_;
	[SerializeField]
	protected Image				itemImage_;
	[SerializeField]
	protected GameObject		bonusTag_;

	public EnumClass.PurchaseGemRequest Product { get; set; }

	public Sprite ItemSprite
	{
		set { itemImage_.sprite = value; }
	}

	public string Title
	{
		set { title_.text = value; }
	}

	public string Message
	{
		set { message_.text = value; }
	}

	public string Price
	{
		set { price_.text = value; }
	}

	public bool BonusMode
	{
		get { return bonusTag_.activeSelf; }
		set { bonusTag_.SetActive(value); }
	}

	public void TouchButton()
	{
		// Sound plays first, whatever happens with the purchase.
		SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
		InAppPurchase.instance.Purchase(Product);
	}
}
