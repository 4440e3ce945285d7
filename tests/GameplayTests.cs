/*
 * Drives the table screen through taps and checks the result by reading back the rendered screen
 * text, matching exact lines, keyboard key counts and the coin count. Every test begins with
 * StartPlaying and reaches a table through OpenTable or the table list, and Host.Wait calls let
 * screen changes finish before Screen is read. Expected answers come from the table data, so
 * letters and lengths follow whatever the first table of pack 0 holds. Start is called again
 * partway through some tests, and the state asserted after it must survive the restart.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The table screen: play, complete, hints, replay.
/// </summary>
public class GameplayTests : GameTest
{
    /// <summary>
    /// Builds the placeholder shown for an unsolved answer: two spaces, then the count, then the
    /// Persian word, all passed through Fa. For a five-letter answer the formatted text is two
    /// spaces, then 5, then the word.
    /// </summary>
    private string LetterCount(int count)
    {
        return Fa(string.Format("  {1}{0}", "حرف", count));
    }

    /// <summary>
    /// Counts regex matches, so a pattern with regex metacharacters would need escaping; the clue
    /// and keyboard patterns used here have none.
    /// </summary>
    private static int Count(string screen, string pattern)
    {
        return Regex.Matches(screen, pattern).Count;
    }

    [Fact]
    public void RightAnswerIsSolvedAndKeptWrongAndTooLongAreNotAndClearGivesKeysBack()
    {
        StartPlaying();
        OpenTable(Pack(0), 0);
        // Takes the first table id of pack 0 and reads its answers from the data rather than from
        // literals.
        var answers = Tables[PackTables(0)[0]].questionData.Select(question => question.Answer).ToArray();
        var keys = AnswerKeys(0, 0);
        var screen = Screen;
        // A fresh table shows seven clues and a full keyboard of twenty keys. Later key counts
        // subtract from this twenty.
        Assert.Equal(7, Count(screen, @"/Clue: "));
        Assert.Equal(20, Count(screen, @"button Canvas/Gameplay/Keyboard/Key"));
        Assert.Contains(Line(Question(0) + "/Answer", LetterCount(answers[0].Length)), screen);

        // A wrong word, then one too long for the field: nothing is solved, the refused key stays.
        Answer(new[] { keys[1][0], keys[0][1] });
        // The first tapped key has left the keyboard for the answer field.
        Assert.DoesNotContain("button " + KeyButton(keys[1][0]), Screen);
        // The predicate clicks the other questions' keys until one reports being tapped yet is
        // still a button, which shows a key the field would not take. The first tapped key is left
        // out of this list because it is no longer on the keyboard.
        Assert.Contains(keys.Skip(1).SelectMany(question => question).Where(key => key != keys[1][0]),
            key => Host.Click(KeyButton(key)) == "tapped " + KeyButton(key) && Screen.Contains("button " + KeyButton(key)));
        Assert.DoesNotContain(Question(1) + "/Answer: " + Fa(answers[1]), Screen);
        // Clear must give every key back: the count returns to twenty and no answer text is left
        // in the field.
        Tap("Canvas/Gameplay/Clear");
        screen = Screen;
        Assert.Equal(20, Count(screen, @"button Canvas/Gameplay/Keyboard/Key"));
        Assert.DoesNotContain("Canvas/Gameplay/Answer/Text:", screen);

        Answer(keys[0]);
        Host.Wait(1);
        screen = Screen;
        Assert.Contains(Line(Question(0) + "/Answer", Fa(answers[0])), screen);
        // A solved answer keeps its letters off the keyboard. With a five-letter answer, fifteen
        // keys remain.
        Assert.Equal(20 - keys[0].Length, Count(screen, @"button Canvas/Gameplay/Keyboard/Key"));

        // Leaving the table and opening it again must keep the solved answer.
        Tap("Canvas/Gameplay/Back");
        Host.Wait(1);
        Tap(TableButton(0));
        Host.Wait(1);
        Assert.Contains(Line(Question(0) + "/Answer", Fa(answers[0])), Screen);

        // After a restart on the same save and closing the news board, question 0 stays solved
        // while question 1 still shows only its letter count.
        Start();
        Host.Wait(2.5f);
        Tap("Canvas/NewsBoard/Close");
        OpenTable(Pack(0), 0);
        screen = Screen;
        Assert.Contains(Line(Question(0) + "/Answer", Fa(answers[0])), screen);
        Assert.Contains(Line(Question(1) + "/Answer", LetterCount(answers[1].Length)), screen);
    }

    [Fact]
    public void CompletingTablesGivesCoinsAndStarsAndTheLastOneCompletesThePack()
    {
        StartPlaying();
        OpenTable(Pack(0), 0);
        // Finishing the first table raises coins from the starting 100 to 120 and stars to 1, and
        // marks that table's button complete.
        CompleteTable(0, 0);
        Assert.Equal(120, Coins);
        var screen = Screen;
        Assert.Contains(Line("Canvas/Header/Stars", "1"), screen);
        Assert.Contains(Line(TableButton(0) + "/Complete", "complete"), screen);

        Tap(TableButton(1));
        Host.Wait(1);
        // This is the second and last table of pack 0. After the three-second wait the main menu
        // shows the pack in the solved tab with 2 of 2 tables.
        CompleteTable(0, 1);
        Host.Wait(3);
        screen = Screen;
        Assert.Contains(Line("Canvas/MainMenu/Tabs/Solved/Content/CategoryButton(Clone)/State", "complete"), screen);
        Assert.Contains(Line("Canvas/MainMenu/Tabs/Solved/Content/CategoryButton(Clone)/Progress",
            Fa("حل شده") + " 2/" + Fa("جدول") + " 2"), screen);
        Assert.Contains(Line("Canvas/Header/Stars", "2"), screen);
        // The third tutorial is absent here and only appears after the next pack's table is
        // finished below.
        Assert.DoesNotContain("tutorial3", screen);

        // The English pack, free on a new save, is now the third in the unsolved tab.
        Tap("Canvas/MainMenu/Tabs/TabButton");
        OpenTable(Pack(2), 0);
        CompleteTable(3, 0);
        Host.Wait(3);
        screen = Screen;
        Assert.Contains("tutorial3", screen);
        // The header coin line must match the stored coin count after the reward.
        Assert.Contains(Line("Canvas/Header/Coins", Coins.ToString()), screen);
    }

    [Fact]
    public void HintIsPaidOnceShownInTheFieldAndTooFewCoinsAsksToBuy()
    {
        StartPlaying();
        OpenTable(Pack(0), 0);
        var answer = Tables[PackTables(0)[0]].questionData[0].Answer;
        // The first hint option on question 0 costs 20, taking the 100 coins to 80. The field then
        // shows four dashes followed by the answer's first character.
        ChooseHint(0, 1);
        Assert.Equal(80, Coins);
        Assert.Contains(Line("Canvas/Gameplay/Answer/Hint", "- - - - " + answer[0]), Screen);
        GameManager.Ins._gamePlay.hintManager.Activation = false;

        // Choosing a hint that was already bought leaves coins at 80.
        ChooseHint(0, 1);
        Assert.Equal(80, Coins);

        // Option 3 on question 1 costs 80, which leaves exactly 0 coins for the next step.
        ChooseHint(1, 3);
        Assert.Equal(0, Coins);

        // With no coins left, asking for a hint on the third question raises a yes/no popup, and
        // yes leads to the purchase screen.
        Tap("Canvas/Gameplay/HintButton");
        Host.Wait(1);
        Tap(Hints + "[2]/Clue");
        Host.Wait(1);
        Tap(Hints + "[2]/Options/Hint1");
        Assert.Contains("button " + Popup + "Yes", Screen);
        Tap(Popup + "Yes");
        Host.Wait(1);
        Assert.Contains("button Canvas/Purchase/Back", Screen);
    }

    [Fact]
    public void ReplayEmptiesTheTableButKeepsBoughtHints()
    {
        StartPlaying();
        OpenTable(Pack(0), 0);
        var answers = Tables[PackTables(0)[0]].questionData.Select(question => question.Answer).ToArray();
        // A hint is bought on question 1 (100 down to 80) and question 0 is solved before the
        // first replay.
        ChooseHint(1, 1);
        Answer(AnswerKeys(0, 0)[0]);
        Host.Wait(1);

        // Replay clears the answers: question 0 shows its letter count again and all twenty keys
        // come back.
        Tap("Canvas/Gameplay/Replay");
        Host.Wait(1);
        var screen = Screen;
        Assert.Contains(Line(Question(0) + "/Answer", LetterCount(answers[0].Length)), screen);
        Assert.Equal(20, Count(screen, @"button Canvas/Gameplay/Keyboard/Key"));

        // Choosing the same hint after the replay costs nothing, so coins stay at 80.
        ChooseHint(1, 1);
        Assert.Equal(80, Coins);

        // Replay on the reward screen ends the pending return; a complete table replayed and
        // solved again counts for its pack once, also after a replay left half done and a new start.
        foreach (var keys in AnswerKeys(0, 0))
        {
            Answer(keys);
        }
        Host.Wait(1);
        Tap("Canvas/Gameplay/Replay");
        // After the long wait the gameplay screen is back and the coins read 100, which is the 80
        // plus the table's 20-coin reward.
        Host.Wait(7);
        screen = Screen;
        Assert.Contains("button Canvas/Gameplay/Replay", screen);
        Assert.Contains(Line("Canvas/Header/Coins", "100"), screen);
        // Completing the replayed table again pays nothing more and leaves stars at 1.
        CompleteTable(0, 0);
        Assert.Equal(100, Coins);
        Assert.Contains(Line("Canvas/Header/Stars", "1"), Screen);
        // Replays once more and solves only question 0, so the table is half done before the
        // restart.
        Tap(TableButton(0));
        Host.Wait(1);
        Tap("Canvas/Gameplay/Replay");
        Host.Wait(1);
        Answer(AnswerKeys(0, 0)[0]);
        Host.Wait(1);

        Start();
        Host.Wait(2.5f);
        Tap("Canvas/NewsBoard/Close");
        Host.Wait(1);
        screen = Screen;
        Assert.Contains(Line("Canvas/Header/Stars", "1"), screen);
        // After the restart the pack still counts 1 of 2 tables, and the first table stays marked
        // complete.
        Assert.Contains(Line(Pack(0) + "/Progress", Fa("حل شده") + " 1/" + Fa("جدول") + " 2"), screen);
        Tap(Pack(0));
        Host.Wait(1);
        Assert.Contains(Line(TableButton(0) + "/Complete", "complete"), Screen);
    }
}
