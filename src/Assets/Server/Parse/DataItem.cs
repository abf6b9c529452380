/*
 * Parse object class "DataItem" with no typed fields; values go through ParseObject's own
 * accessors.
 */
using Parse;

namespace Server
{
	[ParseClassName("DataItem")]
	public class DataItem : ParseObject
	{
	}
}
