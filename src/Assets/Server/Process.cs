/*
 * Sends client requests to Parse Cloud and the Score table, and turns each outcome into a
 * broadcast event. check and login call cloud functions whose result dictionary must have "ret"
 * equal to "ok". Any fault, cancellation or other value becomes the matching error event.
 * getStageInfo broadcasts onStageInfo on every path, with an empty list on failure.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using Parse;
using Server.Response;
using System.Linq;

namespace Server
{
	sealed class Process
	{
		public static void check(int clientVersion)
		{
			var param = new Dictionary<string,object>
				{
					 {"version",clientVersion}
				};
			ParseCloud.CallFunctionAsync<Dictionary<string,object>>("checkClient", param).ContinueWith(t =>
				{
					if (t.IsFaulted || t.IsCanceled)
					{ System.inst.broadcast(Event.errorVersionCheck); return; }
					
					var dict = t.Result;
					// string.Compare is case-sensitive, so "OK" counts as a failure.
					if (0==string.Compare(dict["ret"].ToString(), "ok"))
					{ System.inst.broadcast(Event.onCheckVersion); }
					else
					{ System.inst.broadcast(Event.errorVersionCheck); }
				});
		}

		public static void login(User user)
		{
			ParseCloud.CallFunctionAsync<Dictionary<string,object>>("login", null).ContinueWith(t =>
				{
					if (t.IsFaulted || t.IsCanceled)
					{ System.inst.broadcast(Event.errorLogin); return; }
					
					var dict = t.Result;
					if (0==string.Compare(dict["ret"].ToString(), "ok"))
					{
						user.FetchAsync().ContinueWith (t2 =>
							{
								if (t2.IsFaulted || t2.IsCanceled)
								{ System.inst.broadcast(Event.errorLogin); return; }

								// A user without a linked player still completes login; a player
								// is fetched only when one exists.
								if (user.player != null)
								{
									user.player.FetchAsync().ContinueWith (t3 =>
									{
										if (t3.IsFaulted || t3.IsCanceled)
										{ System.inst.broadcast(Event.errorLogin); return; }

										System.inst.broadcast(Event.onLoginComplete);
									});
								}
								else
								{
									System.inst.broadcast(Event.onLoginComplete);
								}
							});
					}
					else
					{ System.inst.broadcast(Event.errorLogin); }
				});
		}

		public static void getStageInfo(int stage)
		{
			var user = System.inst.currentUser;
			if (user == null)
			{
				System.inst.broadcast(Event.onStageInfo, new Server.Response.StageInfo());
				return;
			}

			// The query covers the user's own player plus every friendee in the current
			// friends-list snapshot. Friends added since the last update are therefore left out.
			var players = new List<ParseObject>();
			players.Add(user.player);
			foreach (Friend f in System.friends.list)
			{
				players.Add(f.friendee);
			}

			var query = new ParseQuery<Score>()
				.WhereContainedIn("player", players)
					.WhereEqualTo("stage", stage).Include("player")
				.OrderByDescending("scoreMax").Limit(6);
			query.FindAsync().ContinueWith(t =>
				{
					var responce = new Server.Response.StageInfo();
					if (t.IsFaulted || t.IsCanceled)
					{
						System.inst.broadcast(Event.onStageInfo, responce);
						return;
					}

					responce.scores = new List<Score>(t.Result);
					System.inst.broadcast(Event.onStageInfo, responce);
				});
		}

		/// <summary>
		/// Compares the calendar day only. For example, Dec 31 and Jan 1 of the next year differ in
		/// Year and return false, while 10:00 and 23:00 on the same day return true.
		/// </summary>
		private static bool isSameDate(DateTime lhs, DateTime rhs)
		{
			return (lhs.Year==rhs.Year && lhs.DayOfYear == rhs.DayOfYear);
		}
	}
}
