// Stands in for the Facebook SDK for Unity (Facebook.Unity): init, log in/out, Graph API queries (the picture query through WWW too) and app requests,
// answered from the account the host or a test puts in FacebookAccount (no account = login cancelled). As the SDK keeps its
// login on the device until logout, a login is kept in the file FacebookAccount.LoginPath names (if any) and Init takes it back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { IEnumerable<string> To { get; } }

	// What the scripts read of a result: a login's Error (none here: a cancelled login leaves FB.IsLoggedIn false), a Graph
	// query's ResultDictionary, an app request's Cancelled (never here: the dialog always sends) and To.
	class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public string Error { get; }
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
		public bool Cancelled { get; }
		public IEnumerable<string> To { get; set; } = new List<string>();
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
	}

	// the Facebook account of the device: the host or a test sets it (null User = the player cancels the login)
	public static class FacebookAccount
	{
		public static (string id, string name)? User;
		public static List<(string id, string name)> Friends = new List<(string id, string name)>();
		public static List<(string id, string name)> InvitableFriends = new List<(string id, string name)>();
		// the device's file that keeps the login between starts: {"userId": ..., "token": ...}
		public static string LoginPath;
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete)
		{
			UnityEngine.WWW.Answer = PictureAddress;
			if (FacebookAccount.LoginPath != null && File.Exists(FacebookAccount.LoginPath))
			{
				var kept = JObject.Parse(File.ReadAllText(FacebookAccount.LoginPath));
				AccessToken.CurrentAccessToken = new AccessToken { UserId = (string)kept["userId"], TokenString = (string)kept["token"] };
			}
			onInitComplete?.Invoke();
		}

		// The Graph picture query made through WWW (graph.facebook.com/<id>/picture?...redirect=false): the JSON with the picture's address.
		static string PictureAddress(string url)
		{
			var match = Regex.Match(url, @"^https://graph\.facebook\.com/(\w+)/picture\?.*redirect=false");
			return match.Success ? "{\"data\":{\"url\":\"https://platform-lookaside.fbsbx.com/platform/profilepic/?asid=" + match.Groups[1].Value + "\",\"is_silhouette\":false}}" : null;
		}

		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var user = FacebookAccount.User;
			if (user != null)
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = user.Value.id, TokenString = "token-" + user.Value.id };
				if (FacebookAccount.LoginPath != null)
					File.WriteAllText(FacebookAccount.LoginPath, new JObject { { "userId", user.Value.id }, { "token", AccessToken.CurrentAccessToken.TokenString } }.ToString());
			}
			callback?.Invoke(new Result());
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			if (FacebookAccount.LoginPath != null) File.Delete(FacebookAccount.LoginPath);
		}

		// A query that is not logged in, or of a path the scripts don't query, answers an empty result.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			var result = new Result();
			var path = IsLoggedIn ? query.TrimStart('/').Split('?')[0] : null;
			if (path == "me") result.ResultDictionary = new Dictionary<string, object> { { "id", FacebookAccount.User.Value.id }, { "name", FacebookAccount.User.Value.name } };
			else if (path == "me/friends" || path == "me/invitable_friends")
				result.ResultDictionary = new Dictionary<string, object> { { "data", (path == "me/friends" ? FacebookAccount.Friends : FacebookAccount.InvitableFriends).Select(f => (object)new Dictionary<string, object> {
					{ "id", f.id }, { "name", f.name },
					{ "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + f.id + "/picture" } } } } } }).ToList() } };
			callback?.Invoke(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			var result = new Result();
			if (IsLoggedIn) result.To = to?.ToList() ?? new List<string>();
			callback?.Invoke(result);
		}
	}
}
