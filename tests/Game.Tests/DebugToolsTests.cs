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
		Headless.Frame(1 / 30f);
		var tools = GameObject.Find("UIRoot/DebugTools");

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
