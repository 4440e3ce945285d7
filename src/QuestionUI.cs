/*
 * Shows one clue, its answer and a number badge. SolveQuestion drains the badge's fill from 1 to 0
 * while pulsing scales and tinting the clue toward the solve colour. IsSovled reads the fill, so a
 * question counts as solved only once the fill drops under 0.01. ResetQuestion restores the fill
 * to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using System;

public class QuestionUI : MonoBehaviour
{
    [SerializeField]
    private Text clue;

    [SerializeField]
    private Text answer;
    [SerializeField]
    private Image number;
    [SerializeField]
    private Image backNumber;

    public void Initilize(string clue, string answer, int number)
    {
        this.clue.text = clue;
        this.answer.text = answer;
        this.number.color = Color.red;
        // The number is offset by 0x0660 before SetNumber casts it to a character, so 3 becomes
        // the character with code 0x0663.
        SetNumber = number+0x0660;
    }

    public Text Answer
    {
        get
        {
            return answer;
        }
    }

    public string ClueText
    {
        get
        {
            return clue.text;
        }
    }

    public string AnswerHint
    {
        set
        {
            answer.text = value;
        }
    }

    /// <summary>
    /// The value is used as a single character code. number must have a Text on itself or a child,
    /// or the lookup returns null.
    /// </summary>
    public int SetNumber
    {
        set
        {
            
            number.GetComponentInChildren<Text>().text = Convert.ToString((char)value);
        }
    }

    public void SolveQuestion(Color solveColor,int textOverSize)
    {
        StartCoroutine(CheckAnimation(number, backNumber, solveColor, textOverSize));
        // The answer's colour changes immediately, while the clue's colour is eased during the
        // animation.
        answer.color = solveColor;
    }

    public void ResetQuestion()
    {
        number.fillAmount = 1;
        answer.color = Color.black;
        clue.color = Color.black;
    }

    public bool IsSovled
    {
        get
        {
            return (number.fillAmount < 0.01f);
        }
    }

    /// <summary>
    /// Fill drops by 2 per second, so the animation lasts about 0.5 s. PingPong(fill, 0.5) is 0 at
    /// fill 1, 0.25 at 0.75 and 0.5 at 0.5, so the badge peaks at double scale halfway. The clue
    /// peaks at 1 + 0.5*textOverSize.
    /// </summary>
    private IEnumerator CheckAnimation(Image top, Image back, Color solveColor, int textOverSize)
    {
        float fill = 1;
        top.fillAmount = fill;
        while (fill > 0.01)
        {

            fill -= (Time.deltaTime * 2);
            top.fillAmount = fill;

            float time = Mathf.PingPong(fill, 0.5f);

            Vector2 imageSize = new Vector2((time * 2) + 1, (time * 2) + 1);

            top.transform.localScale = imageSize;
            back.transform.localScale = imageSize;
            clue.transform.localScale = Vector3.one + Vector3.one * time * textOverSize;

            // Lerping by deltaTime only moves part of the way each frame, so the final colour is
            // set after the loop.
            clue.color = Color.Lerp(clue.color, solveColor, Time.deltaTime);

            yield return null;
        }

        clue.transform.localScale = Vector3.one;
        clue.color = solveColor;
        top.transform.localScale = Vector2.one;
        back.transform.localScale = Vector2.one;
        top.fillAmount = 0;
    }
}
