/*
 * Activation reply. Errors lists the server result codes, with OK as 0, and activateCode carries
 * the activation code record.
 */
using Protocol.Products;

namespace Protocol
{
    public sealed class ActiveProductResponse
    {
        public enum Errors
        {
            OK,
            WrongActiveCode, //错误的激活码
            UsedActiveCode, //已经被激活的激活码
            ActiveCodeProductUnsuit, //不适用此产品的激活码
            ActiveAlready, //已经激活过了
            ActiveCodeUserUnsuit, //不适用此用户的激活码
        }

        public ActivationCodeData activateCode;
    }
}
