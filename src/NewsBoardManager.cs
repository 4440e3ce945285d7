/*
 * Asks a game server for offers and presents and shows them as a pooled list of NewPanel entries.
 * CheckForServerMessage sends an encrypted request, waits up to a time limit, parses the JSON
 * reply and fills panels in order: one slot for all discount offers first, then presents until the
 * pool runs out. A shared counter counts the filled slots and tells the vertical layout how many
 * panels to arrange. Claimed coin presents store their id in MainData, so later checks show them
 * disabled or skip them. IsChecking stays true from the start of a check until the check shows
 * nothing or Show runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DalnetoBase.Web.Encryption;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class NewsBoardManager : MonoBehaviour
{
    /// <summary>
    /// The reply is deserialized with Newtonsoft.Json, so field names must match the server's JSON
    /// keys.
    /// </summary>
    [Serializable]
    public class ClientPresent
    {
        public string title;
        public int presentId;
        public int gift;
        public string imageUrl;
        public string description;
        public string presentType;
        public string externalUrl;
    }
    [Serializable]
    public class ClientOff
    {
        public string title;
        public string description;
        public int percentage;
        public string packageCode;
        public string message;
        public string imageUrl;
    }

    [Serializable]
    class ServerMessage
    {
        public ClientPresent[] present;
        public ClientOff[] off;
    }

    /// <summary>
    /// Coin amounts are stored as gift minus this constant and have it added back when credited, so
    /// the amount credited equals gift.
    /// </summary>
    const int myZero = 2486;


    [SerializeField]
    Button closeButton;
    [SerializeField]
    Sprite buttonEnable;
    [SerializeField]
    Sprite buttonDisable;
    [SerializeField]
    MyVerticalLayout verticalLayout;
    /// <summary>
    /// Fixed pool filled from index 0 on each check; panels past the counter stay hidden.
    /// </summary>
    NewPanel[] newPanel;
    CanvasGroup group;
    public bool IsChecking;

    public bool Activation
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// poolSize caps how many items one check can show. Every filled slot increments newCounter,
    /// and presents past the last slot are not shown.
    /// </summary>
    public void Initilize(GameObject newPrefab, int poolSize)
    {
        Transform panel = verticalLayout.transform;

        newPanel = new NewPanel[poolSize];

        for (int i = 0; i < newPanel.Length; i++)
        {
            GameObject newBuff = Instantiate(newPrefab);

            newPanel[i] = newBuff.GetComponent<NewPanel>();
            newPanel[i].Initilize(panel);

        }
        group = GetComponent<CanvasGroup>();
        Activation = false;

        closeButton.onClick.AddListener(()=> {

            Activation = false;
            GameManager.Ins.DisableIgonrePanel();
        });
    }

    /// <summary>
    /// The coroutine exits quietly on timeout, HTTP error or bad data. It hands the board to the
    /// GameManager only when at least one slot was filled.
    /// </summary>
    public IEnumerator CheckForServerMessage(float waitTime , string cryptKey, string serverDomain)
    {
        


        IsChecking = true;
        var request = string.Format("method=off_present&userid={0}&version={1}", MainData.GetUserId(), Application.version);
        // The whole query, with user id and app version, is encrypted with cryptKey and sent as
        // the single data parameter.
        request = SSTCryptographer.Encrypt(request,cryptKey);

        var source = serverDomain + "/Dalneto.MiniGames.HarfeHaftom/api/HarfeHaftomUsers/Operation";

        

        var url = string.Format("{0}?data={1}", source, request);

        #region Unity WWW method
        WWW connector = new WWW(url);

        bool isSuccess = false;
        float time = 0;

        // Polls once per fixed step. With waitTime 5 and a 0.02 fixed step, the response is
        // checked up to 250 times before the attempt counts as failed.
        while (time < waitTime)
        {
            yield return new WaitForFixedUpdate();
            time += Time.fixedDeltaTime;

            if (connector.isDone)
            {
                isSuccess = true;
                break;
            }
        }
        #endregion

        if (isSuccess && string.IsNullOrEmpty(connector.error))
        {
            // Activation is set before parsing. The catch hides the board again on bad data, and so
            // does a reply with nothing to show.
            Activation = true;
            ServerMessage token = null;
            bool isNewExist = false;
            int newCounter = 0;

            try
            {            

                if (!string.IsNullOrEmpty(connector.text))
                {
                    // Hides every pooled panel first, so entries from a previous check do not stay
                    // visible.
                    for (int i = 0; i < newPanel.Length; i++)
                        newPanel[i].Activation = false;
                    token = JsonConvert.DeserializeObject<ServerMessage>(connector.text);
                    transform.localScale = Vector3.one;
                                        
                    // Offers take one slot together, so presents start at slot 1 when any offer
                    // exists.
                    if (token.off != null && token.off.Length > 0)
                    {                        
                        isNewExist = true;
                        AssignOffProcess(token.off, ref newCounter);
                    }
                    if (token.present != null)
                    {
                        isNewExist = true;

                        var len = token.present.Length;
                        
                        // Stops when the pool is full. A present type that fills no slot does not
                        // use up the pool.
                        for (int i = 0; i < len && newCounter < newPanel.Length; i++)
                        {
                            AssignPresentProcess(token.present[i], ref newCounter);
                        }
                    }

                    // isNewExist is true even for an empty present array, so the counter check
                    // decides whether anything is shown.
                    if (isNewExist && newCounter > 0)
                    {
                        // Scale is set to zero before the GameManager's show call. IsChecking
                        // stays true until Show clears it.
                        transform.localScale = Vector3.zero;
                        Activation = true;
                        verticalLayout.StartSortGroup(newPanel, newCounter);
                        GameManager.Ins.ProprationShowNewsPanel();
                    }
                    else
                    {
                        IsChecking = false;
                        Activation = false;
                    }
                }
                else
                {
                    IsChecking = false;
                    Activation = false;
                }
            }
            catch (Exception E) { Debug.Log("error " + E.ToString());
                IsChecking = false;
                Activation = false;
                connector.Dispose();
            }
        }

        else
        {
            // On timeout or error the board's visibility is left as it was.
            IsChecking = false;
        }
        connector.Dispose();
    }

    void AssignPresentProcess(ClientPresent clientPresent, ref int counter)
    {
        // Lowercasing means "Daily" or "VIP" also match. Other types fill no slot and leave the
        // counter unchanged.
        switch (clientPresent.presentType.ToLower())
        {
            case "ordinary":

                OrdinaryPrcoess(clientPresent, counter);
                counter++;
                break;

            case "daily":

                // The converted word comes before the gift number in the label.
                string title1Buff = string.Format("{1}{0}", clientPresent.gift, Fa.faConvert("سکه"));

                // Claimable only when the id is newer than the stored code: stored 7 and present 8
                // can be claimed, present 7 is shown disabled.
                if (clientPresent.presentId > MainData.DailyPresentCode)
                {
                    var coinCount = clientPresent.gift - myZero;
                    // A ref parameter cannot be captured by a lambda, so the panel is copied to a
                    // local for the click handler.
                    var tempNew = newPanel[counter];

                    UnityEngine.Events.UnityAction onClickBuffDaily = () =>
                    {
                        // For gift 30, coinCount is 30 - 2486 = -2456 and 30 is credited. Storing
                        // the id makes the next check take the disabled branch.
                        MainData.AddCoin(coinCount + myZero);
                        MainData.DailyPresentCode = clientPresent.presentId;

                        GameManager.Ins.CoinReciveEffect();
                        tempNew.DiactiveButton(buttonDisable);
                    };
                    newPanel[counter].SetActiveButtonDataType(title1Buff, buttonEnable);


                    bool setBillDaily = false;
                    if (!string.IsNullOrEmpty(clientPresent.imageUrl))
                    {
                        setBillDaily = true;
                        newPanel[counter].SetBillboardType(clientPresent.imageUrl, 4.5f);
                    }
                    newPanel[counter].SetData(clientPresent.title, clientPresent.description, setBillDaily, true, onClickBuffDaily);
                }
                else
                {
                    newPanel[counter].SetInactiveButtonDataType(title1Buff, buttonDisable);

                    bool setBill = false;
                    if (!string.IsNullOrEmpty(clientPresent.imageUrl))
                    {
                        setBill = true;
                        newPanel[counter].SetBillboardType(clientPresent.imageUrl, 4.5f);
                    }
                    newPanel[counter].SetData(clientPresent.title, clientPresent.description, setBill, true, null);
                }
                // A daily present takes a slot whether or not it can be claimed.
                counter++;
                break;

            case "vip":
                string title2Buff = string.Format("{1}{0}", clientPresent.gift, Fa.faConvert("سکه"));

                if (clientPresent.presentId > MainData.VIPPresentCode)
                {
                    var coinCount = clientPresent.gift - myZero;
                    var tempNew = newPanel[counter];
                    UnityEngine.Events.UnityAction onClickBuffVIP = () =>
                    {
                        MainData.AddCoin(coinCount + myZero);
                        MainData.VIPPresentCode = clientPresent.presentId;
                        GameManager.Ins.CoinReciveEffect();
                        // Claiming a VIP present closes the whole board, not just the button.
                        Activation = false;
                        GameManager.Ins.DisableIgonrePanel();
                    };
                    newPanel[counter].SetActiveButtonDataType(title2Buff, buttonEnable);

                    bool setBill = false;
                    if (!string.IsNullOrEmpty(clientPresent.imageUrl))
                    {
                        newPanel[counter].SetBillboardType(clientPresent.imageUrl, 4.5f);
                        setBill = true;
                    }
                    newPanel[counter].SetData(clientPresent.title, clientPresent.description, setBill, true, onClickBuffVIP);

                    // An already-claimed VIP present is not shown and takes no slot.
                    counter++;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Fills the panel at counter for an ordinary present. The case depends on whether it grants
    /// coins, whether its id is already signed in MainData, and whether it has an external link or
    /// an image.
    /// </summary>
    void OrdinaryPrcoess(ClientPresent clientPresent, int counter)
    {
        if (clientPresent.gift > 0)
        {
            var coinCount = clientPresent.gift - myZero;
            var panelTmp = newPanel[counter];



            if (!MainData.IsCoinIdSigned(clientPresent.presentId))
            {
                bool haveExtraordinaryUrl = false;

                bool haveButton = false;

                // Handlers run in the order they were added: credit and sign first, then either
                // disable the button or schedule the link.
                UnityEngine.Events.UnityAction onClick = () =>
                {
                    MainData.AddCoin(coinCount + myZero);
                    MainData.SignCoinId(clientPresent.presentId);
                    GameManager.Ins.CoinReciveEffect();
                };

                if (string.IsNullOrEmpty(clientPresent.externalUrl))
                {
                    onClick += () =>
                    {
                        panelTmp.DiactiveButton(buttonDisable);
                    };
                    string titleBuff = string.Format("{1}{0}", clientPresent.gift, Fa.faConvert("سکه"));
                    panelTmp.SetActiveButtonDataType(titleBuff, buttonEnable);
                    haveButton = true;
                }

                else
                {
                    haveExtraordinaryUrl = true;

                    onClick += () =>
                    {
                        // The link opens through MainData.DelayAction, and the button text changes
                        // then.
                        StartCoroutine(MainData.DelayAction(1, () =>
                        {
                            Application.OpenURL(clientPresent.externalUrl);
                            panelTmp.SetButtonText = Fa.faConvert("مشاهده");
                        }));

                    };

                    string titleBuff = string.Format("{1}{0}", clientPresent.gift, Fa.faConvert("سکه"));
                    panelTmp.SetActiveButtonDataType(titleBuff, buttonEnable);
                    haveButton = true;
                }

                bool haveBillboard = false;
                if (!string.IsNullOrEmpty(clientPresent.imageUrl))
                {
                    haveBillboard = true;

                    panelTmp.SetBillboardType(clientPresent.imageUrl, 4.5f);

                }

                // With a link, the first click swaps the handler so that later clicks only open the
                // link. The coins cannot be credited again.
                if (haveExtraordinaryUrl)
                    onClick += () => { panelTmp.SetEvent(() => { Application.OpenURL(clientPresent.externalUrl); }); };

                panelTmp.SetData(clientPresent.title, clientPresent.description, haveBillboard, haveButton, onClick);

            }
            else
            {
                // Already claimed: with no link the button shows disabled with no action, and with
                // a link it only opens the link after the delay.
                bool haveButton = false;
                UnityEngine.Events.UnityAction onClickBuff =null;

                if (string.IsNullOrEmpty(clientPresent.externalUrl))
                {

                    string titleBuff = string.Format("{1}{0}", clientPresent.gift, Fa.faConvert("سکه"));
                    panelTmp.SetInactiveButtonDataType(titleBuff, buttonDisable);
                    haveButton = true;
                }
                else
                {



                    onClickBuff += () =>
                    {
                        StartCoroutine(MainData.DelayAction(1, () =>
                        {
                            Application.OpenURL(clientPresent.externalUrl);
                        }));

                    };

                    string titleBuff = Fa.faConvert("مشاهده");
                    panelTmp.SetActiveButtonDataType(titleBuff, buttonEnable);

                    haveButton = true;
                }

                bool haveBillboard = false;
                if (!string.IsNullOrEmpty(clientPresent.imageUrl))
                {
                    haveBillboard = true;
                    panelTmp.SetBillboardType(clientPresent.imageUrl, 4.5f);
                }


                panelTmp.SetData(clientPresent.title, clientPresent.description, haveBillboard, haveButton, onClickBuff);
            }
        }

        else
        {
            // No coins to grant: a link opens directly, with no delay and no signing.
            var panelTmp = newPanel[counter];

            if (!string.IsNullOrEmpty(clientPresent.externalUrl))
            {
                UnityEngine.Events.UnityAction onClick = null;

                bool haveBillboard = false;
                bool haveButton = false;

                if (string.IsNullOrEmpty(clientPresent.imageUrl))
                {
                    string titleBuff = Fa.faConvert("مشاهده");
                    onClick += () =>
                    {



                        Application.OpenURL(clientPresent.externalUrl);
                    };
                    panelTmp.SetActiveButtonDataType(titleBuff, buttonEnable);
                    haveButton = true;
                }
                else
                {
                    // With an image, haveButton stays false, so SetData hides the button that
                    // SetActiveButtonDataType just showed. The handler is still wired to the
                    // panel's click handler.
                    haveBillboard = true;
                    string titleBuff = Fa.faConvert("مشاهده");

                    onClick +=
                        () => { Application.OpenURL(clientPresent.externalUrl); };
                    panelTmp.SetActiveButtonDataType(titleBuff, buttonEnable);

                    panelTmp.SetBillboardType(clientPresent.imageUrl, 4.5f);
                }

                panelTmp.SetData(clientPresent.title, clientPresent.description, haveBillboard, haveButton, onClick);
            }
            else
            {
                bool haveBillboard = false;
                bool haveButton = false;

                if (!string.IsNullOrEmpty(clientPresent.imageUrl))
                {
                    haveBillboard = true;
                    panelTmp.SetBillboardType(clientPresent.imageUrl, 4.5f);
                }

                // With neither link nor image the panel shows only text and is not clickable.
                panelTmp.SetData(clientPresent.title, clientPresent.description, haveBillboard, haveButton, null);
            }
        }
    }

    /// <summary>
    /// Only the first offer's title, text and image are shown. The codes and percentages of every
    /// offer are passed to ApplyOffSell.
    /// </summary>
    void AssignOffProcess(ClientOff[] clientOff, ref int counter)
    {
        string message = clientOff[0].description;
        UnityEngine.Events.UnityAction onClick = () =>
         {
             GameManager.Ins.ShowPurchaseMenu();
             Activation = false;
             GameManager.Ins.DisableIgonrePanel();
         };

        newPanel[counter].SetActiveButtonDataType(Fa.faConvert("فروشگاه"), buttonEnable);

        bool setBilloff = false;
        if (!string.IsNullOrEmpty(clientOff[0].imageUrl))
        {
            newPanel[counter].SetBillboardType(clientOff[0].imageUrl, 4.5f);
            setBilloff = true;
        }
        newPanel[counter].SetData(clientOff[0].title, message, setBilloff, true, onClick);

        int[] percentages = new int[clientOff.Length];
        string[] packageCodes = new string[clientOff.Length];
        for (int i = 0; i < clientOff.Length; i++)
        {
            packageCodes[i] = clientOff[i].packageCode;
            percentages[i] = clientOff[i].percentage;
        }

        counter++;
        GameManager.Ins.ApplyOffSell(packageCodes, percentages);
    }

    /// <summary>
    /// Ends the checking state and fades the board in. The scroll position resets only after the
    /// fade finishes.
    /// </summary>
    public void Show(float speed)
    {
        IsChecking = false;
        Activation = true;
        StartCoroutine(MainData.FadeIn(speed, group,
            () =>
            {
                verticalLayout.ResetScrollVertical();
            }));
    }
}
