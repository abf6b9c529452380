// The host's printer of the start: a kept root object that receives the server's events (broadcast to every root object)
// and the scene loads, and prints each as it happens.
using System;
using UnityEngine;

/// <summary>
/// Awake keeps this object across scene loads so it can print events from every scene. The on and
/// error methods are matched by name when the server's events are broadcast to root objects, so
/// renaming one silences its line.
/// </summary>
public class StartLog : MonoBehaviour
{
	void Awake() { DontDestroyOnLoad(gameObject); }
	static void Print(string text) { Console.WriteLine("start: " + text); }
	void onServerInit() { Print("server init (Parse and Facebook ready)"); }
	void onLoginBegin() { Print("device login begins"); }
	/// <summary>
	/// Reads the current user when the event arrives, so Server.System.inst.currentUser must
	/// already be set once login completes.
	/// </summary>
	void onLoginComplete() { Print("device login complete: user " + Server.System.inst.currentUser.Username); }
	void onLoginFailed() { Print("device login failed"); }
	void errorLogin() { Print("device login error"); }
	void onUserConnect() { Print("connected: player " + Server.System.inst.currentUser.player.ObjectId); }
	void errorUserConnect() { Print("connect error"); }
	void onScoreSync(Server.Response.SyncScore sync) { Print("sync: " + sync.scores.Count + " stage scores on the server"); }
	void onCharacterSync(Server.Response.SyncCharacter sync) { Print("sync: " + sync.characters.Count + " heroes on the server"); }
	void errorProgressSync() { Print("sync error"); }
	void onAchieveComplete(object id) { Print("achievement " + id + " completed"); }
	/// <summary>
	/// data holds the achievement id first and the reason second; a shorter array would throw here.
	/// </summary>
	void errorAchieveComplete(object[] data) { Print("achievement " + data[0] + " not completed: " + data[1]); }
	void errorAchieveClaim(object error) { Print("achievement not claimed: " + error); }
	/// <summary>
	/// Title loads print nothing. A LevelDesign load reports GameManager's CurrentScene. Any other
	/// scene reports itself, and also the chosen stage when StageInfoSender.SP exists.
	/// </summary>
	void OnLevelWasLoaded()
	{
		var scene = Application.loadedLevelName;
		if (scene == "LevelDesign") Print("GameManager.ChangeSceneForTitle loaded " + Singleton<GameManager>.instance.CurrentScene);
		else if (scene != "Title") Print(scene + " loaded" + (StageInfoSender.SP != null ? ", stage " + StageInfoSender.SP.GetStageNumber() + " chosen" : ""));
	}
}
