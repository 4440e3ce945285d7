/*
 * Builds buttonCount DropButton instances from a prefab and runs them as an accordion with at most
 * one entry open. A click collapses the open entry at double speed and raises OnClose, then
 * expands the clicked entry and raises OnOpen with its index, unless that entry was the one
 * already open. counter tracks visible entries and sets the container's bottom offset through
 * GetBottomScroll. Initialize must run first; SetData, DisableDropButton and EnabledAllButtons
 * each update counter and the rect together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DropControl : MonoBehaviour
{
    public float animSpeed;
    public GameObject buttonPrefab;
    public int buttonCount;
    public Transform buttonContainer;

    /// <summary>
    /// The currently expanded entry, or null when every entry is collapsed.
    /// </summary>
    private DropButton openButton;
    private DropButton[] dropButton;

    public Action<Button,int> OnOpen;  
    public Action<Button> OnClose;  

    public Button this[int index]
    {
        get
        {
            return dropButton[index].GetButton;
        }
    }

    public int bottomSpace = 300;
    RectTransform dropRect;



    public void Initialize()
    {
        dropButton = new DropButton[buttonCount];
        dropRect = GetComponent<RectTransform>();

        for (int i = 0; i < buttonCount; i++)
        {
            dropButton[i] = Instantiate(buttonPrefab).GetComponent<DropButton>();
            dropButton[i].transform.SetParent(buttonContainer, false);
            dropButton[i].Initilize();

            openButton = null;
            // Copies are captured per iteration so each listener keeps its own entry and index,
            // not the loop variable's final value.
            DropButton tmp = dropButton[i];
            int buttonIndex = i;
            dropButton[i].GetButton.onClick.AddListener(() => OnButtonClick(tmp,buttonIndex));
        }
    }
    int counter;
    public void SetData(string[] buttonText,bool[] solveState)
    {
        // Only the first min(buttonCount, buttonText.Length) entries are updated, and solveState
        // must be at least that long. Any later entries keep their previous data and visibility.
        int minValue = Mathf.Min(buttonCount, buttonText.Length);

        counter = 0;
        for (int i = 0; i < minValue; i++)
        {
            // An entry is visible only when its solve state is false, and counter counts exactly
            // those entries.
            dropButton[i].ResetData(buttonText[i], !solveState[i]);
            if(!solveState[i])
                counter++;
        }

        dropRect.offsetMax = new Vector2(0, 0);
        dropRect.offsetMin = new Vector2(0, GetBottomScroll());
    }

    public void OnButtonClick(DropButton clicked,int buttonId)
    {
        // Halts any running animation so two coroutines never drive the same padding. An
        // interrupted entry keeps its partial padding, and the next animation continues from
        // there.
        StopAllCoroutines();

        if (openButton != null)
        {
            StartCoroutine(ButtonAnimate(openButton, 0, animSpeed * 2));
            if (OnClose != null)
                OnClose(openButton.GetButton);
        }
        // Clicking the open entry only collapses it and leaves openButton null.
        if (clicked != openButton)
        {
            StartCoroutine(ButtonAnimate(clicked, 1, animSpeed));
            openButton = clicked;
            if (OnOpen != null)
                OnOpen(clicked.GetButton, buttonId);
        }
        else
        {
            openButton = null;
        }
    }

    /// <summary>
    /// Drives bottom padding toward bottomSpace times openValue (300 when opening, 0 when closing)
    /// and rotates the image toward 90 or 0 degrees. The loop ends only when the truncated integer
    /// padding equals the target, and the rotation is then snapped.
    /// </summary>
    IEnumerator ButtonAnimate(DropButton button, int openValue, float speed)
    {
        GridLayoutGroup grid = button.GetGrid;

        float paddBuffer = grid.padding.bottom;

        int targetValue = bottomSpace * openValue;

        Transform image = button.GetImageTransform;
        Quaternion targetRotaion = Quaternion.Euler(0, 0, 90 * openValue);
        while (grid.padding.bottom != targetValue)
        {
            paddBuffer = Mathf.MoveTowards(paddBuffer + 0.5f, targetValue, Time.deltaTime * speed * 10);
            grid.padding = new RectOffset(0, 0, 0, (int)paddBuffer);
            image.rotation = Quaternion.RotateTowards(image.rotation, targetRotaion, Time.deltaTime * speed * 5);
            yield return null;
        }

        image.rotation = targetRotaion;
    }

    /// <summary>
    /// Returns -(counter*200 - 1080) capped at 0. For counter 3: 600-1080 is -480, which flips to
    /// 480 and is capped to 0. For counter 8: 1600-1080 is 520, which flips to -520. The bottom
    /// therefore extends only beyond 5 entries; 6 entries give -120.
    /// </summary>
    int GetBottomScroll()
    {
        int tmp = (counter * 200) - 1080;
        tmp *= -1;
        tmp = Mathf.Min(0, tmp);
        return tmp;
    }

    /// <summary>
    /// Each call decrements counter, so disabling the same index twice counts it twice.
    /// </summary>
    public void DisableDropButton(int index)
    {
        dropButton[index].Activation = false;
        counter--;
        dropRect.offsetMax = new Vector2(0, 0);
        dropRect.offsetMin = new Vector2(0, GetBottomScroll());
    }

    /// <summary>
    /// Collapses every entry without raising OnClose and leaves visibility unchanged.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();
        openButton = null;
        for (int i = 0; i < dropButton.Length; i++)
        {
            dropButton[i].GetGrid.padding = new RectOffset();
            dropButton[i].GetImageTransform.rotation = Quaternion.identity;
        }
    }

    public void EnabledAllButtons()
    {
        // Every entry becomes visible, so counter is the full array length.
        counter = dropButton.Length;
        dropRect.offsetMax = new Vector2(0, 0);
        dropRect.offsetMin = new Vector2(0, GetBottomScroll());
        for (int i = 0; i < dropButton.Length; i++)
        {
            dropButton[i].Activation = true;
        }
    }
}
