using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GamepalyData;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example host does, on a fresh save folder, with the server stand-in on a
/// loopback port as the http_proxy, and taps through the host's scene.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const string Slides = "Canvas/Slides/SlideMenu/";
    protected const string Unsolved = "Canvas/MainMenu/Tabs/Unsolved/Content/";
    protected const string Popup = "Canvas/Popup/";
    protected const string Hints = "Canvas/Hint/Scroll/Questions/HintRow(Clone)";

    protected static readonly string Repo = FindRepo();
    protected static GameServer Server;
    protected readonly string Save;
    protected Host Host;

    protected GameTest()
    {
        if (Server == null)
        {
            StartServer(0);
        }
        Save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Save);
        Environment.SetEnvironmentVariable("APP_DATA_PATH", Path.Combine(Repo, "src"));
        Environment.SetEnvironmentVariable("APP_PERSISTENT_DATA_PATH", Save);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Directory.Delete(Save, true);
        if (Directory.Exists(Save + "-other"))
        {
            Directory.Delete(Save + "-other", true);
        }
    }

    protected static void StartServer(int port)
    {
        Server = new GameServer(port, new[] { GameManager.cryptKey, "CRYPT_KEY_PLACEHOLDER" },
            Path.Combine(Repo, "stubs", "Server", "news.json"), null);
        Server.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Server.Port);
    }

    private static string FindRepo()
    {
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "src", "Resources")))
        {
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        }
        return dir;
    }

    /// <summary>
    /// A start of the app on the current save: a new one, or a later one.
    /// </summary>
    protected void Start()
    {
        Host = new Host(TextWriter.Null);
        Host.Start();
    }

    /// <summary>
    /// A first start, past the first tutorial, to the news board.
    /// </summary>
    protected void StartToNewsBoard()
    {
        Start();
        Host.Wait(2.5f);
        Tap(Slides + "Next");
        Tap(Slides + "Next");
        Tap(Slides + "Done");
        Host.Wait(1);
    }

    /// <summary>
    /// A first start, past the first tutorial and the news board.
    /// </summary>
    protected void StartPlaying()
    {
        StartToNewsBoard();
        Tap("Canvas/NewsBoard/Close");
        Host.Wait(1);
    }

    protected void Tap(string path)
    {
        var result = Host.Click(path);
        Assert.True(result == "tapped " + path, result);
    }

    protected string Screen
    {
        get { return Host.Screen(); }
    }

    protected static string Fa(string text)
    {
        return global::Fa.faConvert(text);
    }

    protected static string Pack(int index)
    {
        return Unsolved + "CategoryButton(Clone)[" + index + "]";
    }

    protected static string TableButton(int index)
    {
        return "Canvas/ChooseTable/Grid/TableButton(Clone)[" + index + "]";
    }

    protected static string Question(int index)
    {
        return "Canvas/Gameplay/Questions/Question(Clone)[" + index + "]";
    }

    protected static string KeyButton(int index)
    {
        return "Canvas/Gameplay/Keyboard/Key(Clone)[" + index + "]";
    }

    /// <summary>
    /// Another player: a fresh save folder for the next start.
    /// </summary>
    protected void NewSave()
    {
        var other = Save + "-other";
        Directory.CreateDirectory(other);
        Environment.SetEnvironmentVariable("APP_PERSISTENT_DATA_PATH", other);
    }

    protected static string Line(string path, string text)
    {
        return path + ": " + text;
    }

    protected int Coins
    {
        get { return MainData.GetCoinCount; }
    }

    #region Tables

    protected static Dictionary<int, TableAssetData> Tables
    {
        get
        {
            return DataStore.LoadTableFromDic(
                File.ReadAllBytes(Path.Combine(Repo, "src", "Resources", "tables.txt")), GameManager.cryptKey);
        }
    }

    protected static int[] PackTables(int pack)
    {
        var groups = DataStore.LoadMetaGroupFromDic(
            File.ReadAllBytes(Path.Combine(Repo, "src", "Resources", "MetaGroup.txt")));
        return groups[DataStore.LoadPackAsset()[pack].name];
    }

    /// <summary>
    /// For each question of the pack's table, the keys that spell its answer, in reading order.
    /// </summary>
    protected static int[][] AnswerKeys(int pack, int table)
    {
        var data = Tables[PackTables(pack)[table]];
        var result = new int[data.questionData.Length][];
        var used = new bool[data.optionButton.Length];
        bool Spell(int question, int position, List<int> keys)
        {
            if (question == result.Length)
            {
                return true;
            }
            var answer = data.questionData[question].Answer.Replace(" ", string.Empty);
            if (position == answer.Length)
            {
                result[question] = keys.ToArray();
                return Spell(question + 1, 0, new List<int>());
            }
            for (int i = 0; i < used.Length; i++)
            {
                if (!used[i] && string.CompareOrdinal(answer, position, data.optionButton[i], 0, data.optionButton[i].Length) == 0)
                {
                    used[i] = true;
                    keys.Add(i);
                    if (Spell(question, position + data.optionButton[i].Length, keys))
                    {
                        return true;
                    }
                    keys.RemoveAt(keys.Count - 1);
                    used[i] = false;
                }
            }
            return false;
        }
        Assert.True(Spell(0, 0, new List<int>()));
        return result;
    }

    protected void Answer(int[] keys)
    {
        foreach (var key in keys)
        {
            Tap(KeyButton(key));
        }
    }

    /// <summary>
    /// From the main menu: opens the pack and its table, past the second tutorial.
    /// </summary>
    protected void OpenTable(string pack, int table)
    {
        Tap(pack);
        Host.Wait(1);
        Tap(TableButton(table));
        Host.Wait(1);
        if (Screen.Contains("tutorial2-1"))
        {
            Tap(Slides + "Next");
            Tap(Slides + "Next");
            Host.Wait(1);
        }
    }

    /// <summary>
    /// Opens the hint screen and takes hint 1, 2 or 3 for the question.
    /// </summary>
    protected void ChooseHint(int question, int hint)
    {
        Tap("Canvas/Gameplay/HintButton");
        Host.Wait(1);
        Tap(Hints + "[" + question + "]/Clue");
        Host.Wait(1);
        Tap(Hints + "[" + question + "]/Options/Hint" + hint);
        Host.Wait(1);
    }

    /// <summary>
    /// Solves every question of the open table and waits for the return to the table list.
    /// </summary>
    protected void CompleteTable(int pack, int table)
    {
        foreach (var keys in AnswerKeys(pack, table))
        {
            Answer(keys);
        }
        Host.Wait(8);
    }

    #endregion
}
