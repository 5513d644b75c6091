/*
 * A request type with no fields, so an instance carries no data.
 */
namespace Protocol.OnlineConfig
{
	public sealed class UpdateRequest
	{
		public UpdateRequest() { }
	}
}
