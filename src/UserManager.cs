/*
 * Runs a panel that signs a username up with a remote server, uploads saved play records to fetch
 * a leaderboard, and checks connectivity before offering a coin reward. Initilize must run first:
 * it wires the cancel button, routes the input field's end-edit text into the stored input, and
 * caches the CanvasGroup that the fades use. Each server call builds an encrypted query and polls
 * its WWW request every fixed step until it finishes or waitTime seconds pass. It then passes the
 * response to a parser, or runs a connectivity probe that picks the message to show. The spinner
 * and requests run as coroutines on this component, so Cancle and several failure paths stop them
 * all at once.
 */
using DalnetoBase.Web.Encryption;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserManager : MonoBehaviour
{
    /// <summary>
    /// Used as the spinner's degrees per frame and, as 5 - 5/10 = 4.5, as the fade argument.
    /// </summary>
    const float animSpeed = 5;
    public Text loger;
    public InputPersionField field;
    public Text notifierText;
    public Button commitButton;
    public Button cancleButton;
    public Transform loadImage;
    /// <summary>
    /// Seconds of fixed-step time a request or probe may take before it counts as failed.
    /// </summary>
    public float waitTime = 5;

    /// <summary>
    /// Last text reported by the field's end-edit callback; emptied on init and cancel, and read by
    /// OnUserCommit.
    /// </summary>
    private string input;

    public bool Activation {
        get {
            return gameObject.activeSelf;
        }
        set {
            gameObject.SetActive(value);
        }
    }

    private CanvasGroup group;
    public CanvasGroup Group
    {
        get
        {
            return group;
        }
    }

    /// <summary>
    /// Write-only switch that shows or hides the commit button and the input field together.
    /// </summary>
    private bool CommitLayoutState
    {
        set
        {
            commitButton.gameObject.SetActive(value);
            field.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Combining delegates with + makes the cancel button call onCancle and then Cancle. group is
    /// only assigned here, so the fades in ShowCreationPanel and StartShowRate need this call
    /// first.
    /// </summary>
    public void Initilize(UnityAction onCancle)
    {
        commitButton.GetComponentInChildren<Text>().text = Fa.faConvert("تایید");

        cancleButton.onClick.AddListener(onCancle + Cancle);
        cancleButton.GetComponentInChildren<Text>().text = Fa.faConvert("انصراف");
        notifierText.text = Fa.faConvert(notifierText.text);

        input = string.Empty;
        field.Initilize(EndTextEdit);
        group = GetComponent<CanvasGroup>();
    }

    public void ShowCreationPanel(string targetIP)
    {
        Activation = true;
        // Listeners are cleared first so repeated calls don't stack several commit handlers.
        commitButton.onClick.RemoveAllListeners();
        commitButton.onClick.AddListener(OnUserCommit);

        ShowUserInput(Fa.faConvert("لطفا نام کاربری خود را ایجاد کنید"));
        // Alpha is zeroed so the fade starts from an invisible panel.
        group.alpha = 0;
        StartCoroutine( MainData.FadeIn(animSpeed - animSpeed / 10, group ));
    }


    public void ShowWaitForLeaderboard(string serverName, string serverIp, int topBoardCount, int userId)
    {
        Activation = true;
        // Stops any earlier spinner or request on this component so they don't run alongside the
        // new ones.
        StopAllCoroutines();
        StartCoroutine(LoadingAnimation(animSpeed));
        // The placeholders are reordered: {2} is the first line, then the newline, then {0}.
        notifierText.text = string.Format("{2}{1}{0}", Fa.faConvert("در حال دریافت اطلاعات از سرور"), System.Environment.NewLine, Fa.faConvert("لطفا صبر کنید"));
        CommitLayoutState = false;

        StartCoroutine(SendMetaPlayToServer(serverName, serverIp, topBoardCount, userId));
    }

    public void ShowCheckConnction(string successText, System.Action OnCommit)
    {
        Activation = true;
        StartCoroutine(LoadingAnimation(animSpeed));
        notifierText.text = Fa.faConvert("در حال بررسی اتصال به اینترنت");
        CommitLayoutState = false;
        commitButton.onClick.RemoveAllListeners();
        // The click grants giftCount + 150, i.e. 350 + 150 = 500 coins, then marks the gift used
        // and refreshes the HUD.
        int giftCount = 350;
        commitButton.onClick.AddListener(() =>
        {
            OnCommit.Invoke();
            Activation = false;
            MainData.AddCoin(giftCount + 150);
            MainData.UseGift();
            GameManager.Ins.RefreshHUD();
        });
        // On success the message shows with only the commit button; on failure the commit layout
        // is hidden and the message shown.
        StartCoroutine(CheckConncetion( () => { ShowUserRate(successText); }, () => { ShowBlockState(Fa.faConvert("شما به اینترنت متصل نیستید")); } ));
    }




    /// <summary>
    /// Coroutines start on caller, because Unity cannot start a coroutine on an inactive GameObject
    /// and this panel may be hidden. On failure only the commit listeners are cleared and nothing
    /// is shown.
    /// </summary>
    public void JustCheckConntection(string successText, System.Action OnCommit, MonoBehaviour caller)
    {
        caller.StartCoroutine(CheckConncetion(() =>
        {
            caller.StartCoroutine(StartShowRate(successText, OnCommit, caller));
        },
            () =>
            {
                commitButton.onClick.RemoveAllListeners();
            }));
    }

    IEnumerator StartShowRate(string successText, System.Action OnCommit, MonoBehaviour caller)
    {
        // Polls once per fixed step until the game manager's IgnorePanelState flag clears.
        while (GameManager.Ins.IgnorePanelState)
        {        
            yield return new WaitForFixedUpdate();
        }

        // The panel appears only when GetGiftState is true; otherwise the coroutine ends without
        // showing anything.
        if ( MainData.GetGiftState() )
        {
            GameManager.Ins.blurBackground = true;
            Activation = true;
            CommitLayoutState = false;
            ShowUserRate(successText);
            int giftCount = 350;
            commitButton.onClick.RemoveAllListeners();
            commitButton.onClick.AddListener(() =>
            {
                OnCommit.Invoke();
                Activation = false;
                MainData.AddCoin(giftCount + 150);
                MainData.UseGift();
                GameManager.Ins.RefreshHUD();
            });
            caller.StartCoroutine(MainData.FadeIn(animSpeed - animSpeed / 10, group));
        }
    }




    /// <summary>
    /// Registered through field.Initilize as the end-edit callback.
    /// </summary>
    void EndTextEdit(string outPut)
    {
        input = outPut;
    }







    void OnUserCommit()
    {
        SoundManager.Ins.PlayPopupClick();

        // A whitespace-only name such as "  " trims to length 0, so only the click sound plays.
        // The untrimmed input is what gets sent.
        if (input.Trim().Length > 0)
        {
            CommitLayoutState = false;
            StartCoroutine(LoadingAnimation(animSpeed));
            StartCoroutine(SendUserNameToServer(GameManager.serverIP, GameManager.serverDomain, input, "CRYPT_KEY_PLACEHOLDER"));
            notifierText.text = string.Format("{0}{1}{2}", Fa.faConvert("در حال برقراری ارتباط با سرور"), System.Environment.NewLine, Fa.faConvert("لطفا کمی صبر کنید"));
        }
    }

    /// <summary>
    /// Stops every coroutine on this component, including the spinner and any pending request, and
    /// clears the field and stored input.
    /// </summary>
    public void Cancle()
    {
        StopAllCoroutines();
        field.Reset();
        input = string.Empty;
    }

    /// <summary>
    /// Rotates the image rotaionSpeed degrees about z each frame, so 5 gives about 300 degrees per
    /// second at 60 fps. It ends only when the coroutine is stopped or the object is deactivated.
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
    /// Reopens the input layout with a message and hides the spinner.
    /// </summary>
    void ShowUserInput(string content)
    {
        CommitLayoutState = true;
        notifierText.text = content;
        loadImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a message with both commit button and field hidden, leaving only cancel.
    /// </summary>
    void ShowBlockState(string content)
    {
        notifierText.text = content;
        CommitLayoutState = false;
        loadImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the commit button but leaves the field's visibility as it was.
    /// </summary>
    void ShowUserRate( string context)
    {
        notifierText.text = context;
        loadImage.gameObject.SetActive(false);
        commitButton.gameObject.SetActive(true);
    }




    #region web base

    /// <summary>
    /// Since isDone is checked after each yield, waitTime 5 with fixedDeltaTime 0.02 allows about
    /// 250 fixed steps. Success needs the request done within that window and with no error text.
    /// </summary>
    IEnumerator CheckConncetion(System.Action onSuccess, System.Action onFailur)
    {
        float time = 0;
        bool success = false;
        WWW testRequest = new WWW("http://www.google.com");

        while (time < waitTime)
        {
            yield return new WaitForFixedUpdate();

            if (testRequest.isDone)
            {
                success = true;
                break;
            }
            time += Time.fixedDeltaTime;
        }

        if (success && string.IsNullOrEmpty(testRequest.error))
        {
            onSuccess();
        }
        else
        {
            onFailur();
        }
        testRequest.Dispose();

        // This also stops the spinner and every other coroutine started on this component, after
        // the callback has run.
        StopAllCoroutines();
    }

    #endregion


    #region Sign Up User  


    IEnumerator SendUserNameToServer(string serverIp , string serverName, string userName, string cryptKey)
    {
        // Username and app version form the query, which is encrypted and then sent as the data
        // parameter.
        string request = string.Format("method=signup&username={0}&version={1}", userName, Application.version);
        request = SSTCryptographer.Encrypt(request, cryptKey);
        string url = string.Format("{0}/Dalneto.MiniGames.HarfeHaftom/api/HarfeHaftomUsers/Operation?data={1}", serverName, request);
        WWW sender = new WWW(url);
        float time = 0;
        bool success = false;

        while (time < waitTime)
        {
            yield return new WaitForFixedUpdate();

            if (sender.isDone)
            {
                success = true;
                break;
            }

            time += Time.fixedDeltaTime;
        }

        if (success && string.IsNullOrEmpty(sender.error))
        {
            // Only a finished request with no error reaches the parser.
            SetUserId(sender.text, userName);
        }
        else
        {
            // A timeout or error runs a connectivity probe to decide which retry message to show.
            CheckConnectionProcessOnSubmit();
        }
    }

    void SetUserId(string jsonText, string userName)
    {
        // -10 stays if parsing fails. Any id of zero or less is treated as the name being taken,
        // while e.g. {"userId":42} stores 42 and the profile name.
        int userId = -10;
        try
        {
            userId = JsonConvert.DeserializeObject<SignUpClass>(jsonText).userId;
        }
        catch
        {
            string notifer = string.Format("{2}{1}{0}", Fa.faConvert("شما به اینترنت متصل نیستید"), System.Environment.NewLine, Fa.faConvert("لطفا دوباره سعی کنید"));
            ShowUserInput(notifer);
            return;
        }

        if (userId > 0)
        {
            MainData.SetUserId(userId);
            Debug.Log("profile Name : " + userName);
            MainData.SetProfileName(userName);
            GameManager.Ins.TryOpenLeaderborad();
        }
        else
        {
            ShowUserInput(string.Format("{2}{1}{0}", Fa.faConvert("لطفا نام کاربری دیگری انتخاب کنید"), System.Environment.NewLine, Fa.faConvert("این نام کاربری قبلا انتخاب شده")));
            // Stops the spinner and anything else still running here so the user can type a new
            // name.
            StopAllCoroutines();
        }
    }

    void CheckConnectionProcessOnSubmit()
    {
        string successText = string.Format("{2}{1}{0}", Fa.faConvert("اشکال در برقراری ارتباط با سرور"), System.Environment.NewLine, Fa.faConvert("لطفا دوباره سعی کنید"));
        string failurText = string.Format("{2}{1}{0}", Fa.faConvert("شما به اینترنت متصل نیستید"), System.Environment.NewLine, Fa.faConvert("لطفا دوباره سعی کنید"));

        // Both outcomes reopen the input so the user can submit again.
        StartCoroutine(CheckConncetion( () => { ShowUserInput(successText); }, () => { ShowUserInput(failurText); } ));
    }

    /// <summary>
    /// Same polling as SendUserNameToServer, but against a base address passed in, with results
    /// handed to callbacks.
    /// </summary>
    IEnumerator TryAgainByIp(string serverIp, string request, System.Action<string> onSuccess, System.Action onFailur)
    {
        string url = string.Format("{0}/Dalneto.MiniGames.HarfeHaftom/api/HarfeHaftomUsers/Operation?data={1}", serverIp, request);
        WWW sender = new WWW(url);
        float time = 0;
        bool success = false;

        while (time < waitTime)
        {
            yield return new WaitForFixedUpdate();

            if (sender.isDone)
            {
                success = true;
                break;
            }

            time += Time.fixedDeltaTime;
        }

        if (success && string.IsNullOrEmpty(sender.error))
        {
            onSuccess(sender.text);
        }
        else
        {
            onFailur();
        }
    }


    #endregion

    #region LeaderBoard Requester

    IEnumerator SendMetaPlayToServer(string serverName, string serverIp, int topBoardCount, int userId)
    {
        WWW request = null;
        Dictionary<string, string> headers = new Dictionary<string, string>(1);
        headers.Add("Content-type", "application/x-www-form-urlencoded");

        try
        {
            GamepalyData.PlayState[] playedInfo = DataStore.LoadPlayStateList();
            // Dates in the play records are written as yyyy-MM-dd HH:mm:ss.
            string myArray = JsonConvert.SerializeObject(playedInfo, new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" });
            string postString = string.Format("method=leaderboard&count={3}&userid={0}&array={1}&version={2}", userId , myArray, Application.version, topBoardCount);
            postString = SSTCryptographer.Encrypt(postString, "CRYPT_KEY_PLACEHOLDER");
            string url = string.Format("{0}/Dalneto.MiniGames.HarfeHaftom/api/HarfeHaftomUsers/Operation", serverName);
            // The encrypted string is posted as an ASCII form body prefixed with "=", under a
            // form-urlencoded content type.
            request = new WWW(url, System.Text.Encoding.ASCII.GetBytes("=" + postString), headers);
        }
        catch
        {
            notifierText.text = Fa.faConvert("مشکل در همسان سازی داده با سرور");
        }

        // If building the request threw, the coroutine ends here and leaves the sync error message
        // shown.
        if (request == null)
        {
            yield break;
        }

        float time = 0;
        bool success = false;

        while (time < waitTime)
        {
            yield return new WaitForFixedUpdate();

            if (request.isDone)
            {
                success = true;
                break;
            }
            time += Time.fixedDeltaTime;
        }

        if (success && string.IsNullOrEmpty(request.error))
        {
            ParseLeaderBoard(request.text);
        }
        else
        {          
            // On failure the raw error goes to the notifier and each response header value goes to
            // loger on its own line.
            notifierText.text = request.error;          
            loger.text = string.Empty;

            foreach (var pair in request.responseHeaders)
            {
                loger.text += pair.Value.ToString() + System.Environment.NewLine;
            }

            CheckConnectionProcessOnLeaderBoard();
        }
    }


    void ParseLeaderBoard(string jsonText)
    {

        LeaderboardPack result = null;

        try
        {
            result = JsonConvert.DeserializeObject<LeaderboardPack>(jsonText);
        }
        catch
        {
            string notifer = Fa.faConvert("اشکال در داده دریافت شده از سرور");
            ShowBlockState(notifer);
            return;
        }

        // Local play records are deleted only after a successful parse, so a failed upload keeps
        // them for the next attempt.
        DataStore.DeleteMetaPlay();
        Activation = false;
        GameManager.Ins.SetLeaderborad(result);
    }



    void CheckConnectionProcessOnLeaderBoard()
    {
        Debug.Log("Meta Sent Failed");
        string failurText = Fa.faConvert("شما به اینترنت متصل نیستید");
        string successText = Fa.faConvert("اشکال در برقراری ارتباط با سرور");
        // Either probe result ends in the blocked state, so no input is reopened for the
        // leaderboard.
        StartCoroutine(CheckConncetion(() => { ShowBlockState(successText); }, () => { ShowBlockState(failurText); }));       
    }

    #endregion
}
