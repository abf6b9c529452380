/*
 * Binds the Parse class LogGameMoney to a ParseObject subclass with no added members.
 */
using Parse;

namespace Server
{
	[ParseClassName("LogGameMoney")]
	public class LogGameMoney : ParseObject
	{
	}
}
