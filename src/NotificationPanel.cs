/*
 * Shows a modal notification with a title, a clickable billboard image and a close button, in
 * three variants: a gift whose image is downloaded from a URL while a spinner rotates, a local
 * warning sprite, and a discount offer whose sprite is picked from a serialized array by pack id.
 * Each Show method clears the close button's listeners, appends a hide step to the caller's
 * callbacks, fades the CanvasGroup in and binds the select callback to the billboard's Button.
 * CheckForServerMessage polls a server request for a limited time, parses the JSON reply and hands
 * an offer or a present to GameManager. IsChecking is true while that check runs and is cleared on
 * each path that does not hand work to GameManager.
 */
using DalnetoBase.Web.Encryption;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class NotificationPanel : MonoBehaviour
{
    /// <summary>
    /// Degrees added to the spinner's z rotation on each rendered frame by LoadingAnimation.
    /// </summary>
    private const float animSpeed = 5f;
    [SerializeField]
    private Transform loadImage;
    [SerializeField]
    private Image billboard;
    [SerializeField]
    private Text message;
    [SerializeField]
    private Button close;
    [SerializeField]
    private Sprite[] offSellSprite;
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
    private CanvasGroup group;
    private Coroutine loading;
    public bool IsChecking = false;
    /// <summary>
    /// Leaves the panel hidden; group must be cached here before any Show call, because each Show
    /// method passes it to MainData.FadeIn.
    /// </summary>
    public void Initialize()
    {
        Activation = true;

        group = GetComponent<CanvasGroup>();

        Activation = false;
    }

    public void ShowGiftCoin(float fadeSpeed, string title, string imageURL, UnityAction onSelect, UnityAction onClose)
    {
        IsChecking = false;

        Activation = true;
        // Stays hidden until LoadSprite finishes and SetBillboardTexture shows it with the
        // downloaded image.
        billboard.gameObject.SetActive(false);

        close.onClick.RemoveAllListeners();
        // Appending to the delegate makes the close button run the caller's handler first, then
        // hide the panel.
        onClose += () =>
        {
            Activation = false;
        };
        close.onClick.AddListener(onClose);

        message.text = title;
        // Combined the same way, so a billboard click runs the caller's handler and then hides the
        // panel; it is bound to the billboard later, in SetBillboardTexture.
        onSelect += () =>
        {
            Activation = false;
        };
        StartCoroutine(MainData.FadeIn(fadeSpeed, group));
        // The handle is kept so SetBillboardTexture can stop just this spinner once the image
        // arrives.
        loading = StartCoroutine(LoadingAnimation(animSpeed));
        StartCoroutine(LoadSprite(imageURL, onSelect));
    }
    public void ShowSimpleNotification(float fadeSpeed,string title, string imageURL, UnityAction onSelect , UnityAction onClose)
    {
        Activation = true;

        close.onClick.RemoveAllListeners();

        onClose += () =>
        {
            Activation = false;
        };
        close.onClick.AddListener(onClose);
        billboard.gameObject.SetActive(false);
        message.text = title;

        // The warning image is loaded synchronously from Resources, so no spinner is started and
        // the billboard is shown at once.
        var T = Resources.Load<Sprite>("Warning");
        StartCoroutine(MainData.FadeIn(fadeSpeed, group));

        SetBillboardTexture(T, onSelect);
    }
    public void ShowOffSell(float fadeSpeed,string packId, string title, UnityAction onSelect, UnityAction onClose)
    {
        IsChecking = false;

        Activation = true;

        close.onClick.RemoveAllListeners();

        onClose += () =>
        {
            Activation = false;
        };
        close.onClick.AddListener(onClose);

        StartCoroutine(MainData.FadeIn(fadeSpeed, group));
        // Offer sprites are local, so the spinner is hidden straight away.
        loadImage.gameObject.SetActive(false);
        message.text = title;

        billboard.gameObject.SetActive(true);
        var but = billboard.GetComponent<Button>();
        but.onClick.RemoveAllListeners();
        onSelect += () =>
        {
            Activation = false;
        };
        but.onClick.AddListener(onSelect);

        Sprite sp = null;
        // Any other pack id leaves sp null, and null is assigned to billboard.sprite as is.
        switch (packId)
        {
            case "Coin_4":
                sp = offSellSprite[0];
                break;
            case "Coin_5":
                sp = offSellSprite[1];
                break;
            case "Coin_6":
                sp = offSellSprite[2];
                break;
        }

        billboard.sprite = sp;
    }


    /// <summary>
    /// Shared last step of the gift and warning paths: puts the sprite on the billboard, rebinds
    /// its Button to onSelect alone, and hides the spinner.
    /// </summary>
    private void SetBillboardTexture(Sprite T, UnityAction onSelect)
    {
        billboard.sprite = T;
        billboard.gameObject.SetActive(true);

        var button = billboard.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(onSelect);

        loadImage.gameObject.SetActive(false);
        // Only the spinner is stopped, so a fade that is still running ends as it should.
        if (loading != null)
            StopCoroutine(loading);
    }

    private void OnClose()
    {
        StopAllCoroutines();
        Activation = false;
    }

    /// <summary>
    /// Resets the spinner to upright, then adds rotaionSpeed degrees around z every frame; it has
    /// no end in play mode, so it runs until stopped or until the object is deactivated.
    /// </summary>
    IEnumerator LoadingAnimation(float rotaionSpeed)
    {
        loadImage.gameObject.SetActive(true);
        loadImage.rotation = Quaternion.identity;

        while (Application.isPlaying)
        {
            yield return null;
            loadImage.Rotate(Vector3.forward * rotaionSpeed);
        }
    }
    /// <summary>
    /// Waits for the download, builds a sprite from the texture with its pivot at the centre, then
    /// finishes through SetBillboardTexture.
    /// </summary>
    IEnumerator LoadSprite(string url, UnityAction onSelect)
    {
        var downloader = new WWW(url);
        yield return downloader;
        var texture = downloader.texture;
        downloader.Dispose();
        // The whole texture, whatever its size; a failed download gives the engine's small error
        // texture.
        var rect = new Rect(0, 0, texture.width, texture.height);
        var T = Sprite.Create(texture, rect, new Vector2(.5f, .5f));


        SetBillboardTexture(T, onSelect);
    }

    /// <summary>
    /// Waits at most waitTime seconds, counted in fixed steps: with waitTime 3 and a fixed step of
    /// 0.02, that is 150 ticks before the request is treated as failed.
    /// </summary>
    public IEnumerator CheckForServerMessage(float waitTime, string cryptKey, string serverDomain)
    {
        IsChecking = true;

        var request = string.Format("method=off_present&userid={0}&version={1}",
            MainData.GetUserId(), Application.version
            );
        // The whole query is encrypted with cryptKey and then placed in the data parameter of the
        // request URL.
        request = SSTCryptographer.Encrypt(request, cryptKey);
        string url = string.Format("{0}/Dalneto.MiniGames.HarfeHaftom/api/HarfeHaftomUsers/Operation?data={1}", serverDomain, request);

        var connector = new WWW(url);

        //Send and wait for response.
        bool isSuccess = false;
        float time = 0;
        Debug.Log("start check");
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
        Debug.Log("end check " + isSuccess);
        // A timeout, a transport error, an empty body or an exception all end with IsChecking
        // false and nothing shown.
        if (isSuccess)
        {
            if (string.IsNullOrEmpty(connector.error))
            {
                ServerMessage token = null;
                try
                {


                    if (!string.IsNullOrEmpty(connector.text))
                    {

                        token = JsonConvert.DeserializeObject<ServerMessage>(connector.text);


                        // An offer takes precedence over a present when the reply holds both.
                        if (token.off != null)
                        {
                            Debug.Log("off");
                            transform.localScale = Vector3.zero;

                            GameManager.Ins.StartShowOffSellNotification(Fa.faConvert(token.off.message),
                             token.off.code);
                        }
                        else if (token.present != null)
                        {
                            Debug.Log("present");
                            // A present is passed on only if its presentId is above
                            // MainData.OrdinaryPresentCode and its coinCount is not negative; with
                            // a stored code of 4, presentId 5 passes and presentId 4 does not.
                            if (MainData.OrdinaryPresentCode < token.present.presentId
                               && token.present.coinCount >= 0)
                            {
                                GameManager.Ins.StartPrepareShowPresent(Fa.faConvert(token.present.description),
                                    token.present.imageURL, token.present.coinCount, token.present.presentId);
                            }
                            else
                            {
                                IsChecking = false;
                            }
                        }
                        else
                        {
                            IsChecking = false;
                        }


                    }
                    else
                    {
                        IsChecking = false;
                    }

                }
                catch
                {
                    IsChecking = false;

                    connector.Dispose();
                }
            }
            else
            {
                IsChecking = false;
            }

        }
        else
        {
            IsChecking = false;
        }
        connector.Dispose();
    }


    /// <summary>
    /// Shape of the JSON reply read by JsonConvert; a key missing from the reply leaves the
    /// matching field null.
    /// </summary>
    public class ServerMessage
    {
        public OffSellMessage off;
        public PresentGift present;
    }
    [System.Serializable]
    public class OffSellMessage
    {
        public string code;

        public string message;
    }
    [System.Serializable]
    public class PresentGift
    {
        public int coinCount;
        public string description;
        public string imageURL;
        public int presentId;
    }
}
