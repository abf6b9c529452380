/*
 * Lists the two stores a purchase can come from: Apple and Google.
 */
namespace Server
{
	public enum Store
	{
		Apple,
		Google,
	}
}
