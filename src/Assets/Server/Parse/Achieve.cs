/*
 * Parse object for class "Achieve", holding an achievement id string and an integer status, each
 * read and written under its own field name.
 */
using Parse;

namespace Server
{
	[ParseClassName("Achieve")]
	public class Achieve : ParseObject
	{
		public Achieve()
		{}

		[ParseFieldName("achieveId")]
		public string achieveId
		{
			get { return GetProperty<string>("achieveId"); }
			set { SetProperty<string>(value, "achieveId"); }
		}

		[ParseFieldName("status")]
		public int status
		{
			get { return GetProperty<int>("status"); }
			set { SetProperty<int>(value, "status"); }
		}
	}
}
