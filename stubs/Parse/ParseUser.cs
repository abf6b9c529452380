// Stands in for the Parse SDK's ParseUser (sign up, log in, current user) and ParseCloud (cloud function calls),
// answered by the in-memory game server in ParseServer.cs / CloudFunctions.cs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	[ParseClassName("_User")]
	public class ParseUser : ParseObject
	{
		static volatile ParseUser current;
		public static ParseUser CurrentUser { get { return current; } internal set { current = value; } }

		public string Username
		{
			get { return GetProperty<string>("username"); }
			set { SetProperty(value, "username"); }
		}

		public string Password { get; set; }

		/// <summary>
		/// A failed login throws a plain Exception here, where the Parse SDK throws ParseException.
		/// </summary>
		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return ParseServer.Run(() => {
				var row = ParseServer.FirstRow("_User", r => Equals(r.GetValueOrDefault("username"), username));
				if (row == null || !Equals(row.GetValueOrDefault("password"), password))
					throw new Exception("invalid login parameters");
				var user = (ParseUser)ParseServer.Live((string)row["objectId"], "_User");
				ParseServer.Load(user);
				CurrentUser = user;
				return user;
			});
		}

		public Task SignUpAsync()
		{
			return ParseServer.Run(() => {
				if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
					throw new Exception("username and password required");
				if (ParseServer.FirstRow("_User", r => Equals(r.GetValueOrDefault("username"), Username)) != null)
					throw new Exception("username " + Username + " already taken");
				ParseServer.Save(this);
				ParseServer.Row(ObjectId)["password"] = Password;
				CurrentUser = this;
				return this;
			});
		}

		public static void LogOut() { CurrentUser = null; }
	}

	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			return ParseServer.Run(() => (T)(object)CloudFunctions.Call(name, parameters ?? new Dictionary<string, object>(), CurrentUserRow()));
		}

		static Dictionary<string, object> CurrentUserRow()
		{
			var user = ParseUser.CurrentUser;
			return user == null || user.ObjectId == null ? null : ParseServer.Row(user.ObjectId);
		}
	}
}
