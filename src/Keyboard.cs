/*
 * Builds a grid of letter keys and reports each pressed key's text to a callback. Pressed keys are
 * recorded in press order in a shared index list, which the other public methods undo, pop,
 * re-enable or clear. InitialInput must run first because it creates the key array, the text array
 * and that list. SetData then loads letters for a round, and FadButton coroutines shrink keys to
 * zero or grow them back before switching them off or on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Keyboard : MonoBehaviour
{
    public float fadeSpeed = 2;
    /// <summary>
    /// One entry per key; its index matches the same slot in plate and the index stored in
    /// cachButton.
    /// </summary>
    private Button[] inputButton;
    /// <summary>
    /// The text each key sends to the callback, which can differ from what the key displays.
    /// </summary>
    private string[] plate;
    private System.Action<string> AfterInputEnter;

    /// <summary>
    /// Indices of pressed keys, oldest first, used as an undo stack until popped or cleared.
    /// </summary>
    private List<int> cachButton;
    public void InitialInput(int length, GameObject buttonPrefab, System.Action<string> OnInputEnter)
    {
        var layout = this.GetComponent<GridLayoutGroup>();

        // Chache Button In Mermory and set Listener (To get Enter Character Event)
        this.inputButton = new Button[length];
        this.plate = new string[length];

        for (int i = 0; i < length; i++)
        {
            this.inputButton[i] = Instantiate(buttonPrefab).GetComponent<Button>();
            this.inputButton[i].transform.SetParent(layout.transform, false);
            // The for loop shares one variable i across all iterations, so without this copy every
            // listener would read the final value, length.
            int index = i;
            UnityEngine.Events.UnityAction listener =
                delegate
                {
                    this.OnClickButton(index);
                };
            this.inputButton[i].onClick.AddListener(listener);
        }
        layout.CalculateLayoutInputVertical();
        this.cachButton = new List<int>(10);
        this.AfterInputEnter = OnInputEnter;
    }

    // Change Data On Keyboard 
    // Replace Required Keys and Recalculate Key Layout
    public void SetData(string[] inputText, bool[] buttonAnswerState)
    {
        // inputText and buttonAnswerState must each have at least one entry per key, and every
        // inputText entry must be non-empty, since its first char is read.
        var grid = this.GetComponent<GridLayoutGroup>();
        this.cachButton.Clear();
        // Starts null and gains one call for each key that is already used, so it stays null when
        // none are.
        System.Action DeActiveButtonsAtEndAnimation = null;
        for (int i = 0; i < this.inputButton.Length; i++)
        {
            string inputCharecter = inputText[i];
            this.inputButton[i].gameObject.SetActive(true);

            //:: Reverse Persian / Arabics Word
            if (inputCharecter[0] > 256)
            {
                //:: Reverse String
                inputCharecter = Revers(inputText[i]);

                //:: Save Text Of Button (For Input Value)
                this.plate[i] = inputCharecter;

                //:: Set New Text In Button (For User See) and Replace 'AAlef With Alef'
                this.inputButton[i].GetComponentInChildren<Text>().text = inputCharecter.Replace('آ', 'ا');
            }
            else
            {
                //:: Save Text Of Button (For Input Value)
                this.plate[i] = inputCharecter;
                // Characters at or below code 256 are stored and shown unchanged, e.g. "b" stays
                // "b".
                this.inputButton[i].GetComponentInChildren<Text>().text = inputCharecter;
            }


            // Hide Pressed Buttons
            if (buttonAnswerState[i])
            {
                var thisButton = this.inputButton[i].gameObject;
                this.inputButton[i].interactable = false;

                // Set Button Scale to Zero And Schedule DeActive Button at Next Frame
                this.inputButton[i].transform.localScale = Vector3.zero;
                // Each hidden key adds its own deactivation to the chain, so one invoke switches
                // all of them off.
                DeActiveButtonsAtEndAnimation += () => thisButton.SetActive(false);
            }
            else
            {
                this.inputButton[i].interactable = true;
                this.inputButton[i].transform.localScale = Vector3.one;
            }
        }
        // After Set data Keyboard Disable LayoutGroup 
        // In NextFrame And DeActiveButtons
        StartCoroutine(NextFrame(() =>
        {
            // Disabling the grid keeps the positions it computed while every key was active, so
            // deactivating the hidden keys afterwards does not shift the remaining keys.
            grid.enabled = false;
            DeActiveButtonsAtEndAnimation?.Invoke();
        }));
    }

    // Reset Interctible State of Buttons
    public void ResetAnswerButton()
    {
        // Only the recorded presses are re-enabled; keys hidden by SetData or popped earlier keep
        // their state.
        for (int i = 0; i < this.cachButton.Count; i++)
        {
            int ButtonIndex = this.cachButton[i];
            this.inputButton[ButtonIndex].interactable = true;
        }

        //:: Empty Poped Button Index
        this.cachButton.Clear();
    }
    public void ResetButtons()
    {
        this.cachButton.Clear();
        for (int i = 0; i < this.inputButton.Length; i++)
        {
            // A key that is not interactable has been pressed, popped or hidden, so each one is
            // switched on and grown back to full size.
            if (this.inputButton[i].interactable == false)
            {
                this.inputButton[i].gameObject.SetActive(value: true);
                StartCoroutine(FadButton(i, fadeState: true));
            }
        }
    }

    // Pop Clicked Buttons And Return Poped Buttons
    // Sets State Of Buttons On Cliced State (True or False )
    public int[] PopClickedButton(bool popedButtonState)
    {
        // The returned indices are in press order, and each key's interactable flag is set before
        // its fade has finished.
        int[] poped = this.cachButton.ToArray();
        for (int i = 0; i < poped.Length; i++)
        {
            var btnIdx = poped[i];
            StartCoroutine(FadButton(btnIdx, popedButtonState));
            this.inputButton[btnIdx].interactable = popedButtonState;
        }
        this.cachButton.Clear();
        return poped;
    }

    // Scale Down Or Up Button
    private IEnumerator FadButton(int x, bool fadeState)
    {
        // fadeState true gives a target scale of one and false gives zero.
        float fadeValue = System.Convert.ToInt32(fadeState);
        Transform T = inputButton[x].transform;
        Vector3 targetValue = Vector3.one * 1 * fadeValue;
        // Only x and y are compared, and the loop ends within 0.1 squared distance, e.g. shrinking
        // from one stops near 0.22 because 2 × 0.22² ≈ 0.1, and the scale then snaps to the
        // target.
        while (((Vector2)(targetValue - T.localScale)).sqrMagnitude > 0.1f)
        {
            T.localScale =
                Vector3.MoveTowards(T.localScale, targetValue, Time.deltaTime * this.fadeSpeed);
            yield return null;
        }
        inputButton[x].gameObject.SetActive(fadeState);
        inputButton[x].interactable = fadeState;
        T.localScale = targetValue;
    }

    // When User Press Button
    // Disable Press Button. 
    // And Save Button Index
    // Expose Text To Parent Game logic
    private void OnClickButton(int index)
    {
        // Disabling the key stops it from being pressed twice before it is undone or popped.
        inputButton[index].interactable = false;
        this.cachButton.Add(index);
        // plate keeps the reversed text with the original letter, even where the label shows the
        // replaced one.
        var textValue = plate[index];

        // Expose Input
        this.AfterInputEnter(textValue);
    }

    // Reverse Arabics / Persian Word (To Left To Right)
    private string Revers(string str)
    {
        // Reverses UTF-16 code units, so "ab" becomes "ba".
        char[] charArray = str.ToCharArray();
        System.Array.Reverse(charArray);
        return new string(charArray);
    }

    // Run Action On Next Frame
    IEnumerator NextFrame(System.Action action)
    {
        yield return null;
        action();
    }

    // Undo Pressed Button
    public void RemoveLastClick()
    {
        // Needs at least one recorded press; on an empty list the index is -1 and the call throws.
        int buttonIndex = this.cachButton[this.cachButton.Count - 1];
        this.cachButton.RemoveAt(this.cachButton.Count - 1);
        this.inputButton[buttonIndex].interactable = true;
    }
}
