/*
 * Request that carries only the token from TokenRequest.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
	public sealed class RefreshUserDataRequest : TokenRequest
	{
	}
}
