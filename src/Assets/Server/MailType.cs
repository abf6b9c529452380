/*
 * Kinds of mail; Mail.type stores them as ints, HeartRequest being 0.
 */
namespace Server
{
	public enum MailType
	{
		HeartRequest,
		HeartSend,
	}
}
