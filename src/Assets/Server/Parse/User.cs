/*
 * Maps Parse's built-in "_User" class and adds profile, progress, item and link fields, each
 * backed by the Parse field of the same name. The player pointer ties the account to its Player
 * object, which login fetches after the user itself.
 */
using UnityEngine;
using Parse;
using Facebook.Unity;

namespace Server
{
	[ParseClassName("_User")]
	public class User : ParseUser
	{
		public User()
		{}

		/// <summary>
		/// Sets only facebookId; other fields stay unset until they are assigned or fetched.
		/// </summary>
		public User(string _facebookId)
		{
			facebookId = _facebookId;
		}

		[ParseFieldName("name")]
		public string name
		{
			get { return GetProperty<string>("name"); }
			set { SetProperty<string>(value, "name"); }
		}

		[ParseFieldName("facebookId")]
		public string facebookId
		{
			get { return GetProperty<string>("facebookId"); }
			set { SetProperty<string>(value, "facebookId"); }
		}

		[ParseFieldName("stage")]
		public int stage
		{
			get { return GetProperty<int>("stage"); }
			set { SetProperty<int>(value, "stage"); }
		}

		[ParseFieldName("money")]
		public int money
		{
			get { return GetProperty<int>("money"); }
			set { SetProperty<int>(value, "money"); }
		}

		[ParseFieldName("itemTime")]
		public int itemTime
		{
			// Passes 0 as the default, so an absent itemTime or itemRevive field reads as zero.
			get { return GetProperty<int>(0, "itemTime"); }
			set { SetProperty<int>(value, "itemTime"); }
		}

		[ParseFieldName("itemRevive")]
		public int itemRevive
		{
			get { return GetProperty<int>(0, "itemRevive"); }
			set { SetProperty<int>(value, "itemRevive"); }
		}

		[ParseFieldName("player")]
		public Player player
		{
			get { return GetProperty<Player>("player"); }
			set { SetProperty<Player>(value, "player"); }
		}

		[ParseFieldName("connectKey")]
		public string connectKey
		{
			get { return GetProperty<string>("connectKey"); }
			set { SetProperty<string>(value, "connectKey"); }
		}

		[ParseFieldName("revision")]
		public int revision
		{
			get { return GetProperty<int>("revision"); }
			set { SetProperty<int>(value, "revision"); }
		}
	}
}
