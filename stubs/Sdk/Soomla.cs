// Stand-in for the Soomla Store billing SDK (namespaces Soomla and Soomla.Store): the currencies,
// coin packs and market prices the game hands to the store, and a store that never takes money.
// Buying a known pack always answers "cancelled"; nothing here ever raises OnMarketPurchase.
using System;
using System.Collections.Generic;

namespace Soomla
{
    /// <summary>
    /// Base of every store entity: a name, a description and the item id the store knows it by.
    /// </summary>
    public abstract class SoomlaEntity
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string ItemId { get; private set; }

        protected SoomlaEntity(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }
}

namespace Soomla.Store
{
    public class VirtualCurrency : SoomlaEntity
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }
    }

    /// <summary>
    /// How an item is paid for.
    /// </summary>
    public abstract class PurchaseType
    {
    }

    /// <summary>
    /// The market's product id and price of an item.
    /// </summary>
    public class MarketItem
    {
        public string ProductId { get; private set; }
        public double Price { get; private set; }

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    /// <summary>
    /// Paid with real money through the market.
    /// </summary>
    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem { get; private set; }

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }
    }

    public abstract class PurchasableVirtualItem : SoomlaEntity
    {
        public PurchaseType PurchaseType { get; private set; }

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    /// <summary>
    /// A pack of currencyAmount units of the currency currencyItemId.
    /// </summary>
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount { get; private set; }
        public string CurrencyItemId { get; private set; }

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount,
            string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }
    }

    /// <summary>
    /// What the game sells: its currencies and its currency packs.
    /// </summary>
    public interface IStoreAssets
    {
        VirtualCurrency[] GetCurrencies();
        VirtualCurrencyPack[] GetCurrencyPacks();
    }

    /// <summary>
    /// Thrown when an item id is not one the store was initialized with.
    /// </summary>
    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string itemId)
            : base("Virtual item was not found: " + itemId)
        {
        }
    }

    public static class SoomlaStore
    {
        /// <summary>
        /// Packs of the last Initialize, by item id.
        /// </summary>
        internal static Dictionary<string, VirtualCurrencyPack> packs = new Dictionary<string, VirtualCurrencyPack>();

        /// <summary>
        /// Replaces what the store sells with the packs of storeAssets.
        /// </summary>
        public static void Initialize(IStoreAssets storeAssets)
        {
            var known = new Dictionary<string, VirtualCurrencyPack>();
            foreach (var pack in storeAssets.GetCurrencyPacks())
            {
                known[pack.ItemId] = pack;
            }
            packs = known;
        }

        /// <summary>
        /// The billing service of the device; there is none here, so nothing is started.
        /// </summary>
        public static void StartIabServiceInBg()
        {
        }

        public static void StopIabServiceInBg()
        {
        }
    }

    public static class StoreInventory
    {
        /// <summary>
        /// Nobody pays here: a known pack raises OnMarketPurchaseCancelled at once; an unknown
        /// item id throws VirtualItemNotFoundException.
        /// </summary>
        public static void BuyItem(string itemId)
        {
            VirtualCurrencyPack pack;
            if (itemId == null || !SoomlaStore.packs.TryGetValue(itemId, out pack))
            {
                throw new VirtualItemNotFoundException(itemId);
            }
            StoreEvents.OnMarketPurchaseCancelled(pack);
        }
    }

    public static class StoreEvents
    {
        /// <summary>
        /// A market purchase was paid: the item, the developer payload and the market's extra data.
        /// </summary>
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };

        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
    }
}
