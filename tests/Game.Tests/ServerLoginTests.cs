// J1, online part: ServerManager from onServerInit through device login and connect to Initialized(), on the Parse stand-in.
using System.Linq;
using System.Threading;
using Facebook.Unity;
using Parse;
using UnityEngine;
using Xunit;

public class ServerLoginTests
{
	static ServerManager Boot()
	{
		Object.Instantiate(Resources.Load<GameObject>("Prefab/UI/DDDUI"));
		var sm = new GameObject("ServerManager").AddComponent<ServerManager>();
		Assert.True(Headless.RunUntil(() => { Thread.Sleep(1); return sm.Initialized(); }, 2000));
		return sm;
	}

	[Fact]
	public void DeviceSignsUpThenLogsInAgainAndConnects()
	{
		Headless.Reset(); ParseServer.Reset(); FB.LogOut(); FacebookAccount.User = null;
		ParseServer.Add("DataShopItem", new System.Collections.Generic.Dictionary<string, object> { { "dataId", "item_starter_pkg" }, { "price", 30 } });

		Boot();
		string id = PlayerPrefs.GetString("user_id"), key = PlayerPrefs.GetString("user_key");
		var user = ParseServer.Find("_User").Single();
		Assert.Equal(id, user["username"]);
		var player = Server.System.inst.currentUser.player;
		Assert.Equal(((ParseServer.Pointer)user["player"]).ObjectId, player.ObjectId);
		Assert.Equal(ParseServer.Find("LogConnect").Single()["objectId"], Server.System.inst.currentUser.connectKey);
		Assert.Equal(30, Server.System.inst.shopItems.Single().price);
		Assert.Equal("ServerSystem", Server.System.inst.gameObject.name);
		Assert.Equal(0.5f, Singleton<UIManager>.instance.GetLoadingProgress());

		// next start of the app on the same device: same stored id/key, no current user yet
		Headless.Reset(); ParseUser.LogOut();
		PlayerPrefs.SetString("user_id", id); PlayerPrefs.SetString("user_key", key);
		Boot();
		Assert.Single(ParseServer.Find("_User"));
		Assert.Equal(player.ObjectId, Server.System.inst.currentUser.player.ObjectId);
		Assert.Equal(2, ParseServer.Find("LogConnect").Count);
	}
}
