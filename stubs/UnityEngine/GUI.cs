// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout) of the debug tools (OnGUI runs every frame): nothing is drawn;
// the labels, buttons and text fields a frame's OnGUI drew are kept in Headless.GuiDrawn, a GUILayout.Button reports a press only
// after a test or the host asks for it with Headless.PressGuiButton(label), and a text field returns what Headless.TypeInGuiField typed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}
	public partial class GUIStyleState { public Color textColor; }
	public sealed partial class GUILayoutOption { }

	public static partial class GUI
	{
		public static bool enabled { get; set; } = true;
		public static void Label(Rect position, string text, GUIStyle style) { Headless.Drew(text); }
	}

	public static partial class GUILayout
	{
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Label(string text, params GUILayoutOption[] options) { Headless.Drew(text); }
		// A text field is drawn as "{text}"; what the host or a test typed in the nth field drawn in a frame replaces its text.
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			Headless.Drew("{" + text + "}");
			int field = Headless.GuiFieldsDrawn();
			return Headless.guiTyped.Remove(field, out var typed) ? typed : text;
		}
		/// <summary>
		/// While GUI.enabled is false the press is not spent; it stays queued until a frame draws
		/// the button while enabled.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options) { Headless.Drew("[" + text + "]"); return GUI.enabled && Headless.guiPresses.Remove(text); }
	}

	public static partial class Headless
	{
		internal static readonly HashSet<string> guiPresses = new HashSet<string>();
		static readonly List<string> guiDrawn = new List<string>();
		static int guiFrame = -1;
		internal static readonly Dictionary<int, string> guiTyped = new Dictionary<int, string>();
		// Presses the OnGUI button with this label the next time a script's OnGUI draws it.
		public static void PressGuiButton(string label) { guiPresses.Add(label); }
		// Types text into the nth (from 1) text field that a script's OnGUI draws next.
		public static void TypeInGuiField(int n, string text) { guiTyped[n] = text; }
		internal static int GuiFieldsDrawn() { return guiDrawn.Count(d => d.StartsWith("{")); }
		// What OnGUI drew in the last frame: labels as their text, buttons as "[label]", text fields as "{text}".
		public static IReadOnlyList<string> GuiDrawn { get { return guiFrame == Time.frameCount ? guiDrawn : new List<string>(); } }
		internal static void Drew(string text)
		{
			if (guiFrame != Time.frameCount) { guiDrawn.Clear(); guiFrame = Time.frameCount; }
			guiDrawn.Add(text);
		}
	}
}
