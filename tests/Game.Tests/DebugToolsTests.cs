/*
 * Boots the game and drives two debug scenes headlessly: the ServerTester scene's GUI buttons,
 * checked against the records ParseServer holds, and stage 1's field mesh. Each test boots afresh.
 * Records are set directly through ParseServer before a button is pressed, and the results are
 * polled with Headless.RunUntil because requests finish over later frames.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugToolsTests
{
	// J28: ServerTester's Use Time spends a timer item, the KV button lists the looked-up keywords, holding the dummy area hides the overlay
	[Fact]
	public void DebugToolsActOnTheServerAndTheOverlay()
	{
		TestGame.Boot();
		Application.LoadLevel("ServerTester");
		// One frame after the scene load lets its objects exist before GameObject.Find looks them
		// up.
		Headless.Frame(1 / 30f);
		var tools = GameObject.Find("UIRoot/DebugTools");

		var user = ParseServer.Find("_User").Single();
		// Two timer items, so one use leaves 1, which is polled for up to 60 frames.
		ParseServer.Set((string)user["objectId"], new Dictionary<string, object> { { "itemTime", 2 } });
		Headless.PressGuiButton("Use Time");
		Assert.True(Headless.RunUntil(() => System.Convert.ToInt32(ParseServer.Find("_User").Single()["itemTime"]) == 1, 60));

		var kv = tools.transform.Find("KV");
		// Looking the key up first gives the KV list an entry to show.
		Singleton<DataManager>.instance.GetVaule("btn3");
		kv.GetComponent<Button>().OnPointerClick(null);
		Assert.Contains("btn3 == ", kv.Find("Scroll/Content/Text").GetComponent<Text>().text);
		Assert.True(kv.Find("Scroll").gameObject.activeSelf);

		tools.GetComponent<DummyManager>().OnPointDown();
		// A condition that never holds makes RunUntil simply run 40 frames, giving the press time
		// to take effect.
		Headless.RunUntil(() => false, 40);
		Assert.False(tools.transform.Find("Dummys").gameObject.activeSelf);
		Assert.False(kv.gameObject.activeSelf);
		Assert.False(FPSDisplay.SP.enable);
		Assert.False(Singleton<GameManager>.instance.visibleDummy);
	}

	// J28: ServerTester's stage buttons take no request while the stage field holds no number; a claimed mail leaves Get Reward usable
	[Fact]
	public void ServerTesterButtonsStayUsable()
	{
		TestGame.Boot();
		var exceptions = new List<string>();
		Headless.Log += (type, text) => { if (type == LogType.Exception) exceptions.Add(text); };
		Application.LoadLevel("ServerTester");
		Headless.Frame(1 / 30f);
		// The stage field starts empty, so the press must log no exception and leave the GUI
		// drawing its buttons.
		Headless.PressGuiButton("Get Stage Info");
		Headless.Frame(1 / 30f);
		Assert.Empty(exceptions);
		Assert.Contains("[Get Notice]", Headless.GuiDrawn);

		var me = Server.System.inst.currentUser.player;
		var alice = ParseServer.Add("Player", new Dictionary<string, object> { { "name", "Alice" } });
		// The sender points at the Alice player, so the mail list labels its button with her name.
		ParseServer.Add("Mail", new Dictionary<string, object> { { "owner", me }, { "sender", new ParseServer.Pointer("Player", alice) }, { "type", 1 }, { "status", 0 } });
		ParseServer.Add("Reward", new Dictionary<string, object> { { "owner", me }, { "type", "daily" }, { "money", 5 }, { "status", 0 } });
		Headless.PressGuiButton("Get Mail");
		Assert.True(Headless.RunUntil(() => Headless.GuiDrawn.Contains("[Snd Alice]"), 60));
		Headless.PressGuiButton("Snd Alice");
		Assert.True(Headless.RunUntil(() => (int)ParseServer.Find("Mail").Single()["status"] == 1, 60));
		Headless.PressGuiButton("Get Reward");
		Assert.True(Headless.RunUntil(() => Headless.GuiDrawn.Contains("[daily 5]"), 60));
	}

	// J28: MeshTest's tile, built flat at a constant height, has its normals along its faces' normal: up.
	[Fact]
	public void MeshTestTileNormalsPointUp()
	{
		TestGame.Boot();
		TestGame.ToLobby(1);
		TestGame.ToStage(1);
		var mesh = GameObject.Find("Game/Field/Mesh").GetComponent<MeshFilter>().mesh;
		var v = mesh.vertices;
		for (int t = 0; t < mesh.triangles.Length; t += 3)
		{
			int a = mesh.triangles[t], b = mesh.triangles[t + 1], c = mesh.triangles[t + 2];
			// The cross product of two edges, taken in winding order, gives each triangle's face
			// normal.
			Assert.Equal(Vector3.up, Vector3.Cross(v[b] - v[a], v[c] - v[a]).normalized);
		}
		Assert.All(mesh.normals, n => Assert.Equal(Vector3.up, n));
	}
}
