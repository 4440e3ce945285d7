using System;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// Forwards the store's purchase events to the actions PurchaseManager sets. The store events are
/// hooked with static handlers, removed before they are added, so creating this again never
/// attaches a handler twice.
/// </summary>
public class StorEventHandler
{
    public static Action<string> OnPurchaseDone;
    public static Action OnPurchaseCancle;

    public StorEventHandler()
    {
        StoreEvents.OnMarketPurchase -= OnMarketPurchase;
        StoreEvents.OnMarketPurchase += OnMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
        StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
    }

    private static void OnMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
    {
        OnPurchaseDone(item.ItemId);
    }

    private static void OnMarketPurchaseCancelled(PurchasableVirtualItem item)
    {
        OnPurchaseCancle();
    }
}
