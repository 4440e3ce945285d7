/*
 * One leaderboard row showing an avatar, a ranked name and a star count; Initilize reparents it,
 * SetData fills every field and SetAvatar restyles it without touching the texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class PlayerBoard : MonoBehaviour
{
    [SerializeField]
    private Image avatar;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text starText;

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
    public void Initilize(Transform parent)
    {
        // Passing false keeps the local position, rotation and scale, so the row takes its
        // placement from the new parent instead of keeping its world placement.
        transform.SetParent(parent, false);
    }

    public void SetData(int rank, string name, int star,int fontSize, Sprite avatarSprit, Color color)
    {
        avatar.sprite = avatarSprit;
        playerName.color = color;
        playerName.fontSize = fontSize;
        // The format puts the converted name first, then a space, a dot and the rank, so for rank
        // 3 the text ends in " .3".
        playerName.text = string.Format("{1} .{0}", rank, Fa.faConvert(name));
        starText.text = Convert.ToString(star);
    }

    public int GetFontSize
    {
        get
        {
            return playerName.fontSize;
        }
    }
    public void SetAvatar(Sprite newSprite,int fontSize,Color color)
    {
        avatar.sprite = newSprite;
        playerName.fontSize = fontSize;
        playerName.color = color;
    }
}
