/*
 * Shows slides on a background image in three modes: a single slide with a finish button; several
 * slides browsed with next, helper-next and back buttons, where finish appears on the last slide;
 * and a one-way sequence that advances only with next and ends itself after the last slide. Each
 * setup appends OnDone to the caller's callback. OnDone removes every button listener and hides
 * the menu, so listeners added by the next setup do not pile onto old ones.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SlideMenu : MonoBehaviour
{
    [SerializeField]
	private Image background;
    [SerializeField]
	private Button nextButton;
	[SerializeField]
	private Button nextAssistor;
    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button finalButton;

    /// <summary>
    /// showSprite and slideCounter are shared by OnNext, OnBack and OnNextOneWay; slideCounter is
    /// the index of the slide on screen.
    /// </summary>
    private Sprite[] showSprite;
    private int slideCounter;
    private UnityAction OnDoneTutorial;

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

    public void SetSingleSlider(Sprite sprite,UnityAction onDone)
    {
        Activation = true;
        background.sprite = sprite;

        nextButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
		nextAssistor.gameObject.SetActive(false);
        finalButton.gameObject.SetActive(true);

		// The finish button runs the caller's handler first, then OnDone, which clears the
		// listeners and hides the menu.
		onDone += OnDone;
        finalButton.onClick.AddListener(onDone);
    }

    public void SetMultiSlider(Sprite[] sprite, UnityAction onDone)
    {
        Activation = true;
        showSprite = sprite;
        slideCounter = 0;
        background.sprite = showSprite[slideCounter];
        // With one slide only the finish button shows; with more, next and the helper button show,
        // and finish waits until OnNext reaches the last index.
        nextButton.gameObject.SetActive(showSprite.Length > 1);
        nextButton.onClick.AddListener(OnNext);

		nextAssistor.gameObject.SetActive(showSprite.Length > 1);
        nextAssistor.onClick.AddListener(OnNext);

		backButton.gameObject.SetActive(false);
        backButton.onClick.AddListener(OnBack);

		finalButton.gameObject.SetActive(showSprite.Length == 1);


		onDone += OnDone;
        finalButton.onClick.AddListener(onDone);
    }

    public void SetOnWaySlider(Sprite[] sprite,UnityAction onDone)
    {
        slideCounter = 0;

        Activation = true;
        showSprite = sprite;
        background.sprite = showSprite[slideCounter];
        nextButton.gameObject.SetActive(true);

		// Kept in a field so OnNextOneWay can end the sequence after the last slide.
		OnDoneTutorial = onDone;
		OnDoneTutorial += OnDone;

        // With one slide, next ends the sequence at once; otherwise OnNextOneWay advances, and the
        // click after the last slide ends it.
        if(sprite.Length > 1)
            nextButton.onClick.AddListener(OnNextOneWay);
        else
            nextButton.onClick.AddListener(OnDoneTutorial);

		backButton.gameObject.SetActive(false);
		finalButton.gameObject.SetActive(false);
		nextAssistor.gameObject.SetActive(false);
    }

    public void OnDone()
    {
        nextButton.onClick.RemoveAllListeners();
        nextAssistor.onClick.RemoveAllListeners();
        backButton.onClick.RemoveAllListeners();
        finalButton.onClick.RemoveAllListeners();
        Activation = false;
    }

    public void OnNext()
    {
        slideCounter++;
        background.sprite = showSprite[slideCounter];
        backButton.gameObject.SetActive(true);
        // With 3 slides the counter goes 0, 1, 2, and at 2 both next buttons hide and finish
        // shows.
        if (slideCounter == showSprite.Length-1)
        {
            nextButton.gameObject.SetActive(false);
			nextAssistor.gameObject.SetActive(false);
			finalButton.gameObject.SetActive(true);
        }
    }

    public void OnBack()
    {
        slideCounter--;
        background.sprite = showSprite[slideCounter];
        finalButton.gameObject.SetActive(false);
        nextButton.gameObject.SetActive(true);
        nextAssistor.gameObject.SetActive(true);
        // At the first slide there is nothing to go back to, so back is hidden.
        if (slideCounter == 0)
        {
            backButton.gameObject.SetActive(false);
        }
    }

    public void OnNextOneWay()
    {
        slideCounter++;
        // With 3 slides the third click moves slideCounter to 3, which is past the end, so the
        // done callback runs instead of a slide being shown.
        if (slideCounter < showSprite.Length)
        {
            background.sprite = showSprite[slideCounter];
        }
        else
        {
            OnDoneTutorial();
        }
    }
}
