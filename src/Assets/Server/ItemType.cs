/*
 * Names the item kinds Revive and Time for the Server namespace.
 */
namespace Server
{
	public enum ItemType
	{
		Revive,
		Time,
	}
}
