/*
 * Login reply read by AuthenticationAPI. Errors decodes resultCode, and the four fields are copied
 * into a UserTotal; user and auth carry HttpMember attributes, the two lists do not.
 */
using Protocol.Products;
using Protocol.User;
using System.Collections.Generic;

namespace Protocol
{
    public sealed class LogonResponse
    {
        public enum Errors
        {
            OK,
            WrongSmsCode //错误的短信验证码
        }

        [SolroRel.Net.HttpRpc.HttpMember]
        public UserData user;

        [SolroRel.Net.HttpRpc.HttpMember]
        public UserAuthData auth;

        public List<ActivationCodeData> ownedActivationCodes;

        public List<UserProductData> activatedProducts;
    }
}
