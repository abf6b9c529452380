/*
 * Binds the Parse class LogPlay to a ParseObject subclass with no added members.
 */
using Parse;

namespace Server
{
	[ParseClassName("LogPlay")]
	public class LogPlay : ParseObject
	{
	}
}
