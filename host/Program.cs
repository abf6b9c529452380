// The start: plays the Unity player's part for the game's scripts. It names the PlayerPrefs file, supplies the scenes' root
// objects through the scene hook, loads Title and runs frames (Debug.Log lines and scene changes are printed) until the flow
// has left the title and stays in one scene for 150 frames, Application.Quit is called, or the frame limit (first argument, default 3000) passes.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Headless.PlayerPrefsPath = Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.json");
		// A scene's roots are the children of its view Resources/Scene/<name>.prefab; Title without a view gets its two roots.
		Headless.SceneHook = scene =>
		{
			var view = Resources.Load<GameObject>("Scene/" + scene);
			if (view != null)
				foreach (Transform root in view.transform) UnityEngine.Object.Instantiate(root.gameObject).name = root.name;
			else if (scene == "Title")
			{
				new GameObject("Detector").AddComponent<Detector>();
				new GameObject("TitleManager").AddComponent<TitleManager>();
			}
		};
		Application.LoadLevel("Title");
		int limit = args.Length > 0 ? int.Parse(args[0]) : 3000, settled = 0;
		string scene = null;
		for (int i = 0; i < limit && !Headless.QuitRequested && settled < 150; i++)
		{
			Headless.Frame(1f / 30);
			settled = Application.loadedLevelName == scene && scene != "Title" ? settled + 1 : 0;
			scene = Application.loadedLevelName;
		}
		Headless.ApplicationQuit();
		Console.WriteLine("host: stopped in scene " + Application.loadedLevelName + " after " + Time.frameCount + " frames");
		return 0;
	}
}
