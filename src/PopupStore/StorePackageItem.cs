/*
 * Buy maps ItemList to a server purchase: the starter and hall-of-fame packages go through
 * PurchaseItem, and the two fever entries go through PurchaseFunction.
 */
using UnityEngine;

// 상점 패키지 탭의 항목: 표시와 구매 확인은 StoreItemItem과 같고, 사는 상품만 다르다.
public class StorePackageItem : StoreItemItem
{
	/// <summary>
	/// This hides the base property rather than overriding it, so code that holds this item as a
	/// StoreItemItem reads the base's ItemList.
	/// </summary>
	public new EnumClass.EnumStorePackage ItemList { get; set; }

	protected override void Buy()
	{
		// Other values match no case and send nothing.
		switch (ItemList)
		{
			case EnumClass.EnumStorePackage.package01:
				ServerManager.instance.PurchaseItem(EnumClass.PurchaseItemRequest.item_starter_pkg);
				break;
			case EnumClass.EnumStorePackage.package03:
				ServerManager.instance.PurchaseItem(EnumClass.PurchaseItemRequest.item_halloffame_pkg);
				break;
			case EnumClass.EnumStorePackage.fever_30m:
				ServerManager.instance.PurchaseFunction(EnumClass.PurchaseFunctionRequest.func_fever_30m);
				break;
			case EnumClass.EnumStorePackage.fever_1h:
				ServerManager.instance.PurchaseFunction(EnumClass.PurchaseFunctionRequest.func_fever_1h);
				break;
		}
	}
}
