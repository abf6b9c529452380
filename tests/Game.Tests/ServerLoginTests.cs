using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Parse;
using UnityEngine;
using Xunit;

public class ServerLoginTests
{
	// J1: a new device signs up and connects; at its next start it logs in as the same player, connects again and gets its mail
	[Fact]
	public void DeviceSignsUpThenLogsInAgainAndConnects()
	{
		// Everything is reset so the device is new: no stored id, no Facebook login.
		Headless.Reset(); ParseServer.Reset(); FB.LogOut(); FacebookAccount.User = null;
		ParseServer.Add("DataShopItem", new Dictionary<string, object> { { "dataId", "item_starter_pkg" }, { "price", 30 } });

		TestGame.Start();
		// Sign-up stores the id and key in PlayerPrefs; the server user's username is that id.
		string id = PlayerPrefs.GetString("user_id"), key = PlayerPrefs.GetString("user_key");
		var user = ParseServer.Find("_User").Single();
		Assert.Equal(id, user["username"]);
		var player = Server.System.inst.currentUser.player;
		Assert.Equal(((ParseServer.Pointer)user["player"]).ObjectId, player.ObjectId);
		// The connect key is the objectId of the LogConnect row.
		Assert.Equal(ParseServer.Find("LogConnect").Single()["objectId"], Server.System.inst.currentUser.connectKey);
		Assert.Equal(30, Server.System.inst.shopItems.Single().price);
		Assert.Equal("ServerSystem", Server.System.inst.gameObject.name);
		Assert.Equal(0.5f, Singleton<UIManager>.instance.GetLoadingProgress());

		// next start of the app on the same device (same stored id/key, no current user yet), with a gift waiting
		ParseServer.Add("Reward", new Dictionary<string, object> { { "owner", player }, { "type", "daily" }, { "money", 5 }, { "status", 0 } });
		Headless.Reset(); ParseUser.LogOut();
		// The same id and key are stored again, so the second start logs in rather than signing
		// up.
		PlayerPrefs.SetString("user_id", id); PlayerPrefs.SetString("user_key", key);
		TestGame.Start();
		// Still one user, so no second sign-up happened.
		Assert.Single(ParseServer.Find("_User"));
		Assert.Equal(player.ObjectId, Server.System.inst.currentUser.player.ObjectId);
		// Each start logs one connect.
		Assert.Equal(2, ParseServer.Find("LogConnect").Count);
		Assert.True(Headless.RunUntil(() => Singleton<GameManager>.instance.CurrentRewardMailCount == 1, 300));
	}
}
