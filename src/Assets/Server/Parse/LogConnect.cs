/*
 * Binds the Parse class LogConnect to a ParseObject subclass with no added members.
 */
using Parse;

namespace Server
{
	[ParseClassName("LogConnect")]
	public class LogConnect : ParseObject
	{
	}
}
