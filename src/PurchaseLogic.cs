using Soomla.Store;

/// <summary>
/// The store assets handed to SoomlaStore.Initialize: the coin currencies and the coin packs.
/// </summary>
public class PurchaseLogic : IStoreAssets
{
    private VirtualCurrency[] currencies;
    private VirtualCurrencyPack[] currencyPacks;

    public PurchaseLogic(VirtualCurrency[] currencies, VirtualCurrencyPack[] currencyPacks)
    {
        this.currencies = currencies;
        this.currencyPacks = currencyPacks;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return currencies;
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return currencyPacks;
    }
}
