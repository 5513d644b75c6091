/*
 * Binds the product activation URL to method code PRODUCT_ACTIVE, sent as a POST.
 */
using SolroRel.Net.HttpRpc;

namespace Protocol
{
    /// <summary>
    /// 激活产品
    /// </summary>
    public class ActiveProductMethod : MethodDescriptor
    {
        public ActiveProductMethod()
            : base(Methods.Product_Active, Methods.PRODUCT_ACTIVE, Method.POST)
        {
        }
    }
}
