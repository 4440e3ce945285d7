/*
 * Runs the coin shop: Initilize reads PurchaseData from Resources, registers its currencies and
 * packs with SoomlaStore, builds a lookup from pack id to coin amount and binds each PurchaseItem
 * child to OnPurchaseItem. A purchase starts the billing service, sets IsPurchasing and calls
 * StoreInventory.BuyItem; the static StorEventHandler callbacks send success to OnPurchaseDone,
 * which credits coins, and cancel to OnCancle, and both clear IsPurchasing a fixed step later
 * through a coroutine run on GameManager. Enable and FadeOff set GameManager.Ins.IgnorePanelState
 * before animating, and both animations end with DisableIgonrePanel. ApplyMultiOffSell and
 * ApplySellPack place OffSalePanel badges over the matching items.
 */
using PurchaseUtillity;
using Soomla.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;



public class PurchaseManager : MonoBehaviour
{
    public float fadeSpeed = 4;
    public static bool IsPurchasing { get; private set; }
    public Text log;
    [SerializeField]
    private OffSalePanel[] offSaleEffect;

    /// <summary>
    /// Filled from the children in hierarchy order; element i is bound to data.coinPack[i], and
    /// ApplyMultiOffSell pairs it with offSaleEffect[i], so all three orders must line up.
    /// </summary>
    private PurchaseItem[] purchaseItem;
    private StorEventHandler handler;

    public void Initilize()
    {
        log.text += Environment.NewLine + "initilize purchase";
        var data = Resources.Load<PurchaseData>("PurchaseData");

        // The handlers are stored in static fields, so a later Initilize call on another instance
        // replaces them.
        StorEventHandler.OnPurchaseDone = OnPurchaseDone;
        IsPurchasing = false;
        StorEventHandler.OnPurchaseCancle = OnCancle;
        handler = new StorEventHandler();

        VirtualCurrency[] currencies =
            (from tmp in data.coinCurrency select tmp.ConvertToVirtualCurrency()).ToArray();

        // Must exist before the query below runs, because GetVirtualPack adds to it while ToArray
        // enumerates the packs.
        itemIdToAmount = new Dictionary<string, string>(data.coinPack.Length);
        VirtualCurrencyPack[] currencyPacks =
            (from tmp in data.coinPack select GetVirtualPack(tmp)
            ).ToArray();

        SoomlaStore.Initialize(new PurchaseLogic(currencies, currencyPacks));

        for (int i = 0; i < offSaleEffect.Length; i++)
            offSaleEffect[i].Initilize();

        purchaseItem = GetComponentsInChildren<PurchaseItem>();
        // Loops over the packs, not the children, so there must be at least as many PurchaseItem
        // children as packs.
        for (int i = 0; i < data.coinPack.Length; i++)
        {
            var ammount = Convert.ToString(data.GetPackAmount(i));
            purchaseItem[i].Initilize(data.coinPack[i].itemId, ammount
                , (int)data.GetPackCost(i), (id) =>
                {
                    OnPurchaseItem(id);
                });

        }

        group = GetComponent<CanvasGroup>();
        // Starts at zero scale and zero alpha, which are the start values FadeIn reads.
        transform.localScale = Vector3.zero;
        group.alpha = 0;
        Activation = false;
    }

    #region Purchase

    private Dictionary<string, string> itemIdToAmount;

    VirtualCurrencyPack GetVirtualPack(CurrencyPackObj pack)
    {
        // The amount is stored as text with a fixed suffix, for example 500 becomes "500qlf", and
        // OnPurchaseDone strips it again; a duplicate itemId makes Add throw during Initilize.
        itemIdToAmount.Add(pack.itemId, Convert.ToString(pack.packCurrnecyAmount) + "qlf");
        return pack.ConvetToVirtualCurrencyPack();
    }

    public bool Activation
    {
        get
        {
            return gameObject.activeSelf;
        }
        private set
        {
            gameObject.SetActive(value);
        }
    }
    private CanvasGroup group;
    public void Enable(bool fadeState)
    {
        gameObject.SetActive(true);

        // With fadeState false only the object is activated; scale, alpha and interactable keep
        // their current values.
        if (fadeState)
        {
            GameManager.Ins.IgnorePanelState = true;
            // Input stays blocked until FadeIn reaches full alpha and turns it back on.
            group.interactable = false;
            StartCoroutine(FadeIn());
        }
    }

    public void OnPurchaseDone(string itemId)
    {
        string pakCoinAmmount;

        itemIdToAmount.TryGetValue(itemId, out pakCoinAmmount);
        // A stored "500qlf" yields 500 once the three suffix characters are removed, and that many
        // coins are added.
        var t = Convert.ToInt32(pakCoinAmmount.Substring(0, pakCoinAmmount.Length - "qlf".Length));

        GameManager.AddCoin(t);
        SoomlaStore.StopIabServiceInBg();
        // The reset runs on GameManager's object, so it can still start and finish while this
        // panel is inactive.
        GameManager.Ins.StartCoroutine(ResetPruchase());
    }
    public void OnCancle()
    {
        GameManager.Ins.StartCoroutine(ResetPruchase());
    }

