/*
 * Result codes of the SMS request, read from the response's resultCode.
 */
namespace Protocol
{
	public sealed class SmsCodeResponse
	{
		public enum Errors
		{
			OK,
			SERVER_ERROR,	//发送验证码出现服务器错误
			TOO_SHORT		//发送的时间间隔太短了
		}
	}
}
