/*
 * SMS code request that carries only the mobile number.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
	public sealed class SmsCodeRequest
	{
		[SolroRel.Net.HttpRpc.HttpMember]
		public string mobile;
	}
}
