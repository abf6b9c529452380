/*
 * Draws frame time and FPS in the top-left corner through OnGUI, and draws nothing when disabled
 * or when time is paused.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {
	private float deltaTime = 0.0f;

	public bool enable = true;
	public Color textColor;
	public int fontSize;

	public static FPSDisplay SP;
	private void Awake()
	{
		SP = this;
	}

	// Use this for initialization
	void Start () {
		// Font size is 4% of screen height, for example 43 on a 1080-pixel-high screen.
		fontSize = (int)(Screen.height*0.04);
		enable = Singleton<GameManager>.instance.visibleDummy;
	}

	// Update is called once per frame
	void Update () {
		// A moving average that moves 10% toward the latest delta each frame, so an estimate of
		// 0.02 followed by a frame of 0.03 gives 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		if (!enable)
		{
			return;
		}

		if (Time.timeScale == 0)
		{
			return;
		}

		GUIStyle style = new GUIStyle();
		
		Rect rect = new Rect(0, 0, Screen.width, Screen.height * 0.02f);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = fontSize;
		style.normal.textColor = textColor;
		
		float msec = deltaTime * 1000;
		float fps = 1.0f / deltaTime;
		
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}
}
