// Stand-in for Unity's PlayerPrefs: headless, kept in memory; when Headless.PlayerPrefsPath is set, read from and saved to
// that JSON file on every change (an object of key → int/float/string).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> data = new Dictionary<string, object>();
		static string loadedFrom;
		internal static void Clear() { data.Clear(); loadedFrom = null; }

		static Dictionary<string, object> Data
		{
			get
			{
				var path = Headless.PlayerPrefsPath;
				if (path != null && path != loadedFrom)
				{
					loadedFrom = path;
					if (File.Exists(path))
						foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
							data[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
				}
				if (path == null) loadedFrom = null;
				return data;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		/// <summary>
		/// Each set writes the whole file when a path is set, where Unity writes to disk only on
		/// Save or on quit.
		/// </summary>
		public static void SetInt(string key, int value) { Data[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Data[key] = value; Save(); }
		public static void SetString(string key, string value) { Data[key] = value; Save(); }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void Save()
		{
			if (Headless.PlayerPrefsPath != null) File.WriteAllText(Headless.PlayerPrefsPath, JsonConvert.SerializeObject(Data, Formatting.Indented));
		}
	}
}
