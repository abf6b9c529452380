// Stand-in for Unity's application, screen, camera, rendering and audio holders: headless, plain value holders
// (nothing is drawn or heard); Application.OpenURL records the URL in Headless.OpenedUrls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Arabic, Chinese, English, French, German, Indonesian, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Thai, Turkish, Vietnamese }

	public static partial class Application
	{
		/// <summary>
		/// Always reports a local network connection, where Unity reports the device's actual
		/// state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// Always English, whatever the machine's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { Headless.pendingScene = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation { scene = name };
			Headless.asyncOps.Add(op);
			return op;
		}
		public static void OpenURL(string url) { Headless.OpenedUrls.Add(url); }
		public static void Quit() { Headless.QuitRequested = true; }
	}

	public static partial class Headless { public static bool QuitRequested; }

	public static partial class Screen
	{
		/// <summary>
		/// These can be set and start at fixed defaults, unlike Unity's read-only width and height,
		/// which follow the real display.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320;
		public static int sleepTimeout { get; set; }
	}

	public static partial class SleepTimeout { public const int NeverSleep = -1; }

	public sealed partial class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
		/// <summary>
		/// Every camera is treated as orthographic and unrotated, unlike Unity, which uses its
		/// projection and rotation; at size 5 and height 720, one pixel is 10/720 ≈ 0.0139 units.
		/// </summary>
		float UnitsPerPixel { get { return orthographicSize * 2 / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
	}

	public partial class Shader : Object
	{
		/// <summary>
		/// Gives a shader for any name, where Unity gives null for an unknown one.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material source) { name = source.name; shader = source.shader; props = new Dictionary<string, object>(source.props); }
		internal Material() { }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetColor(string name, Color value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public bool HasProperty(string name) { return props.ContainsKey(name); }
	}

	public partial class Texture : Object { }
	public sealed partial class Texture2D : Texture
	{
		/// <summary>
		/// The size is ignored, unlike Unity's, which makes a texture of that size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}
	public sealed partial class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public Rect textureRect { get { return rect; } }
	}

	public partial class Renderer : Component
	{
		public Material[] sharedMaterials = { new Material() };
		[NonSerialized] bool instanced;
		public Material[] materials
		{
			get { if (!instanced) { sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray(); instanced = true; } return sharedMaterials; }
			set { sharedMaterials = value; instanced = true; }
		}
	}
	public sealed partial class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public partial class SkinnedMeshRenderer : Renderer { }

	public sealed partial class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
	}
	public sealed partial class MeshFilter : Component { public Mesh mesh; public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }

	public sealed partial class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play(bool withChildren = true) { Set(true, withChildren); }
		public void Pause(bool withChildren = true) { Set(false, withChildren); }
		void Set(bool playing, bool withChildren)
		{
			foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.isPlaying = playing;
		}
	}

	public sealed partial class AudioClip : Object { }

	public sealed partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake = true;
		public int priority = 128;
		public bool isPlaying { get { return playing; } }
		[NonSerialized] bool playing;
		public static readonly List<AudioClip> OneShots = new List<AudioClip>();
		/// <summary>
		/// Nothing plays: isPlaying stays true while a clip is set until Stop or Pause, where
		/// Unity's turns false once a non-looping clip ends.
		/// </summary>
		public void Play() { playing = clip != null; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = clip != null; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { OneShots.Add(clip); }
	}

	// The URL fetch of Unity's WWW. There is no network: it completes on the next frame with a blank texture;
	// its text is what Answer (set by an SDK stand-in for its own web API) gives for the URL, else empty.
	public partial class WWW
	{
		public static Func<string, string> Answer;
		public string url { get; private set; }
		public string text { get { return Answer?.Invoke(url) ?? ""; } }
		public Texture2D texture { get { return new Texture2D(2, 2) { name = url }; } }
		readonly int frame = Time.frameCount;
		public bool isDone { get { return Time.frameCount > frame; } }
		public WWW(string url) { this.url = url; }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}

	public enum TextAnchor { UpperLeft }
}
