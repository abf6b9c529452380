// The player's hands and eyes: one command a line (README): tap, drag, key, wait, scene, gui, show. Touches go through
// the event system stand-in (Headless.Tap, Headless.Drag).
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
	public const float FrameTime = 1f / 30;

	public static void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		var rest = line.Substring(words[0].Length).Trim();
		try
		{
			switch (words[0])
			{
			case "tap": if (Find(rest) is GameObject go) Headless.Tap(go); break;
			case "drag":
				if (words.Length >= 4 && Find(string.Join(" ", words, 1, words.Length - 3)) is GameObject dragged)
					Headless.Drag(dragged, Number(words[words.Length - 2]), Number(words[words.Length - 1]));
				break;
			case "key":
				if (Enum.TryParse<KeyCode>(rest, out var key)) { Headless.PressKey(key); Frame(); }
				else Console.WriteLine("host: no key " + rest);
				break;
			case "wait": for (int i = (int)Math.Round(Number(rest) / FrameTime); i > 0 && !Headless.QuitRequested; i--) Frame(); break;
			case "scene":
				if (Resources.Load<GameObject>("Scene/" + rest) == null) { Console.WriteLine("host: no scene " + rest); break; }
				Application.LoadLevel(rest);
				Headless.RunUntil(() => Application.loadedLevelName == rest && !Headless.QuitRequested, 100, FrameTime);
				Frame();
				break;
			case "gui":
				if (!Headless.GuiDrawn.Contains("[" + rest + "]")) { Console.WriteLine("host: no OnGUI button " + rest); break; }
				Headless.PressGuiButton(rest);
				Frame();
				break;
			case "show": Show(rest); break;
			default: Console.WriteLine("host: unknown command " + line); break;
			}
		}
		catch (Exception e) { Console.WriteLine("host: " + line + " failed: " + e); }
	}

	static void Frame() { Headless.Frame(FrameTime); }
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static GameObject Find(string path)
	{
		var go = GameObject.Find(path);
		if (go == null) Console.WriteLine("host: no active object " + path);
		return go;
	}

	// What the screen shows below path, or below each UI root (a Canvas or the top RectTransform of a root object:
	// the scene's canvases, the popups): each active object on a line, then what OnGUI drew.
	static void Show(string path)
	{
		if (path != "") { if (Find(path) is GameObject go) Print(go.transform, 0, path); }
		else foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) ShowUi(root);
		if (Headless.GuiDrawn.Count > 0) Console.WriteLine("OnGUI: " + string.Join(" | ", Headless.GuiDrawn));
	}

	static void ShowUi(Transform t)
	{
		if (t is RectTransform || t.GetComponent<Canvas>() != null) Print(t, 0, PathOf(t));
		else foreach (Transform child in t) if (child.gameObject.activeSelf) ShowUi(child);
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	static void Print(Transform t, int depth, string name)
	{
		var line = new string(' ', depth * 2) + name;
		foreach (var c in t.GetComponents<Behaviour>().Where(b => b.enabled))
		{
			if (c is Text text) line += " \"" + text.text.Replace("\n", "\\n") + "\"";
			if (c is TMP_Text tmp) line += " \"" + tmp.text.Replace("\n", "\\n") + "\"";
			if (c is Toggle toggle) line += toggle.isOn ? " [on]" : " [off]";
			if (c is Image image && image.sprite != null) line += " <" + image.sprite.name + ">";
			if (c is Image filled && filled.fillAmount < 1) line += " fill " + filled.fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
			if (c is Selectable s && !s.IsInteractable()) line += " (not interactable)";
		}
		Console.WriteLine(line);
		foreach (Transform child in t) if (child.gameObject.activeSelf) Print(child, depth + 1, child.name);
	}
}
