/*
 * One entry in the news board's pooled list, showing a title, description text, an optional action
 * button and an optional billboard image downloaded from a URL. Callers first set the button
 * through one of the button setters, and optionally the image through SetBillboardType, then call
 * SetData, which wires the click handler and decides whether the button stays visible. Image
 * loading runs two coroutines, a spinning loader and the download, and SetBillboardTexture ends
 * both with StopAllCoroutines once the sprite is assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewPanel : MonoBehaviour
{
    [SerializeField]
    Text title;
    [SerializeField]
    Text content;
    [SerializeField]
    Button clickHandler;
    [SerializeField]
    Image firstbutton;
    [SerializeField]
    Image imageBillboard;
    [SerializeField]
    Transform loadImage;

    /// <summary>
    /// Passing false to SetParent keeps the prefab's anchored layout under the new parent. The
    /// panel starts hidden until a setter activates it.
    /// </summary>
    public void Initilize(Transform parent)
    {
        NewRectTransform = GetComponent<RectTransform>();
        NewRectTransform.SetParent(parent, false);
        Activation = false;
    }

    /// <summary>
    /// Shows the panel and the button with the given sprite and label, and hides the billboard
    /// until SetBillboardType turns it on.
    /// </summary>
    public void SetInactiveButtonDataType(string buttonText, Sprite buttonSprite)
    {
        Activation = true;

        imageBillboard.gameObject.SetActive(false);

        firstbutton.gameObject.SetActive(true);
        firstbutton.sprite = buttonSprite;
        // The label is expected on the button's first child, as in SetButtonText.
        firstbutton.transform.GetChild(0).GetComponent<Text>().text = buttonText;
    }
    public void SetActiveButtonDataType(string buttonText, Sprite buttonSprite)
    {
        Activation = true;

        imageBillboard.gameObject.SetActive(false);


        firstbutton.gameObject.SetActive(true);

        firstbutton.sprite = buttonSprite;
        firstbutton.transform.GetChild(0).GetComponent<Text>().text = buttonText;
    }
    /// <summary>
    /// Shows the panel and starts the spinner and the download together.
    /// </summary>
    public void SetBillboardType(string imageUrl, float animSpeed)
    {
        Activation = true;
        LoadImage(imageUrl, animSpeed);
    }
    /// <summary>
    /// A null action only makes the button non-interactable and leaves old listeners attached. A
    /// non-null action replaces all listeners.
    /// </summary>
    public void SetEvent(UnityEngine.Events.UnityAction onClick)
    {
        if (onClick == null)
            clickHandler.interactable = false;
        else
        {

            clickHandler.onClick.RemoveAllListeners();
            clickHandler.onClick.AddListener(onClick);
            clickHandler.interactable = true;
        }



    }

    public void SetData(string title, string description, bool haveBillboard, bool haveButton, UnityEngine.Events.UnityAction onClick)
    {
        this.title.text = Fa.faConvert(title);



        // Runs after the button setters, so haveButton decides the final visibility even when a
        // setter has just activated the button.
        firstbutton.gameObject.SetActive(haveButton);

        // With a billboard the description is followed by five line breaks instead of one.
        if (!haveBillboard)
            content.text = string.Format("{0}{1}", Fa.faConvert(description), Environment.NewLine);
        else
            content.text = string.Format("{0}{1}{2}{3}{4}{5}", Fa.faConvert(description), Environment.NewLine, Environment.NewLine, Environment.NewLine, Environment.NewLine, Environment.NewLine);

        if (onClick == null)
            clickHandler.interactable = false;
        else
        {

            clickHandler.onClick.RemoveAllListeners();
            clickHandler.onClick.AddListener(onClick);
            clickHandler.interactable = true;
        }


    }
    /// <summary>
    /// Removes all listeners along with swapping the sprite, so a later SetData with a null action
    /// cannot bring the old handler back.
    /// </summary>
    public void DiactiveButton(Sprite buttonDisable)
    {
        firstbutton.sprite = buttonDisable;
        clickHandler.onClick.RemoveAllListeners();
        clickHandler.interactable = false;
    }
    /// <summary>
    /// Write-only; it toggles the whole panel's GameObject.
    /// </summary>
    public bool Activation
    {
        set
        {
            gameObject.SetActive(value);

        }
    }
    public RectTransform NewRectTransform { get; private set; }

    /// <summary>
    /// Anchored position and rect height of the panel's RectTransform.
    /// </summary>
    public Vector2 Position
    {
        get { return NewRectTransform.anchoredPosition; }
        set { NewRectTransform.anchoredPosition = value; }
    }
    public float GetHeight
    {
        get { return NewRectTransform.rect.height; }
    }
    public string SetButtonText
    {
        set
        {
            firstbutton.transform.GetChild(0).GetComponent<Text>().text = value;
        }
    }

    void LoadImage(string imageURL, float animSpeed)
    {
        StartCoroutine(LoadingAnimation(animSpeed));
        StartCoroutine(LoadSprite(imageURL));
    }

    /// <summary>
    /// Rotate uses degrees, so the spin depends on frame rate: 4.5 per frame at 60 frames per
    /// second is 270 degrees each second. The loop ends only through StopAllCoroutines.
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

    IEnumerator LoadSprite(string url)
    {
        imageBillboard.gameObject.SetActive(true);
        // Yielding the WWW object resumes the coroutine once the download finishes. The texture is
        // read before Dispose.
        WWW downloader = new WWW(url);
        yield return downloader;
        var texture = downloader.texture;
        downloader.Dispose();

        // A 900x250 rect from the texture origin, cut down to a smaller texture (a failed download
        // gives the engine's small error texture).
        const int mX = 900;
        const int mY = 250;
        // For example, a 1200x400 texture gives a 900x250 rect, and a 600x200 texture keeps its
        // full size. The sprite pivot is centred.
        var rect = new Rect(0, 0, Mathf.Min(mX, texture.width), Mathf.Min(mY, texture.height));
        var T = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));

        SetBillboardTexture(imageBillboard, T);
    }

    void SetBillboardTexture(Image billboard, Sprite T)
    {
        billboard.sprite = T;
        billboard.gameObject.SetActive(true);
        loadImage.gameObject.SetActive(false);

        // Stops the spinner loop as well as this panel's other coroutines.
        StopAllCoroutines();

    }
}
