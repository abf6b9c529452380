// The start: plays the Unity player's part for the game's scripts. It names the PlayerPrefs file, opens the Parse stand-in
// on its file beside it (a new server is seeded with the catalog), reads the device's Facebook account from the file beside
// it and keeps its Facebook login in another (until logout), supplies the scenes' root objects through the scene hook,
// loads Title (or the scene named by the first argument, alone, as the editor plays one) and runs frames (Debug.Log lines,
// scene changes and the server's events are printed) until the scene after LevelDesign (or the named scene) has run 30
// frames, Application.Quit is called, or 3000 frames pass. Then it runs the player's commands from standard input
// (Commands.cs) and quits at the end of input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		var dir = Environment.CurrentDirectory;
		Headless.PlayerPrefsPath = Path.Combine(dir, "PlayerPrefs.json");
		if (!ParseServer.Open(Path.Combine(dir, "ParseServer.json")))
			foreach (var table in JObject.Parse(Resources.Load<TextAsset>("Data/ServerCatalog").text).Properties())
				foreach (JObject row in table.Value) ParseServer.Add(table.Name, row.ToObject<Dictionary<string, object>>());
		ReadFacebookAccount(Path.Combine(dir, "Facebook.json"));
		FacebookAccount.LoginPath = Path.Combine(dir, "FacebookLogin.json");
		Headless.SceneHook = SceneRoots;
		new GameObject("StartLog").AddComponent<StartLog>();
		var scene = args.Length > 0 ? args[0] : "Title";
		if (Resources.Load<GameObject>("Scene/" + scene) == null) { Console.WriteLine("host: no scene " + scene); return 1; }
		Application.LoadLevel(scene);
		for (int i = 0, settled = 0; i < 3000 && !Headless.QuitRequested && settled < 30; i++)
		{
			Headless.Frame(Commands.FrameTime);
			if (scene != "Title" || Application.loadedLevelName != "Title" && Application.loadedLevelName != "LevelDesign") settled++;
		}
		string line;
		while (!Headless.QuitRequested && (line = Console.ReadLine()) != null) Commands.Run(line.Trim());
		Headless.ApplicationQuit();
		Console.WriteLine("host: stopped in scene " + Application.loadedLevelName + " after " + Time.frameCount + " frames");
		return 0;
	}

	// Engine scenes are not written: each child of the scene's view Scene/<name> is a root object of the scene.
	static void SceneRoots(string scene)
	{
		var view = Resources.Load<GameObject>("Scene/" + scene);
		if (view != null)
			foreach (Transform root in view.transform) UnityEngine.Object.Instantiate(root.gameObject).name = root.name;
	}

	// The device's Facebook account (format in the README). A friend with scores plays the game: while the server has no
	// player linked to that Facebook id, one is added with those best scores.
	static void ReadFacebookAccount(string path)
	{
		if (!File.Exists(path)) return;
		var account = JObject.Parse(File.ReadAllText(path));
		(string id, string name) Person(JToken p) { return ((string)p["id"], (string)p["name"]); }
		if (account["user"] != null) FacebookAccount.User = Person(account["user"]);
		foreach (var friend in account["friends"] ?? new JArray())
		{
			var (id, name) = Person(friend);
			FacebookAccount.Friends.Add((id, name));
			if (!(friend["scores"] is JObject scores) || ParseServer.Find("Player", r => r.TryGetValue("linkId", out var link) && Equals(link, "fb://" + id)).Count > 0) continue;
			var stages = scores.Properties().ToDictionary(s => int.Parse(s.Name), s => (int)s.Value);
			var player = new ParseServer.Pointer("Player", ParseServer.Add("Player", new Dictionary<string, object> {
				{ "name", name }, { "facebookId", id }, { "linkId", "fb://" + id }, { "stage", stages.Keys.DefaultIfEmpty(0).Max() } }));
			foreach (var s in stages) ParseServer.Add("Score", new Dictionary<string, object> { { "player", player }, { "stage", s.Key }, { "scoreMax", s.Value } });
		}
		foreach (var friend in account["invitable"] ?? new JArray()) FacebookAccount.InvitableFriends.Add(Person(friend));
	}
}
