/*
 * Maps the Parse "Purchase" class onto typed properties. Each getter and setter reads or writes
 * the Parse field of the same name, linking a purchase record to its user, player and cash item.
 */
using UnityEngine;
using System;
using Parse;

namespace Server
{
	[ParseClassName("Purchase")]
    public class Purchase : ParseObject
	{
		public Purchase()
		{}

		[ParseFieldName("user")]
		public User user
		{
			get { return GetProperty<User>("user"); }
			set { SetProperty<User>(value, "user"); }
		}

		[ParseFieldName("player")]
		public Player player
		{
			get { return GetProperty<Player>("player"); }
			set { SetProperty<Player>(value, "player"); }
		}

		[ParseFieldName("status")]
		public string status
		{
			get { return GetProperty<string>("status"); }
			set { SetProperty<string>(value, "status"); }
		}

		[ParseFieldName("cashItem")]
		public DataCashItem cashItem
		{
			get { return GetProperty<DataCashItem>("cashItem"); }
			set { SetProperty<DataCashItem>(value, "cashItem"); }
		}

		[ParseFieldName("transactionId")]
		public string transactionId
		{
			get { return GetProperty<string>("transactionId"); }
			set { SetProperty<string>(value, "transactionId"); }
		}

		/// <summary>
		/// Stored as a Parse date field and exposed as a plain DateTime, not a nullable one.
		/// </summary>
		[ParseFieldName("timeComplete")]
		public DateTime timeComplete
		{
			get { return GetProperty<DateTime>("timeComplete"); }
			set { SetProperty<DateTime>(value, "timeComplete"); }
		}
	}
}
