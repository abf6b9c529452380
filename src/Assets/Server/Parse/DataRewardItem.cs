/*
 * Parse object class "DataRewardItem" with no typed fields; values go through ParseObject's own
 * accessors.
 */
using Parse;

namespace Server
{
	[ParseClassName("DataRewardItem")]
	public class DataRewardItem : ParseObject
	{
	}
}
