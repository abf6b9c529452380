// Stand-in for the Vungle plugin: once initialized an ad is available, and a played ad is watched to the end.
using System;
using System.Collections.Generic;

public partial class AdFinishedEventArgs : EventArgs
{
	public bool WasCallToActionClicked { get; set; }
	public bool IsCompletedView { get; set; }
}

public static partial class Vungle
{
	public static event Action<bool> adPlayableEvent;
	public static event Action onAdStartedEvent;
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
	static bool initialized_, paused_;

	// init starts the plugin of a new app run: handlers of an earlier run (an earlier Headless world) are dropped
	public static void init(string androidAppId, string iosAppId, string winAppId = "") { initialized_ = true; paused_ = false; adPlayableEvent = null; onAdStartedEvent = null; onAdFinishedEvent = null; }
	public static bool isAdvertAvailable() { return initialized_ && !paused_; }
	public static void onPause() { paused_ = true; }
	public static void onResume() { paused_ = false; }

	public static void playAdWithOptions(Dictionary<string, object> options)
	{
		if (!isAdvertAvailable()) return;
		if (onAdStartedEvent != null) onAdStartedEvent();
		if (onAdFinishedEvent != null) onAdFinishedEvent(new AdFinishedEventArgs { IsCompletedView = true });
		if (adPlayableEvent != null) adPlayableEvent(true);
	}
}
