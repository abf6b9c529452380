// The start: plays the Unity player's part for the game's scripts. It names the PlayerPrefs file, seeds the Parse stand-in
// with the server's catalog, supplies the scenes' root objects through the scene hook, loads Title and runs frames (Debug.Log
// lines, scene changes and the server's events are printed) until the scene after LevelDesign has run 30 frames,
// Application.Quit is called, or the frame limit (first argument, default 3000) passes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Headless.PlayerPrefsPath = Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.json");
		foreach (var table in JObject.Parse(Resources.Load<TextAsset>("Data/ServerCatalog").text).Properties())
			foreach (JObject row in table.Value) ParseServer.Add(table.Name, row.ToObject<Dictionary<string, object>>());
		Headless.SceneHook = SceneRoots;
		new GameObject("StartLog").AddComponent<StartLog>();
		Application.LoadLevel("Title");
		int limit = args.Length > 0 ? int.Parse(args[0]) : 3000, settled = 0;
		for (int i = 0; i < limit && !Headless.QuitRequested && settled < 30; i++)
		{
			Headless.Frame(1f / 30);
			if (Application.loadedLevelName != "Title" && Application.loadedLevelName != "LevelDesign") settled++;
		}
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
}
