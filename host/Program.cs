// The start: plays the Unity player's part for the game's scripts. It names the PlayerPrefs file, supplies the scenes' root
// objects through the scene hook, loads Title and runs frames (Debug.Log lines and scene changes are printed) until the flow
// has left the title and settled, Application.Quit is called, or the frame limit (first argument, default 3000) passes.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Headless.PlayerPrefsPath = Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.json");
		Headless.SceneHook = scene =>
		{
			if (scene == "Title") new GameObject("Detector").AddComponent<Detector>();
		};
		Application.LoadLevel("Title");
		int limit = args.Length > 0 ? int.Parse(args[0]) : 3000, after = 0;
		for (int i = 0; i < limit && !Headless.QuitRequested && after < 90; i++)
		{
			Headless.Frame(1f / 30);
			if (Application.loadedLevelName != "Title") after++;
		}
		Headless.ApplicationQuit();
		Console.WriteLine("host: stopped in scene " + Application.loadedLevelName + " after " + Time.frameCount + " frames");
		return 0;
	}
}
