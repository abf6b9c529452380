// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour: headless objects with tag, layer, activation
// (Awake/OnEnable/OnDisable), components, lookups by name and tag, and BroadcastMessage by method name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed partial class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelf_ = true, inScene = !Headless.loadingTemplate, keepOnLoad;
		[NonSerialized] Transform transform_;
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored as the layer here, unlike Unity, which logs an error and keeps the old
		/// layer when the value is outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform_ = (Transform)AddComponentRaw(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			if (inScene) Headless.objects.Add(this);
			foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transform_; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy { get { return activeSelf_ && (transform_.parent == null || transform_.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			bool was = activeInHierarchy;
			activeSelf_ = value;
			if (was && !activeInHierarchy) Headless.Deactivate(this);
			else if (!was && activeInHierarchy) Headless.Activate(this);
		}

		internal Component AddComponentRaw(Type type)
		{
			if (type == typeof(RectTransform) && transform_ != null && !(transform_ is RectTransform)) return transform_ = RectTransform.Replace(transform_);
			var c = (Component)Cloner.New(type);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && inScene) Headless.behaviours.Add(mb);
			return c;
		}
		public Component AddComponent(Type type)
		{
			var c = AddComponentRaw(type);
			if (inScene && activeInHierarchy && !Headless.quiet) Headless.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool inactive, List<T> list)
		{
			if (!inactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform) Collect(child.gameObject, inactive, list);
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var go in Headless.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[0]) continue;
				if (parts.Length == 1) return go;
				var t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// Any string matches by plain comparison here, and a tag nobody uses just gives an empty
		/// array, unlike Unity, which throws for a tag that is not defined in the project.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Headless.objects.Where(go => !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(this, methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static bool Broadcast(GameObject go, string method, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool any = Messages.Send(go, method, arg);
			foreach (Transform child in go.transform) any |= Broadcast(child.gameObject, method, arg);
			return any;
		}
	}

	public partial class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>
		/// Compares the strings only and never reports an undefined tag, while Unity logs an error
		/// when the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return go.tag == tag; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
	}

	public partial class Behaviour : Component
	{
		bool enabled_ = true;
		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value) return;
				enabled_ = value;
				if (this is MonoBehaviour mb && go.inScene && go.activeInHierarchy && mb.awoken && !destroyed)
					Messages.Call0(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return enabled_ && go.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
	}

	// Calls script methods by name as Unity does: any access level, declared on the class or a base class.
	static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
		public static MethodInfo Find(Type type, string name, bool noArg = false)
		{
			if (cache.TryGetValue((type, name, noArg), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= (noArg ? 0 : 1)).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return cache[(type, name, noArg)] = m;
		}
		// A script callback without argument (Awake, Update, ...): only a parameterless method of that name.
		public static void Call0(MonoBehaviour mb, string name) { Call(mb, name, null, true); }
		public static bool Call(MonoBehaviour mb, string name, object arg = null, bool noArg = false)
		{
			var m = Find(mb.GetType(), name, noArg);
			if (m == null) return false;
			var ps = m.GetParameters();
			try
			{
				var r = m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
				if (r is System.Collections.IEnumerator e) mb.StartCoroutine(e);
			}
			catch (Exception ex) { Debug.LogException(ex is TargetInvocationException ? ex.InnerException : ex); }
			return true;
		}
		public static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			if (go.activeInHierarchy)
				foreach (var c in go.components.ToList())
					if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) any |= Call(mb, name, arg);
			return any;
		}
	}
}
