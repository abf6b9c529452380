// Shared start and helpers for the job tests: a fresh player loop, an empty Parse server seeded with the game's catalog,
// no Facebook user, then the managers and the UI from their views, run until the server is initialized.
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using Parse;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public static class TestGame
{
	public static void Reset()
	{
		Headless.Reset(); ParseServer.Reset(); ParseUser.LogOut(); FB.LogOut();
		Headless.SceneHook = SceneViews();
		FacebookAccount.User = null; FacebookAccount.Friends.Clear(); FacebookAccount.InvitableFriends.Clear();
		// Each top-level property of the catalog names a table, and each object in its array is
		// one row added to the fresh server.
		var catalog = JObject.Parse(Resources.Load<TextAsset>("Data/ServerCatalog").text);
		foreach (var table in catalog.Properties())
			foreach (JObject row in table.Value)
				ParseServer.Add(table.Name, row.ToObject<Dictionary<string, object>>());
	}

	// Resets, then builds what Detector builds in every scene and waits for the server login and connect.
	public static void Boot() { Reset(); Start(); }

	// What Detector builds, on the current loop, until the server is initialized.
	public static void Start()
	{
		Object.Instantiate(Resources.Load<GameObject>("Prefab/Manager/DDDManager"));
		Object.Instantiate(Resources.Load<GameObject>("Prefab/UI/DDDUI"));
		Assert.True(Headless.RunUntil(() => Singleton<ServerManager>.instance.Initialized(), 600));
	}

	// After Boot: the opening and the tutorials seen, stages 1..open opened (none: a new player), through LevelDesign to the lobby.
	public static void ToLobby(int open = 0)
	{
		CutSceneManager.SetCutScenePlayed(EnumClass.EnumCutScene.opening);
		// Every tutorial is marked played so none stops play; a test that wants one clears its own
		// key afterwards.
		foreach (TutorialManager.TutorialKind kind in Enum.GetValues(typeof(TutorialManager.TutorialKind))) TutorialManager.SetTutorialPlayed(kind);
		// Zero-based: ToLobby(2) asks for index 1.
		if (open > 0) DataBank.GetSatageData(open - 1);
		Application.LoadLevel("LevelDesign");
		Wait(() => Application.loadedLevelName == "StageScene");
		// One more 1/30 s frame after StageScene has loaded.
		Headless.Frame(1 / 30f);
	}

	public const string StartPanel = "Game/Canvas/StartPanel", StartPopup = "Game/Canvas/PopupRoot/PopupGameStart/Popup/";

	// From the lobby, the player touches an open stage and waits for its start popup; the battle's random draws start from a
	// fixed seed, so a play takes the same course each run.
	public static void ToStage(int stage)
	{
		// The seed is the stage number, so stage 2 always seeds 2.
		UnityEngine.Random.InitState(stage);
		// {0:00} pads the number: stage 2 finds "Stage02".
		Click(string.Format("Lobby/Canvas/Content/Buttons/Stage{0:00}", stage));
		Wait(() => Singleton<PopupManager>.instance.FindPopup("PopupGameStart") != null);
	}

	// The start popup's button starts play.
	public static void StartPlay()
	{
		Click(StartPopup + "OneButton");
		Wait(() => GameObject.Find(StartPanel) == null);
	}

	// Runs the player loop until done, failing after 900 frames.
	public static void Wait(Func<bool> done) { Assert.True(Headless.RunUntil(done, 900)); }

	// A scene hook that makes each child of the game's view Scene/<scene> a root of that scene, as the host does.
	public static Action<string> SceneViews()
	{
		return scene =>
		{
			var view = Resources.Load<GameObject>("Scene/" + scene);
			if (view != null)
				foreach (Transform r in view.transform) Object.Instantiate(r.gameObject).name = r.name;
		};
	}

	// The player clicks the button at path (in the scene, or below under), then a frame runs.
	public static void Click(string path) { Click(GameObject.Find(path).transform); }
	public static void Click(Component under, string path) { Click(under.transform.Find(path)); }
	/// <summary>
	/// The click runs inside the player loop, and the frame after it lets its handlers take effect.
	/// </summary>
	static void Click(Transform t) { var button = t.GetComponent<Button>(); Headless.Run(() => button.OnPointerClick(null)); Headless.Frame(1 / 30f); }

	// The player's touch on the active object at path, as the host's tap.
	public static void Tap(string path)
	{
		var go = GameObject.Find(path);
		// The path becomes the failure message when the object is missing or inactive.
		Assert.True(go != null && go.activeInHierarchy, path);
		Headless.Tap(go);
	}

	public static string Text(string path) { return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text; }
	public static string Text(Component under, string path) { return under.transform.Find(path).GetComponent<TextMeshProUGUI>().text; }
}
