// J15 the store's receipt check: gems only for a receipt that billing issued for a paid purchase. J7 a new player's lobby.
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using static TestGame;

public class PurchaseAndLobbyTests
{
	/// <summary>
	/// A receipt shaped like the game's, with Store, TransactionID and Payload.
	/// </summary>
	static string Receipt(string id) { return JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = id, Payload = "signed " + id }); }

	/// <summary>
	/// Waits for the message popup, reads it, and dismisses it so the next message can show.
	/// </summary>
	static string Answer()
	{
		Wait(() => GameObject.Find("PopupMessage") != null);
		var text = Text("PopupMessage/Popup/Message");
		Click("PopupMessage/Popup/OneButton");
		return text;
	}

	// In the lobby's store, a made-up receipt sent as the game sends one is refused; the one billing issued for the gem row's paid
	// purchase credits its gems.
	[Fact]
	public void OnlyAReceiptBillingIssuedBuysGems()
	{
		Boot();
		ToLobby();
		LobbyMenuTests.Open("StoreButton");
		Click("PopupStore/Popup/Tab3");
		// The fourth gem row is the $59.99 one.
		var row = GameObject.Find("PopupStore/Popup/Gems/Content").transform.GetChild(3);
		Assert.Equal("$59.99", Text(row, "Button/Price"));

		var server = Singleton<ServerManager>.instance;
		server.StartWaitingServer();
		server.PurchaseGem(Receipt("GPA.made-up"), EnumClass.PurchaseGemRequest.pelronex_devildecides_tier_60);
		// The made-up receipt is refused and no gems are credited.
		Assert.EndsWith("billing check fail", Answer());
		Assert.Equal(0, server.GetGemCount());

		// Billing answers the next purchase with this receipt, and the row's button sends it
		// through the game's own path.
		Billing.PayNextPurchase(Receipt("GPA.60"));
		Click(row, "Button");
		Answer();
		// The credit comes from the server, so this waits for it.
		Wait(() => server.GetGemCount() == 15600);
	}

	// J7: a player who saw the opening but has no stage data yet opens the lobby on stage 1.
	[Fact]
	public void NewPlayersLobbyOpensOnTheFirstStage()
	{
		Boot();
		ToLobby();
		// Sorted by name, the first button is stage 1.
		var first = Object.FindObjectsOfType<StageButton>().OrderBy(b => b.name).First();
		Assert.Equal(first.transform.position, ProfileControl.SP.transform.position);
	}
}
