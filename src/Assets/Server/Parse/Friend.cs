/*
 * Parse object for class "Friend": a link from an owner Player to a friendee Player, plus the time
 * of the last request. name and picture are not stored fields; they read through to the friendee
 * Player.
 */
using System;
using Parse;

namespace Server
{
	[ParseClassName("Friend")]
	public class Friend : ParseObject
	{
		public Friend()
		{}

		/// <summary>
		/// Sets both ends of the link; the parameterless constructor leaves them unset.
		/// </summary>
		public Friend(Player _owner, Player _friendee)
		{
			owner = _owner;
			friendee = _friendee;
		}

		public string name { get { return friendee.name; } }

		public string picture { get { return friendee.picture; } }

		[ParseFieldName("owner")]
		public Player owner
		{
			get { return GetProperty<Player>("owner"); }
			set { SetProperty<Player>(value, "owner"); }
		}

		[ParseFieldName("friendee")]
		public Player friendee
		{
			get { return GetProperty<Player>("friendee"); }
			set { SetProperty<Player>(value, "friendee"); }
		}

		/// <summary>
		/// Stored as a DateTime under timeLastRequest.
		/// </summary>
		[ParseFieldName("timeLastRequest")]
		public DateTime timeLastRequest
		{
			get { return GetProperty<DateTime>("timeLastRequest"); }
			set { SetProperty<DateTime>(value, "timeLastRequest"); }
		}
	}
}
