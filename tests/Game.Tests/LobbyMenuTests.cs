// J7 the lobby menu (Prefab/UI/Menu/LobbyMenu under DDDUI's UIRoot.MenuRoot): its new icons and the popups its buttons open.
using Facebook.Unity;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;
using Row = System.Collections.Generic.Dictionary<string, object>;

public class LobbyMenuTests
{
	// In the lobby, the player touches a menu button ("Menu/SettingButton", "StoreButton", "MailButton", "Menu/AchievementButton",
	// "Menu/HeroButton", "Menu/MonsterButton", "Hearts/Plus") and gets the popup it opened.
	internal static GameObject Open(string button) { Click("LobbyMenu/" + button); return Singleton<PopupManager>.instance.LastPopup; }

	[Fact]
	public void MailIconShowsForAWaitingHeartAndEachButtonOpensItsPopup()
	{
		Boot();
		ToLobby();
		var mailIcon = GameObject.Find("LobbyMenu/MailButton/NewIcon").GetComponent<Image>();
		Assert.False(mailIcon.enabled);

		// a friend's heart waits on the server; linking Facebook in the settings fetches it
		FacebookAccount.User = ("fb1", "Devil");
		var alice = ParseServer.Add("Player", new Row { { "name", "Alice" }, { "facebookId", "fb2" } });
		// The mail's owner is the current player, so the Facebook link brings it to this player.
		ParseServer.Add("Mail", new Row { { "owner", Server.System.inst.currentUser.player }, { "sender", new ParseServer.Pointer("Player", alice) }, { "type", 1 }, { "status", 0 } });
		Click(Open("Menu/SettingButton").transform, "Popup/Setting/FacebookButton");
		// Waiting for the sync to finish as well keeps it from running into the popups opened
		// next.
		Wait(() => mailIcon.enabled && !Singleton<ServerManager>.instance.SyncingDatas);

		var popups = new[] { ("Menu/SettingButton", "PopupSetting"), ("StoreButton", "PopupStore"), ("MailButton", "PopupMailbox"),
			("Menu/AchievementButton", "PopupAchievement"), ("Menu/HeroButton", "PopupHeroInfo"), ("Menu/MonsterButton", "PopupMonsterInfo"),
			("Hearts/Plus", "PopupHeartCharging") };
		foreach (var (button, popup) in popups)
		{
			// Closing all popups first makes LastPopup the one this button opened.
			Singleton<PopupManager>.instance.CloseAllPopup();
			Assert.Equal(popup, Open(button).name);
		}
	}
}
