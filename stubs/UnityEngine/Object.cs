// Stand-in for Unity's UnityEngine.Object and the serialization attributes: headless object identity, Instantiate (deep copy with
// references remapped into the copy), deferred Destroy, DontDestroyOnLoad, FindObject(s)OfType, and Unity's "== null" for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string name_;
		public virtual string name { get { return name_; } set { name_ = value; } }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && Dead(this); }
		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Headless.destroyQueue.Add((obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { Headless.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the hierarchy even when given a child, while Unity only keeps root
			// objects and warns for a child.
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in Headless.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			var arr = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr[i] = found[i];
			return arr;
		}

		internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }
	}

	public partial class ScriptableObject : Object { }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// The min and max arguments are dropped here, while Unity's RangeAttribute keeps them in its
	/// min and max fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

	// Copies objects as Unity's Instantiate does: a GameObject (or a component's GameObject) with its whole hierarchy; serialized
	// field values are copied deeply and references to objects inside the copied hierarchy point into the copy.
	static class Cloner
	{
		public static Object Clone(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			// A copy of an object with no GameObject, such as a ScriptableObject, is a memberwise
			// copy here, so lists and class fields stay shared with the original, while Unity
			// copies serialized fields deeply.
			if (srcGo == null) { var copy = original.ShallowCopy(); copy.name = original.name + "(Clone)"; return copy; }
			var map = new Dictionary<Object, Object>();
			GameObject copyGo;
			using (Headless.Quiet())
			{
				copyGo = CopyTree(srcGo, map);
				foreach (var kv in map)
					if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
			}
			copyGo.name = srcGo.name + "(Clone)";
			Headless.Activate(copyGo);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag; go.layer = src.layer; go.activeSelf_ = src.activeSelf;
			var st = src.transform;
			if (st is RectTransform) go.AddComponent<RectTransform>();
			var t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[src] = go; map[st] = t;
			if (st is RectTransform) CopyFields(st, t, map);
			foreach (var c in src.components)
				if (!(c is Transform)) map[c] = go.AddComponentRaw(c.GetType());
			foreach (Transform child in st) CopyTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		public static bool Serialized(FieldInfo f, bool engine)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return engine || f.IsPublic || f.IsDefined(typeof(SerializeField));
		}

		public static IEnumerable<FieldInfo> Fields(Type t, Type stop)
		{
			for (; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// Engine classes (this assembly) keep all their fields; game classes the ones Unity serializes.
		static void CopyFields(Component src, Object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(src.GetType(), src is RectTransform ? typeof(Transform) : typeof(Component)))
			{
				bool eng = f.DeclaringType.Assembly == typeof(Object).Assembly;
				if (Serialized(f, eng)) { var v = CopyValue(f.GetValue(src), map, eng); if (v != Skip) f.SetValue(dst, v); }
			}
		}

		// Unity copies serialized values only: Objects (remapped), primitives, strings, enums, arrays/lists of those and
		// [Serializable] classes/structs of the game or the engine; anything else (delegates, dictionaries, ...) starts fresh.
		static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
		{
			// A null field of a Serializable class type stays null in the copy, while Unity's
			// serializer gives such a field a new instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return o != null && map.TryGetValue(o, out var m) ? m : v;
			var t = v.GetType();
			var elem = ElementType(t);
			if (elem != null)
			{
				if (typeof(Delegate).IsAssignableFrom(elem)) return Skip;
				var src = (IList)v;
				var r = t.IsArray ? (IList)Array.CreateInstance(elem, src.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < src.Count; i++)
				{
					var e = CopyValue(src[i], map, engine);
					if (t.IsArray) r[i] = e == Skip ? null : e; else r.Add(e == Skip ? null : e);
				}
				return r;
			}
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return Skip;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			if (t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly)
			{
				var r = t.IsValueType ? v : New(t);
				foreach (var f in Fields(t, typeof(object)))
					if (Serialized(f, engine)) { var e = CopyValue(f.GetValue(v), map, engine); if (e != Skip) f.SetValue(r, e); }
				return r;
			}
			return Skip;
		}

		// The element type of an array or List<T>, else null.
		public static Type ElementType(Type t)
		{
			return t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static readonly object Skip = new object();
		public static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
