/*
 * Parse object for class "Difficulty" with three float fields, rank, factor and avgTry, each read
 * and written under its own field name.
 */
using Parse;

namespace Server
{
	[ParseClassName("Difficulty")]
	public class Difficulty : ParseObject
	{
		public Difficulty()
		{}

		[ParseFieldName("rank")]
		public float rank
		{
			get { return GetProperty<float>("rank"); }
			set { SetProperty<float>(value, "rank"); }
		}

		[ParseFieldName("factor")]
		public float factor
		{
			get { return GetProperty<float>("factor"); }
			set { SetProperty<float>(value, "factor"); }
		}

		[ParseFieldName("avgTry")]
		public float avgTry
		{
			get { return GetProperty<float>("avgTry"); }
			set { SetProperty<float>(value, "avgTry"); }
		}
	}
}
