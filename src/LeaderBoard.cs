/*
 * Shows three tabbed leaderboards, each a fixed pool of rows made once in Initilize from the top
 * and default prefabs. SetBoardData fills one board's rows from a top list and an extra list,
 * marks the current player's rows and hides the rest. Tab clicks switch the open tab off and the
 * clicked one on, tracked by lastOpenTab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using Newtonsoft.Json;

/// <summary>
/// Plain holders for one board's top list and surrounding player list, and a pack holding one per
/// board.
/// </summary>
public class LeaderboardData
{
    public PlayerObj[] topusers;
    public PlayerObj[] userposition;
}
public class LeaderboardPack
{
    public LeaderboardData mleaderboard;
    public LeaderboardData wleaderboard;
    public LeaderboardData leaderboard;
}
/// <summary>
/// Three tabbed boards; the weekly one is the default, opened on Initilize and on ResetTabs.
/// </summary>
public class LeaderBoard : MonoBehaviour
{
    [SerializeField]
    private Board[] board;
    [SerializeField]
    private Sprite tabOnSprit;
    [SerializeField]
    private Color textOnColor;
    [SerializeField]
    private Sprite tabOffSprit;
    [SerializeField]
    private Color textOffColor;
    [SerializeField]
    private Sprite playerAvatar;
    [SerializeField]
    private Color playerTextColor;
    [SerializeField]
    private Sprite defualtAvatar;
    [SerializeField]
    private Color defualtTextColor;

    private bool IsLoading = false;
    /// <summary>
    /// Index of the open tab; click handlers read it when the click fires, not at setup.
    /// </summary>
    private int lastOpenTab;
    public int topBoardCount = 10;
    public int remainBoardCount = 11;
    public int animationSpeed = 3;
    private int topFontSize;
    private int defualtFontSize;

    public bool Activation
    {
        get { return gameObject.activeSelf; }

        set { gameObject.SetActive(value); }
    }

    public CanvasGroup Group { get; private set; }

    public void Initilize(GameObject topBoardPrefab, GameObject defualtBoardPrefab)
    {
        Group = GetComponent<CanvasGroup>();

        for (int i = 0; i < board.Length; i++)
        {
            PlayerBoard[] rows = new PlayerBoard[topBoardCount + remainBoardCount];
            // Rows go under the tab content's child named Player List; with defaults 10 + 11, each
            // board gets 21 rows.
            Transform boardParent = board[i].tabContent.transform.FindChild("Player List");
            for (int j = 0; j < topBoardCount; j++)
            {
                rows[j] = Instantiate(topBoardPrefab).GetComponent<PlayerBoard>();
                rows[j].Initilize(boardParent);
            }

            for (int j = topBoardCount; j < topBoardCount + remainBoardCount; j++)
            {
                rows[j] = Instantiate(defualtBoardPrefab).GetComponent<PlayerBoard>();
                rows[j].Initilize(boardParent);
            }
            int tabIndex = i;
            // tabIndex is a per-iteration copy, while lastOpenTab is read at click time, so the
            // handler closes whichever tab is open then.
            board[i].Initilize(rows, () => OnClickTab(tabIndex, lastOpenTab));
            board[i].SetActivation(false, tabOffSprit, textOffColor);
        }
        topFontSize = board[0].GetBorad[0].GetFontSize;
        // Row 15 is a default row only while topBoardCount is at most 15 and each board has more
        // than 15 rows.
        defualtFontSize = board[0].GetBorad[15].GetFontSize;
        board[(int)BoardType.Weakly].SetActivation(true, tabOnSprit, textOnColor);
        lastOpenTab = (int)BoardType.Weakly;
    }

    public void SetBoardData(PlayerObj[] topPlayers, PlayerObj[] additionalPlayer, BoardType type)
    {
        // Extra players follow the top ones: 10 top and 3 extra fill rows 0 to 12 and hide 13 to
        // 20; both lists together must fit the row count.
        PlayerBoard[] boards = board[(int)type].GetBorad;
        string playerName = GameManager.GetPlayerName();

        for (int j = 0; j < topPlayers.Length; j++)
        {
            boards[j].Activation = true;
            boards[j].SetData(topPlayers[j].rank, topPlayers[j].name, topPlayers[j].score, topFontSize, defualtAvatar, defualtTextColor);
            // Every row whose name equals the player's gets the player avatar and colour and a
            // font 10 larger.
            if (topPlayers[j].name == playerName)
            {
                boards[j].SetAvatar(playerAvatar, topFontSize + 10, playerTextColor);
            }
        }
        for (int j = 0; j < additionalPlayer.Length; j++)
        {
            boards[j + topPlayers.Length].Activation = true;
            boards[j + topPlayers.Length].SetData(additionalPlayer[j].rank, additionalPlayer[j].name, additionalPlayer[j].score,
                defualtFontSize, defualtAvatar, defualtTextColor);
            if (additionalPlayer[j].name == playerName)
            {
                boards[j + topPlayers.Length].SetAvatar(playerAvatar, defualtFontSize + 10, playerTextColor);
            }
        }
        for (int j = topPlayers.Length + additionalPlayer.Length; j < boards.Length; j++)
        {
            boards[j].Activation = false;
        }
    }

    public void EnableLeaderBoard()
    {
        Activation = true;
    }

    public void DisableLeaderBoard()
    {
        StopAllCoroutines();
        Activation = false;
    }

    private void OnClickTab(int clickedTab, int openTab)
    {
        SoundManager.Ins.PlayClick();
        lastOpenTab = clickedTab;
        // Off runs before on, so clicking the open tab leaves it open.
        board[openTab].SetActivation(false, tabOffSprit, textOffColor);
        board[clickedTab].SetActivation(true, tabOnSprit, textOnColor);
    }

    public void ResetTabs()
    {
        // Same order as a click, so resetting while Weekly is open leaves it open.
        board[lastOpenTab].SetActivation(false, tabOffSprit, textOffColor);
        board[(int)BoardType.Weakly].SetActivation(true, tabOnSprit, textOnColor);
        lastOpenTab = (int)BoardType.Weakly;
    }
}
