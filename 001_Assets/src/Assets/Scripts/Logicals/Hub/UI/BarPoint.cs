/*
 * Stores a product code string on a UIView and exposes it through the read-write ProdectCode
 * property.
 */
using Assets.Scripts.Sys;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.Hub.UI
{
    class BarPoint : UIView
    {
        private string productCode;

        public string ProdectCode
        {
            get { return productCode; }
            set { productCode = value; }
        }
    }
}
