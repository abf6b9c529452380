/*
 * Parse object for class "Player": name, Facebook id, link id and an integer stage, each under the
 * field of the same name. picture is not stored; it is built from facebookId.
 */
using Parse;

namespace Server
{
	[ParseClassName("Player")]
	public class Player : ParseObject
	{
		public Player()
		{}

		public string picture
		{
			// Empty string when there is no Facebook id. Otherwise it is the Facebook Graph
			// picture address for that id; for example, id 42 gives an address ending in
			// 42/picture.
			get { return string.IsNullOrEmpty(facebookId) ? string.Empty : "https://graph.facebook.com/" + facebookId + "/picture"; }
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

		[ParseFieldName("linkId")]
		public string linkId
		{
			get { return GetProperty<string>("linkId"); }
			set { SetProperty<string>(value, "linkId"); }
		}

		[ParseFieldName("stage")]
		public int stage
		{
			get { return GetProperty<int>("stage"); }
			set { SetProperty<int>(value, "stage"); }
		}
	}
}
