/*
 * Covers starting the game, keeping the sound setting and the escape key, calling Start again on
 * the same save to check what is kept. A new save shows 100 coins, no stars and the first
 * tutorial. The news board appears about 2.5 seconds in, and its item 1 pays 50, so the next start
 * shows 150. Escape is followed back screen by screen to the quit prompt, where no keeps the game
 * running and yes ends the host.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Starting the game, the sound toggle, back and quit.
/// </summary>
public class StartTests : GameTest
{
    [Fact]
    public void FirstStartListsPacksWithTutorialAndLaterStartKeepsCoins()
    {
        Start();
        var screen = Screen;
        Assert.Contains(Line("Canvas/Header/Coins", "100"), screen);
        Assert.Contains(Line("Canvas/Header/Stars", "0"), screen);
        Assert.Contains(Line(Pack(0) + "/State", "open"), screen);
        // Pack 1 costs 80 coins, and pack 4 needs 1 star.
        Assert.Contains(Line(Pack(1) + "/Coin", "80"), screen);
        Assert.Contains(Line(Pack(4) + "/Star", "1"), screen);
        // Slides ends with a slash; trimming it gives the slide panel's own path, whose line shows
        // the first tutorial slide.
        Assert.Contains(Line(Slides.TrimEnd('/'), "tutorial1-1"), screen);

        Host.Wait(2.5f);
        // Two Next taps and then Done close the first tutorial before the news gift is taken.
        Tap(Slides + "Next");
        Tap(Slides + "Next");
        Tap(Slides + "Done");
        Host.Wait(1);
        Tap("Canvas/NewsBoard/Scroll/List/News(Clone)[1]/Button");

        Start();
        Host.Wait(2.5f);
        screen = Screen;
        Assert.Contains(Line("Canvas/Header/Coins", "150"), screen);
        Assert.DoesNotContain("tutorial1", screen);
    }

    [Fact]
    public void SoundToggleIsRememberedAcrossStarts()
    {
        StartPlaying();
        // The sound button takes the gift button's place once the vote gift is used, so the gift
        // is taken first.
        Tap("Canvas/MainMenu/Gift");
        Host.Wait(1);
        Tap("Canvas/UserPanel/Commit");
        Host.Wait(1);
        Assert.Contains(Line("Canvas/MainMenu/Sound", "sound-on"), Screen);
        Tap("Canvas/MainMenu/Sound");
        Assert.Contains(Line("Canvas/MainMenu/Sound", "sound-off"), Screen);

        // A restart keeps the off setting, and the news board is closed before toggling sound back
        // on.
        Start();
        Assert.Contains(Line("Canvas/MainMenu/Sound", "sound-off"), Screen);
        Host.Wait(2.5f);
        Tap("Canvas/NewsBoard/Close");
        Tap("Canvas/MainMenu/Sound");
        Assert.Contains(Line("Canvas/MainMenu/Sound", "sound-on"), Screen);
    }

    [Fact]
    public void EscapeStepsBackFromEachScreenAndQuitAsksFirst()
    {
        // On a first start the quit prompt comes above the news board.
        StartToNewsBoard();
        Host.Key("escape");
        Host.Wait(1);
        // No dismisses the quit prompt, and the news board is still there to be closed.
        Tap(Popup + "No");
        Host.Wait(1);
        Tap("Canvas/NewsBoard/Close");
        Host.Wait(1);
        OpenTable(Pack(0), 0);
        Tap("Canvas/Gameplay/HintButton");
        Host.Wait(1);
        // Escape closes the hint panel and leaves the gameplay screen.
        Host.Key("escape");
        Host.Wait(1);
        Assert.Contains("button Canvas/Gameplay/HintButton", Screen);
        Tap("Canvas/Header/AddCoin");
        Host.Wait(1);
        // Escape from the shop opened over gameplay returns to gameplay, not to the menu.
        Host.Key("escape");
        Host.Wait(1);
        Assert.Contains("button Canvas/Gameplay/HintButton", Screen);
        // The next escapes lead to the table list and then to the pack list.
        Host.Key("escape");
        Host.Wait(1);
        Assert.Contains("button " + TableButton(0), Screen);
        Host.Key("escape");
        Host.Wait(1);
        Assert.Contains("button " + Pack(0), Screen);

        // At the pack list escape asks to quit. No keeps the host running, and yes ends it.
        Host.Key("escape");
        Host.Wait(1);
        Tap(Popup + "No");
        Host.Wait(1);
        Assert.DoesNotContain(Popup, Screen);
        Assert.False(Host.Ended);
        Host.Key("escape");
        Host.Wait(1);
        Tap(Popup + "Yes");
        Assert.True(Host.Ended);
    }
}
