// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): hands on to the active platform
// (GooglePlayGames.PlayGamesPlatform once activated).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
		Texture2D image { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static partial class Social
	{
		/// <summary>
		/// Null until set, so the members below throw before activation; Unity's has a default.
		/// </summary>
		public static SocialPlatforms.ISocialPlatform Active { get; set; }
		public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
	}
}
