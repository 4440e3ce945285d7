/*
 * The table screen: seven clues, twenty word-piece keys and the answer field. Each pressed key adds
 * its piece to the field, and when the typed pieces spell the answer of an unsolved clue that clue
 * is solved and saved with the keys that spelt it. The seventh answer completes the table and
 * shows the reward. The hint screen is a sibling panel; this screen fades over to it and back, and
 * the hint manager calls back here to show, buy and pay for hints. Fades run on GameManager,
 * because each fade ends by switching its own panel off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Gameplay : MonoBehaviour
{
    /// <summary>
    /// RewardSection ignores the time it is given, so this only fills the argument.
    /// </summary>
    private const float rewardTime = 3;
    /// <summary>
    /// Number of gameplay tracks in SoundManager's gameMusic; a random one plays per table.
    /// </summary>
    private const int gameMusicCount = 3;

    public CanvasGroup group;
    public RewardSection reward;
    public HintManager hintManager;
    [SerializeField]
    private Keyboard keyboard;
    [SerializeField]
    private QuestionSection questionSection;
    [SerializeField]
    private InputAnswer inputAnswer;
    [SerializeField]
    private Text tableNumberText;
    [SerializeField]
    private Button hintButton;
    [SerializeField]
    private Button clearButton;
    [SerializeField]
    private Button replayButton;
    [SerializeField]
    private Color solveColor;

    private Action onDone;
    private int tableId;
    private string[] answer;
    private string[] clue;
    private string[] bakedAnswer;
    /// <summary>
    /// The table's saved question flags (the same array SaveSolvedQuestion writes to), or fresh
    /// ones while a complete table is replayed: its save stays complete, so it counts once.
    /// </summary>
    private bool[] solveState;
    private bool replayOfComplete;

    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public bool IsComplete
    {
        get
        {
            for (int i = 0; i < solveState.Length; i++)
            {
                if (!solveState[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Answers with their spaces dropped, the form typed pieces are compared with.
    /// </summary>
    public string[] BakedAnswer
    {
        get { return bakedAnswer; }
    }

    public int CoinAmount
    {
        get { return MainData.GetCoinCount; }
    }

    /// <summary>
    /// Must run while this object is active. onDone releases input after this screen's fades.
    /// </summary>
    public void Initilize(MainData data, Action onDone)
    {
        this.onDone = onDone;

        keyboard.InitialInput(20, data.prefabs.gameButtonPrefab, OnKeyClick);
        questionSection.InitialClues(7, data.prefabs.QuestionPrefab);
        inputAnswer.Initilize();
        reward.Initialize();

        // The hint panel is a sibling, so it is switched on only for its initialization.
        hintManager.gameObject.SetActive(true);
        hintManager.Initilize(this);
        hintManager.gameObject.SetActive(false);

        hintButton.onClick.AddListener(OpenHint);
        clearButton.onClick.AddListener(OnClearClick);
        replayButton.onClick.AddListener(OnReplayClick);
    }

    /// <summary>
    /// hintStatus, solveState and buttonState are the table's saved arrays.
    /// </summary>
    public void StartGamePlay(GamepalyData.TableAssetData table, string tableNumber, int tableId,
        short[] hintStatus, bool[] solveState, bool[] buttonState)
    {
        reward.Stop();
        reward.Activation = false;

        this.tableId = tableId;
        this.solveState = solveState;
        replayOfComplete = false;

        int length = table.questionData.Length;
        answer = new string[length];
        clue = new string[length];
        bakedAnswer = new string[length];
        for (int i = 0; i < length; i++)
        {
            answer[i] = table.questionData[i].Answer;
            clue[i] = table.questionData[i].Clue;
            bakedAnswer[i] = answer[i].Replace(" ", string.Empty);
        }

        tableNumberText.text = tableNumber;
        keyboard.SetData(table.optionButton, buttonState);
        questionSection.SetData(bakedAnswer, answer, clue, solveState, solveColor);
        hintManager.SetData(clue, hintStatus, solveState);
        inputAnswer.ResetAnswer();

        SoundManager.Ins.PlayGamePlayMusic(UnityEngine.Random.Range(0, gameMusicCount));

        if (IsComplete)
        {
            reward.ShowJustSmile();
        }
    }

    public void StopRewardProcess()
    {
        reward.Stop();
        GameManager.Ins.RefreshHUD();
    }

    #region Answer

    private void OnKeyClick(string piece)
    {
        SoundManager.Ins.PlayKeyboardClick();

        string typed = inputAnswer.AddNewAnswer(piece);
        if (typed == string.Empty)
        {
            // The field is full, so the key is given back.
            keyboard.RemoveLastClick();
            return;
        }

        string word = typed.Replace(" ", string.Empty);
        // Right-to-left keys hold their text reversed and are put in front of the field, so the
        // joined text is the answer reversed.
        if (word[0] > 256)
        {
            char[] letters = word.ToCharArray();
            Array.Reverse(letters);
            word = new string(letters);
        }

        for (int i = 0; i < bakedAnswer.Length; i++)
        {
            if (!solveState[i] && bakedAnswer[i] == word)
            {
                SolveQuestion(i);
                break;
            }
        }
    }

    private void SolveQuestion(int questionId)
    {
        int[] usedButton = keyboard.PopClickedButton(false);
        solveState[questionId] = true;
        GameManager.SaveSolvedQuestion(tableId, questionId, usedButton);

        questionSection.CheckRightQuestion(questionId, answer[questionId], solveColor);

        // A copy of the row's answer text carries the answer in the field for a moment.
        Text answerText = questionSection.GetQuestionAnswerText(questionId);
        Text carrier = Instantiate(answerText, answerText.transform.parent);
        inputAnswer.RemoveRightAnswer(answer[questionId], carrier);
        MainData.Ins.StartCoroutine(MainData.DelayAction(1, () => Destroy(carrier.gameObject)));

        hintManager.DisableHint(questionId);
        SoundManager.Ins.PlayCompleteWord();

        if (IsComplete && replayOfComplete)
        {
            reward.ShowJustSmile();
            StartCoroutine(GameManager.Ins.BackToTableList(6));
        }
        else if (IsComplete)
        {
            int pastCoin = MainData.GetCoinCount;
            int giftCoin = GameManager.Ins.AfterCompeletTable();
            MainData.AddCoin(giftCoin);
            reward.ShowReward(rewardTime, giftCoin, pastCoin, GameManager.Ins.RefreshStar);
        }
    }

    private void OnClearClick()
    {
        // ResetAnswer returns true when nothing was typed.
        if (!inputAnswer.ResetAnswer())
        {
            keyboard.ResetAnswerButton();
            SoundManager.Ins.PlayClearGuessBar();
        }
    }

    /// <summary>
    /// Empties the table's progress but keeps its bought hints. A complete table is replayed
    /// without touching its save.
    /// </summary>
    private void OnReplayClick()
    {
        SoundManager.Ins.PlayClick();
        // A pending return after the reward ends here, as it does on Back.
        StopAllCoroutines();

        var tableSave = GameManager.LoadTableSaveGame(tableId);
        replayOfComplete = replayOfComplete || IsComplete;
        if (replayOfComplete)
        {
            solveState = new bool[solveState.Length];
        }
        else
        {
            tableSave.Reset();
            DataStore.SaveData(GameManager.saveData, "GameData");
            // Reset replaced the question array, so the new one is followed from here.
            solveState = tableSave.questionState;
        }

        StopRewardProcess();
        reward.Activation = false;
        inputAnswer.ResetAnswer();
        keyboard.ResetButtons();
        questionSection.ResetQuestions(bakedAnswer);
        hintManager.Reset();
        hintManager.SetData(clue, tableSave.hintStatus, solveState);
    }

    #endregion

    #region Hint

    /// <summary>
    /// GameManager.OnBack brings the table back from the hint screen.
    /// </summary>
    private void OpenHint()
    {
        var manager = GameManager.Ins;
        manager.IgnorePanelState = true;
        GameManager.currentMenu = Menus.Hint;
        SoundManager.Ins.PlayOpenHint();

        hintManager.Activation = true;
        manager.StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, hintManager.Group));
        manager.StartCoroutine(MainData.FadeOut(GameManager.fadeSpeed, group, onDone));
    }

    /// <summary>
    /// Returns to the table and shows the hint in the empty answer field.
    /// </summary>
    public void ApplyHint(string hint)
    {
        var manager = GameManager.Ins;
        manager.IgnorePanelState = true;
        GameManager.currentMenu = Menus.Gamplay;
        SoundManager.Ins.PlayRecieveHint();

        Activation = true;
        manager.StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, group));
        manager.StartCoroutine(MainData.FadeOut(GameManager.fadeSpeed, hintManager.Group, onDone));

        keyboard.ResetAnswerButton();
        inputAnswer.DrawHint(hint);
    }

    public void BuyHint(int hintId, int questionId, int cost)
    {
        MainData.RemoveCoin(cost);
        GameManager.SaveChooseHint(tableId, questionId, hintId);
        GameManager.Ins.RefreshHUD();
    }

    public void ShowBuyCoinPopup(string message)
    {
        GameManager.Ins.ShowBuyPopup(message, group);
    }

    public string IntToText(int value)
    {
        return Convert.ToString(value);
    }

    #endregion
}
