/*
 * A yes/no dialog: Initialize wires the no button to hide the dialog, sets default button labels
 * and starts the CanvasGroup fully transparent. SetData fills the text and chooses which buttons
 * show, SetYesData and SetNoData rebind each button, and Show activates the object and fades it
 * in.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopUp : MonoBehaviour
{

    #region Privates
    [SerializeField]
    private Text context;
    [SerializeField]
    private Button yes;
    [SerializeField]
    private Button no;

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


    #endregion
    #region Properties
    public string SetContext
    {
        set
        {
            context.text = value;
        }
    }

    public string SetYesButtonText
    {
        set
        {
            yes.GetComponentInChildren<Text>().text = value;
        }
    }
    public string SetNoButtonText
    {
        set
        {
            no.GetComponentInChildren<Text>().text = value;
        }
    }
    #endregion
    #region Methods
    public float fadeSpeedMulti = .5f;
    private CanvasGroup group;
    public void Initialize()
    {
        no.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });     
        SetYesButtonText = Fa.faConvert("بله");
        SetNoButtonText = Fa.faConvert("خیر");

        group = GetComponent<CanvasGroup>();
        // Alpha starts at 0 so the first Show fades in from transparent.
        group.alpha = 0;
    }
    public void Show(float fadeSpeed)
    {
        Activation = true;
        StartCoroutine(MainData.FadeIn(fadeSpeed ,group));

    }
    public void Hide(float fadeSpeed,Action onFadeOffDone)
    {
        // The callback runs at once, before the dialog is hidden.
        onFadeOffDone();

        Activation = false;
    }

    public void SetYesData(string text, UnityAction onClick)
    {
        // A null text keeps the current label.
        if (text != null)
            SetYesButtonText = text;
        yes.onClick.RemoveAllListeners();
        
        // Appended after the caller's handler, so a yes click always runs the handler and then
        // hides the dialog.
        onClick += () => Activation = false;
        yes.onClick.AddListener(onClick);
    }
    public void SetNoData(string text, UnityAction onClick)
    {
        if (text != null)
            SetNoButtonText = text;
        // Clearing also removes the hide listener added in Initialize, so after this the no button
        // closes the dialog only if onClick does so itself.
        no.onClick.RemoveAllListeners();
        
        no.onClick.AddListener(onClick);
    }
    public void SetData(string mainText, bool yesButtonState, bool noButtonState)
    {
        SetContext = mainText;


        yes.gameObject.SetActive(yesButtonState);
        no.gameObject.SetActive(noButtonState);
    }
    #endregion

}
