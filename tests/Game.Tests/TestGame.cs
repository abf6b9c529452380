// Shared start for the job tests: a fresh player loop, an empty Parse server seeded with the game's catalog,
// no Facebook user, then the managers and the UI from their views, run until the server is initialized.
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using Xunit;

public static class TestGame
{
	public static void Reset()
	{
		Headless.Reset(); ParseServer.Reset(); ParseUser.LogOut(); FB.LogOut();
		FacebookAccount.User = null; FacebookAccount.Friends.Clear(); FacebookAccount.InvitableFriends.Clear();
		var catalog = JObject.Parse(Resources.Load<TextAsset>("Data/ServerCatalog").text);
		foreach (var table in catalog.Properties())
			foreach (JObject row in table.Value)
				ParseServer.Add(table.Name, row.ToObject<Dictionary<string, object>>());
	}

	// Resets, then builds what Detector builds in every scene and waits for the server login and connect.
	public static void Boot()
	{
		Reset();
		Object.Instantiate(Resources.Load<GameObject>("Prefab/Manager/DDDManager"));
		Object.Instantiate(Resources.Load<GameObject>("Prefab/UI/DDDUI"));
		Assert.True(Headless.RunUntil(() => Singleton<ServerManager>.instance.Initialized(), 600));
	}
}
