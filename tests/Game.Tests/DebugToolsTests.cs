using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugToolsTests
{
	static string ViewsDir([CallerFilePath] string file = "") { return Path.Combine(Path.GetDirectoryName(file), "Views"); }

	// J28: the debug tools over a started game (Views/JobsE/DebugTools.prefab: dummy area, FPS display, KV button; and the
	// ServerTester console): the console's Use Time spends a timer item on the server, the KV button lists the keywords looked up,
	// holding the dummy area for a second hides the debug overlay.
	[Fact]
	public void DebugToolsActOnTheServerAndTheOverlay()
	{
		TestGame.Boot();
		string root = Headless.ResourcesRoot;
		Headless.ResourcesRoot = ViewsDir();
		var tools = Object.Instantiate(Resources.Load<GameObject>("JobsE/DebugTools"));
		Headless.ResourcesRoot = root;
		tools.AddComponent<ServerTester>();
		Headless.Frame(1 / 30f);

		var user = ParseServer.Find("_User").Single();
		ParseServer.Set((string)user["objectId"], new Dictionary<string, object> { { "itemTime", 2 } });
		Headless.PressGuiButton("Use Time");
		Assert.True(Headless.RunUntil(() => System.Convert.ToInt32(ParseServer.Find("_User").Single()["itemTime"]) == 1, 60));

		var kv = tools.transform.Find("KV");
		Singleton<DataManager>.instance.GetVaule("btn3");
		kv.GetComponent<Button>().OnPointerClick(null);
		Assert.Contains("btn3 == ", kv.Find("Scroll/Content/Text").GetComponent<Text>().text);
		Assert.True(kv.Find("Scroll").gameObject.activeSelf);

		tools.GetComponent<DummyManager>().OnPointDown();
		Headless.RunUntil(() => false, 40);
		Assert.False(tools.transform.Find("Dummys").gameObject.activeSelf);
		Assert.False(kv.gameObject.activeSelf);
		Assert.False(FPSDisplay.SP.enable);
		Assert.False(Singleton<GameManager>.instance.visibleDummy);
	}
}
