// The player's hands and eyes: one command a line (README): tap, drag, key, wait, scene, gui, type, show. Touches go through
// the event system stand-in (Headless.Tap, Headless.Drag). A path's name may pick the nth of same-named siblings: Name#n.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
	/// <summary>
	/// Each Frame advances the game by this step, so "wait 1" runs 30 frames and "wait 0.5" runs
	/// 15.
	/// </summary>
	public const float FrameTime = 1f / 30;

	/// <summary>
	/// Blank lines and lines starting with "#" are skipped. Any exception is printed with its line,
	/// and the next line still runs.
	/// </summary>
	public static void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		// Everything after the command word, with its inner spaces kept, so object names that
		// contain spaces still match.
		var rest = line.Substring(words[0].Length).Trim();
		try
		{
			switch (words[0])
			{
			case "tap":
				// tap <path> [seconds]: a last word that is a number is the hold time, unless the whole line names the object
				if (words.Length > 2 && FindQuiet(rest) == null && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out var hold))
				{ if (Find(rest.Substring(0, rest.LastIndexOf(' ')).Trim()) is GameObject held) Headless.Tap(held, hold); }
				else if (Find(rest) is GameObject go) Headless.Tap(go);
				break;
			case "drag":
				// drag <path> <x> <y>: the last two words are the numbers. The words between the
				// command and those numbers are rejoined with single spaces to form the path.
				if (words.Length >= 4 && Find(string.Join(" ", words, 1, words.Length - 3)) is GameObject dragged)
					Headless.Drag(dragged, Number(words[words.Length - 2]), Number(words[words.Length - 1]));
				break;
			case "key":
				// The name must match a KeyCode member exactly, because the parse is
				// case-sensitive.
				if (Enum.TryParse<KeyCode>(rest, out var key)) { Headless.PressKey(key); Frame(); }
				else Console.WriteLine("host: no key " + rest);
				break;
			// Seconds are rounded to whole frames, so 0.01 gives no frames at all. The wait stops
			// early once a quit is requested.
			case "wait": for (int i = (int)Math.Round(Number(rest) / FrameTime); i > 0 && !Headless.QuitRequested; i--) Frame(); break;
			case "scene":
				// A scene is loaded only if a GameObject resource "Scene/<name>" loads. Otherwise
				// the command prints and does nothing.
				if (Resources.Load<GameObject>("Scene/" + rest) == null) { Console.WriteLine("host: no scene " + rest); break; }
				Application.LoadLevel(rest);
				Headless.RunUntil(() => Application.loadedLevelName == rest || Headless.QuitRequested, 100, FrameTime);
				Frame();
				break;
			case "gui":
				// OnGUI buttons are listed in GuiDrawn as "[label]", so the label must match a
				// button that was drawn.
				if (!Headless.GuiDrawn.Contains("[" + rest + "]")) { Console.WriteLine("host: no OnGUI button " + rest); break; }
				Headless.PressGuiButton(rest);
				Frame();
				break;
			case "type":
				// type <n> <text>: the nth OnGUI text field (as show numbers them) holds text from the next frame
				if (words.Length < 2 || !int.TryParse(words[1], out var field) || field < 1 || field > Headless.GuiDrawn.Count(d => d.StartsWith("{")))
				{ Console.WriteLine("host: no OnGUI text field " + (words.Length > 1 ? words[1] : "")); break; }
				// The text is everything after the field number. Fields are counted from 1 among
				// GuiDrawn entries that start with "{".
				Headless.TypeInGuiField(field, rest.Substring(words[1].Length).Trim());
				Frame();
				break;
			case "show": Show(rest); break;
			default: Console.WriteLine("host: unknown command " + line); break;
			}
		}
		catch (Exception e) { Console.WriteLine("host: " + line + " failed: " + e); }
	}

	static void Frame() { Headless.Frame(FrameTime); }
	/// <summary>
	/// The invariant culture makes "0.5" parse the same under any system locale. A bad number
	/// throws, and Run reports it.
	/// </summary>
	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static GameObject Find(string path)
	{
		var go = FindQuiet(path);
		if (go == null) Console.WriteLine("host: no active object " + path);
		return go;
	}

	// As GameObject.Find, but a name Name#n is the nth object of that name among its siblings (among the roots for the first).
	static GameObject FindQuiet(string path)
	{
		// Without '#' the path goes to GameObject.Find unchanged. With '#' the walk always starts
		// at the roots, even with a leading '/'.
		if (!path.Contains('#')) return GameObject.Find(path);
		Transform t = null;
		foreach (var part in path.TrimStart('/').Split('/'))
		{
			var at = part.LastIndexOf('#');
			var name = at < 0 ? part : part.Substring(0, at);
			int n = 1;
			// LastIndexOf lets a name that itself contains '#' keep all but its last suffix. A
			// suffix that is not a number finds nothing, and #0 or a negative n picks the first
			// sibling.
			if (at >= 0 && !int.TryParse(part.Substring(at + 1), out n)) return null;
			if ((t = Children(t).Where(s => s.name == name).Skip(n - 1).FirstOrDefault()) == null) return null;
		}
		// Only the final object is checked. An inactive ancestor already makes it inactive in the
		// hierarchy.
		return t.gameObject.activeInHierarchy ? t.gameObject : null;
	}

	// What the screen shows below path, or below each UI root (a Canvas or the top RectTransform of a root object:
	// the scene's canvases, the popups): each active object on a line, then what OnGUI drew and the URLs the game opened.
	static void Show(string path)
	{
		if (path != "") { if (Find(path) is GameObject go) Print(go.transform, 0, path); }
		else foreach (var root in Children(null)) ShowUi(root);
		int field = 0;
		// Text fields are numbered from 1 in draw order, the same numbering that type uses.
		if (Headless.GuiDrawn.Count > 0) Console.WriteLine("OnGUI: " + string.Join(" | ", Headless.GuiDrawn.Select(d => d.StartsWith("{") ? "{" + ++field + ": " + d.Substring(1) : d)));
		if (Headless.OpenedUrls.Count > 0) Console.WriteLine("opened: " + string.Join(" | ", Headless.OpenedUrls));
	}

	static void ShowUi(Transform t)
	{
		// Descent stops at the first RectTransform or Canvas, which is then printed whole. Above
		// that, only active children are searched.
		if (t is RectTransform || t.GetComponent<Canvas>() != null) Print(t, 0, PathOf(t));
		else foreach (Transform child in t) if (child.gameObject.activeSelf) ShowUi(child);
	}

	// The children of parent, or the root objects for none.
	static IEnumerable<Transform> Children(Transform parent)
	{
		// FindObjectsOfType returns only active objects, so inactive roots are never listed or
		// matched.
		return parent == null ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(r => r.parent == null) : parent.Cast<Transform>();
	}

	static string PathOf(Transform t) { return (t.parent == null ? "" : PathOf(t.parent) + "/") + Numbered(t); }

	// The name, with #n when it is the nth (n > 1) of same-named siblings, as a path picks it.
	static string Numbered(Transform t)
	{
		// Counts earlier siblings with the same name. The first stays plain and the second becomes
		// "Name#2", so FindQuiet picks it back.
		int n = Children(t.parent).TakeWhile(s => s != t).Count(s => s.name == t.name) + 1;
		return n > 1 ? t.name + "#" + n : t.name;
	}

	static void Print(Transform t, int depth, string name)
	{
		var line = new string(' ', depth * 2) + name;
		foreach (var c in t.GetComponents<Behaviour>())
		{
			// a disabled image or text is not drawn: it is marked (disabled)
			if (!c.enabled) { if (c is Image || c is Text || c is TMP_Text) line += " " + What(c) + " (disabled)"; continue; }
			if (c is Text || c is TMP_Text) line += " " + What(c);
			if (c is Toggle toggle) line += toggle.isOn ? " [on]" : " [off]";
			if (c is Image image && image.sprite != null) line += " " + What(c);
			// Shown only when below 1, with at most two decimals: 0.456 prints as "fill 0.46".
			if (c is Image filled && filled.fillAmount < 1) line += " fill " + filled.fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
			if (c is Selectable s && !s.IsInteractable()) line += " (not interactable)";
		}
		Console.WriteLine(line);
		// Inactive children are left out, along with everything under them.
		foreach (Transform child in t) if (child.gameObject.activeSelf) Print(child, depth + 1, Numbered(child));
	}

	static string What(Behaviour c)
	{
		// Newlines are escaped so that each object stays on one output line.
		if (c is Text text) return "\"" + text.text.Replace("\n", "\\n") + "\"";
		if (c is TMP_Text tmp) return "\"" + tmp.text.Replace("\n", "\\n") + "\"";
		// What is only called for a Text, TMP_Text or Image, so this cast holds.
		var sprite = ((Image)c).sprite;
		return sprite != null ? "<" + sprite.name + ">" : "image";
	}
}
