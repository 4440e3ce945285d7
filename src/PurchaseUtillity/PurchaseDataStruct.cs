/*
 * Serializable structs holding the constructor arguments of Soomla's VirtualCurrency and
 * VirtualCurrencyPack, so these definitions can be kept as Unity data and turned back into Soomla
 * objects. Every conversion, by method or implicit operator, builds a new Soomla object from the
 * stored fields.
 */
using System;
using Soomla.Store;
using UnityEngine;

namespace PurchaseUtillity
{
    [System.Serializable]
    public struct CurrencyObj
    {
        public string name;
        public string description;
        public string itemId;

        public CurrencyObj(string name, string description, string itemId)
        {
            this.name = name;
            this.description = description;
            this.itemId = itemId;
        }

        public VirtualCurrency ConvertToVirtualCurrency()
        {
            return new VirtualCurrency(name, description, itemId);
        }

        /// <summary>
        /// Lets a CurrencyObj be passed wherever a VirtualCurrency is expected.
        /// </summary>
        public static implicit operator VirtualCurrency(CurrencyObj T)
        {
            return new VirtualCurrency(T.name, T.description, T.itemId);
        }
    }

    [System.Serializable]
    public struct CurrencyPackObj
    {
        public string name;
        public string description;
        public string itemId;
        public int packCurrnecyAmount;
        public string currencyObjId;

        public PurchaseUtillity.PurchaseMarket market;

        /// <summary>
        /// Keeps only the market item's product id and price from market, logging the price; no
        /// other PurchaseWithMarket details are stored.
        /// </summary>
        public CurrencyPackObj(string name, string description, string itemId, int packCurrnecyAmount, string currencyObjId, PurchaseWithMarket market)
        {
            this.name = name;
            this.description = description;
            this.itemId = itemId;
            this.packCurrnecyAmount = packCurrnecyAmount;
            this.currencyObjId = currencyObjId;
            Debug.Log(market.MarketItem.Price);
            this.market = new PurchaseUtillity.PurchaseMarket(market.MarketItem.ProductId, market.MarketItem.Price);
        }

        public VirtualCurrencyPack ConvetToVirtualCurrencyPack()
        {
            // market is cast back to PurchaseWithMarket, so the pack gets a market purchase
            // rebuilt from the stored product id and price.
            return new VirtualCurrencyPack(name, description, itemId, packCurrnecyAmount, currencyObjId, (PurchaseWithMarket)market);
        }

        public static implicit operator VirtualCurrencyPack(CurrencyPackObj T)
        {
            return new VirtualCurrencyPack(T.name, T.description, T.itemId, T.packCurrnecyAmount, T.currencyObjId, (PurchaseWithMarket)T.market);
        }
    }
}
