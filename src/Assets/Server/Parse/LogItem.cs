/*
 * Binds the Parse class LogItem to a ParseObject subclass with no added members.
 */
using Parse;

namespace Server
{
	[ParseClassName("LogItem")]
	public class LogItem : ParseObject
	{
	}
}
