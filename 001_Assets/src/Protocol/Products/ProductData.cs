/*
 * Plain product record with an id, a code and a name.
 */
namespace Protocol.Products
{
    public sealed class ProductData
    {
        public int id;
        public string code;
        public string name;
    }
}
