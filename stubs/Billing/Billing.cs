// Stands in for the app store billing (Unity IAP with Google Play / App Store): the store's product catalog with
// prices, and purchases. A purchase answers unpaid (failed) unless the caller's own test has made it pay first
// with PayNextPurchase(receipt); a paid purchase hands back that store receipt.
using System;
using System.Collections.Generic;

public static class Billing
{
	public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();
	static readonly Queue<string> paidReceipts = new Queue<string>();

	public static void PayNextPurchase(string receipt) { paidReceipts.Enqueue(receipt); }

	public static string GetPrice(string productId)
	{
		string price;
		return Prices.TryGetValue(productId, out price) ? price : string.Empty;
	}

	public static void Purchase(string productId, Action<string> onPaid, Action<string> onFailed)
	{
		if (paidReceipts.Count > 0) onPaid(paidReceipts.Dequeue());
		else onFailed("PaymentDeclined");
	}
}
