/*
 * Parse object for class "Mail" with a sender Player, a type, a status and a claim time. type and
 * status are kept as ints in Parse and cast to and from MailType and MailStatus. Reordering those
 * enums therefore changes the meaning of stored values.
 */
using System;
using Parse;

namespace Server
{
	[ParseClassName("Mail")]
	public class Mail : ParseObject
	{
		public Mail()
		{}

		[ParseFieldName("sender")]
		public Player sender
		{
			get { return GetProperty<Player>("sender"); }
			set { SetProperty<Player>(value, "sender"); }
		}

		[ParseFieldName("type")]
		public MailType type
		{
			get { return (MailType)GetProperty<int>("type"); }
			set { SetProperty<int>((int)value, "type"); }
		}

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
	}
}