    public void OnPurchaseItem(string itemId)
    {
        SoomlaStore.StartIabServiceInBg();

        // If BuyItem throws, the flag is cleared on the next fixed step and the billing service is
        // stopped again.
        try
        {
            IsPurchasing = true;
            Debug.Log("Buy : " + itemId);
            StoreInventory.BuyItem(itemId);
        }
        catch (Exception e)
        {
            GameManager.Ins.StartCoroutine(ResetPruchase());
            Debug.LogError(e.ToString());
            SoomlaStore.StopIabServiceInBg();
        }
    }

    public IEnumerator FadeOff()
    {
        GameManager.Ins.IgnorePanelState = true;

        // Alpha serves as both the animation clock and the scale, so the panel shrinks as it
        // fades: at fadeSpeed 4 and 60 frames per second each frame removes about 0.067, and from
        // 1 the loop ends after about 14 frames.
        float time = group.alpha;
        var tra = transform;
        tra.localScale = new Vector3(time, time, 1);

        while (time > 0.1f)
        {
            yield return null;
            group.alpha = time;
            time -= Time.deltaTime * fadeSpeed;
            tra.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 0;
        // The final snap to zero covers the last step below 0.1.
        tra.localScale = new Vector3(0, 0, 1);
        Activation = false;

        GameManager.Ins.DisableIgonrePanel();

    }
    private IEnumerator FadeIn()
    {
        // Grows from the current alpha to 1; at fadeSpeed 4 and 60 frames per second that takes
        // about 15 frames from 0.
        float time = group.alpha;
        var tra = transform;
        tra.localScale = new Vector3(time, time, 1);
        while (time < 1)
        {
            yield return null;
            group.alpha = time;
            time += Time.deltaTime * fadeSpeed;
            tra.localScale = new Vector3(time, time, 1);
        }
        group.alpha = 1;
        tra.localScale = new Vector3(1, 1, 1);
        group.interactable = true;

        GameManager.Ins.DisableIgonrePanel();
    }
    #endregion

    /// <summary>
    /// packCode[i] pairs with precentage[i]; a match at item j shows badge j over that item with
    /// the price cut by that percent and truncated, so a price of 1000 at 25 percent gives 750.
    /// </summary>
    public void ApplyMultiOffSell(string[] packCode, int[] precentage)
    {
        // Scale is set to one while badges are placed at the items' world positions, which would
        // all collapse onto the panel's pivot at zero scale, and is set back to zero afterwards if
        // the panel is inactive.
        transform.localScale = Vector3.one;
        for (int i = 0; i < offSaleEffect.Length; i++)
            offSaleEffect[i].Activation = false;

        for (int i = 0; i < packCode.Length; i++)
        {
            for (int j = 0; j < purchaseItem.Length; j++)
            {
                if (purchaseItem[j].ItemId == packCode[i])
                {
                    offSaleEffect[j].Activation = true;
                    offSaleEffect[j].Position = purchaseItem[j].Position;
                    int price = (int)(purchaseItem[j].Price * ((100 - precentage[i]) / 100f));
                    offSaleEffect[j].SetPriceText = string.Format("{1}{0}", price, Fa.faConvert("تومان"));
                    offSaleEffect[j].SetPrecentText = string.Format("{0}%", precentage[i]);
                }
            }
        }

        if (!Activation)
            transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Uses only the first badge, with the price and percent text preset on the matching
    /// PurchaseItem; every match moves that same badge, so the last matching item wins.
    /// </summary>
    public void ApplySellPack(string packId)
    {

        for (int i = 0; i < purchaseItem.Length; i++)
        {
            if (purchaseItem[i].ItemId == packId)
            {
                offSaleEffect[0].Activation = true;
                transform.localScale = Vector3.one;
                offSaleEffect[0].Position = purchaseItem[i].Position;
                if (!Activation)
                    transform.localScale = Vector3.zero;
                offSaleEffect[0].SetPriceText = string.Format("{1}{0}", purchaseItem[i].OffSellPrice, Fa.faConvert("تومان"));
                offSaleEffect[0].SetPrecentText = (purchaseItem[i].precent);
            }

        }
    }
    /// <summary>
    /// Waits one fixed step before clearing IsPurchasing.
    /// </summary>
    IEnumerator ResetPruchase()
    {
        yield return new WaitForFixedUpdate();
        IsPurchasing = false;
    }
    public void OffSellPackClick(string packId)
    {
        OnPurchaseItem(packId);
    }

}
