// Stand-in for Unity's coroutines and timers: headless StartCoroutine/StopCoroutine, yield instructions (null, a number,
// WaitForSeconds, nested IEnumerator/Coroutine, AsyncOperation, WWW) and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class YieldInstruction { }
	public sealed partial class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string method;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int frame;
		internal Func<bool> waitUntil;
		internal Coroutine waiter;
	}

	// A scene load in progress: progress rises over frames to 0.9, the scene activates (when allowed) and isDone turns true.
	public partial class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		internal void Tick()
		{
			// Rises a fixed 0.3 per tick (0.3, 0.6, then 0.9), whereas Unity's follows the real
			// load.
			progress = Mathf.Min(0.9f, progress + 0.3f);
			if (progress < 0.9f || !allowSceneActivation) return;
			Headless.asyncOps.Remove(this);
			Headless.pendingScene = scene;
			Headless.LoadNow();
			progress = 1; isDone = true;
		}
	}

	public partial class MonoBehaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Headless.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Messages.Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Headless.Start(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[1]), methodName);
		}
		public void StopCoroutine(string methodName) { Headless.Stop(c => c.owner == this && c.method == methodName); }
		public void StopCoroutine(IEnumerator routine) { Headless.Stop(c => c.owner == this && c.root == routine); }
		public void StopAllCoroutines() { Headless.Stop(c => c.owner == this); }

		public void Invoke(string methodName, float time) { Headless.invokes.Add(new Headless.Timer { mb = this, method = methodName, at = Time.time + time }); }
		public void CancelInvoke() { Headless.invokes.RemoveAll(t => t.mb == this); }
	}

	public static partial class Headless
	{
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timer> invokes = new List<Timer>();
		internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
		internal class Timer { public MonoBehaviour mb; public string method; public float at; }

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, method = method, root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Func<Coroutine, bool> which)
		{
			foreach (var co in coroutines.Where(which).ToList()) { co.done = true; coroutines.Remove(co); }
		}

		// Runs the coroutine until its next yield and notes what it waits for.
		static void Step(Coroutine co)
		{
			co.waitUntil = null; co.frame = Time.frameCount;
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; coroutines.Remove(co); return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true; coroutines.Remove(co);
						if (co.waiter != null && !co.waiter.done && co.waiter.frame < Time.frameCount) Step(co.waiter);
					}
					continue;
				}
				switch (top.Current)
				{
					case IEnumerator nested: co.stack.Push(nested); continue;
					case WaitForSeconds w: { float at = Time.time + w.seconds; co.waitUntil = () => Time.time >= at; break; }
					// A second coroutine that waits on c replaces the first as waiter, where Unity
					// logs an error instead. The replaced one still resumes once c.done.
					case Coroutine c: c.waiter = co; co.waitUntil = () => c.done; break;
					case AsyncOperation op: co.waitUntil = () => op.isDone; break;
					case WWW www: co.waitUntil = () => www.isDone; break;
				}
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (co.frame >= Time.frameCount) continue;
				if (co.waitUntil == null || co.waitUntil()) Step(co);
			}
		}

		static void RunInvokes()
		{
			foreach (var t in invokes.ToArray())
			{
				if (t.at > Time.time || !invokes.Contains(t)) continue;
				invokes.Remove(t);
				if (t.mb.destroyed) continue;
				if (!Messages.Call(t.mb, t.method)) Debug.LogError("Trying to Invoke method: " + t.mb.GetType().Name + "." + t.method + " couldn't be called.");
			}
		}
	}
}
