// Stand-in for the AdColony plugin: once configured a zone's video is available, and a shown video plays to the end.
using System;
using System.Linq;

public static partial class AdColony
{
	public static Action OnVideoStarted;
	public static Action<bool> OnVideoFinished;
	static string[] zoneIds_ = new string[0];

	public static void Configure(string appVersion, string appId, params string[] zoneIds) { zoneIds_ = zoneIds; }
	public static bool IsVideoAvailable(string zoneId) { return zoneIds_.Contains(zoneId); }

	public static bool ShowVideoAd(string zoneId)
	{
		if (!IsVideoAvailable(zoneId)) return false;
		if (OnVideoStarted != null) OnVideoStarted();
		if (OnVideoFinished != null) OnVideoFinished(true);
		return true;
	}
}
