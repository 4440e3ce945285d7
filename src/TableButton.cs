/*
 * A list button with a text and a state marker: state 0 hides both markers, 1 shows the edit
 * marker, 2 shows the complete marker, and any other value leaves the markers as they were.
 * Initialize caches the Button, which SetData and RemoveEvents need.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TableButton : MonoBehaviour
{
    public Text context;
    public GameObject editState;
    public GameObject compeleteState;
    private Button button;

    public void Initialize()
    {
        button = GetComponent<Button>();
    }
    public void RemoveEvents()
    {
        button.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Adds clickEvent without removing earlier listeners, so RemoveEvents must run before the
    /// button is reused if each click should call only one handler.
    /// </summary>
    public void SetData(string contextText, int state, UnityAction clickEvent)
    {
        button.gameObject.SetActive(true);
        context.text = contextText;

        switch (state)
        {
            case 0:
                editState.SetActive(false);
                compeleteState.SetActive(false);
                break;

            case 1:
                editState.SetActive(true);
                compeleteState.SetActive(false);
                break;
            case 2:

                editState.SetActive(false);
                compeleteState.SetActive(true);
                break;
        }
        button.onClick.AddListener(clickEvent);
    }

    /// <summary>
    /// Same state mapping as SetData, without touching the text or the listeners.
    /// </summary>
    public int SetState
    {
        set
        {
            switch (value)
            {
                case 0:
                    editState.SetActive(false);
                    compeleteState.SetActive(false);
                    break;

                case 1:
                    editState.SetActive(true);
                    compeleteState.SetActive(false);
                    break;
                case 2:

                    editState.SetActive(false);
                    compeleteState.SetActive(true);
                    break;
            }
        }
    }
}
