/*
 * Maps the Parse "Reward" class, a money reward with an owner and a sender player, onto typed
 * properties backed by fields of the same name.
 */
using System;
using UnityEngine;
using Parse;

namespace Server
{
	[ParseClassName("Reward")]
	public class Reward : ParseObject
	{
		public Reward()
		{}

		[ParseFieldName("owner")]
		public Player owner
		{
			get { return GetProperty<Player>("owner"); }
			set { SetProperty<Player>(value, "owner"); }
		}

		[ParseFieldName("sender")]
		public Player sender
		{
			get { return GetProperty<Player>("sender"); }
			set { SetProperty<Player>(value, "sender"); }
		}

		[ParseFieldName("type")]
		public string type
		{
			get { return GetProperty<string>("type"); }
			set { SetProperty<string>(value, "type"); }
		}

		[ParseFieldName("money")]
		public int money
		{
			get { return GetProperty<int>("money"); }
			set { SetProperty<int>(value, "money"); }
		}

		/// <summary>
		/// The status is saved as an integer and cast to MailStatus on read, so stored numbers must
		/// match the enum's values.
		/// </summary>
		[ParseFieldName("status")]
		public MailStatus status
		{
			get { return (MailStatus)GetProperty<int>("status"); }
			set { SetProperty<int>((int)value, "status"); }
		}

		[ParseFieldName("timeClaimed")]
		public DateTime timeClaimed
		{
			get { return GetProperty<DateTime>("timeClaimed"); }
			set { SetProperty<DateTime>(value, "timeClaimed"); }
		}

		[ParseFieldName("revision")]
		public int revision
		{
			get { return GetProperty<int>("revision"); }
			set { SetProperty<int>(value, "revision"); }
		}

		/// <summary>
		/// Returns true only while status is Delivered; every other MailStatus value returns false.
		/// </summary>
		public bool canClaim()
		{
			return status == MailStatus.Delivered;
		}
	}
}
