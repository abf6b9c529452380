// Stand-in for Unity's player loop, scenes, Time, Input and Debug: headless. The host and the tests drive it through
// Headless.Frame(deltaTime); Headless.Reset() starts from nothing; Headless.SceneHook builds a loaded scene's root objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static partial class Headless
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		internal static bool loadingTemplate, quiet;
		internal static string pendingScene;
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>();
		internal static bool mouseHeld, mouseWas;

		// Called with the scene name when a scene loads: creates that scene's root objects.
		public static Action<string> SceneHook;
		// Every Debug.Log* line (type, text); the lines are also written to the console.
		public static event Action<LogType, string> Log;
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PlayerPrefsPath;
		public static Vector3 MousePosition;
		public static readonly List<string> OpenedUrls = new List<string>();

		public static void Reset()
		{
			foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); asyncOps.Clear();
			sceneOrder.Clear(); pendingScene = null; Application.loadedLevelName = ""; SceneHook = null; Log = null;
			keysDown.Clear(); keysPressed.Clear(); mouseHeld = mouseWas = false; MousePosition = Vector3.zero;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0; Time.timeScale = 1; Time.frameCount = 0;
			PlayerPrefsPath = null; PlayerPrefs.Clear(); QuitRequested = false; guiPresses.Clear(); guiTyped.Clear(); AudioSource.OneShots.Clear();
			OpenedUrls.Clear(); Resources.cache.Clear(); Random.InitState(Environment.TickCount);
			Physics.contacts.Clear(); MainScheduler.Instance.Clear();
		}

		// Presses a key for the next frame (GetKeyDown true in it).
		public static void PressKey(KeyCode key) { keysPressed.Add(key); }
		// Puts the finger (mouse button 0) down or lifts it at a screen position.
		public static void Touch(Vector3 screenPosition, bool down) { MousePosition = screenPosition; mouseHeld = down; }

		// Advances one frame of the player loop.
		public static void Frame(float deltaTime) { Run(() => FrameBody(deltaTime)); }

		// Runs code on the main loop's task scheduler: task continuations (ContinueWith) the scripts queue from there run on
		// this thread after the next Update, as Unity runs them, instead of on the thread pool. Frame runs its scripts so.
		public static void Run(Action action)
		{
			var t = new Task(action);
			t.RunSynchronously(MainScheduler.Instance);
			if (t.Exception != null) ExceptionDispatchInfo.Throw(t.Exception.InnerException);
		}

		sealed class MainScheduler : TaskScheduler
		{
			public static readonly MainScheduler Instance = new MainScheduler();
			readonly Queue<Task> queue = new Queue<Task>();
			protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
			protected override bool TryExecuteTaskInline(Task task, bool queued) { return TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
			public void Clear() { lock (queue) queue.Clear(); }
			public void RunQueued()
			{
				Task[] now;
				lock (queue) { now = queue.ToArray(); queue.Clear(); }
				foreach (var t in now)
					if (TryExecuteTask(t) && t.IsFaulted) Debug.LogException(t.Exception.InnerException);
			}
		}

		static void FrameBody(float deltaTime)
		{
			if (pendingScene != null) LoadNow();
			Time.unscaledDeltaTime = deltaTime; Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime; Time.frameCount++;
			keysDown.Clear(); keysDown.UnionWith(keysPressed); keysPressed.Clear();
			foreach (var op in asyncOps.ToArray()) op.Tick();
			Physics.Step();
			foreach (var mb in Live()) if (!mb.started && mb.enabled) { mb.started = true; Messages.Call0(mb, "Start"); }
			CallStarted("Update");
			MainScheduler.Instance.RunQueued();
			RunInvokes();
			RunCoroutines();
			Animator.Step();
			CallStarted("LateUpdate");
			// OnGUI runs exactly once per frame here, while Unity calls it once per GUI event,
			// often several times a frame.
			CallStarted("OnGUI");
			foreach (var d in destroyQueue.ToArray())
				if (d.at <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
			mouseWas = mouseHeld;
			if (pendingScene != null && asyncOps.Count == 0) LoadNow();
		}

		// The app goes to the background (true) or comes back (false): OnApplicationPause(paused) on every live script.
		public static void ApplicationPause(bool paused) { foreach (var mb in Live()) Messages.Call(mb, "OnApplicationPause", paused); }
		// The player quits: OnApplicationQuit on every live script (the host calls it when it stops).
		public static void ApplicationQuit() { foreach (var mb in Live()) Messages.Call0(mb, "OnApplicationQuit"); }

		// Runs frames of the given length until the condition holds (or maxFrames pass); returns whether it holds.
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1 / 30f)
		{
			for (int i = 0; i < maxFrames && !condition(); i++) Frame(deltaTime);
			return condition();
		}

		static void CallStarted(string callback) { foreach (var mb in Live()) if (mb.started && mb.enabled) Messages.Call0(mb, callback); }

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (var mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) yield return mb;
		}

		sealed class QuietScope : IDisposable { public bool was; public void Dispose() { quiet = was; } }
		internal static IDisposable Quiet() { var s = new QuietScope { was = quiet }; quiet = true; return s; }

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Messages.Call0(mb, "Awake"); }
			if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Messages.Call0(mb, "OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			if (quiet || !go.inScene || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray()) Wake(c);
			foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			if (!go.inScene) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
				{
					if (mb.enabled) Messages.Call0(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.parent_?.children.Remove(go.transform);
				go.transform.parent_ = null;
				go.transform.destroyed = go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (mb.enabled && mb.go.activeInHierarchy) Messages.Call0(mb, "OnDisable");
					mb.StopAllCoroutines();
					mb.CancelInvoke();
					Messages.Call0(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
				if (c is MonoBehaviour b) behaviours.Remove(b);
			}
			else obj.destroyed = true;
		}

		internal static void LoadNow()
		{
			var name = pendingScene;
			pendingScene = null;
			foreach (var go in objects.ToArray()) if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			Application.loadedLevelName = name;
			if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
			Console.WriteLine("[scene] " + name);
			SceneHook?.Invoke(name);
			// The index passed is the scene's place in the order scenes were first loaded in this
			// run, not its build index as in Unity.
			foreach (var mb in Live()) Messages.Call(mb, "OnLevelWasLoaded", sceneOrder.IndexOf(name));
		}

		internal static void Write(LogType type, string text)
		{
			Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
			Log?.Invoke(type, text);
		}
	}

	public static partial class Time
	{
		/// <summary>
		/// Is the length passed to Headless.Frame times timeScale, with no cap, while Unity limits
		/// deltaTime to Time.maximumDeltaTime.
		/// </summary>
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Any value is accepted here, while Unity rejects a timeScale outside 0 to 100 with an
		/// error and keeps the old value.
		/// </summary>
		public static float timeScale { get; set; } = 1;
	}

	public static partial class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Headless.keysDown.Contains(key); }
		/// <summary>
		/// Only button 0 ever reads as held here, while Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Headless.mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Headless.mouseHeld && !Headless.mouseWas; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !Headless.mouseHeld && Headless.mouseWas; }
		public static Vector3 mousePosition { get { return Headless.MousePosition; } }
		/// <summary>
		/// The held mouse counts as one touch here, while Unity's touchCount ignores the mouse and
		/// stays 0 without a real touch.
		/// </summary>
		public static int touchCount { get { return Headless.mouseHeld ? 1 : 0; } }
	}

	/// <summary>
	/// Holds only two keys, numbered 0 and 1, while Unity's Escape and Space are 27 and 32, so
	/// integer casts do not match Unity.
	/// </summary>
	public enum KeyCode { Escape, Space }

	/// <summary>
	/// Has no Warning or Assert entry, and Log and Exception are 1 and 2 here, while Unity numbers
	/// them 3 and 4.
	/// </summary>
	public enum LogType { Error, Log, Exception }

	public static partial class Debug
	{
		public static void Log(object message) { Headless.Write(LogType.Log, message?.ToString() ?? "Null"); }
		public static void LogError(object message) { Headless.Write(LogType.Error, message?.ToString() ?? "Null"); }
		public static void LogException(Exception exception) { Headless.Write(LogType.Exception, exception.ToString()); }
	}
}
