/*
 * Drives the whole game flow from one scene object: at start it loads the encrypted table data and
 * the table groups on a worker thread while the panels initialize, then waits for that load before
 * building the main menu from the pack assets and the saved game. Navigation moves through
 * currentMenu (main, table list, gameplay, hint, purchase, leaderboard), with fades for each
 * switch and an input-blocking panel that stays up during transitions. The static saveData is the
 * single save object that all save helpers change, and each change is followed by a delayed write.
 * Static helpers reach the scene instance through Ins, so they need Start to have run. Popups,
 * gifts, sales, news and ads all wait for that blocking panel to clear or set it themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;

public class GameManager : MonoBehaviour
{

    #region Constants

    public const int eachFileTableCount = 50;
    public const float fadeSpeed = 4.5f;
    public const string serverIP = "http://203.0.113.10";
    public const string serverDomain = "http://www.game-server.example";
    public const string cryptKey = "YOUR_CRYPT_KEY";

    #endregion

    #region Singleton

    /// <summary>
    /// Set in Start, so static methods that go through Ins fail if called before this object has
    /// started.
    /// </summary>
    public static GameManager Ins { get; private set; }

    #endregion

    #region Refrences

    public UnityEngine.MonoBehaviour blur;
    [SerializeField]
    private GameObject ignorePanel;
    public MainMenu mainMenu;
    public Gameplay _gamePlay;
    public ChooseTable chooseMenu;
    public PopUp popupMenu;
    public PurchaseManager purchase;
    [SerializeField]
    private HeaderManager header;
    [SerializeField]
    private UserManager userManager;
    [SerializeField]
    private LeaderBoard leaderBorad;
    [SerializeField]
    private NotificationPanel notifyPanel;
    [SerializeField]
    private NewsBoardManager boardManager;
    [SerializeField]
    private SlideManager slideManager;

    #endregion

    #region Properties

    public UserManager GetUserManager { get { return userManager; } }

    /// <summary>
    /// While the panel is active it blocks touches, and Update ignores the Escape key, so
    /// transitions cannot be interrupted.
    /// </summary>
    public bool IgnorePanelState
    {
        get { return ignorePanel.activeSelf; }
        set { ignorePanel.SetActive(value); }
    }

    /// <summary>
    /// Turning blur on also raises the blocking panel. The getter reads only the blur component, so
    /// code that disables blur.enabled directly leaves the panel up until something later calls
    /// DisableIgonrePanel.
    /// </summary>
    public bool blurBackground
    {
        get { return blur.enabled; }
        set
        {
            IgnorePanelState = value;
            blur.enabled = value;
        }
    }

    public float WaitTime
    {
        get { return userManager.waitTime; }
    }

    #endregion


    #region static data

    /// <summary>
    /// Shared by every save helper below; each helper changes it in memory and schedules
    /// DataStore.SaveData under the "GameData" key.
    /// </summary>
    public static GamepalyData.SaveGame saveData;
    public static Menus currentMenu;
    /// <summary>
    /// Menu to return to when the purchase screen closes in OnBack.
    /// </summary>
    private static Menus lastMenu;
    /// <summary>
    /// Index of the pack whose table list is open; AfterCompeletTable and EnableTableListMenu read
    /// it later to find the pack again.
    /// </summary>
    private static int selectedCat;
    /// <summary>
    /// Set by AfterCompeletTable when a pack is completed, and run once (then cleared) a second
    /// after the main menu loads.
    /// </summary>
    private Action OnMainMenuLoad;

    #endregion

    #region Prefab Data

    /// <summary>
    /// Maps table id to table content; filled on a worker thread in Start.
    /// </summary>
    private static Dictionary<int, GamepalyData.TableAssetData> tableBuffer;
    /// <summary>
    /// Maps pack name to the ids of its tables; a pack name missing here leaves lookups null.
    /// </summary>
    private Dictionary<string, int[]> tableGroup;
    private GamepalyData.PackData[] packData;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Checks for server messages only when the app regains focus and no board, purchase,
    /// leaderboard or gameplay panel is open and no purchase is running.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus && !boardManager.IsChecking && !boardManager.Activation && !purchase.Activation
            && !PurchaseManager.IsPurchasing && !leaderBorad.Activation && !_gamePlay.Activation)
        {
            MainData.Ins.StartCoroutine(
                boardManager.CheckForServerMessage(30, cryptKey, serverIP));
        }
    }

    void Start()
    {

        // vSyncCount 2 means one frame per two vertical blanks; with targetFrameRate -1 that vSync
        // setting limits the frame rate.
        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 2;
        IgnorePanelState = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // These asset reads happen on the main thread; only the decoding below runs on the worker.
        byte[] tableByte = (Resources.Load("tables") as TextAsset).bytes;
        byte[] metaGroupByte = (Resources.Load("MetaGroup") as TextAsset).bytes;

        Action decodeTables = () =>
        {
            tableBuffer = DataStore.LoadTableFromDic(tableByte, cryptKey);
            tableGroup = DataStore.LoadMetaGroupFromDic(metaGroupByte);
        };
        // BeginInvoke runs the decoding on a thread-pool thread, so the panel setup below overlaps
        // with it until the WaitOne further down.
        var async = decodeTables.BeginInvoke(null, null);

        slideManager.Initialize();

        // Each tutorial is shown at most once; its flag is signed as soon as it is shown.
        if (!MainData.IsFristToturialUse)
        {
            IgnorePanelState = true;
            slideManager.ShowToturial1(DisableIgonrePanel);
            MainData.SignFirstToturial();
        }
        if (!MainData.IsThirdToturialUse && MainData.GetStarCount > 2)
        {
            IgnorePanelState = true;
            slideManager.ShowToturial3(DisableIgonrePanel);
            MainData.SignThirdToturial();
        }


        Ins = this;
        currentMenu = Menus.Main;

        var data = MainData.Ins;

        purchase.Enable(false);
        purchase.Initilize();

        // Each panel is switched on only around its initialization and then hidden again, so the
        // main menu is the only one visible.
        popupMenu.Activation = true;
        popupMenu.Initialize();
        popupMenu.Activation = false;

        header.Initilize();

        _gamePlay.gameObject.SetActive(true);
        // The callback given to gameplay hides the blocking panel directly, without the blur check
        // that DisableIgonrePanel applies.
        _gamePlay.Initilize(data, () => ignorePanel.SetActive(false));
        _gamePlay.gameObject.SetActive(false);

        chooseMenu.Activation = true;
        chooseMenu.Initilize(MainData.Ins.prefabs.tableButtonPrefab, 25);
        chooseMenu.Activation = false;

        leaderBorad.Activation = true;
        leaderBorad.Initilize(MainData.Ins.prefabs.topBoardPrefab,
            MainData.Ins.prefabs.defualtBoardPrefab);
        leaderBorad.Activation = false;

        userManager.Activation = true;
        userManager.Initilize(CancleUserCreation);
        userManager.Activation = false;

        boardManager.Initilize(MainData.Ins.prefabs.newPanelPrefab, 15);
        notifyPanel.Initialize();

        packData = GetPackData();
        //read data from saveFile
        saveData = DataStore.LoadData<GamepalyData.SaveGame>("GameData");


        RefreshHUD();

        mainMenu.gameObject.SetActive(true);
        int[] refreshTableId;
        int[] freePack = DataStore.GetFreePack(out refreshTableId);

        // Blocks until the worker has filled tableBuffer and tableGroup; GetTableCount and every
        // later table lookup depend on them.
        async.AsyncWaitHandle.WaitOne();
        int[] tableCount = GetTableCount(packData);

        // The pack states passed to the menu are read before the unlocks below, so those unlocks
        // reach the buttons through the delayed ChangeCategoryState calls.
        var saveState = saveData.GetPackState();

        mainMenu.Initialize(packData,
            saveState, tableCount, data.prefabs.categoryButtonPrefab);

        mainMenu.SetNewBadge(MainData.Ins.prefabs.badgeObj, refreshTableId);

        // Stores the index of the first pack still out of reach by stars, so the next check
        // resumes there instead of at zero.
        saveData.lastLockPack = CheckToUnlockPack(saveData.lastLockPack,
            packData, saveData, MainData.GetStarCount);

        UnlockFreePack(freePack, packData, saveData);

        // Saving is delayed a second so that the unlocks above land in the same write.
        StartCoroutine(MainData.IAsyncAction(1,
            () => DataStore.SaveData(saveData, "GameData")));

        SoundManager.Ins.PlayMainMusic();

        StartCoroutine(EnableTouch());

        TapsellDeveloper.getInstance().setKey("YOUR_TAPSELL_KEY");

    }

    /// <summary>
    /// Touch stays blocked for one frame plus two seconds after startup. It is released only if no
    /// tutorial slide is showing, because the tutorials release it through their own callbacks.
    /// </summary>
    private IEnumerator EnableTouch()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(2);
        if (!slideManager.Activation)
        {
            DisableIgonrePanel();
        }
        GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
    }

    #endregion

    #region Load Data

    private static GamepalyData.PackData[] GetPackData()
    {
        return DataStore.LoadPackAsset();
    }

    /// <summary>
    /// Returns null when the id is not in tableBuffer.
    /// </summary>
    private GamepalyData.TableAssetData GetTable(int tableId)
    {
        GamepalyData.TableAssetData currentTable = null;
        tableBuffer.TryGetValue(tableId, out currentTable);
        return currentTable;
    }

    /// <summary>
    /// Every pack name must be a key of tableGroup; otherwise the lookup leaves array null and
    /// reading Length throws.
    /// </summary>
    private int[] GetTableCount(GamepalyData.PackData[] data)
    {
        int[] sizes = new int[data.Length];
        for (int i = 0; i < sizes.Length; i++)
        {
            int[] array;
            tableGroup.TryGetValue(data[i].name, out array);
            sizes[i] = array.Length;
        }
        return sizes;
    }

    private int GetTableCount(string catName)
    {
        int[] array = null;
        tableGroup.TryGetValue(catName, out array);
        return array.Length;
    }

    #endregion

    #region Trigger Events

    /// <summary>
    /// Marks each listed pack that still has state 0 as state 10 in the save. The menu button is
    /// updated a second later. The ids index packages, so each id must be below its length.
    /// </summary>
    private void UnlockFreePack(int[] freePackId,
        GamepalyData.PackData[] packages, GamepalyData.SaveGame saveData)
    {
        int length = freePackId.Length;
        for (int i = 0; i < length; i++)
        {
            // Declared inside the loop, so each delayed lambda captures its own pack id.
            int packId = freePackId[i];
            if (saveData.GetPackState(packages[packId].name) == 0)
            {
                saveData.ChangeCategoryState(10, packages[packId].name);
                StartCoroutine(MainData.DelayAction(1, () =>
               {
                   mainMenu.ChangeCategoryState(packId, packages[packId].name,
                        mainMenu.catButtonList[packId], false);
               }));
            }
        }
    }

    /// <summary>
    /// Walks packs from index while their StarCost is within myStar. Packs with a negative CoinCost
    /// and state 0 get state 10. Returns the first index whose star cost is too high, or
    /// packages.Length. Example: star costs [0, 3, 6], myStar 4, start 0: packs 0 and 1 are
    /// checked, and 2 is returned. The loop stops at the first unaffordable pack, so packs after it
    /// are not reached even if cheaper.
    /// </summary>
    private int CheckToUnlockPack(int index, GamepalyData.PackData[] packages,
        GamepalyData.SaveGame saveData, int myStar)
    {
        for (; index < packages.Length; index++)
        {
            if (packages[index].StarCost > myStar)
            {
                break;
            }

            if (packages[index].CoinCost < 0
                && saveData.GetPackState(packages[index].name) == 0)
            {
                saveData.ChangeCategoryState(10, packages[index].name);
                // Copies the loop variable so that the lambda run a second later sees this pack
                // and not the advanced index.
                int packId = index;
                StartCoroutine(MainData.DelayAction(1, () =>
                {
                    mainMenu.ChangeCategoryState(packId, packages[packId].name,
                     mainMenu.catButtonList[packId], false);
                }));
            }
        }
        return index;
    }

    public void ApplyOffSell(string[] packCode, int[] precentage)
    {
        purchase.ApplyMultiOffSell(packCode, precentage);
    }

    /// <summary>
    /// Fades out the main menu and shows the pack's table list with a solve state per table.
    /// Tapping a table calls LoadGamepaly.
    /// </summary>
    public void ShowTableList(int categoryIndex, string categoryName)
    {
        IgnorePanelState = true;
        SoundManager.Ins.PlayClick();

        StartCoroutine(
        MainData.FadeOut(3, mainMenu.group,
            () => ignorePanel.SetActive(false)));

        int[] cateogryTable = LoadCategoryTableId(categoryName);
        Debug.Log(cateogryTable[0]);
        int[] solvedState = LoadCategorySolveState(cateogryTable);

        // Kept for AfterCompeletTable and EnableTableListMenu, which rebuild the list for the same
        // pack.
        selectedCat = categoryIndex;

        chooseMenu.SetActivationFade(true);

        currentMenu = Menus.ChooseTable;

        chooseMenu.SetData(categoryName, categoryIndex,
            cateogryTable, solvedState, LoadGamepaly);

    }

    /// <summary>
    /// Same state 10 as the automatic unlocks, saved after a second; the menu button itself is not
    /// changed here.
    /// </summary>
    public static void UnlockCategory(string packName)
    {
        saveData.ChangeCategoryState(10, packName);
        Ins.StartCoroutine(
            MainData.IAsyncAction(1, () => DataStore.SaveData(saveData, "GameData")));
    }

    /// <summary>
    /// The ad type is passed to the Tapsell interface as its int value; the callback receives the
    /// two flags that the SDK reports.
    /// </summary>
    public static void CheckForAd(AddType type, Action<bool, bool> OnAdvetiseExist)
    {
        var tapsell = DeveloperCtaInterface.getInstance();
        tapsell.checkCtaAvailability((int)type, 20, true, OnAdvetiseExist);
    }

    public static void ShowAdd(int minAward, Action<bool, bool, int> onDone)
    {
        var tapsell = DeveloperCtaInterface.getInstance();
        tapsell.showNewCta((int)AddType.VIDEO_PLAY, minAward, onDone);
    }

    /// <summary>
    /// Opens a table: shows the second tutorial once, cross-fades from the table list to gameplay,
    /// and passes the saved hints, question and button states. GetTableSave is called with the id
    /// cast to short, so table ids must fit in a short.
    /// </summary>
    private void LoadGamepaly(int tableIndex, string tableNumber)
    {
        IgnorePanelState = true;
        if (!MainData.IsSecondToturialUse)
        {
            slideManager.ShowToturial2(DisableIgonrePanel);
            MainData.SignSecondToturial();
        }

        _gamePlay.Activation = true;

        SoundManager.Ins.StopMainMusic();
        SoundManager.Ins.PlayClick();

        StartCoroutine(MainData.FadeIn(fadeSpeed, _gamePlay.group));
        StartCoroutine(MainData.FadeOut(fadeSpeed, chooseMenu.group, DisableIgonrePanel));

        // The save is written half a second later, which keeps whatever GetTableSave created for
        // this table.
        var tableSaveData = saveData.GetTableSave((short)tableIndex);
        var solveState = tableSaveData.questionState;

        currentMenu = Menus.Gamplay;
        var tableData = GetTable(tableIndex);

        _gamePlay.StartGamePlay(tableData, tableNumber, tableIndex,
            tableSaveData.hintStatus, solveState, tableSaveData.buttonState);

        StartCoroutine(
            MainData.IAsyncAction(.5f, () => DataStore.SaveData(saveData, "GameData")));
    }

    #endregion

    #region Load Table Data

    /// <summary>
    /// Returns null for a category that tableGroup does not contain.
    /// </summary>
    private int[] LoadCategoryTableId(string categoryName)
    {
        int[] array = null;
        tableGroup.TryGetValue(categoryName, out array);
        return array;
    }

    /// <summary>
    /// Returns to the main menu: rechecks star-based unlocks from lastLockPack, fades the menu in
    /// and saves. It then runs any pending pack-complete action a second later.
    /// </summary>
    private void LoadMainMenu()
    {
        currentMenu = Menus.Main;
        if (!MainData.IsThirdToturialUse && MainData.GetStarCount > 2)
        {
            IgnorePanelState = true;
            slideManager.ShowToturial3(DisableIgonrePanel);
            MainData.SignThirdToturial();
        }

        // Pack data is reloaded from assets here instead of using the packData field.
        var packages = GetPackData();

        IgnorePanelState = true;
        int index = CheckToUnlockPack(saveData.lastLockPack, packages, saveData, MainData.GetStarCount);
        // When a new pack was unlocked, the fade-in neither releases the blocking panel nor resets
        // the tab height. Otherwise both happen when the fade ends.
        if (index != saveData.lastLockPack)
        {
            saveData.lastLockPack = index;
            StartCoroutine(MainData.FadeIn(fadeSpeed, mainMenu.group));
        }
        else
        {
            StartCoroutine(MainData.FadeIn(fadeSpeed, mainMenu.group, () =>
             {
                 DisableIgonrePanel();
                 mainMenu.ResetTabVerticalHeight();
             }));
        }

        StartCoroutine(
            MainData.IAsyncAction(.7f, () => DataStore.SaveData(saveData, "GameData")));

        if (OnMainMenuLoad != null)
        {
            // Plays the completion sound, raises the blocking panel and runs the stored action
            // once, then clears it so that a later return to the menu does not repeat it.
            Action ExecuteGiftPresent = () =>
            {
                 SoundManager.Ins.PlayCompletePack();
                 IgnorePanelState = true;
                 OnMainMenuLoad.Invoke();
                 OnMainMenuLoad = null;
             };

            StartCoroutine(MainData.DelayAction(1, ExecuteGiftPresent));

        }

        mainMenu.ResetTabCategory();

    }

    /// <summary>
    /// Runs on a worker thread from SaveSolvedQuestion; any exception is only logged, so a failure
    /// here never reaches the caller.
    /// </summary>
    private void SetTablePlayState(int tableId, bool[] questionState, int appId)
    {
        try
        {
            var setting = DataStore.GetTablePlayState(tableId);
            setting.state = questionState;
            setting.date = DateTime.Now;
            DataStore.SetTablePlayState(setting, appId);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    /// <summary>
    /// Maps each table id to a solve level. A table without save data gives 0. Exactly 7 solved
    /// questions give 2; 1 to 6 give 1. Example: a questionState with 3 true entries gives 1.
    /// </summary>
    private int[] LoadCategorySolveState(int[] tableId)
    {
        // 0 = not solved, 1 = half solved, 2 = fully solved
        GamepalyData.TableSaveData[] tableSave = new GamepalyData.TableSaveData[tableId.Length];

        for (int i = 0; i < tableSave.Length; i++)
        {
            saveData.tableSave.TryGetValue((short)tableId[i], out tableSave[i]);
        }


        return tableSave.Select(data =>
        {
            int solveState = 0;
            if (data != null)
            {
                int solved = 0;
                for (int j = 0; j < data.questionState.Length; j++)
                {
                    if (data.questionState[j]) { solved++; }
                }
                if (solved == 7)
                {
                    solveState = 2;
                }
                else if (solved > 0)
                {
                    solveState = 1;
                }
            }

            return solveState;
        }).ToArray();
    }

    #endregion

    #region GamePlay Events 

    /// <summary>
    /// Used before a gift popup: cancels any running gameplay reward process and refreshes the coin
    /// and star texts.
    /// </summary>
    private void DisableAllPopup()
    {
        if (currentMenu == Menus.Gamplay)
        {
            _gamePlay.StopRewardProcess();
        }

        RefreshHUD();
    }

    /// <summary>
    /// Polls every fixed update until the blocking panel is off, so a popup only opens once the
    /// current transition has released it.
    /// </summary>
    private IEnumerator WaitForAnimationDone()
    {
        while (IgnorePanelState)
        {
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Used after a completed pack. The interval lets the completion effects play before the
    /// gameplay fades out and LoadMainMenu runs the pending gift action.
    /// </summary>
    private IEnumerator BackToMainMenu(float interval)
    {
        yield return new WaitForSeconds(interval);
        _gamePlay.reward.Stop();
        StartCoroutine(MainData.FadeOut(fadeSpeed, _gamePlay.group));
        SoundManager.Ins.PlayMainMusic();
        RefreshHUD();
        LoadMainMenu();
    }

    /// <summary>
    /// Used after a completed table that does not finish the pack; it returns to the same pack's
    /// list after the interval.
    /// </summary>
    public IEnumerator BackToTableList(float interval)
    {
        yield return new WaitForSeconds(interval);
        _gamePlay.reward.Stop();
        StartCoroutine(MainData.FadeOut(fadeSpeed, _gamePlay.group, DisableIgonrePanel));
        RefreshHUD();
        EnableTableListMenu();

    }
    #endregion

    #region TableMenu Events

    /// <summary>
    /// Marks a question solved and its buttons used. It sends the updated question array to
    /// SetTablePlayState on a worker thread, schedules a save a second later, and then blocks until
    /// the worker is done. The question and button indexes must be within the saved arrays.
    /// </summary>
    public static void SaveSolvedQuestion(int tableId, int questionId, int[] checkedButton)
    {
        var tableInfo = saveData.GetTableSave((short)tableId);
        tableInfo.questionState[questionId] = true;

        var async = new Action<int, bool[], int>
            (Ins.SetTablePlayState).BeginInvoke(tableId,
                tableInfo.questionState, MainData.GetAppId(), null, null);

        for (int i = 0; i < checkedButton.Length; i++)
        {
            var index = checkedButton[i];
            tableInfo.buttonState[index] = true;
        }

        Ins.StartCoroutine(
            MainData.IAsyncAction(1, () => DataStore.SaveData(saveData, "GameData")));

        // The main thread waits here, so the play-state write has ended before this method
        // returns.
        async.AsyncWaitHandle.WaitOne();
    }

    /// <summary>
    /// Stores the chosen hint id, cast to short, for the question; the save is written 0.8 seconds
    /// later.
    /// </summary>
    public static void SaveChooseHint(int tableId, int questionId, int hintId)
    {
        var tableInfo = saveData.GetTableSave((short)tableId);
        tableInfo.hintStatus[questionId] = (short)hintId;

        Ins.StartCoroutine(
            MainData.IAsyncAction(.8f, () => DataStore.SaveData(saveData, "GameData")));
    }

    public static GamepalyData.TableSaveData LoadTableSaveGame(int tableId)
    {
        return saveData.GetTableSave((short)tableId);
    }

    #endregion

    #region Option Events

    /// <summary>
    /// categoryId indexes packData in pack asset order.
    /// </summary>
    public static int GetPackCost(int categoryId)
    {
        return Ins.packData[categoryId].CoinCost;
    }

    /// <summary>
    /// Opens the purchase screen unless it is already open, and returns true only when it opened.
    /// It remembers the current menu so that OnBack can restore it, and stops gameplay reward and
    /// completion sound when leaving gameplay.
    /// </summary>
    public bool ShowPurchaseMenu()
    {
        bool internalState = false;
        if (currentMenu != Menus.Purchase)
        {
            SoundManager.Ins.PlayPurchaseMenu();
            if (currentMenu == Menus.Gamplay)
            {
                //revert watse time credit
                _gamePlay.StopRewardProcess();
                SoundManager.Ins.PlayMainMusic();
                SoundManager.Ins.StopCompeleteTable();
            }
            else if (currentMenu == Menus.Hint)
            {
                SoundManager.Ins.PlayMainMusic();
            }
            lastMenu = currentMenu;
            internalState = true;
            currentMenu = Menus.Purchase;
            purchase.Enable(true);
        }
        return internalState;
    }

    /// <summary>
    /// Variant used when the caller names the menu to return to; it plays only a click and does not
    /// touch gameplay or music.
    /// </summary>
    public void ShowPurchaseMenu(Menus caller)
    {
        if (currentMenu != Menus.Purchase)
        {
            SoundManager.Ins.PlayClick();
            lastMenu = caller;
            currentMenu = Menus.Purchase;
            purchase.Enable(true);
        }
    }

    #endregion

    #region HUD Methods

    public void SetCoinText(int count)
    {
        header.SetCoinText = Convert.ToString(count);
    }

    public void RefreshHUD()
    {
        header.SetCoinText = Convert.ToString(MainData.GetCoinCount);
        header.SetStarText = Convert.ToString(MainData.GetStarCount);
    }

    #endregion

    #region TableMenu Events

    /// <summary>
    /// Handles a finished table. It increments the pack's completed count and asks the menu button
    /// whether the pack is now done. If a completion action comes back, the pack gets state 20 and
    /// the game returns to the main menu after 6 seconds; otherwise it returns to the table list.
    /// Returns the pack's GiftCoin.
    /// </summary>
    public int AfterCompeletTable()
    {
        int completeCount = saveData.IncreaseTableCount(packData[selectedCat].name);

        OnMainMenuLoad = mainMenu.RefreshButton(completeCount,
            GetTableCount(packData[selectedCat].name), selectedCat, DisableIgonrePanel);

        if (OnMainMenuLoad != null)
        {
            saveData.ChangeCategoryState(20, packData[selectedCat].name);
            _gamePlay.StartCoroutine(BackToMainMenu(6));
        }
        else
        {
            _gamePlay.StartCoroutine(BackToTableList(6));
        }

        StartCoroutine(
            MainData.IAsyncAction(.8f, () => DataStore.SaveData(saveData, "GameData")));

        int awardAmount = packData[selectedCat].GiftCoin;

        SoundManager.Ins.PlayCompeleteTableMusic();

        // Checked before AddStar, so the popup fires when the new star total is a multiple of 4.
        // Example: 7 stars gives (7+1)%4 == 0, so the popup opens and the total becomes 8.
        if (MainData.GetGiftState() && (MainData.GetStarCount + 1) % 4 == 0)
        {
            //Show gift menu
            StartCoroutine(ShowRatePopup());
        }
        MainData.AddStar(1);
        return awardAmount;
    }

    /// <summary>
    /// Rebuilds the solve states of the pack in selectedCat and fades the list back in; the caller
    /// fades the previous panel out.
    /// </summary>
    public void EnableTableListMenu()
    {
        SoundManager.Ins.PlayMainMusic();
        int[] cateogryTable = LoadCategoryTableId(packData[selectedCat].name);
        int[] solvedState = LoadCategorySolveState(cateogryTable);
        chooseMenu.Activation = true;

        StartCoroutine(MainData.FadeIn(fadeSpeed, chooseMenu.group));
        currentMenu = Menus.ChooseTable;

        chooseMenu.RefreshSolveState(solvedState);

    }

    #endregion

    #region General Events

    /// <summary>
    /// Back action, from the Escape key or a button. It does nothing while input is blocked or a
    /// tutorial slide is open, and raises the blocking panel at once so a second press is ignored
    /// until the transition releases it.
    /// </summary>
    public void OnBack()
    {
        if (!IgnorePanelState && !slideManager.Activation)
        {
            //compensate unchecked homepanel
            IgnorePanelState = true;
            SoundManager.Ins.PlayPopupClick();
            RefreshHUD();
            switch (currentMenu)
            {
                case Menus.ChooseTable:
                    StartCoroutine(
                        MainData.FadeOut(fadeSpeed, chooseMenu.group)
                    );
                    // LoadMainMenu releases the blocking panel itself, so this fade-out has no
                    // callback.
                    LoadMainMenu();

                    break;
                case Menus.Gamplay:
                    _gamePlay.StopAllCoroutines();
                    _gamePlay.reward.Stop();
                    StartCoroutine(
                        MainData.FadeOut(fadeSpeed, _gamePlay.group, DisableIgonrePanel)
                        );
                    EnableTableListMenu();
                    SoundManager.Ins.PlayMainMusic();
                    SoundManager.Ins.StopCompeleteTable();

                    break;
                case Menus.Main:
                    ShowQuitPopup();
                    break;
                case Menus.Hint:
                    StartCoroutine(
                        MainData.FadeOut(fadeSpeed, _gamePlay.hintManager.Group, DisableIgonrePanel)
                        );
                    _gamePlay.group.gameObject.SetActive(true);
                    StartCoroutine(MainData.FadeIn(fadeSpeed, _gamePlay.group));
                    currentMenu = Menus.Gamplay;
                    break;
                // Returns to the menu recorded when purchase opened. Gameplay music resumes only
                // if the table is not complete; otherwise the main music is stopped.
                case Menus.Purchase:
                    if (lastMenu == Menus.Gamplay || lastMenu == Menus.Hint)
                    {
                        if (!_gamePlay.IsComplete)
                        {
                            SoundManager.Ins.PlayGamePlayMusic();
                        }
                        else
                        {
                            SoundManager.Ins.StopMainMusic();
                        }

                    }
                    currentMenu = lastMenu;
                    StartCoroutine(purchase.FadeOff());
                    RefreshHUD();
                    break;
                case Menus.Leaderborad:
                    StartCoroutine(MainData.FadeIn(fadeSpeed, mainMenu.group));
                    StartCoroutine(MainData.FadeOut(fadeSpeed, leaderBorad.Group, DisableIgonrePanel));
                    currentMenu = Menus.Main;
                    break;
            }
        }
    }

    /// <summary>
    /// The text is passed through faConvert before display. Yes quits the application; No hides the
    /// popup and clears blur and blocking.
    /// </summary>
    public void ShowQuitPopup()
    {
        SoundManager.Ins.PlayOpenPopUp();
        popupMenu.Show(fadeSpeed);

        var text = "آیا می خواهید از بازی خارج شوید؟".faConvert();
        popupMenu.SetData(text, true, true);

        blurBackground = true;
        popupMenu.SetYesData(null, Application.Quit);
        popupMenu.SetNoData(null, () =>
        {
            popupMenu.Activation = false;
            blurBackground = false;
            SoundManager.Ins.PlayPopupClick();
        });
    }

    /// <summary>
    /// Yes opens the purchase screen and turns off only the blur component; the blocking panel
    /// stays up until the next DisableIgonrePanel. No fades the popup out and clears blur
    /// afterward. The group argument is not used.
    /// </summary>
    public PopUp ShowBuyPopup(string forDoing, CanvasGroup group)
    {
        IgnorePanelState = true;
        SoundManager.Ins.PlayOpenPopUp();
        popupMenu.Show(fadeSpeed);

        var text = forDoing;
        popupMenu.SetData(text, true, true);

        blurBackground = true;

        popupMenu.SetYesData(null, () =>
        {
            ShowPurchaseMenu();
            blur.enabled = false;
        });
        popupMenu.SetNoData(null, () =>
        {
            popupMenu.Hide(fadeSpeed, () => blurBackground = false);
            SoundManager.Ins.PlayPopupClick();
        });

        return popupMenu;
    }

    /// <summary>
    /// Releases input only when no blur is showing, so an open popup keeps the screen blocked even
    /// after a fade callback calls this.
    /// </summary>
    public void DisableIgonrePanel()
    {
        if (!blurBackground)
        {
            IgnorePanelState = false;
        }
    }

    /// <summary>
    /// Shows the shared popup with blur on; the caller fills it in and must clear blurBackground
    /// when it closes.
    /// </summary>
    public PopUp GetPopupMenu()
    {
        blurBackground = true;
        SoundManager.Ins.PlayOpenPopUp();
        popupMenu.Show(fadeSpeed);

        return popupMenu;
    }

    public UserManager GetUserConnectionMenu()
    {
        IgnorePanelState = true;
        SoundManager.Ins.PlayOpenPopUp();
        userManager.Activation = true;
        StartCoroutine(MainData.FadeIn(fadeSpeed, userManager.Group));
        return userManager;
    }
    #endregion

    #region Update

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !ignorePanel.activeSelf)
        {
            OnBack();
        }
    }

    #endregion

    #region User Methods

    public static string GetPlayerName()
    {
        return MainData.GetProfileName();
    }

    private void CancleUserCreation()
    {
        blurBackground = false;
        userManager.Activation = false;
        SoundManager.Ins.PlayPopupClick();
    }

    #endregion

    #region Leaderborad

    /// <summary>
    /// A user id of -1 or below means no stored account, so the creation panel is shown instead of
    /// the leaderboard request.
    /// </summary>
    public void OpenUserPopup()
    {
        IgnorePanelState = true;
        SoundManager.Ins.PlayOpenPopUp();

        int userId = MainData.GetUserId();

        if (userId > -1)
        {
            TryOpenLeaderborad();
        }
        else
        {
            userManager.ShowCreationPanel(GameManager.serverIP);
        }

        blurBackground = true;
    }


    /// <summary>
    /// Static path for coin rewards; needs Ins to be set.
    /// </summary>
    public static void AddCoin(int amount)
    {
        MainData.AddCoin(amount);
        Ins.RefreshHUD();
    }

    /// <summary>
    /// Fills the overall, monthly and weekly boards from the server pack and cross-fades from the
    /// main menu. Only the blur component is turned off, so the blocking panel clears when the main
    /// menu fade-out calls DisableIgonrePanel.
    /// </summary>
    public void SetLeaderborad(LeaderboardPack pack)
    {
        leaderBorad.Activation = true;
        currentMenu = Menus.Leaderborad;

        leaderBorad.SetBoardData(pack.leaderboard.topusers,
            pack.leaderboard.userposition, BoardType.Main);
        leaderBorad.SetBoardData(pack.mleaderboard.topusers,
            pack.mleaderboard.userposition, BoardType.Month);
        leaderBorad.SetBoardData(pack.wleaderboard.topusers,
            pack.wleaderboard.userposition, BoardType.Weakly);
        leaderBorad.ResetTabs();
        blur.enabled = false;

        StartCoroutine(MainData.FadeIn(fadeSpeed, leaderBorad.Group));
        StartCoroutine(MainData.FadeOut(fadeSpeed, mainMenu.group, DisableIgonrePanel));
    }

    /// <summary>
    /// The board size and user id are sent with the request; the result is expected to arrive
    /// through SetLeaderborad.
    /// </summary>
    public void TryOpenLeaderborad()
    {
        userManager.ShowWaitForLeaderboard(GameManager.serverDomain, GameManager.serverIP,
            leaderBorad.topBoardCount, MainData.GetUserId());
    }

    #endregion

    #region Notification Panel
    public void RefreshStar()
    {
        header.SetStarText = Convert.ToString(MainData.GetStarCount);
    }

    public void CoinReciveEffect()
    {
        RefreshHUD();
        SoundManager.Ins.PlayCoinRewardDone();
        header.BoldCoinRecived();
    }

    public void StartPrepareShowPresent(string description, string imageURL,
        int coinCount, int presentId)
    {
        StartCoroutine(PrepareShowPresent(description, imageURL, coinCount, presentId));
    }

    public void StartShowOffSellNotification(string title, string packId)
    {
        StartCoroutine(ShowOffSellNotification(title, packId));
    }

    /// <summary>
    /// Waits for transitions to end, applies the sale to the pack and shows the notice. Accepting
    /// opens that pack's sale click; both buttons clear the blur.
    /// </summary>
    private IEnumerator ShowOffSellNotification(string title, string packId)
    {
        Debug.Log("ShowOff");
        yield return StartCoroutine(WaitForAnimationDone());

        SoundManager.Ins.PlayOpenPopUp();
        blurBackground = true;
        purchase.ApplySellPack(packId);

        notifyPanel.ShowOffSell(fadeSpeed, packId, title, () =>
        {
            purchase.OffSellPackClick(packId);
            blurBackground = false;
        }, () => blurBackground = false);

    }

    /// <summary>
    /// Waits for transitions, then shows a gift; closing it or accepting it both run OnCommitGift
    /// and credit the coins.
    /// </summary>
    private IEnumerator PrepareShowPresent(string description, string imageURL,
        int coinCount, int presentId)
    {
        DisableAllPopup();
        yield return StartCoroutine(WaitForAnimationDone());

        SoundManager.Ins.PlayOpenPopUp();
        blurBackground = true;
        // The offset is added back in OnCommitGift, so the amount credited equals the coinCount
        // passed in; only the logged value is offset.
        coinCount -= 751;
        Debug.Log(description);
        Debug.Log(coinCount);

        UnityEngine.Events.UnityAction OnCommitGift = () =>
        {
            MainData.AddCoin(coinCount + 751);
            // Records the present id once the gift has been credited.
            MainData.OrdinaryPresentCode = presentId;
            blurBackground = false;
            CoinReciveEffect();
        };

        notifyPanel.ShowGiftCoin(fadeSpeed, description, imageURL, OnCommitGift, OnCommitGift);
    }

    /// <summary>
    /// Waits two seconds so the check runs after the table completion effects.
    /// </summary>
    private IEnumerator ShowRatePopup()
    {
        yield return new WaitForSeconds(2);
        mainMenu.BackgroundGiftCheck();
    }

    #endregion

    #region Board Manager

    public void ProprationShowNewsPanel()
    {
        StartCoroutine(ShowNewsPanel());
    }

    /// <summary>
    /// Skips one frame first, then waits for transitions to end, and raises the blocking panel
    /// before the news board shows.
    /// </summary>
    private IEnumerator ShowNewsPanel()
    {
        yield return null;
        yield return StartCoroutine(WaitForAnimationDone());
        SoundManager.Ins.PlayOpenPopUp();
        IgnorePanelState = true;

        boardManager.Show(fadeSpeed);
    }

    #endregion

}
