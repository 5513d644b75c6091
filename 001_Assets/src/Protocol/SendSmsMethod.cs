/*
 * Binds the SMS code URL to code SEND_SMS, sent as a POST.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
	/// <summary>
	/// 发送短信验证码
	/// </summary>
    public class SendSmsMethod : MethodDescriptor
    {
        public SendSmsMethod()
            : base(Methods.Auth_SendSms, Methods.SEND_SMS, Method.POST)
        {
        }
    }
}
