/*
 * Maps product codes to fixed Product entries, with a second map for trial lookups; TryGet chooses
 * the map from its trial flag.
 */
using static Assets.Scripts.Logicals.Games.Game_Card.CardGame;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// Product相关结构：私有信息，用于获取产品的包数据，测试时转为获取测试包数据
    /// </summary>
    [System.Obsolete("准备删除")]
    public class ProductPackageInfo
    {
        private static readonly Dictionary<string, Product> s_productCode_packageId_Dic;
        private static readonly Dictionary<string, Product> s_productCode_tryPackageId_Dic;

        /// <summary>
        /// Both maps receive the same four Product objects, so a trial lookup and a normal lookup
        /// of one code return the same instance. A repeated code would make Add throw here, and the
        /// type would then fail to initialise on first use.
        /// </summary>
        static ProductPackageInfo()
        {
            Dictionary<string, Product> dic1 = new Dictionary<string, Product>();
            Dictionary<string, Product> dic2 = new Dictionary<string, Product>();

            Product p = null;
            p = new Product();
            // Code '-1' maps to packageId -1 and, like '10000', asks for a trial preview; '10001'
            // and '10002' do not.
            p.productCode = "-1"; p.packageId = -1; p.needTrialPreview = true; p.obtainUrl = "http://www.cardsite.example/cards/"; p.productBuyUrl = "https://shop.store.example"; p.tips = "将卡片放置在框内"; dic1.Add(p.productCode, p); dic2.Add(p.productCode, p);
            p = new Product();
            p.productCode = "10000"; p.packageId = 1; p.needTrialPreview = true; p.obtainUrl = "http://www.cardsite.example/cards/"; p.productBuyUrl = "https://shop.store.example"; p.tips = "将卡片放置在框内"; dic1.Add(p.productCode, p); dic2.Add(p.productCode, p);
            p = new Product();
            p.productCode = "10001"; p.packageId = 2; p.needTrialPreview = false; p.obtainUrl = "http://www.cardsite.example/cards/"; p.productBuyUrl = "https://shop.store.example"; p.tips = "将物件放置在框内"; dic1.Add(p.productCode, p); dic2.Add(p.productCode, p);
            p = new Product();
            p.productCode = "10002"; p.packageId = 3; p.needTrialPreview = false; p.obtainUrl = "http://www.cardsite.example/cards/"; p.productBuyUrl = "https://shop.store.example"; p.tips = "将绘本放置在框内"; dic1.Add(p.productCode, p); dic2.Add(p.productCode, p);

            s_productCode_packageId_Dic = dic1;
            s_productCode_tryPackageId_Dic = dic2;
        }

        public static bool TryGet(string productCode, bool trial, out Product product)
        {
            if(trial)
            {
                // Example: TryGet("10001", true, out p) returns true with packageId 2; an unknown
                // code returns false and leaves product null.
                return s_productCode_tryPackageId_Dic.TryGetValue(productCode, out product);
            }

            return s_productCode_packageId_Dic.TryGetValue(productCode, out product);
        }
    }
}
