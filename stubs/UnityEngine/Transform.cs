// Stand-in for Unity's Transform and RectTransform: headless hierarchy (parent, children, sibling order, Find by name or
// "a/b" path) with local and world position, rotation and scale, and the RectTransform layout values the scripts set.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parent_;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parent_; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parent_ != null) t = t.parent_; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parent_) if (t == p) return true; return false; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool wasActive = go.activeInHierarchy;
			parent_?.children.Remove(this);
			parent_ = p;
			p?.children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; localScale = p == null ? scale : Vector3.Scale(scale, Inv(p.lossyScale)); }
			if (wasActive && !go.activeInHierarchy) Headless.Deactivate(go);
			else if (!wasActive && go.activeInHierarchy) Headless.Activate(go);
		}
		/// <summary>
		/// For an object with no parent this stub gives 0, unlike Unity, which gives its index
		/// among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return parent_ == null ? 0 : parent_.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// Without a parent this stub leaves the order unchanged, unlike Unity, which moves the
			// object among the scene's root objects.
			if (parent_ == null) return;
			var list = parent_.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
				if ((t = next) == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		public Vector3 position
		{
			get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
			set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
			set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); } }

		static Vector3 Inv(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }
		public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(p, lossyScale) + position; }
		public Vector3 InverseTransformPoint(Vector3 p) { return Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), Inv(lossyScale)); }

		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}
	}

	public sealed partial class RectTransform : Transform
	{
		/// <summary>
		/// Only Vertical is defined in this stub; Unity's enum also has Horizontal = 0.
		/// </summary>
		public enum Axis { Vertical = 1 }
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Rect rect
		{
			get
			{
				var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ParentSize);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
		// The parent's rect size; at the root, the screen's.
		Vector2 ParentSize { get { return parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height); } }
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var s = sizeDelta;
			int i = (int)axis;
			s[i] = size - (anchorMax[i] - anchorMin[i]) * ParentSize[i];
			sizeDelta = s;
		}

		internal static RectTransform Replace(Transform t)
		{
			var go = t.gameObject;
			var r = new RectTransform { go = go, localPosition = t.localPosition, localRotation = t.localRotation, localScale = t.localScale, parent_ = t.parent_, children = t.children };
			if (r.parent_ != null) r.parent_.children[r.parent_.children.IndexOf(t)] = r;
			foreach (var c in r.children) c.parent_ = r;
			go.components[go.components.IndexOf(t)] = r;
			return r;
		}
	}
}
