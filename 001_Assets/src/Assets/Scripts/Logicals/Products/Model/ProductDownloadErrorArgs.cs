/*
 * Carries the product whose download failed and the error text as the PRODUCT_DOWNLOAD_ERROR event
 * payload.
 */
namespace Assets.Scripts.Logicals.Products.Model
{
    public class ProductDownloadErrorArgs
    {
        public ProductDownloadErrorArgs(Product product, string error)
        {
            TargetProduct = product;
            Error = error;
        }

        public Product TargetProduct { get; private set; }

        public string Error { get; private set; }
    }
}
