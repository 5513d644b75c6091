#region package framework
using SolroRel.Net.HttpRpc;
#endregion

namespace SolroRel.OnlineConfig
{
	/**
	 * <请求类>
	 */
	public sealed class UpdateRequest
	{
	}

}
