/*
 * Keeps the player's persistent state in PlayerPrefs and the DataStore save files, and hosts
 * shared static coroutine helpers. Coin and star counts are kept in an offset form. Writes go
 * through the LastValue helpers and re-encode the value; reads drop the last digit and subtract
 * myZero. On Awake the instance registers as Ins and runs CheckData. CheckData seeds missing keys,
 * grants starting coins on a first run, and then creates, rebuilds or extends the GameData save.
 * Which of these happens depends on whether the save exists, whether its appId matches, and
 * whether bundleVersion changed.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class MainData : MonoBehaviour
{
    public static MainData Ins { get; private set; }
    /// <summary>
    /// A count n is stored as (n + myZero) * 10 plus one random digit. Example: 25 coins are stored
    /// as 47380 + d, and reading gives 4738 - 4713 = 25.
    /// </summary>
    private const int myZero = 4713;
    private const string coinText = "Coin";
    private const string starText = "Star";
    private const string userNameKey = "karbarName";
    private const string userIdKey = "karbarId";
    private const string giftKey = "GiftKey";
    private const string appIdKey = "codeApp";
    private const string firstToturailKey = "fisrtT";
    private const string secondToturailKey = "secondT";
    private const string thirdToturailKey = "thirdT";
    private const string versionKey = "versionKey";
    private const string presentKey = "presentKey";
    private const string dailyPresentKey = "DailyPresentKey";
    private const string soundKey = "soundKey";
    private const string vipKey = "vipKey";

    /// <summary>
    /// CheckData compares this with the stored versionKey; a different value merges newly added
    /// packs into the existing save.
    /// </summary>
    [SerializeField] private int bundleVersion = 12;

    public Prefabs prefabs;

    /// <summary>
    /// Stored raw and saved at once. An absent key reads 0; CheckData seeds only presentKey, with
    /// -1.
    /// </summary>
    public static int OrdinaryPresentCode
    {
        get { return PlayerPrefs.GetInt(presentKey); }
        set
        {
            PlayerPrefs.SetInt(presentKey, value);
            PlayerPrefs.Save();
        }
    }

    public static int DailyPresentCode
    {
        get { return PlayerPrefs.GetInt(dailyPresentKey); }
        set
        {
            PlayerPrefs.SetInt(dailyPresentKey, value);
            PlayerPrefs.Save();
        }
    }

    public static int VIPPresentCode
    {
        get { return PlayerPrefs.GetInt(vipKey); }
        set
        {
            PlayerPrefs.SetInt(vipKey, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The key is the id's decimal text. IsCoinIdSigned checks only that the key exists, not its
    /// value.
    /// </summary>
    public static void SignCoinId(int coinId)
    {
        PlayerPrefs.SetInt(Convert.ToString(coinId), 1);
    }

    public static bool IsCoinIdSigned(int coinId)
    {
        return PlayerPrefs.HasKey(Convert.ToString(coinId));
    }

    #region static public member

    /// <summary>
    /// Returns 0 when the key is missing. Integer division drops the random trailing digit before
    /// the offset is removed.
    /// </summary>
    public static int GetStarCount
    {
        get
        {
            int value = 0;
            if (PlayerPrefs.HasKey(starText))
            {
                int resault = PlayerPrefs.GetInt(starText);
                resault /= 10;
                value = resault - myZero;
            }

            return value;
        }
    }

    /// <summary>
    /// Example: stored 47455 gives 4745, adding 3 gives 4748, and the result is stored as 47480 + d
    /// with d from 1 to 9. The integer Random.Range excludes its upper bound.
    /// </summary>
    public static void AddStar(int value)
    {
        int lastValue = GetStarLastValue();
        int addedValue = lastValue + value;
        addedValue = addedValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(starText, addedValue);
        PlayerPrefs.Save();
    }

    public static void RemoveStar(int value)
    {
        int lastValue = GetStarLastValue();
        int removedValue = lastValue - value;
        removedValue = removedValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(starText, removedValue);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Seeds a zero count if the key is missing, and returns the value with the offset still
    /// included.
    /// </summary>
    static private int GetStarLastValue()
    {
        if (!PlayerPrefs.HasKey(starText))
        {
            PlayerPrefs.SetInt(starText, myZero * 10);
            PlayerPrefs.Save();
        }

        int value = PlayerPrefs.GetInt(starText);
        return value / 10;
    }

    public static int GetCoinCount
    {
        get
        {
            int value = 0;
            if (PlayerPrefs.HasKey(coinText))
            {
                int resault = PlayerPrefs.GetInt(coinText);
                resault /= 10;
                value = resault - myZero;
            }

            return value;
        }
    }

    /// <summary>
    /// Caps the offset value at 1004712, so the readable count tops out at 1004712 - 4713 = 999999.
    /// </summary>
    public static void AddCoin(int value)
    {
        int lastValue = GetCoinLastValue();
        int addedValue = lastValue + value;
        addedValue = Mathf.Min(1004712, addedValue);
        addedValue = addedValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(coinText, addedValue);
        PlayerPrefs.Save();
    }

    public static void RemoveCoin(int value)
    {
        int lastValue = GetCoinLastValue();
        int removedValue = lastValue - value;
        removedValue = removedValue * 10 + UnityEngine.Random.Range(1, 10);
        PlayerPrefs.SetInt(coinText, removedValue);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 47130 is myZero * 10, a count of zero.
    /// </summary>
    static private int GetCoinLastValue()
    {
        if (!PlayerPrefs.HasKey(coinText))
        {
            PlayerPrefs.SetInt(coinText, 47130);
            PlayerPrefs.Save();
        }

        int value = PlayerPrefs.GetInt(coinText);
        return value / 10;
    }

    static public string GetProfileName()
    {
        string value = string.Empty;
        if (PlayerPrefs.HasKey(userNameKey))
        {
            value = PlayerPrefs.GetString(userNameKey);
        }

        return value;
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    static public bool SetProfileName(string userName)
    {
        bool value = false;

        PlayerPrefs.SetString(userNameKey, userName);
        PlayerPrefs.Save();
        value = true;
        return value;
    }

    static public void SetUserId(int userId)
    {
        PlayerPrefs.SetInt(userIdKey, userId);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns -100 when no id has been stored.
    /// </summary>
    static public int GetUserId()
    {
        int value = -100;
        if (PlayerPrefs.HasKey(userIdKey))
        {
            value = PlayerPrefs.GetInt(userIdKey);
        }

        return value;
    }

    public static void UseGift()
    {
        PlayerPrefs.SetInt(giftKey, 1000);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// CheckData seeds -1000, so this stays true until UseGift writes 1000.
    /// </summary>
    public static bool GetGiftState()
    {
        return PlayerPrefs.GetInt(giftKey) == -1000;
    }

    public static int GetAppId()
    {
        return PlayerPrefs.GetInt(appIdKey);
    }

    /// <summary>
    /// CheckData seeds all three keys with 0. The Sign methods write 5000, and any non-zero value
    /// reads as used.
    /// </summary>
    public static bool IsFristToturialUse
    {
        get { return PlayerPrefs.GetInt(firstToturailKey) != 0; }
    }

    public static bool IsSecondToturialUse
    {
        get { return PlayerPrefs.GetInt(secondToturailKey) != 0; }
    }

    public static bool IsThirdToturialUse
    {
        get { return PlayerPrefs.GetInt(thirdToturailKey) != 0; }
    }

    public static void SignFirstToturial()
    {
        PlayerPrefs.SetInt(firstToturailKey, 5000);
        PlayerPrefs.Save();
    }

    public static void SignSecondToturial()
    {
        PlayerPrefs.SetInt(secondToturailKey, 5000);
        PlayerPrefs.Save();
    }

    public static void SignThirdToturial()
    {
        PlayerPrefs.SetInt(thirdToturailKey, 5000);
        PlayerPrefs.Save();
    }
    #endregion

    #region private member

    /// <summary>
    /// Clears the star count, profile name and user id but leaves coins. The new random appId goes
    /// into both the save and PlayerPrefs so that CheckData can match them on the next launch.
    /// </summary>
    private void CreateSaveData()
    {
        DataStore.DeleteMetaPlay();

        PlayerPrefs.DeleteKey(starText);
        PlayerPrefs.DeleteKey(userNameKey);
        PlayerPrefs.DeleteKey(userIdKey);
        int appId = UnityEngine.Random.Range(0, int.MaxValue);
        GamepalyData.PackData[] packs = DataStore.LoadPackAsset();
        GamepalyData.SaveGame save = new GamepalyData.SaveGame(packs, appId);
        PlayerPrefs.SetInt(appIdKey, appId);
        DataStore.Create(save, "GameData");

        GamepalyData.MetaPlayState state = new GamepalyData.MetaPlayState(appId);
        DataStore.CreateMetaPlay(state);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds only packs missing by name, so progress in existing packs is kept.
    /// </summary>
    private void InitlilizePackData(GamepalyData.PackData[] packages, GamepalyData.SaveGame saveData)
    {
        for (int i = 0; i < packages.Length; i++)
        {
            //pack initlilize
            if (!saveData.IsPackExist(packages[i].name))
            {
                saveData.AddNewPack(packages[i].name);
            }
        }
    }

    /// <summary>
    /// Recounts completed tables per pack against the MetaGroup resource. Stars missing from the
    /// stored count are then granted, plus 10 coins per star; stars above it are taken back.
    /// </summary>
    private void FixPackSave(GamepalyData.PackData[] packData, GamepalyData.SaveGame save)
    {
        save.lastLockPack = 0;
        var complete = 0;

        // The MetaGroup resource lists the table ids of each pack by pack name.
        var fixedSaveJsonFile = Resources.Load("MetaGroup") as TextAsset;
        var fixedSave = DataStore.LoadMetaGroupFromDic(fixedSaveJsonFile.bytes);

        for (int i = 0; i < packData.Length; i++)
        {
            int[] tables = null;
            fixedSave.TryGetValue(packData[i].name, out tables);
            complete += FixPack(save, packData[i].name, tables);
        }

        var primaryStarCount = GetStarCount;
        // For example, complete 12 with stored 15 takes back 3 stars.
        var secondaryStarCount = complete - primaryStarCount;

        if (secondaryStarCount > 0)
        {
            AddStar(secondaryStarCount);
            AddCoin(secondaryStarCount * 10);
        }
        else if (secondaryStarCount < 0)
        {
            RemoveStar(-secondaryStarCount);
        }
    }

    /// <summary>
    /// When every listed table is complete, the pack's stateValue is set to 20. The count is
    /// written back into the save and returned.
    /// </summary>
    private int FixPack(GamepalyData.SaveGame save, string packName, int[] tableList)
    {
        GamepalyData.PackState packState = null;
        save.GetPackState().TryGetValue(packName, out packState);
        int compeleteCount = GetCompeleteTableCount(save, tableList);

        if (compeleteCount == tableList.Length)
            packState.stateValue = 20;

        save.SetCompleteCount(compeleteCount, packName);
        return compeleteCount;
    }

    /// <summary>
    /// A table counts as complete when every questionState entry is true. Complete tables get
    /// CompleteButton and the rest are Reset; ids missing from tableSave are skipped. Example: ids
    /// {4, 5, 6}, where 4 is all true, 5 has one false and 6 is absent, returns 1 and resets 5.
    /// </summary>
    private int GetCompeleteTableCount(GamepalyData.SaveGame saveData, int[] tableId)
    {
        int complete = 0;
        for (int i = 0; i < tableId.Length; i++)
        {
            GamepalyData.TableSaveData tableData = null;
            if (saveData.tableSave.TryGetValue((short)tableId[i], out tableData))
            {
                bool isTableCompelet = true;
                for (int j = 0; j < tableData.questionState.Length; j++)
                {
                    if (!tableData.questionState[j])
                    {
                        isTableCompelet = false;
                        break;
                    }
                }

                if (isTableCompelet)
                {
                    tableData.CompleteButton();
                    complete++;
                }
                else
                {
                    tableData.Reset();
                }
            }
        }

        return complete;
    }

    private void CheckData()
    {
        if (!PlayerPrefs.HasKey(firstToturailKey))
        {
            PlayerPrefs.SetInt(firstToturailKey, 0);
            PlayerPrefs.SetInt(secondToturailKey, 0);
            PlayerPrefs.SetInt(thirdToturailKey, 0);
        }

        // No coin key means a first run. Seeding 47130 and then AddCoin(100) stores 48130 + d,
        // which is 100 coins. Deleting GameData makes the check below build a fresh save.
        if (!PlayerPrefs.HasKey(coinText))
        {
            PlayerPrefs.SetInt(versionKey, bundleVersion);
            PlayerPrefs.SetInt(coinText, 47130);
            AddCoin(100);
            DataStore.DeleteFile("GameData");
            DataStore.DeleteMetaPlay();
        }

        if (!DataStore.IsDataExist("GameData"))
        {
            CreateSaveData();
        }
        else
        {
            GamepalyData.SaveGame save = DataStore.LoadData<GamepalyData.SaveGame>("GameData");
            // A save whose appId differs from the stored one is rebuilt from scratch.
            if (PlayerPrefs.GetInt(appIdKey) != save.appId)
            {
                DataStore.DeleteFile("GameData");
                CreateSaveData();
            }
            else if (bundleVersion != PlayerPrefs.GetInt(versionKey))
            {
                GamepalyData.PackData[] packs = DataStore.LoadPackAsset();
                InitlilizePackData(packs, save);
                DataStore.SaveData(save, "GameData");
                PlayerPrefs.SetInt(versionKey, bundleVersion);
            }
        }

        if (!PlayerPrefs.HasKey(starText))
        {
            PlayerPrefs.SetInt(starText, 47130);
        }

        if (!PlayerPrefs.HasKey(giftKey))
        {
            PlayerPrefs.SetInt(giftKey, -1000);
        }

        if (!PlayerPrefs.HasKey(presentKey))
        {
            PlayerPrefs.SetInt(presentKey, -1);
        }

        // 0 means sound on; see GetSoundState.
        if (!PlayerPrefs.HasKey(soundKey))
        {
            PlayerPrefs.SetInt(soundKey, 0);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Ins is set before CheckData so the instance exists while data is checked.
    /// </summary>
    private void Awake()
    {
        Application.runInBackground = true;
        Ins = this;
        CheckData();
    }
    #endregion

    /// <summary>
    /// Deletes the stored meta play and returns a new state for appId with 80 table entries, ids 0
    /// to 79. Each entry has 7 flags with only the first set, and is dated now. The state is
    /// returned, not stored.
    /// </summary>
    public static GamepalyData.MetaPlayState BakeFakeMetaPlay(int appId)
    {
        DataStore.DeleteMetaPlay();

        GamepalyData.MetaPlayState state = new GamepalyData.MetaPlayState(appId);

        GamepalyData.PlayState[] array = new GamepalyData.PlayState[80];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = new GamepalyData.PlayState(i);
            array[i].state = new bool[7];
            array[i].state[0] = true;
            array[i].date = DateTime.Now;
            state.SetTableState(array[i]);
        }

        return state;
    }

    #region coroutine methods
    /// <summary>
    /// Starts the action on a thread-pool thread, waits joinAfter seconds, then blocks the main
    /// thread until the action finishes; an exception it threw is thrown here.
    /// </summary>
    public static IEnumerator IAsyncAction(float joinAfter, Action action)
    {
        IAsyncResult result = action.BeginInvoke(null, null);
        yield return new WaitForSeconds(joinAfter);
        action.EndInvoke(result);
    }

    /// <summary>
    /// onDone runs only after EndInvoke returns, so it is skipped if the action threw.
    /// </summary>
    public static IEnumerator IAsyncAction(float joinAfter, Action action, Action onDone)
    {
        IAsyncResult result = action.BeginInvoke(null, null);
        yield return new WaitForSeconds(joinAfter);
        action.EndInvoke(result);
        onDone();
    }

    public static IEnumerator DelayAction(float delayTime, Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action();
    }

    /// <summary>
    /// Scales up from 0 while alpha runs .25 ahead of the scale. At time .5, alpha is .75 and scale
    /// is .5. At speed 4 the fade takes about .25 s, then both snap to 1.
    /// </summary>
    public static IEnumerator FadeIn(float speed, CanvasGroup group)
    {
        group.gameObject.SetActive(true);
        var time = 0f;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time < 1)
        {
            yield return null;
            time += Time.deltaTime * speed;
            group.alpha = time + .25f;
            T.localScale = new Vector3(time, time, 1);
        }

        group.alpha = 1;
        T.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Same fade, then OnDone after the final snap.
    /// </summary>
    public static IEnumerator FadeIn(float speed, CanvasGroup group, Action OnDone)
    {
        group.gameObject.SetActive(true);
        var time = 0f;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time < 1)
        {
            yield return null;
            time += Time.deltaTime * speed;
            group.alpha = time + .25f;
            T.localScale = new Vector3(time, time, 1);
        }

        group.alpha = 1;
        T.localScale = new Vector3(1, 1, 1);
        OnDone();
    }

    /// <summary>
    /// Starts from the current alpha and shrinks the scale along with it, stopping once it is at or
    /// below .1. From alpha 1 at speed 4 that takes about .225 s. onDone runs before the object is
    /// deactivated.
    /// </summary>
    public static IEnumerator FadeOut(float speed, CanvasGroup group, Action onDone)
    {
        float time = group.alpha;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time > .1f)
        {
            yield return null;
            time -= Time.deltaTime * speed;
            group.alpha = time;
            T.localScale = new Vector3(time, time, 1);
        }

        group.alpha = 0;
        T.localScale = new Vector3(0, 0, 1);
        onDone();
        group.gameObject.SetActive(false);
    }

    public static IEnumerator FadeOut(float speed, CanvasGroup group)
    {
        float time = group.alpha;
        var T = group.transform;
        T.localScale = new Vector3(time, time, 1);
        while (time > .1f)
        {
            yield return null;
            time -= Time.deltaTime * speed;
            group.alpha = time;
            T.localScale = new Vector3(time, time, 1);
        }

        group.alpha = 0;
        T.localScale = new Vector3(0, 0, 1);
        group.gameObject.SetActive(false);
    }
    #endregion

    #region sound member
    /// <summary>
    /// Stored inverted: 0 means on, and writing false stores 2. Any non-zero value reads as off.
    /// </summary>
    public static bool GetSoundState
    {
        get { return PlayerPrefs.GetInt(soundKey) == 0; }
        set
        {
            var state = value ? 0 : 2;
            PlayerPrefs.SetInt(soundKey, state);
            PlayerPrefs.Save();
        }
    }
    #endregion
}
