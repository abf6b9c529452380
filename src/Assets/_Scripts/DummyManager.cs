/*
 * Holding the pointer down for one second toggles the debug objects: the dummy object, the FPS
 * display and KVButton's object. It also flips GameManager's visibleDummy flag, which Start reads
 * to restore the state.
 */
using UnityEngine;
using System.Collections;

public class DummyManager : MonoBehaviour
{
	private bool pointDown = false;
	private float downTime;

	[SerializeField]
	private GameObject dummys;

	// Use this for initialization
	void Start ()
	{
		dummys.SetActive(Singleton<GameManager>.instance.visibleDummy);    
	}

	public void OnPointDown() {
		// Further presses while held start no extra coroutine. Releasing before one second cancels
		// the toggle, and a new press restarts the timer.
		if (!pointDown) {
			pointDown = true;
			downTime = Time.time;

			StartCoroutine(ReserveChangeVisible());
		}
	}

	public void OnPointUp() {
		pointDown = false;
	}

	private IEnumerator ReserveChangeVisible() {
		// 1.0초간 pointDown이 true일 경우에만 dummys의 가시성을 변경한다.
		while (Time.time < downTime + 1 && pointDown) {
			yield return null;
		}

		if (pointDown) {
			if (dummys != null) {
				dummys.SetActive(!dummys.activeInHierarchy);
			}

			if (FPSDisplay.SP != null) {
				FPSDisplay.SP.enable = !FPSDisplay.SP.enable;
			}

			if (KVButton.SP != null) {
				KVButton.SP.gameObject.SetActive(!KVButton.SP.gameObject.activeInHierarchy);
			}

			Singleton<GameManager>.instance.visibleDummy = !Singleton<GameManager>.instance.visibleDummy;
		}
	}
}
