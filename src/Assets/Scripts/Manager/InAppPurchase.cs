using System;
using System.Collections.Generic;
using UnityEngine;

// 젬 상품 인앱 결제와 첫 구매 보너스 / 보너스(할인) 시간 관리
public class InAppPurchase : Singleton<InAppPurchase>
{
	readonly string KEY_PLAY_COUNT = "IAP_PLAY_COUNT";
	readonly string KEY_PURCHASE_COUNT = "IAP_PURCHASE_COUNT_";
	readonly string KEY_DISCOUNT_TIME = "IAP_DISCOUNT_TIME";

	readonly int BONUS_PLAY_COUNT = 10;		// 구매 없이 n판을 하면 보너스 시간이 시작된다
	readonly double BONUS_HOURS = 3;

	// 일반 상품 수 (tier_1, 5, 20, 60). 보너스 상품은 그 뒤에 같은 순서로 있다.
	public readonly int normalProductCount = 4;

	Dictionary<EnumClass.PurchaseGemRequest, string> prices_;

	public bool IsInitialized()
	{
		return prices_ != null;
	}

	// 스토어에서 상품 가격을 받아온다.
	public void Initialize()
	{
		prices_ = new Dictionary<EnumClass.PurchaseGemRequest, string>();
		for (int i = 0; i < normalProductCount * 2; i++)
		{
			var product = (EnumClass.PurchaseGemRequest)i;
			prices_[product] = Billing.GetPrice(product.ToString());
		}
	}

	public string GetProductPrice(EnumClass.PurchaseGemRequest product)
	{
		string price;
		if (prices_ != null && prices_.TryGetValue(product, out price))
			return price;
		return string.Empty;
	}

	// 결제가 되면 영수증을 서버에 확인 요청한다. (결과는 ServerManager.onPurchaseCash / errorPurchaseCash)
	public void Purchase(EnumClass.PurchaseGemRequest product)
	{
		Singleton<ServerManager>.instance.StartWaitingServer();
		Billing.Purchase(product.ToString(),
			receipt => Singleton<ServerManager>.instance.PurchaseGem(receipt, product),
			reason => Singleton<ServerManager>.instance.EndWaitingServer());
	}

	public void AddPlayCount()
	{
		int playCount = PlayerPrefs.GetInt(KEY_PLAY_COUNT) + 1;

		if (playCount >= BONUS_PLAY_COUNT && !IsBonusMode())
		{
			PlayerPrefs.SetString(KEY_DISCOUNT_TIME, DateTime.Now.AddHours(BONUS_HOURS).Ticks.ToString());
			playCount = 0;
		}

		PlayerPrefs.SetInt(KEY_PLAY_COUNT, playCount);
	}

	public void ResetPlayCount()
	{
		PlayerPrefs.SetInt(KEY_PLAY_COUNT, 0);
	}

	public void AddPurchaseCount(EnumClass.PurchaseGemRequest product)
	{
		PlayerPrefs.SetInt(KEY_PURCHASE_COUNT + product.ToString(), PlayerPrefs.GetInt(KEY_PURCHASE_COUNT + product.ToString()) + 1);
	}

	// 보너스 시간: 모든 상품이 보너스 상품으로 팔린다.
	public bool IsBonusMode()
	{
		return GetDiscountRemainTime() > TimeSpan.Zero;
	}

	// 첫 구매 보너스가 남은 상품이 있다.
	public bool IsFirstMode()
	{
		for (int i = 0; i < normalProductCount; i++)
		{
			if (IsFirstPurchaseProduct((EnumClass.PurchaseGemRequest)(i + normalProductCount)))
				return true;
		}
		return false;
	}

	// 이 상품을 아직 한 번도 사지 않았다.
	public bool IsFirstPurchaseProduct(EnumClass.PurchaseGemRequest product)
	{
		return PlayerPrefs.GetInt(KEY_PURCHASE_COUNT + product.ToString()) == 0;
	}

	public TimeSpan GetDiscountRemainTime()
	{
		long endTicks = Convert.ToInt64(PlayerPrefs.GetString(KEY_DISCOUNT_TIME, "0"));
		TimeSpan remain = new TimeSpan(endTicks - DateTime.Now.Ticks);
		return remain > TimeSpan.Zero ? remain : TimeSpan.Zero;
	}
}
