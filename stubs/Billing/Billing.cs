// Stands in for the app store billing (Unity IAP with Google Play / App Store): the store's product catalog with
// prices, and purchases. A purchase answers unpaid (failed) unless the caller's own test has made it pay first
// with PayNextPurchase(receipt); a paid purchase hands back that store receipt, which the store keeps as issued
// for that product so that the game's server can check it (ProductOfReceipt).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public static class Billing
{
	public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
	{
		{ "pelronex_devildecides_tier_1", "$0.99" }, { "pelronex_devildecides_tier_5", "$4.99" },
		{ "pelronex_devildecides_tier_20", "$19.99" }, { "pelronex_devildecides_tier_60", "$59.99" },
		{ "pelronex_devildecides_tier_1_bonus", "$0.99" }, { "pelronex_devildecides_tier_5_bonus", "$4.99" },
		{ "pelronex_devildecides_tier_20_bonus", "$19.99" }, { "pelronex_devildecides_tier_60_bonus", "$59.99" },
	};
	static readonly Queue<string> paidReceipts = new Queue<string>();
	static readonly Dictionary<string, string> issued = new Dictionary<string, string>();	// transaction id and payload → product

	public static void PayNextPurchase(string receipt) { paidReceipts.Enqueue(receipt); }

	public static string GetPrice(string productId)
	{
		string price;
		return Prices.TryGetValue(productId, out price) ? price : string.Empty;
	}

	/// <summary>
	/// Answers at once, inside this call, while Unity IAP reports the outcome later through its
	/// store listener.
	/// </summary>
	public static void Purchase(string productId, Action<string> onPaid, Action<string> onFailed)
	{
		if (paidReceipts.Count == 0) { onFailed("PaymentDeclined"); return; }
		var receipt = paidReceipts.Dequeue();
		var json = JObject.Parse(receipt);
		issued[json["TransactionID"] + "\n" + json["Payload"]] = productId;
		onPaid(receipt);
	}

	// The store's answer to a server checking a receipt: the product a paid purchase issued it for, or null.
	public static string ProductOfReceipt(string transactionId, string payload) { return issued.GetValueOrDefault(transactionId + "\n" + payload); }
}
