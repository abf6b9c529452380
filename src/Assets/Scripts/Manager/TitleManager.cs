/*
 * Shows the loading screen, waits 0.1 seconds and then until the server manager stops
 * initializing, then hands off to GameManager's title scene change.
 */
using UnityEngine;
using System.Collections;

public class TitleManager : MonoBehaviour {	
	private IEnumerator Start() {
        Singleton<UIManager>.instance.SetActiveLoading(true);

        yield return new WaitForSeconds(0.1f);

        while (Singleton<ServerManager>.instance.Initializing) {
            yield return null;
        }

        Singleton<GameManager>.instance.ChangeSceneForTitle();
    }
}
