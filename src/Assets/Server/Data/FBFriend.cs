/*
 * Builds one friend from a Facebook Graph entry given as nested string-keyed dictionaries. A
 * missing id or name throws. An entry without picture leaves picture null.
 */
using System.Collections.Generic;

namespace Server
{
	// 페이스북 Graph "data" 항목 하나 (id, name, picture.data.url)
	public class FBFriend
	{
		public string id;
		public string name;
		public string picture;

		public FBFriend(object data)
		{
			var dict = (IDictionary<string, object>)data;
			id = dict["id"].ToString();
			name = dict["name"].ToString();
			object pic;
			if (dict.TryGetValue("picture", out pic))
				picture = ((IDictionary<string, object>)((IDictionary<string, object>)pic)["data"])["url"].ToString();
		}
	}
}
