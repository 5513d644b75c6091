/*
 * Keeps the list of products as a singleton. LoadConfig reads product_description.bytes under the
 * persistent data path and replaces the list. Initialising with a parameter then gives each listed
 * product its directory under res/products and runs its CheckUpdate. When a user is logged on, it
 * also marks whether that user has each product active.
 */
#region

using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Defines;
using SolroRel.Core;
using Cyvezo.Common;
using Logger = Cyvezo.Common.Logger;
using Assets.Scripts.Logicals.Products.Model;
using Assets.Scripts.Sys.Net.Model;
using Assets.Scripts.Sys.Net;
using Assets.Scripts.Debugs;

#endregion

namespace Assets.Scripts.Logicals.Products
{

    public class ProductManager : Singleton<ProductManager>
    {
        public delegate void ProductCallback(short errorCode);//在ProductManager中统一指定回调的错误参数

        private List<Product> _productList = new List<Product>();
        private Dictionary<string, ITask> _downloadTaskList = new Dictionary<string, ITask>();

        private ProductManager()
        {
        }

        protected override void OnInit()
        {
            base.OnInit();

            SetLogger(Debugs.Log.Product);
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);

            // Without a logged-on user, Activated is left unchanged, which is false for products
            // just created from the description file.
            User user = null;
            if (Singleton<NetManager>.Instance.AuthApi.HasLogon)
                user = Singleton<NetManager>.Instance.AuthApi.User;

            // Only products already in the list are set up, so LoadConfig has to succeed before
            // this runs; CheckUpdate relies on the root directory set on the line before it.
            foreach (Product product in _productList)
            {
                //root dir
                string rootDir = GetProductDir(product.Code);
                product.SetResRootDir(rootDir);
                product.CheckUpdate();

                if (user != null)
                    product.Activated = user.IsProductActive(product.Code);
            }
        }

        protected override void OnUnInit()
        {
            base.OnUnInit();
        }

        protected override void OnDestroyInstance()
        {
            base.OnDestroyInstance();
        }

        #region json

        public List<Product> Products { get { return _productList; } }

        public Product GetProduct(string productCode)
        {
            // This linear search returns the first match or null; codes are unique once
            // ProductDescriptionFile drops duplicates.
            foreach (Product product in _productList)
            {
                if (product.Code == productCode)
                {
                    return product;
                }
            }

            return null;
        }

        public bool LoadConfig()
        {
            string productsDesFile = GetProductsDescriptFile();
            ProductDescriptionFile pf = new ProductDescriptionFile(productsDesFile);

            try
            {
                pf.ReadCsv();
            }
            catch (System.Exception ex)
            {
                // On failure the previous list is kept, and nothing from the partly read file is
                // used.
                LogError("加载产品描述文件失败,ex={0}", ex.ToString());

                return false;
            }

            _productList = pf.Products;

            foreach (Product product in _productList)
            {
            }

            return true;
        }

        private string GetProductsDescriptFile()
        {
            return Path.Combine(FileVars.PersistentDataPath, "res/products/product_description.bytes");
        }

        #endregion

        public static string GetProductRootDir()
        {
            string productRootDir = null;

            productRootDir = System.IO.Path.Combine(FileVars.PersistentDataPath, "res/products/");

            return productRootDir;
        }

        private string GetProductDir(string productCode)
        {
            string dir = GetProductRootDir();
            // Each product's directory is the shared res/products root plus its code; this is the
            // ResRootDir that Product.Delete removes.
            return System.IO.Path.Combine(dir, productCode);
        }
    }
}
