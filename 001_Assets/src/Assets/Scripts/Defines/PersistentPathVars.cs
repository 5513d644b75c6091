namespace Assets.Scripts.Defines
{
    /// <summary>
    /// 持久化目录下的路径
    /// </summary>
    public static class PersistentPathVars
    {
        /// <summary>
        /// 产品资源的根目录 &lt;persistent&gt;/res/products/&lt;code&gt;，即ProductManager给产品设置的ResRootDir
        /// </summary>
        public static string GetProductResPath(string productCode)
        {
            return System.IO.Path.Combine(Logicals.Products.ProductManager.GetProductRootDir(), productCode);
        }
    }
}
