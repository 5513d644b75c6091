/*
 * Serializable product description: display name, code and text, the icon and name-bar image URLs
 * in ProductUIInfo, and the name of the file that describes its resource package.
 */
using System;

namespace Protocol.Products
{
    [Serializable]
    public sealed class ProductUIInfo
    {
        /// <summary>
        /// 激活后的图标
        /// </summary>
        public string iconUrl;

        /// <summary>
        /// 激活前的图标
        /// </summary>
        public string iconUrl_disabled;

        public string nameBarPicUrl;
    }

    [Serializable]
    public sealed class ProductInfo
    {
        public int id;
        public string productName;
        public string productCode;
        public string description;

        public ProductUIInfo ui;

        //文件资源包信息对外都以此文件名定义
        public string resInfoFile;
    }
}
