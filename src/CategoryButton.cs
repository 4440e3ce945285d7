/*
 * Fills one category entry's texts, cost badges, state icon and click handler, and animates that
 * icon with frame-stepped coroutines on stateImage's transform. The coin text and image are shown
 * or hidden as a pair, and so are the star text and image. SetDataByAnimation hides both pairs and
 * then runs an animation that swaps the sprite mid-squash and calls back when it finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CategoryButton : MonoBehaviour
{
    public Text context;
    public Text description;
    public Text coinText;
    public Image coinImage;
    public Text starText;
    public Image starImage;
    public Image stateImage;
    public Button button;

    public string SetDescriptionText
    {
        set { description.text = value; }
    }

    /// <summary>
    /// Hides both cost badges. The click listener is added to any listeners the button already has.
    /// </summary>
    public void SetData(string contextText, string descriptionText, Sprite unlockSprite, UnityAction clickEvent)
    {
        coinText.gameObject.SetActive(false);
        coinImage.gameObject.SetActive(false);
        starText.gameObject.SetActive(false);
        starImage.gameObject.SetActive(false);
        context.text = contextText;
        description.text = descriptionText;
        stateImage.sprite = unlockSprite;
        button.onClick.AddListener(clickEvent);
    }
    /// <summary>
    /// A negative coin value shows the star badge and makes the button non-interactive; zero or
    /// more shows the coin badge and enables it. Example: coin -1 disables clicks and shows the
    /// star text, while coin 30 shows "30". A null sprite keeps the current icon, and a null
    /// clickEvent adds no listener.
    /// </summary>
    public void SetData(string contextText, int coin, string star, string descriptionText, Sprite stateSprite, UnityAction clickEvent)
    {
        coinText.text = Convert.ToString(coin);
        starText.text = star;
        if (coin < 0)
        {
            coinText.gameObject.SetActive(false);
            coinImage.gameObject.SetActive(false);
            starText.gameObject.SetActive(true);
            starImage.gameObject.SetActive(true);
            button.interactable = false;
        }
        else
        {
            coinText.gameObject.SetActive(true);
            coinImage.gameObject.SetActive(true);
            starText.gameObject.SetActive(false);
            starImage.gameObject.SetActive(false);
            button.interactable = true;
        }

        // Wraps the text in a red rich-text color tag.
        context.text = string.Format("<color=red>{0}</color>", contextText);
        description.text = descriptionText;
        if (stateSprite != null)
        {
            stateImage.sprite = stateSprite;
        }
        if (clickEvent != null)
        {
            button.onClick.AddListener(clickEvent);
        }
    }

    public void SetDataByAnimation(string contextText, Sprite stateSprite, UnityAction clickEvent, Action onDone)
    {
        coinText.text = string.Empty;
        starText.text = string.Empty;
        coinText.gameObject.SetActive(false);
        coinImage.gameObject.SetActive(false);
        starText.gameObject.SetActive(false);
        starImage.gameObject.SetActive(false);
        button.interactable = true;
        context.text = contextText;
        StartCoroutine(StateSpriteAnimation(6, stateSprite, onDone));
        // Listeners are replaced rather than added, so only clickEvent fires afterwards.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(clickEvent);
    }

    /// <summary>
    /// Phase one wobbles the icon between -20 and 20 degrees. Time runs from .5 to 5.5, so at speed
    /// 6 it lasts about .83 s, and PingPong is .5 at both ends, which is 0 degrees. Phase two runs
    /// time from .99 to 3: the scale drops to 0 near time 2, where the sprite swaps, and then grows
    /// back to 1.
    /// </summary>
    IEnumerator StateSpriteAnimation(float speed, Sprite newSprite, Action onDone)
    {
        var time = .5f;
        var T = stateImage.transform;
        while (time < 5.5f)
        {
            yield return null;
            time += Time.deltaTime * speed;
            var rotateValue = Mathf.PingPong(time, 1);
            T.rotation = Quaternion.Euler(Vector3.forward * (rotateValue * 40 - 20));
        }
        T.rotation = Quaternion.identity;
        time = .99f;
        while (time < 3)
        {
            yield return null;
            var value = Mathf.PingPong(time, 1);
            if (value < .05f)
            {
                stateImage.sprite = newSprite;
            }
            T.localScale = new Vector3(value, value, 1);
            time += Time.deltaTime * speed;
        }
        T.localScale = Vector3.one;
        // A frame can step past the narrow value < .05 window, so the sprite is set again here.
        stateImage.sprite = newSprite;
        onDone();
    }

    /// <summary>
    /// Runs only the squash-and-swap phase, then pauses 1.5 s before onDone. At speed 4 the squash
    /// takes about half a second.
    /// </summary>
    IEnumerator CheckAnimation(float speed, Sprite newSprite, Action onDone)
    {
        var time = .5f;
        var T = stateImage.transform;
        T.rotation = Quaternion.identity; time = .99f;
        while (time < 3)
        {
            yield return null;
            var value = Mathf.PingPong(time, 1);
            if (value < .05f)
            {
                stateImage.sprite = newSprite;
            }
            T.localScale = new Vector3(value, value, 1);
            time += Time.deltaTime * speed;
        }
        T.localScale = Vector3.one;
        stateImage.sprite = newSprite;
        yield return new WaitForSeconds(1.5f);
        onDone();
    }



    public void ChangeStateSpriteByAnimation(Sprite compelteSprite, Action onDone)
    {
        StartCoroutine(CheckAnimation(4, compelteSprite, onDone));
    }
}
