/*
 * Error codes for server replies; the const fields are shorthand for three of the enum values.
 */
namespace Server
{
	public sealed class Error
	{
		// 서버의 ret 문자열과 같은 이름
		public enum ErrorCode
		{
			LoginRequired,
			Unknown,
			ItemInvalid,
			MailAlreadyExists,
		}

		public const ErrorCode LoginRequired = ErrorCode.LoginRequired;
		public const ErrorCode Unknown = ErrorCode.Unknown;
		public const ErrorCode ItemInvalid = ErrorCode.ItemInvalid;
	}
}
