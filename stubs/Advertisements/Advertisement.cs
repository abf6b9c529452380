// Stand-in for Unity Ads (UnityEngine.Advertisements): once initialized an ad is ready, and a shown ad plays to the end
// (the result callback gets Finished).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public partial class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static partial class Advertisement
	{
		public static bool isInitialized { get; private set; }
		public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; }
		public static bool IsReady(string placementId = null) { return isInitialized; }

		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
		}
	}
}
