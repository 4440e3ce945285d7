/*
 * Drives the started game through the host, or calls its private methods by reflection. It checks
 * star unlocks, table solve states, hint texts in both answer directions, the Fa conversion and
 * the keyboard's pressed keys.
 */
using System;
using System.Reflection;
using GamepalyData;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the running game: pack unlocks by stars, table states, hint texts, the Persian text
/// shaping and the keyboard's pressed keys.
/// </summary>
public class GameRulesTests : GameTest
{
    private static object Call(object target, string method, params object[] args)
    {
        // Finds a non-public instance method by name and invokes it; a wrong name gives a null
        // method and so a NullReferenceException.
        return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(target, args);
    }

    private static PackData NewPack(string name, int coin, int star)
    {
        return new PackData(name) { CoinCost = coin, StarCost = star };
    }

    [Fact]
    public void StarWalkStopsAtTheFirstPackOutOfReach()
    {
        StartPlaying();
        Assert.Equal(4, GameManager.saveData.lastLockPack);

        var packs = new[] { NewPack("a", 0, 0), NewPack("b", -1, 1), NewPack("c", -1, 3), NewPack("d", -1, 0) };
        var save = new SaveGame(packs, 1);
        // With 2 as the last argument, b (star cost 1) opens and the call returns 2, the index of
        // c (star cost 3); d stays closed because the walk stopped at c.
        Assert.Equal(2, Call(GameManager.Ins, "CheckToUnlockPack", 0, packs, save, 2));
        Assert.Equal(10, save.GetPackState("b"));
        Assert.Equal(0, save.GetPackState("d"));
    }

    [Fact]
    public void TableStateIsNoneHalfOrComplete()
    {
        StartPlaying();
        GameManager.saveData.GetTableSave(1).questionState[3] = true;
        var complete = GameManager.saveData.GetTableSave(2);
        complete.questionState = new[] { true, true, true, true, true, true, true };
        // Table 99 has no progress and gives 0, table 1 with one solved question gives 1, and
        // table 2 with all seven solved gives 2.
        Assert.Equal(new[] { 0, 1, 2 }, Call(GameManager.Ins, "LoadCategorySolveState", new[] { 99, 1, 2 }));
    }

    [Fact]
    public void HintTextsFollowTheAnswersDirection()
    {
        StartPlaying();
        Tap("Canvas/MainMenu/Gift");
        Host.Wait(1);
        Tap("Canvas/UserPanel/Commit");
        Host.Wait(1);
        var english = Tables[PackTables(3)[0]].questionData[0].Answer;
        var persian = Tables[PackTables(0)[0]].questionData[0].Answer;

        OpenTable(Pack(3), 0);
        ChooseHint(0, 2);
        // Hint 2 on an English answer shows its first two letters, spaced, and then a dash.
        Assert.Contains("Canvas/Gameplay/Answer/Hint: " + english[0] + " " + english[1] + " - ", Screen);
        Host.Key("escape");
        Host.Wait(1);
        Host.Key("escape");
        Host.Wait(1);

        OpenTable(Pack(0), 0);
        ChooseHint(0, 3);
        var reversed = persian.ToCharArray();
        Array.Reverse(reversed);
        // Hint 3 on a Persian answer shows all its letters in reverse order, spaced.
        Assert.Contains("Canvas/Gameplay/Answer/Hint: " + string.Join(" ", reversed) + " ", Screen);
    }

    [Fact]
    public void FaJoinsAndReversesPersianAndKeepsLatinAndDigits()
    {
        // Persian words come out reversed and joined, and digits or Latin words after them move in
        // front.
        Assert.Equal("\uFEE1\uFEFC\uFEB3", global::Fa.faConvert("سلام"));
        Assert.Equal("12 \uFE8F\uFE8E\uFE98\uFB90", "کتاب 12".faConvert());
        Assert.Equal("new york \uFE8F\uFE8E\uFE98\uFB90", "کتاب new york".faConvert());
        Assert.Equal("computer", "computer".faConvert());
        Assert.Equal("\uFE8F\uFE8E\uFE98\uFB90" + Environment.NewLine + "\uFEE1\uFEFC\uFEB3",
            ("کتاب" + Environment.NewLine + "سلام").faConvertLine());
    }

    [Fact]
    public void KeyboardUndoesPopsAndResetsPressedKeys()
    {
        StartPlaying();
        OpenTable(Pack(0), 0);
        var keyboard = GameManager.Ins._gamePlay.GetComponentInChildren<Keyboard>();
        Tap(KeyButton(4));
        Tap(KeyButton(1));
        Tap(KeyButton(7));
        keyboard.RemoveLastClick();
        Assert.Contains("button " + KeyButton(7), Screen);
        // Undoing key 7 shows it again; the pop returns the remaining keys in tap order, and a
        // frame later key 4 is hidden.
        Assert.Equal(new[] { 4, 1 }, keyboard.PopClickedButton(false));
        Host.Wait(1);
        Assert.DoesNotContain(KeyButton(4), Screen);
        keyboard.ResetButtons();
        Host.Wait(1);
        Assert.Contains("button " + KeyButton(4), Screen);
        Assert.Contains("button " + KeyButton(1), Screen);
    }
}
