/*
 * Pairs a product code with an error message as the payload of a PRODUCT_OP_ERROR event.
 */
namespace Assets.Scripts.Logicals.Products.Model
{
    public class ProductOpError
    {
        public ProductOpError(string code, string err)
        {
            ProductCode = code;
            Error = err;
        }

        public string ProductCode { get; private set; }

        public string Error { get; private set; }
    }
}
