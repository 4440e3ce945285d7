/*
 * Builds a typed answer from word fragments, updates the displayed input text, and flashes a
 * background color when a hint is shown. Initilize must run before AddNewAnswer, because answerTmp
 * starts null and its Length is read. Fragments whose first character code is above 256 are added
 * in front of the existing text, and all others are added at the end. RemoveRightAnswer,
 * ResetAnswer and DrawHint each clear both the stored answer and the displayed text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class InputAnswer : MonoBehaviour
{
    [SerializeField]
    private Color warningColor;
    [SerializeField]
    private Text inputText;
    [SerializeField]
    private Text placeHolder;
    [SerializeField]
    private Image background;

    private string answerTmp;

    public void Initilize()
    {
        answerTmp = string.Empty;
    }

    /// <summary>
    /// Accepts a fragment only if fragment length + current length + 1 for the space is at most 30.
    /// For example, current 20 plus new 9 gives 30 and is accepted, while new 10 gives 31 and is
    /// rejected, returning empty with nothing changed. Adding to an empty answer still inserts a
    /// space, so the first "cat" becomes " cat". An empty fragment throws at newAsnwer[0].
    /// </summary>
    public string AddNewAnswer(string newAsnwer)
    {
        placeHolder.text = string.Empty;

        int finalSize = newAsnwer.Length + answerTmp.Length + 1;
        if (finalSize < 31)
        {
            if (newAsnwer[0] > 256)
            {
                answerTmp = newAsnwer + " " + answerTmp;
                inputText.text = newAsnwer + " " + inputText.text;
            }
            else
            {
                answerTmp = answerTmp + " " + newAsnwer;
                inputText.text = inputText.text + " " + newAsnwer;
            }

            return answerTmp;
        }

        return String.Empty;
    }

    /// <summary>
    /// Shows the answer in carrierText, passed through Fa.faConvert when its first character code
    /// is above 256, otherwise with the first letter capitalized. It then reparents carrierText
    /// under the input's RectTransform and sets local x to half the width difference: an input 400
    /// wide and a carrier 100 wide give x = 150.
    /// </summary>
    public void RemoveRightAnswer(string answer ,Text carrierText)
    {
        answerTmp = string.Empty;
        inputText.text = string.Empty;

        if (answer[0] > 256)
        {
            carrierText.text = Fa.faConvert(answer);
        }
        else
        {
            carrierText.text = char.ToUpper(answer[0]) + answer.Substring(1);
        }

        RectTransform transform = inputText.GetComponent<RectTransform>();
        Vector3 tmpWidth = Vector3.right * (transform.rect.width - carrierText.GetComponent<RectTransform>().rect.width) / 2;

        carrierText.transform.SetParent(transform, true);
        carrierText.transform.localPosition = tmpWidth;
    }

    /// <summary>
    /// Returns true when nothing was added since the last clear; this is computed before the fields
    /// are emptied.
    /// </summary>
    public bool ResetAnswer()
    {
        background.color = Color.white;

        bool answerNotAdded = String.Empty == answerTmp;
        inputText.text = string.Empty;
        placeHolder.text = string.Empty;
        answerTmp = string.Empty;

        return answerNotAdded;
    }

    #region Animations

    private IEnumerator DelayAction(float interval, Action action)
    {
        yield return new WaitForSeconds(interval);
        action();
    }

    /// <summary>
    /// Doubled because PingPong with length 1 needs 2 units of walkThrow for one white, target,
    /// white cycle. walkThrow advances by speed per second, so 1 cycle at speed 1.5 lasts about 2 /
    /// 1.5 = 1.33 s, and the color is reset to white at the end.
    /// </summary>
    private IEnumerator BackgroundAmimation(int iteratTime, float speed, Color targetColor)
    {
        float walkThrow = 0;
        iteratTime *= 2;

        while (walkThrow < iteratTime)
        {
            walkThrow += Time.deltaTime * speed;
            float value = Mathf.PingPong(walkThrow, 1);

            background.color = Color.Lerp(Color.white, targetColor, value);
            yield return null;
        }
        background.color = Color.white;
    }
    #endregion 

    /// <summary>
    /// Puts the hint in the placeholder, where it stays until the next accepted AddNewAnswer clears
    /// it, then flashes warningColor once at speed 1.5.
    /// </summary>
    public void DrawHint(string finalHint)
    {
        answerTmp = string.Empty;
        inputText.text = string.Empty;
        placeHolder.text = finalHint;
        background.color = Color.white;

        StartCoroutine(BackgroundAmimation(1, 1.5f, warningColor));
    }
}
