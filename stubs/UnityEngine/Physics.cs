// Stand-in for Unity's physics as far as the battle needs it: headless. Each frame non-kinematic Rigidbodies move by their
// velocity and angular velocity (gravity if useGravity, constraints respected, damped by drag; a falling body stops on a
// solid collider of another object, no other collision response). Then trigger overlaps are computed from the colliders'
// world boxes: a pair overlaps when one collider is a trigger and one side has a Rigidbody (on it or a parent); the scripts
// of both objects (disabled ones too, as in Unity) get OnTriggerEnter / OnTriggerStay / OnTriggerExit(Collider other), with
// no exit when a side is destroyed, disabled or deactivated. Physics2D.Raycast finds the BoxCollider2D under a point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }

	public sealed partial class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float drag;
		public bool isKinematic, useGravity = true;
		public RigidbodyConstraints constraints;
	}

	public partial class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		public Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				var size = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(LocalCenter), size);
			}
		}
	}
	public sealed partial class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}
	public sealed partial class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public int direction = 1;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { var s = Vector3.one * radius * 2; s[direction] = Math.Max(height, radius * 2); return s; } }
	}
	public static partial class Physics
	{
		// A falling body stops on a solid (non-trigger) collider of another object below it.
		static bool Landed(Rigidbody rb, Collider[] solid)
		{
			var own = solid.Where(c => c.transform.IsChildOf(rb.transform)).ToArray();
			return own.Any(o => solid.Any(c => !c.transform.IsChildOf(rb.transform) && c.bounds.Intersects(o.bounds)));
		}

		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		internal static void Step()
		{
			float dt = Time.deltaTime;
			var enabled = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
			var solid = enabled.Where(c => !c.isTrigger).ToArray();
			foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.isKinematic) continue;
				var c = rb.constraints;
				var v = rb.velocity * Math.Max(0, 1 - rb.drag * dt);
				if (rb.useGravity) v += gravity * dt;
				if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
				if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
				if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
				var t = rb.transform;
				t.position += v * dt;
				if (v.y < 0 && Landed(rb, solid)) { t.position -= new Vector3(0, v.y * dt, 0); v.y = 0; }
				rb.velocity = v;
				var w = rb.angularVelocity * Mathf.Rad2Deg * dt;
				if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
				if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
				if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
				if (w != Vector3.zero) t.rotation = Quaternion.Euler(w) * t.rotation;
			}
			var cols = enabled.Select(c => (c, rb: c.attachedRigidbody != null, box: c.bounds)).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cols.Length; i++)
				for (int j = i + 1; j < cols.Length; j++)
				{
					var (a, b) = (cols[i], cols[j]);
					if (a.c.gameObject == b.c.gameObject || !(a.c.isTrigger || b.c.isTrigger) || !(a.rb || b.rb) || !a.box.Intersects(b.box)) continue;
					now.Add(a.c.id < b.c.id ? (a.c, b.c) : (b.c, a.c));
				}
			var live = new HashSet<Collider>(cols.Select(x => x.c));
			foreach (var p in contacts.ToArray())
				if (!now.Contains(p))
				{
					contacts.Remove(p);
					if (live.Contains(p.Item1) && live.Contains(p.Item2)) Notify(p, "OnTriggerExit");
				}
			foreach (var p in now)
				Notify(p, contacts.Add(p) ? "OnTriggerEnter" : "OnTriggerStay");
		}

		static void Notify((Collider a, Collider b) p, string message)
		{
			if (p.a) Messages.Send(p.a.gameObject, message, p.b);
			if (p.b) Messages.Send(p.b.gameObject, message, p.a);
		}
	}

	public partial class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal virtual Vector2 Size { get { return Vector2.zero; } }
		public bool OverlapPoint(Vector2 point)
		{
			var s = transform.lossyScale;
			var half = Vector2.Scale(Size, new Vector2(Math.Abs(s.x), Math.Abs(s.y))) / 2;
			var c = (Vector2)transform.TransformPoint(offset);
			return Math.Abs(point.x - c.x) <= half.x && Math.Abs(point.y - c.y) <= half.y;
		}
	}
	public sealed partial class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 Size { get { return size; } }
	}

	public partial struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static partial class Physics2D
	{
		// The scripts cast with a zero direction: the hit is the enabled collider under the origin point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return new RaycastHit2D { collider = Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.enabled && c.OverlapPoint(origin)) };
		}
	}
}
