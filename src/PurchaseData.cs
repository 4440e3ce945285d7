/*
 * ScriptableObject asset holding coin currency and coin pack definitions; the getters return a
 * pack's market price and coin amount by array index.
 */
using UnityEngine;
using Soomla;
using Soomla.Store;
using PurchaseUtillity;


public class PurchaseData : ScriptableObject {

    public CurrencyObj[] coinCurrency;

    public CurrencyPackObj[] coinPack;

    public PurchaseData()
    {
        
    }

    public double GetPackCost(int packIndex)
    {
        return coinPack[packIndex].market.price;
    }

    public int GetPackAmount(int packIndex)
    {
        return coinPack[packIndex].packCurrnecyAmount;
    }
}
