// Stand-in for Google Play Games (GooglePlayGames): signing in always succeeds as the user the host or a test sets in
// PlayGamesPlatform.Instance.user; achievement increments of the signed-in user are kept in a dictionary; reported progress
// answers whether the user is signed in.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public partial class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; set; }
		public string userName { get; set; }
		public Texture2D image { get; set; }
		public void Authenticate(Action<bool> callback) { authenticated = true; if (callback != null) callback(true); }
	}

	public partial class PlayGamesPlatform : ISocialPlatform
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
		public readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
		public readonly Dictionary<string, int> increments = new Dictionary<string, int>();

		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
		public ILocalUser localUser { get { return user; } }
		public void SignOut() { user.authenticated = false; }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null) callback(user.authenticated);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (user.authenticated) { increments.TryGetValue(achievementID, out int n); increments[achievementID] = n + steps; }
			if (callback != null) callback(user.authenticated);
		}
	}
}
