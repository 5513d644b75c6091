/*
 * Nickname update reply: a result code and the resulting nickname.
 */
namespace Protocol
{
	public sealed class UpdateUserNickNameResponse
	{
		public enum Errors
		{
			OK,
			SERVER_ERROR
		}

		public string nickName;
	}
}
