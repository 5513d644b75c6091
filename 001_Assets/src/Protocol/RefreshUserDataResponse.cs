/*
 * Refresh reply: the user plus both product lists and no auth data, the parts that User.Refresh
 * replaces.
 */
using Protocol.Products;
using Protocol.User;
using System.Collections.Generic;

namespace Protocol
{
    public sealed class RefreshUserDataResponse
    {
        [SolroRel.Net.HttpRpc.HttpMember]
        public UserData user;

        public List<ActivationCodeData> ownedActivationCodes;

        public List<UserProductData> activatedProducts;
    }
}
