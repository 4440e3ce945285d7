using System;
using Soomla.Store;

namespace PurchaseUtillity
{
    /// <summary>
    /// Serializable copy of a pack's market product id and price.
    /// </summary>
    [Serializable]
    public struct PurchaseMarket
    {
        public string productId;
        public double price;

        public PurchaseMarket(string productId, double price)
        {
            this.productId = productId;
            this.price = price;
        }

        public static explicit operator PurchaseWithMarket(PurchaseMarket market)
        {
            return new PurchaseWithMarket(market.productId, market.price);
        }
    }
}
