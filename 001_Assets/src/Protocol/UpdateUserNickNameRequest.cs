/*
 * Nickname change request; the token comes from TokenRequest.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
	public sealed class UpdateUserNickNameRequest : TokenRequest
	{
		[SolroRel.Net.HttpRpc.HttpMember]
		public string nickName;
	}
}
