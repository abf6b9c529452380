/*
 * Builds a three-tab store popup with item, package and gem panels, and keeps it in sync with the
 * player's counters. Init reads the tab labels, the opening tab and the long-tab flag from
 * metadata. It then creates one row per item, package and gem product, taking text from
 * DataManager keys and prices from the server catalog lists, which are matched by enum name. Start
 * opens the chosen tab and may hand the first item row to a trial tutorial. preventTouchTab blocks
 * every tab handler until ClearPreventTouchTab runs, UpdateDisplay refreshes counters and bonus
 * state, and Update redraws the timers each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Server;

public class PopupStore : PopupNormal
{
	[SerializeField]
	protected TabButtonController		tabButtonController_;
	[SerializeField]
	protected TextMeshProUGUI			tabButtonText01_;
	[SerializeField]
	protected TextMeshProUGUI			tabButtonText02_;
	[SerializeField]
	protected TextMeshProUGUI			tabButtonText03_;
	[SerializeField]
	protected GameObject				tabButtonLong_;
	[SerializeField]
	protected TextMeshProUGUI			tabButtonLongText_;
	[SerializeField]
	protected GameObject				tabButtonLongBonusTag_;
	[SerializeField]
	protected TextMeshProUGUI			tabButtonLongBonusTime;
	[SerializeField]
	protected TextMeshProUGUI			heartCount_;
	[SerializeField]
	protected TextMeshProUGUI			heartTimerText_;
	[SerializeField]
	protected TextMeshProUGUI			gemCount_;
	[SerializeField]
	protected TextMeshProUGUI			revivalCount_;
	[SerializeField]
	protected TextMeshProUGUI			timerCount_;
	[SerializeField]
	protected TextMeshProUGUI			fixedTermTimer_;
	[SerializeField]
	protected TextMeshProUGUI			feverTimeTimer_;
	[SerializeField]
	protected GameObject				heartTimer_;
	[SerializeField]
	protected GameObject				storeItem_;
	[SerializeField]
	protected GameObject				storePackage_;
	[SerializeField]
	protected GameObject				storeGem_;
	[SerializeField]
	protected Transform					contentItemParent_;
	[SerializeField]
	protected GameObject				contentItemItem_;
	[SerializeField]
	protected Transform					contentPackageParent_;
	[SerializeField]
	protected GameObject				contentPackageItem_;
	[SerializeField]
	protected Transform					contentGemParent_;
	[SerializeField]
	protected GameObject				contentGemItem_;
	[SerializeField]
	protected Sprite[]					gemSprites_;
	[SerializeField]
	protected Sprite[]					itemSprites_;
	[SerializeField]
	protected Sprite[]					packageSprites_;
	[SerializeField]
	protected GameObject				bonusTag;
	[SerializeField]
	protected TextMeshProUGUI			bonusTime;

	private List<StoreItemItem>			itemItemList										= new List<StoreItemItem>();
	private List<StorePackageItem>		itemPackageList										= new List<StorePackageItem>();
	private List<StoreGemItem>			gemItemList											= new List<StoreGemItem>();
	/// <summary>
	/// Stays at its default, item (0), when metadata has no "initTabButton" key, so Start then
	/// takes the item-tab branch.
	/// </summary>
	private EnumInitTabButton			initTabButton_;
	private bool						useLongTab_;
	/// <summary>
	/// Set by AddItem during the trial heart tutorial and by Start for the long gem tab; only
	/// ClearPreventTouchTab resets it.
	/// </summary>
	private bool						preventTouchTab;

	public enum EnumInitTabButton : int
	{
		item,
		package,
		gem
	}

	public override bool Init(Metadata metadata)
	{
		// On failure nothing below runs, so no rows are built and the row lists stay empty.
		if (!base.Init(metadata))
		{
			return false;
		}

		// Each label is overwritten only when its key exists and its text field is assigned;
		// otherwise the prefab text stays.
		if (metadata["tabButtonText01"] != null && tabButtonText01_)
		{
			tabButtonText01_.text = metadata["tabButtonText01"].ToString();
		}

		if (metadata["tabButtonText02"] != null && tabButtonText02_)
		{
			tabButtonText02_.text = metadata["tabButtonText02"].ToString();
		}

		if (metadata["tabButtonText03"] != null && tabButtonText03_)
		{
			tabButtonText03_.text = metadata["tabButtonText03"].ToString();
		}

		if (metadata["initTabButton"] != null)
		{
			// Enum.Parse accepts a member name such as "gem" or a numeric string; any other text
			// throws, and Init does not catch it.
			initTabButton_ = (EnumInitTabButton)Enum.Parse(typeof(EnumInitTabButton), metadata["initTabButton"].ToString());
		}

		if (metadata["useLongTab"] != null)
		{
			// Convert.ToBoolean on a string accepts "true"/"false" in any case and throws
			// FormatException on other text.
			useLongTab_ = Convert.ToBoolean(metadata["useLongTab"].ToString());
		}

		// Rows must exist before UpdateDisplay, because UpdatePriceColor and UpdateBonus iterate
		// the row lists.
		AddItem();
		AddPackage();
		AddGem();
		UpdateDisplay();

		return true;
	}

	private void Start()
	{
		// If AddItem already set preventTouchTab, these tab calls return early and the panels keep
		// their prefab state.
		if (initTabButton_ == EnumInitTabButton.package)
		{
			TouchTabButton02();
		}
		else if (initTabButton_ == EnumInitTabButton.gem)
		{
			TouchTabButton03();

			// The long tab is shown only after the gem panel is selected; setting preventTouchTab
			// then keeps the view locked on gems.
			if (useLongTab_)
			{
				tabButtonLongText_.text = tabButtonText03_.text;
				tabButtonLong_.SetActive(true);
				preventTouchTab = true;
			}
		}
		else
		{
			// The heart row is destroyed when hearts are full, so index 0 is the heart row only if
			// the ItemList check passes; this guards against starting the tutorial on another row.
			if (GameManager.instance.CurrentScene == GameManager.instance.SCENE_NAME_GAME_SCENE &&
				GameTutorial.SP.IsTutorialShown() &&
				!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TrialHeart) &&
				itemItemList[0].ItemList == EnumClass.EnumStoreItemList.heartAdd)
			{
                GameTutorial.SP.HideTutorial();
				// Invoke looks the method up by name, so renaming ShowTrialTutorial silently stops
				// the delayed call.
				Invoke("ShowTrialTutorial", 0.5f);
			}
		}
	}
	
	void ShowTrialTutorial()
	{
		// Moves the popup's parent under the tutorial object at sibling index 1, which sets its
		// draw order among the tutorial's children.
		transform.parent.SetParent(GameTutorial.SP.transform);
		transform.parent.SetSiblingIndex(1);
		// The tutorial is anchored to the "TutPos" child's position and the "Button" child of the
		// first item row.
		TutorialManager.ShowTutorial(TutorialManager.TutorialKind.TrialHeart, 2, itemItemList[0].transform.FindChild("TutPos").position, itemItemList[0].transform.FindChild("Button"));
	}

	
	private void OnDestroy()
	{
		// When hearts are already at maximum on close, any open heart-charging popup is closed as
		// well.
		if (GameManager.instance.HeartCount == GameManager.instance.HEART_COUNT_MAX)
		{
			PopupManager.instance.ClosePopup("PopupHeartCharging");
		}
	}

	#region Heart Display
	public void AddItem()
	{
		// One row per enum value below max; i also indexes itemSprites_, so that array needs at
		// least max entries.
		for (int i = 0; i < (int)EnumClass.EnumStoreItemList.max; ++i)
		{
			var trItem = Instantiate(contentItemItem_).transform;
			trItem.SetParent(contentItemParent_);
			trItem.localScale = Vector3.one;
			trItem.localPosition = Vector3.zero;
			var item = trItem.GetComponent<StoreItemItem>();
			switch ((EnumClass.EnumStoreItemList)i)
			{
				case EnumClass.EnumStoreItemList.heartAdd:
					// Missing hearts, e.g. max 5 and count 3 gives 2; full hearts give 0 or less.
					int heartCountUp = (int)(GameManager.instance.HEART_COUNT_MAX - GameManager.instance.HeartCount);
					if (heartCountUp < 1)
					{
						// With full hearts the row is destroyed and skipped, so itemItemList gets
						// one row fewer and list positions no longer equal enum values.
						Destroy(trItem.gameObject);
						continue;
					}
                    item.Title = DataManager.instance.GetVaule("heart_charging");
					item.Message = string.Format(DataManager.instance.GetVaule("desc_shop_item_0001"), GameManager.instance.HEART_COUNT_MAX - GameManager.instance.HeartCount);
					// The trial applies only in the game scene, while the tutorial is shown and
					// before the trial heart tutorial has been played; it also locks the tabs.
					bool trialTut = false;
					if (GameManager.instance.CurrentScene == GameManager.instance.SCENE_NAME_GAME_SCENE &&
						GameTutorial.SP.IsTutorialShown() &&
						!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.TrialHeart))
					{
						trialTut = true;
						preventTouchTab = true;
					}

					if (trialTut)
					{
						item.Price = "0";
						item.TrialMode = true;
					}
					else
					{
						// The request is picked by how many hearts are missing: 1 missing gives
						// enum value 3, 2 missing gives 4, and so on.
						var request = (EnumClass.PurchaseFunctionRequest)(3 + heartCountUp - 1);
						item.Price = GetPriceOfFunction(request);
					}
					break;
				case EnumClass.EnumStoreItemList.timeAdd:
					// Title and message both format the count 3 into the "name_shop_item_0013"
					// string.
					item.Title = DataManager.instance.GetVaule("name_shop_item_0003") + " " + string.Format(DataManager.instance.GetVaule("name_shop_item_0013"), 3);
					item.Message = DataManager.instance.GetVaule("desc_shop_item_0003") + " (" + string.Format(DataManager.instance.GetVaule("name_shop_item_0013"), 3) + ")";
					item.Price = GetPriceOfItem(EnumClass.PurchaseItemRequest.item_time);
					break;
				case EnumClass.EnumStoreItemList.revival:
					item.Title = DataManager.instance.GetVaule("name_shop_item_0004") + " " + string.Format(DataManager.instance.GetVaule("name_shop_item_0013"), 3);
					item.Message = DataManager.instance.GetVaule("desc_shop_item_0004") + " (" + string.Format(DataManager.instance.GetVaule("name_shop_item_0013"), 3) + ")";
					item.Price = GetPriceOfItem(EnumClass.PurchaseItemRequest.item_revive);
					break;
				case EnumClass.EnumStoreItemList.fixedTerm_24:
					item.Title = string.Format(DataManager.instance.GetVaule("name_shop_item_0005"), 24);
					item.Message = string.Format(DataManager.instance.GetVaule("desc_shop_item_0005"), 24);
					item.Price = GetPriceOfFunction(EnumClass.PurchaseFunctionRequest.func_half_heart_24);
					break;
			}

			item.ItemSprite = itemSprites_[i];
			item.ItemList = (EnumClass.EnumStoreItemList)i;
			// Price colour is set per row here; UpdatePriceColor repeats it later for all rows.
			item.UpdatePriceColor();
			itemItemList.Add(item);
		}
	}
	#endregion

	public void AddPackage()
	{
		// Clears only the list; row objects already under contentPackageParent_ are left in place.
		itemPackageList.Clear();

		for (int i = 0; i < (int)EnumClass.EnumStorePackage.max; ++i)
		{
			var trPackage = Instantiate(contentPackageItem_).transform;
			trPackage.SetParent(contentPackageParent_);
			trPackage.localScale = Vector3.one;
			trPackage.localPosition = Vector3.zero;
			var package = trPackage.GetComponent<StorePackageItem>();
			// A package enum value without a case keeps the prefab's text and price but still gets
			// a sprite and is listed.
			switch ((EnumClass.EnumStorePackage)i)
			{
				case EnumClass.EnumStorePackage.package01:
                    // The catalog entry supplies the revive and time counts shown in the message.
                    DataShopItem dataShopItem = GetItem(EnumClass.PurchaseItemRequest.item_starter_pkg);
					package.Title = DataManager.instance.GetVaule("name_shop_item_0008");
					package.Message = string.Format(DataManager.instance.GetVaule("desc_shop_item_0008"), DataManager.instance.GetVaule("name_shop_item_0005"), 1, DataManager.instance.GetVaule("name_shop_item_0004"), dataShopItem.countRevive, DataManager.instance.GetVaule("name_shop_item_0003"), dataShopItem.countTime);
					package.Price = GetPriceOfItem(EnumClass.PurchaseItemRequest.item_starter_pkg);
					break;
				case EnumClass.EnumStorePackage.package03:
					// Same message template as the starter package, with 96 in the count slot and
					// an extra description line appended.
					DataShopItem hallOfFameItem = GetItem(EnumClass.PurchaseItemRequest.item_halloffame_pkg);
					package.Title = DataManager.instance.GetVaule("name_shop_item_0006");
					package.Message = string.Format(DataManager.instance.GetVaule("desc_shop_item_0008"), DataManager.instance.GetVaule("name_shop_item_0005"), 96, DataManager.instance.GetVaule("name_shop_item_0004"), hallOfFameItem.countRevive, DataManager.instance.GetVaule("name_shop_item_0003"), hallOfFameItem.countTime)
					+ "\n" + DataManager.instance.GetVaule("desc_shop_item_0009");
					package.Price = GetPriceOfItem(EnumClass.PurchaseItemRequest.item_halloffame_pkg);
					break;
				// The fever packages differ only in the number formatted into title and message
				// (15 or 30) and in the price request.
				case EnumClass.EnumStorePackage.fever_30m:
					package.Title = DataManager.instance.GetVaule("name_shop_item_0007") + " " + string.Format(DataManager.instance.GetVaule("name_shop_item_0011"), 15);
					package.Message = string.Format(DataManager.instance.GetVaule("desc_shop_item_0011"), 15, DataManager.instance.GetVaule("mail_tap1"), DataManager.instance.GetVaule("name_shop_item_0003"), DataManager.instance.GetVaule("name_shop_item_0004"));
					package.Price = GetPriceOfFunction(EnumClass.PurchaseFunctionRequest.func_fever_30m);
					break;
				case EnumClass.EnumStorePackage.fever_1h:
					package.Title = DataManager.instance.GetVaule("name_shop_item_0007") + " " + string.Format(DataManager.instance.GetVaule("name_shop_item_0011"), 30);
					package.Message = string.Format(DataManager.instance.GetVaule("desc_shop_item_0011"), 30, DataManager.instance.GetVaule("mail_tap1"), DataManager.instance.GetVaule("name_shop_item_0003"), DataManager.instance.GetVaule("name_shop_item_0004"));
					package.Price = GetPriceOfFunction(EnumClass.PurchaseFunctionRequest.func_fever_1h);
					break;
			}
			
			package.ItemSprite = packageSprites_[i];
			package.ItemList = (EnumClass.EnumStorePackage)i;
			package.UpdatePriceColor();
			itemPackageList.Add(package);
		}
	}
	
	public void AddGem()
	{
		gemItemList.Clear();

		// Builds one row per normal gem product; each has a bonus counterpart offset by
		// normalProductCount, e.g. with 5 products row 2 pairs request 2 with request 7.
		for (int i = 0; i < InAppPurchase.instance.normalProductCount; ++i)
		{
			var gem = Instantiate(contentGemItem_).transform;
			gem.SetParent(contentGemParent_);
			gem.localScale = Vector3.one;
			gem.localPosition = Vector3.zero;
			var normalGemRequest	= (EnumClass.PurchaseGemRequest)i;
			var bonusGemRequest		= (EnumClass.PurchaseGemRequest)(i + InAppPurchase.instance.normalProductCount);
			var normalGemCount		= GetGemCountOfProduct(normalGemRequest);
			var bonusGemCount		= GetGemCountOfProduct(bonusGemRequest);

			StoreGemItem item	= gem.GetComponent<StoreGemItem>();
			item.ItemSprite		= gemSprites_[i];
			item.Title			= string.Format(DataManager.instance.GetVaule("name_shop_item_0010"), normalGemCount);
			// The price always comes from the normal product, even when the row sells the bonus
			// product.
			item.Price			= InAppPurchase.instance.GetProductPrice((EnumClass.PurchaseGemRequest)i);


			bool useBonus		= false;

			// The bonus offer is used in global bonus mode, or when IsFirstPurchaseProduct returns
			// true for the bonus request.
			if (InAppPurchase.instance.IsBonusMode())
			{
				useBonus	= true;
			}
			else if (InAppPurchase.instance.IsFirstPurchaseProduct(bonusGemRequest))
			{
				useBonus	= true;
			}
			else
			{
				useBonus	= false;
			}

			// The row's Product decides what is bought, and the message shows that product's gem
			// count.
			if (!useBonus)
			{
				item.BonusMode	= false;
				item.Product	= normalGemRequest;
				item.Message	= string.Format(DataManager.instance.GetVaule("desc_shop_item_0010"), normalGemCount);
			}
			else
			{
				item.BonusMode	= true;
				item.Product	= bonusGemRequest;

				string buyMessage	= string.Format(DataManager.instance.GetVaule("desc_shop_item_0010"), bonusGemCount);
				string bonusString	= DataManager.instance.GetVaule("desc_shop_item_0010_first");
				// Bonus rows show the bonus gem count followed by the extra line on a new line.
				item.Message		= string.Format("{0}\n{1}", buyMessage, bonusString);
			}

			gemItemList.Add(item);
		}
	}
	
	public void TouchTabButton01()
	{
		// The same lock blocks all three tab handlers.
		if (preventTouchTab)
		{
			return;
		}

		// Fetches the controller from this object when the serialized reference is unset.
		if (tabButtonController_ == null)
		{
			tabButtonController_ = GetComponent<TabButtonController>();
		}
		tabButtonController_.SelectTabButton(0);

		// Outline materials of the localized texts in the target panel are reset before it is
		// shown.
		var localizeTexts = storeItem_.GetComponentsInChildren<LocalizeText>();
		for (int i = 0; i < localizeTexts.Length; i++)
			localizeTexts[i].ReserOutlineMaterial();

		SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);

		// Exactly one panel is active after each tab handler.
		storeItem_.SetActive(true);
		storePackage_.SetActive(false);
		storeGem_.SetActive(false);
	}

	public void TouchTabButton02()
	{
		if (preventTouchTab)
		{
			return;
		}

		if (tabButtonController_ == null)
		{
			tabButtonController_ = GetComponent<TabButtonController>();
		}
		tabButtonController_.SelectTabButton(1);

		var localizeTexts = storePackage_.GetComponentsInChildren<LocalizeText>();
		for (int i = 0; i < localizeTexts.Length; i++)
			localizeTexts[i].ReserOutlineMaterial();

		SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);

		storePackage_.SetActive(true);
		storeItem_.SetActive(false);
		storeGem_.SetActive(false);
	}

	public void TouchTabButton03()
	{
		if (preventTouchTab)
		{
			return;
		}

		if (tabButtonController_ == null)
		{
			tabButtonController_ = GetComponent<TabButtonController>();
		}
		tabButtonController_.SelectTabButton(2);

		var localizeTexts = storeGem_.GetComponentsInChildren<LocalizeText>();
		for (int i = 0; i < localizeTexts.Length; i++)
			localizeTexts[i].ReserOutlineMaterial();

		SoundManager.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);

		storeItem_.SetActive(false);
		storePackage_.SetActive(false);
		storeGem_.SetActive(true);
	}

	/// <summary>
	/// Gem rows are not included; only item and package rows update their price colour.
	/// </summary>
	private void UpdatePriceColor()
	{
		for (int i = 0; i < itemItemList.Count; i++)
		{
			itemItemList[i].UpdatePriceColor(); 
		}

		for (int i = 0; i < itemPackageList.Count; i++)
		{
			itemPackageList[i].UpdatePriceColor();
		}
	}

	#region Display
	private void UpdateHeart()
	{
		heartCount_.text = GameManager.instance.HeartCount.ToString();
	}

	private void UpdateGem()
	{
		// "#,##0" adds group separators, e.g. 12345 shows as "12,345" under a culture that uses
		// commas.
		gemCount_.text = GameManager.instance.GemCount.ToString("#,##0");
	}
	
	private void UpdateRevival()
	{
		revivalCount_.text = GameManager.instance.RevivalCount.ToString("#,##0");
	}
	
	private void UpdateTimer()
	{
		timerCount_.text = GameManager.instance.TimerCount.ToString("#,##0");
	}

	/// <summary>
	/// Chooses between three offer states. Bonus mode shows the bonus tag and timer on either the
	/// normal or the long tab. First-purchase mode shows only a tag and reverts spent bonus rows.
	/// Otherwise all bonus rows revert and every tag and timer is hidden.
	/// </summary>
	private void UpdateBonus()
	{
		if (InAppPurchase.instance.IsBonusMode())
		{
			if (useLongTab_)
			{
				bonusTag.SetActive(false);
				bonusTime.transform.parent.gameObject.SetActive(false);
				tabButtonLongBonusTag_.SetActive(true);
				tabButtonLongBonusTime.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				bonusTag.SetActive(true);
				bonusTime.transform.parent.gameObject.SetActive(true);
				tabButtonLongBonusTag_.SetActive(false);
				tabButtonLongBonusTime.transform.parent.gameObject.SetActive(false);
			}
		}
		else if (InAppPurchase.instance.IsFirstMode())
		{
			// Index i matches AddGem's row order, since both loop over normalProductCount.
			for (int i = 0; i < InAppPurchase.instance.normalProductCount; ++i)
			{
				StoreGemItem gemItem	= gemItemList[i];

				if (gemItem.BonusMode)
				{
					bool isPurchased	= InAppPurchase.instance.IsFirstPurchaseProduct(gemItem.Product);

					// A row reverts to its normal product i and plain message once
					// IsFirstPurchaseProduct returns false; the title already shows the normal
					// count.
					if (!isPurchased)
					{
						gemItem.Product	= (EnumClass.PurchaseGemRequest)i;
						gemItem.BonusMode	= false;
						gemItem.Message	= string.Format(DataManager.instance.GetVaule("desc_shop_item_0010"), GetGemCountOfProduct(gemItem.Product));
					}
				}
			}

			if (useLongTab_)
			{
				bonusTag.SetActive(false);
				bonusTime.transform.parent.gameObject.SetActive(false);
				tabButtonLongBonusTag_.SetActive(true);
				tabButtonLongBonusTime.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				bonusTag.SetActive(true);
				bonusTime.transform.parent.gameObject.SetActive(false);
				tabButtonLongBonusTag_.SetActive(false);
				tabButtonLongBonusTime.transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			// No bonus state is active, so every bonus row reverts unconditionally.
			for (int i = 0; i < InAppPurchase.instance.normalProductCount; ++i)
			{
				StoreGemItem gemItem	= gemItemList[i];

				if (gemItem.BonusMode)
				{
					gemItem.Product	= (EnumClass.PurchaseGemRequest)i;
					gemItem.BonusMode	= false;
					gemItem.Message	= string.Format(DataManager.instance.GetVaule("desc_shop_item_0010"), GetGemCountOfProduct(gemItem.Product));
				}
			}
			bonusTag.SetActive(false);
			bonusTime.transform.parent.gameObject.SetActive(false);
			tabButtonLongBonusTag_.SetActive(false);
			tabButtonLongBonusTime.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Row colours come first, then the counters, and UpdateBonus last, since it may rewrite gem
	/// rows.
	/// </summary>
	public override void UpdateDisplay()
	{
		UpdatePriceColor();
		UpdateHeart();
		UpdateGem();
		UpdateRevival();
		UpdateTimer();
		UpdateBonus();
	}

	private void Update()
	{
		// The heart timer is hidden while hearts are at maximum and shown otherwise, checked every
		// frame.
		if (heartTimer_.activeInHierarchy && GameManager.instance.IsHeartCountMax)
		{
			heartTimer_.SetActive(false);
		}
		else if (!heartTimer_.activeInHierarchy && !GameManager.instance.IsHeartCountMax)
		{
			heartTimer_.SetActive(true);
		}

		if (heartTimer_.activeInHierarchy)
		{
			// Only minutes and seconds are shown, zero-padded, e.g. 4 min 7 s gives "04:07"; any
			// hours are dropped.
			heartTimerText_.text = string.Format("{0:D2}:{1:D2}", GameManager.instance.heartRemainingTime_.Minute, GameManager.instance.heartRemainingTime_.Second);
		}

		var fixedTermSpan = new TimeSpan(GameManager.instance.fixedTermRemainingTime_.Ticks);
		// Whole hours are not wrapped at 24, e.g. 26 h 5 min 3 s gives "26:05:03".
		fixedTermTimer_.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)fixedTermSpan.TotalHours, fixedTermSpan.Minutes, fixedTermSpan.Seconds);

		var feverTimeSpan = new TimeSpan(GameManager.instance.feverTimeRemainingTime_.Ticks);
		feverTimeTimer_.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)feverTimeSpan.TotalHours, feverTimeSpan.Minutes, feverTimeSpan.Seconds);

		// The discount countdown shows hours and minutes only, and is updated only while its label
		// is active.
		if (bonusTime.gameObject.activeInHierarchy)
		{
			var discountTime = InAppPurchase.instance.GetDiscountRemainTime();
			bonusTime.text = string.Format("{0:D2}:{1:D2}", (int)discountTime.TotalHours, discountTime.Minutes);
		}

		if (tabButtonLongBonusTime.gameObject.activeInHierarchy)
		{
			var discountTime = InAppPurchase.instance.GetDiscountRemainTime();
			tabButtonLongBonusTime.text = string.Format("{0:D2}:{1:D2}", (int)discountTime.TotalHours, discountTime.Minutes);
		}
	}
	#endregion

	#region Server
	/// <summary>
	/// Searches the catalog linearly for the entry whose dataId equals the enum name; with no match
	/// the row shows an empty price.
	/// </summary>
	private string GetPriceOfItem(EnumClass.PurchaseItemRequest type)
	{
		DataShopItem item = Server.System.inst.shopItems.Find((obj) =>
		{
			return obj.dataId == type.ToString();
		});

		if (item != null)
		{
			return item.price.ToString();
		}

		return string.Empty;
	}

	private string GetPriceOfFunction(EnumClass.PurchaseFunctionRequest type)
	{
		DataFuncItem item = Server.System.inst.funcItems.Find((obj) =>
		{
			return obj.dataId == type.ToString();
		});

		if (item != null)
		{
			return item.price.ToString();
		}

		return string.Empty;
	}

	/// <summary>
	/// Returns the gem count as text, or an empty string when no cash entry matches.
	/// </summary>
	private string GetGemCountOfProduct(EnumClass.PurchaseGemRequest type)
	{
		DataCashItem item = Server.System.inst.cashItems.Find((obj) =>
		{
			return obj.dataId == type.ToString();
		});

		if (item != null)
		{
			return item.count.ToString();
		}

		return string.Empty;
	}

	/// <summary>
	/// Returns null when no entry matches; callers use the result directly.
	/// </summary>
	private DataShopItem GetItem(EnumClass.PurchaseItemRequest type)
	{
		DataShopItem item = Server.System.inst.shopItems.Find((obj) =>
		{
			return obj.dataId == type.ToString();
		});

		if (item != null)
		{
			return item;
		}

		return null;
	}
	#endregion

	#region TUT7 Function
	/// <summary>
	/// The only place preventTouchTab is cleared, so the tab handlers stay locked until this is
	/// called.
	/// </summary>
	public void ClearPreventTouchTab()
	{
		preventTouchTab = false;
	}
	#endregion
}
