using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One leaderboard tab: its button and label, and the content whose child "Player List" holds the
/// rows.
/// </summary>
[Serializable]
public class Board
{
    public GameObject tabContent;
    public Button tabButton;
    public Text tabText;

    private PlayerBoard[] rows;

    public PlayerBoard[] GetBorad
    {
        get
        {
            return rows;
        }
    }

    public void Initilize(PlayerBoard[] rows, UnityAction onTabClick)
    {
        this.rows = rows;
        tabButton.onClick.AddListener(onTabClick);
    }

    /// <summary>
    /// Shows or hides the content and styles the tab as open or closed.
    /// </summary>
    public void SetActivation(bool open, Sprite tabSprite, Color textColor)
    {
        tabContent.SetActive(open);
        tabButton.image.sprite = tabSprite;
        tabText.color = textColor;
    }
}
