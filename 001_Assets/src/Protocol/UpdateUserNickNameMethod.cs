/*
 * Binds the nickname update URL to code USER_NICKNAME_UPDATE, sent as a POST.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
	public class UpdateUserNickNameMethod : MethodDescriptor
	{
		public UpdateUserNickNameMethod()
			: base(Methods.User_UpdateNickName, Methods.USER_NICKNAME_UPDATE, Method.POST)
		{
		}
	}
}
