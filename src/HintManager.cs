/*
 * Runs the hint panel: a drop list of clues, each of which opens a shared menu of three hint
 * levels that reveal more of the chosen answer. Initilize connects DropControl's open and close
 * callbacks and the hint buttons, and must run before SetData or Activation, since both use the
 * DropControl it fetches. Opening a clue scrolls the list, moves the menu under that clue and
 * animates its spacing open. Choosing a level builds a masked answer string and passes it to
 * Gameplay, charging coins only for levels above the question's stored hintStatus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HintManager : MonoBehaviour {

    /// <summary>
    /// Each hintCost entry is kept with this value subtracted after Initilize, and GetHintCost adds
    /// it back, so read prices only through that method.
    /// </summary>
    private const int costOffset = 8654; 
    public VerticalLayoutGroup hintOptionMenu;
    public int[] hintCost = new int[3];
    public CanvasGroup Group { get; private set; }
    private Gameplay game;
    /// <summary>
    /// Per-question count of bought hint levels; it is the caller's own array from SetData, so
    /// purchases written here reach the caller.
    /// </summary>
    private short[] hintStatus;
    private DropControl dropControl;
    private HintOptionButton[] hintButton;
    private int selectedQuestion;
    public int hintOptionSpeed = 10;
    /// <summary>
    /// Menu spacing when fully open; hintAnimate aims for this times 1 to open and times 0 to
    /// close.
    /// </summary>
    public int hintOptionSpace = 180;
    private int openValue;

    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set
        {
            // Any change of activation also collapses and hides the menu, resets the drop list and
            // scrolls to the top, where the normalized position is 1.
            gameObject.SetActive(value);
            hintOptionMenu.spacing = 0;
            hintOptionMenu.gameObject.SetActive(false);
            dropControl.Reset();
            GetComponentInChildren<ScrollRect>(true).verticalNormalizedPosition = 1;
        }
    }

    public void Initilize(Gameplay game)
    {

        this.game = game;
        Group = GetComponent<CanvasGroup>();
        Group.alpha = 0;
        dropControl = GetComponentInChildren<DropControl>();
        dropControl.Initialize();
        dropControl.OnOpen = OnDropButtonClick;
        dropControl.OnClose = OnDropButtonClose;
        InitialHintOption();
        // Gathered after InitialHintOption so the loop below can index them; there must be at
        // least as many buttons as hintCost entries.
        hintButton = hintOptionMenu.GetComponentsInChildren<HintOptionButton>();
        for (int i = 0; i < hintCost.Length; i++)
        {
            // The label shows the raw inspector price before the next line shifts it; swapping the
            // two lines would display the shifted number.
            hintButton[i].MoneyText = game.IntToText(hintCost[i]);
            hintCost[i] -= costOffset ;
        }
        hintOptionMenu.gameObject.SetActive(false);

    }

    public void SetData(string[] clue, short[] hintStatus,bool[] solveState)
    {
        string[] solved_clue = new string[clue.Length];
        this.hintStatus = hintStatus;
        for (int i = 0; i < clue.Length; i++)
        {
            solved_clue[i] = clue[i].faConvert();
        }
        dropControl.SetData(solved_clue,solveState);
    }

    public void OnDropButtonClick(Button clicked,int clickedId)
    {
        hintOptionMenu.gameObject.SetActive(true);
        // Stops any scroll or spacing animation still running so two coroutines never drive the
        // same values.
        StopAllCoroutines();
        // Maps the index onto a 0 to 1 fraction: with 5 buttons, clicked 2 gives 0.25 * 2 = 0.5.
        float end =  ((1.0f / (dropControl.buttonCount-1)) * clickedId);
        StartCoroutine(ScrollScreen(end));
        selectedQuestion = clickedId;
        // Closes levels at or above the bought count; the loop below opens those under it, so 2
        // bought shows levels 1 and 2 open.
        SetOptionbuttonState(hintStatus[clickedId]);
        // One menu serves every clue by moving under the clicked button's parent as its first
        // child.
        hintOptionMenu.transform.SetParent(clicked.transform.parent,false);
        hintOptionMenu.GetComponent<RectTransform>().SetSiblingIndex(0);
        hintOptionMenu.transform.localPosition = Vector3.zero;
        hintOptionMenu.spacing = 0;
        for (int i = 0; i < hintStatus[clickedId]; i++)
        {
            hintButton[i].OpenHint();
        }
        StartCoroutine(hintAnimate(hintOptionMenu, 1, hintOptionSpeed));
    }

    private IEnumerator ScrollScreen(float targetValue)
    {
        ScrollRect scrollView = GetComponentInChildren<ScrollRect>();
        // Flipped because a vertical position of 1 is the top, so index 0 scrolls to the top.
        targetValue = 1 - targetValue;
        while (Mathf.Abs(scrollView.verticalNormalizedPosition - targetValue) > 0.0001f)
        {
            // Moves at most 4 normalized units a second, then snaps once within 0.0001.
            scrollView.verticalNormalizedPosition =Mathf.MoveTowards(scrollView.verticalNormalizedPosition, targetValue, Time.deltaTime * 4);
            yield return null;
        }
        scrollView.verticalNormalizedPosition = targetValue;
    }

    private void SetOptionbuttonState(int hintValue)
    {
        for (int i = hintValue; i < hintButton.Length; i++)
        {
            hintButton[i].CloseHint();
        }
    }

    public void OnDropButtonClose(Button clicked)
    {
        // Also cancels a scroll in progress; closing runs at twice the opening speed.
        StopAllCoroutines();
        StartCoroutine(hintAnimate(hintOptionMenu,0,hintOptionSpeed * 2));
    }

    private IEnumerator hintAnimate(VerticalLayoutGroup group, int openValue,float speed)
    {
       int targetValue = hintOptionSpace * openValue;
        // The truncated spacing is compared, so opening ends as soon as spacing reaches 180 and
        // closing once it falls below 1.
        while (targetValue != (int)group.spacing)
        {
            group.padding = new RectOffset(group.padding.left,group.padding.right,((int)group.spacing + 70),group.padding.bottom);
            // Step is deltaTime * speed * 5: speed 10 moves 50 units a second, opening a 180 gap
            // in about 3.6 seconds.
            group.spacing  = Mathf.MoveTowards(group.spacing,targetValue + 0.25f, Time.deltaTime * speed * 5);
            yield return null;
        }
        // Only a finished closing animation hides the menu.
        if(openValue == 0)
            hintOptionMenu.gameObject.SetActive(false);
    }

    private void InitialHintOption()
    {
        Button[] hintButtons = hintOptionMenu.GetComponentsInChildren<Button>();
        for (int i = 0; i < hintButtons.Length; i++)
        {
            Text text = hintButtons[i].gameObject.GetComponentInChildren<Text>();
            text.text = text.text.faConvert();
            // Copied per iteration so each listener keeps its own 1-based level, not the loop's
            // final value.
            int hintId = i + 1;
            hintButtons[i].onClick.AddListener(() => OnHintSelect(hintId));
        }
    }

    private string HintProcess(int hintId)
    {
        string hintClue = string.Empty;
        // A first character code above 256 selects the Persian-named builders; an unknown hintId
        // yields an empty string.
        if (game.BakedAnswer[selectedQuestion][0] > 256)
        {
            switch (hintId)
            {
                case 1:
                    hintClue = ShowFirstWordPersian();
                    break;
                case 2:
                    hintClue = ShowFirstBlockPersian();
                    break;
                case 3:
                    hintClue = ShowFullWordPesian();
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (hintId)
            {
                case 1:
                    hintClue = ShowFirstWordEN();
                    break;
                case 2:
                    hintClue = ShowFirstBlockEN();
                    break;
                case 3:
                    hintClue = ShowFullWordEN();
                    break;
                default:
                    break;
            }
        }
        return hintClue;
    }

    private string ShowFullWordEN()
    {
        // Puts a space before each letter, so CAT becomes " C A T".
        string fullAnswer = game.BakedAnswer[selectedQuestion];
        char[] result = new char[fullAnswer.Length *2];
        for (int i = fullAnswer.Length - 1; i >= 0; i--)
        {
            result[(i * 2) + 1] = fullAnswer[i];
                result[i * 2] =' ';
        }
        return new string(result);
    }

    private string ShowFirstBlockEN()
    {
        int ansLength = game.BakedAnswer[selectedQuestion].Length;
        char[] result = new char[ansLength  * 2];

        for (int i = 0; i < result.Length - 2; i+= 2)
        {
            result[i] = '-';

            result[i + 1] = ' ';
        }
        // Slots 0 and 2 take the first two letters over the dashes, so the answer needs at least
        // two letters.
        result[0] = game.BakedAnswer[selectedQuestion][0];
        result[2] = game.BakedAnswer[selectedQuestion][1];

        return new string(result);
    }

    private string ShowFirstWordEN()
    {
        int ansLength = game.BakedAnswer[selectedQuestion].Length;
        char[] result = new char[ansLength  * 2];

        for (int i = 0; i < result.Length - 2; i+=2)
        {
            result[i] = '-';
            result[i + 1] = ' ';
        }
        result[0] = game.BakedAnswer[selectedQuestion][0];

        return new string(result);
    }

    private void OnHintSelect(int hintId)
    {
        // Levels up to the bought count are reapplied free: with 2 bought, hintId 1 or 2 passes.
        if (hintId < hintStatus[selectedQuestion] + 1)
        {

            string hintClue = HintProcess(hintId);
            game.ApplyHint(hintClue);
        }
        else
        {
            // hintId is 1-based while hintCost is 0-based, hence the - 1; a remainder of 0 still
            // buys.
            int remain = game.CoinAmount - GetHintCost(hintId - 1);
            if (remain > -1)
            {
                string hintClue = HintProcess(hintId);
                // Stores the level itself, so buying level 3 first also opens levels 1 and 2 for
                // this question.
                hintStatus[selectedQuestion] = (short)hintId;
                game.ApplyHint(hintClue);
                game.BuyHint(hintId, selectedQuestion, GetHintCost(hintId - 1));
            }
            else
            {
                string warning = string.Format(Fa.faConvert("شما سکه کافی برای استفاده از راهنما را ندارید") + Environment.NewLine +
                Fa.faConvert("آیا مایل به خرید سکه هستید؟"));
                // When coins fall short, the two-line text goes to the buy-coin popup and no hint
                // is applied.
                game.ShowBuyCoinPopup(warning);
            }
        }
    }

    private string ShowFirstWordPersian()
    {
        int ansLength = game.BakedAnswer[selectedQuestion].Length;
        char[] result = new char[ansLength * 2];

        for (int i = 0; i < result.Length - 2; i += 2)
        {
            result[i] = '-';
            result[i + 1] = ' ';
        }
        // Fills from the end: the first letter sits in the second-to-last slot.
        result[result.Length - 2] = game.BakedAnswer[selectedQuestion][0];

        return new string(result);
    }

    private string ShowFirstBlockPersian()
    {
        int ansLength = game.BakedAnswer[selectedQuestion].Length;
        char[] result = new char[ansLength * 2];

        for (int i = 0; i < result.Length - 3; i += 2)
        {
            result[i] = '-';
            result[i + 1] = ' ';
        }
        result[result.Length - 2] = game.BakedAnswer[selectedQuestion][0];
        // The second letter goes two slots before the first, so at least two letters are needed.
        result[result.Length - 4] = game.BakedAnswer[selectedQuestion][1];

        return new string(result);
    }

    private string ShowFullWordPesian()
    {
        string fullAnswer = game.BakedAnswer[selectedQuestion];
        char[] result = new char[fullAnswer.Length * 2];
        for (int i = (fullAnswer.Length - 1); i >= 0; i--)
        {
            result[(i * 2) + 1] = fullAnswer[i];
             result[i * 2] = ' ';
        }
        // Reversing the spaced text turns " a b c" into "c b a ".
        Array.Reverse(result);
        return new string(result);
    }

    private int GetHintCost(int index)
    {
        return hintCost[index] + costOffset;
    }

    public void DisableHint(int hintIndex)
    {
        dropControl.DisableDropButton(hintIndex);
    }

    public void Reset()
    {
        dropControl.EnabledAllButtons();
    }
}
