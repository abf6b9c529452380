/*
 * Mail states; Mail.status stores them as ints, Unclaimed being 0.
 */
namespace Server
{
	public enum MailStatus
	{
		Unclaimed,
		Claimed,
		Delivered,
	}
}
