// Stand-in for Unity's Resources and TextAsset: headless loading from files under Headless.ResourcesRoot.
//
// Resources.Load(path) looks for <ResourcesRoot>/<path>.<ext>:
//  .prefab  a view: a GameObject template (not in the scene, no Awake; Instantiate makes live copies). JSON:
//     { "name": "Root", "tag": "Untagged", "layer": 0, "active": true,
//       "position": [x, y, z], "rotation": [ex, ey, ez], "scale": [x, y, z],      (local; rotation in Euler degrees)
//       "components": [ { "type": "ClassName", "enabled": true, "fields": { "fieldName": value, ... } }, ... ],
//       "children": [ { same shape }, ... ] }
//     "type" is a class name (or full name) in the game (assembly Game) or the stand-ins (Stubs); "Transform"/"RectTransform" set the
//     object's own transform ("RectTransform" makes it one: anchorMin, anchorMax, pivot, sizeDelta, anchoredPosition).
//     Fields are set as Unity serializes them: public fields and [SerializeField] private/protected ones, base classes
//     included (engine components also take public properties). Values:
//       numbers, strings, bools; enums by name ("A" or "A, B" for flags) or number;
//       Vector2/3/4, Color, Quaternion, Rect, Bounds: [numbers in field order] (Quaternion: 3 Euler angles or x,y,z,w;
//         Color [r,g,b] has alpha 1, or "#RRGGBB" / "#RRGGBBAA") or {"x":..,...};
//       arrays and List<T>: [ ... ]; nested [Serializable] classes/structs: { "field": value, ... };
//       objects of the same file: {"ref": "Child/Sub"} (path from the root, "" = the root), the component of the field's
//         type on it, or {"ref": "Child/Sub", "component": "Image"};
//       other resources: {"resource": "Prefab/X"} (loaded as the field's type, or {"resource": .., "type": "GameObject"});
//         a plain string for a field of an asset type (Sprite, Texture2D, AudioClip, Material, Font, GameObject, ...) is
//         such a resource path too; art that has no file is a blank placeholder named after the last path part;
//       an inline asset: { "name": "...", fields... } for a non-component asset type (e.g. RuntimeAnimatorController).
//  .asset   an asset written as an inline asset, of the requested type or of its "type" (e.g. {"type":
//           "RuntimeAnimatorController", "states": [{"name":"Idle","length":1,"value":0,"loop":true}, ...]}).
//  .json .txt .bytes .csv .xml (anything else)   a TextAsset (text, bytes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		internal TextAsset(byte[] data) { bytes = data; text = System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		public override string ToString() { return text; }
	}

	public static partial class Resources
	{
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
			return cache[(path, type)] = LoadNew(path, type);
		}

		static Object LoadNew(string path, Type type)
		{
			var full = Path.Combine(Headless.ResourcesRoot, path.Replace('\\', '/'));
			var dir = Path.GetDirectoryName(full);
			var files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)).ToArray() : new string[0];
			string File(string ext) { return files.FirstOrDefault(f => f.EndsWith(ext, StringComparison.OrdinalIgnoreCase)); }
			var name = Path.GetFileName(full);
			if (File(".prefab") is string prefab && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
			{
				var go = ViewLoader.Load(JObject.Parse(System.IO.File.ReadAllText(prefab)));
				return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
			}
			if (File(".asset") is string asset && type != typeof(GameObject))
			{
				var j = JObject.Parse(System.IO.File.ReadAllText(asset));
				return (Object)ViewLoader.Inline(j, j["type"] != null ? ViewLoader.FindType((string)j["type"]) : type, name);
			}
			var data = files.FirstOrDefault(f => !f.EndsWith(".prefab") && !f.EndsWith(".asset") && !f.EndsWith(".meta"));
			if (data != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(System.IO.File.ReadAllBytes(data)) { name = name };
			return Placeholder(type, name);
		}

		// Missing art: a blank asset of the requested type named after the resource.
		internal static Object Placeholder(Type type, string name)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			var o = typeof(Texture).IsAssignableFrom(type) ? new Texture2D(1, 1) : (Object)Cloner.New(type);
			o.name = name;
			return o;
		}
	}

	static class ViewLoader
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			if (types.Count == 0) try { Assembly.Load("Game"); } catch (IOException) { }
			var stubs = typeof(Object).Assembly;
			t = AppDomain.CurrentDomain.GetAssemblies().Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.Where(x => x.FullName == name || x.Name == name).OrderBy(x => x.FullName == name ? 0 : x.Namespace == null ? 1 : x.Namespace == "UnityEngine" ? 2 : 3).FirstOrDefault();
			if (t == null) throw new Exception("view: no type named " + name);
			return types[name] = t;
		}

		public static GameObject Load(JObject json)
		{
			var later = new List<Action<GameObject>>();
			GameObject root;
			bool was = Headless.loadingTemplate;
			Headless.loadingTemplate = true;
			try { using (Headless.Quiet()) { root = Build(json, later); foreach (var a in later) a(root); } }
			finally { Headless.loadingTemplate = was; }
			return root;
		}

		static GameObject Build(JObject j, List<Action<GameObject>> later)
		{
			var go = new GameObject((string)j["name"] ?? "GameObject");
			go.tag = (string)j["tag"] ?? "Untagged";
			go.layer = (int?)j["layer"] ?? 0;
			go.activeSelf_ = (bool?)j["active"] ?? true;
			var t = go.transform;
			if (j["position"] != null) t.localPosition = (Vector3)Value(j["position"], typeof(Vector3), later);
			if (j["rotation"] != null) t.localRotation = (Quaternion)Value(j["rotation"], typeof(Quaternion), later);
			if (j["scale"] != null) t.localScale = (Vector3)Value(j["scale"], typeof(Vector3), later);
			foreach (JObject c in j["components"] ?? new JArray())
			{
				var type = FindType((string)c["type"]);
				var comp = type == typeof(Transform) ? go.transform : go.AddComponentRaw(type);
				if (c["enabled"] != null && comp is Behaviour b) b.enabled = (bool)c["enabled"];
				foreach (var p in (JObject)c["fields"] ?? new JObject()) SetMember(comp, p.Key, p.Value, later);
			}
			foreach (JObject child in j["children"] ?? new JArray()) Build(child, later).transform.SetParent(t, false);
			return go;
		}

		static void SetMember(object target, string name, JToken value, List<Action<GameObject>> later)
		{
			var type = target.GetType();
			var f = Cloner.Fields(type, typeof(object)).FirstOrDefault(x => x.Name == name && Cloner.Serialized(x, x.DeclaringType.Assembly == typeof(Object).Assembly));
			if (f != null) { Assign(value, f.FieldType, later, v => f.SetValue(target, v)); return; }
			var p = type.GetProperty(name);
			if (p != null && p.DeclaringType.Assembly != typeof(Object).Assembly) p = null;
			if (p == null || !p.CanWrite) throw new Exception("view: " + type.Name + " has no serialized field " + name);
			Assign(value, p.PropertyType, later, v => p.SetValue(target, v));
		}

		// Sets a value now, or once the whole file is built when it refers to an object of the file.
		static void Assign(JToken value, Type type, List<Action<GameObject>> later, Action<object> set)
		{
			if (value is JObject o && o["ref"] != null) later.Add(root => set(Ref(root, o, type)));
			else { int n = later?.Count ?? 0; var v = Value(value, type, later); set(v); if (type.IsValueType && later?.Count > n) later.Add(root => set(v)); }
		}

		static object Ref(GameObject root, JObject o, Type type)
		{
			var path = (string)o["ref"];
			var t = path == "" || path == "." ? root.transform : root.transform.Find(path);
			if (t == null) throw new Exception("view: no object at " + path + " under " + root.name);
			if (o["component"] != null) return t.gameObject.GetComponent(FindType((string)o["component"]));
			return type == typeof(GameObject) || type == typeof(Object) ? t.gameObject : (object)t.gameObject.GetComponent(type);
		}

		static object Value(JToken v, Type type, List<Action<GameObject>> later)
		{
			if (v == null || v.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (v.Type == JTokenType.String) return Resource((string)v, type);
				var o = (JObject)v;
				if (o["resource"] != null) return Resource((string)o["resource"], o["type"] != null ? FindType((string)o["type"]) : type);
				return Inline(o, type, (string)o["name"]);
			}
			if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v) : Enum.ToObject(type, (int)v);
			if (type == typeof(string)) return (string)v;
			if (type.IsPrimitive) return Convert.ChangeType(((JValue)v).Value, type, CultureInfo.InvariantCulture);
			if (type == typeof(Color) && v.Type == JTokenType.String)
			{
				var h = ((string)v).TrimStart('#');
				float B(int i) { return i + 2 <= h.Length ? Convert.ToInt32(h.Substring(i, 2), 16) / 255f : 1; }
				return new Color(B(0), B(2), B(4), B(6));
			}
			if (type == typeof(Quaternion) && v is JArray qa && qa.Count == 3) return Quaternion.Euler((float)qa[0], (float)qa[1], (float)qa[2]);
			if (type == typeof(Color) && v is JArray ca && ca.Count == 3) return new Color((float)ca[0], (float)ca[1], (float)ca[2]);
			var elem = Cloner.ElementType(type);
			if (elem != null)
			{
				var arr = (JArray)v;
				var list = type.IsArray ? (IList)Array.CreateInstance(elem, arr.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < arr.Count; i++)
				{
					int k = i;
					if (!type.IsArray) list.Add(elem.IsValueType ? Activator.CreateInstance(elem) : null);
					Assign(arr[i], elem, later, x => list[k] = x);
				}
				return list;
			}
			object r = Cloner.New(type);
			if (v is JArray a)
			{
				var fs = type.GetFields(BindingFlags.Instance | BindingFlags.Public).ToArray();
				for (int i = 0; i < a.Count && i < fs.Length; i++) fs[i].SetValue(r, Value(a[i], fs[i].FieldType, later));
			}
			else foreach (var p in (JObject)v) SetMember(r, p.Key, p.Value, later);
			return r;
		}

		static Object Resource(string path, Type type)
		{
			return Resources.Load(path, type) ?? (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) ? throw new Exception("view: no resource " + path) : null);
		}

		public static object Inline(JObject o, Type type, string name)
		{
			var asset = (Object)Cloner.New(type);
			asset.name = name ?? type.Name;
			foreach (var p in o) if (p.Key != "name" && p.Key != "type") SetMember(asset, p.Key, p.Value, null);
			return asset;
		}
	}
}
