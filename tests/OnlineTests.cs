/*
 * Exercises the online features against the test server: registering a leaderboard name, the news
 * board's gifts and offer, the vote gift and the in-game notifications. Coin counts are checked
 * against the starting 100 plus each gift. One test stops the server and restarts it on the same
 * port in a finally block so later tests can still reach it. Another attaches a store event
 * handler and detaches it in a finally block. Names are made unique per run because the server
 * still rejects a name after a new save.
 */
using System;
using System.Text.RegularExpressions;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// Leaderboard, news board, vote gift and the gift and sale notifications, with the server stand-in.
/// </summary>
public class OnlineTests : GameTest
{
    private const string User = "Canvas/UserPanel/";
    /// <summary>
    /// Path prefix of the news list entries; an index in brackets picks one entry.
    /// </summary>
    private const string News = "Canvas/NewsBoard/Scroll/List/News(Clone)";

    /// <summary>
    /// The vote prompt's two Persian lines joined by " | ", as matched in the user panel's message.
    /// Both the gift button and the fourth star bring up this prompt.
    /// </summary>
    private static string Rate
    {
        get
        {
            return Fa("اگر از بازی ما لذت می برید") + " | " + Fa("به بازی ما رای دهید و از آن حمایت کنید");
        }
    }

    [Fact]
    public void LeaderboardAsksForANameRefusesATakenOneAndShowsTheBoards()
    {
        // Six hex characters from a new Guid make the name unlikely to clash with names registered
        // on earlier runs.
        var name = "player" + Guid.NewGuid().ToString("N").Substring(0, 6);
        StartPlaying();
        Tap("Canvas/MainMenu/LeaderBoard");
        Host.Wait(1);
        // Committing with no name typed is refused with the prompt to create one.
        Tap(User + "Commit");
        Assert.Contains(Line(User + "Message", Fa("لطفا نام کاربری خود را ایجاد کنید")), Screen);
        Host.Type(User + "Name", name);
        Tap(User + "Commit");
        Host.Wait(1);
        Tap("Canvas/LeaderBoard/WeekTab");
        var screen = Screen;
        // Exactly one row in the weekly board carries the new name, and the all-time board stays
        // hidden until its tab is chosen.
        Assert.Single(Regex.Matches(screen, "/Name: " + name));
        Assert.Contains("/Avatar: player", screen);
        Assert.DoesNotContain("Canvas/LeaderBoard/AllTime/", screen);

        Tap("Canvas/LeaderBoard/AllTimeTab");
        screen = Screen;
        Assert.Contains("Canvas/LeaderBoard/AllTime/Player List/TopRow(Clone)[0]/Name", screen);
        Assert.DoesNotContain("Canvas/LeaderBoard/Week/Player List/", screen);
        Tap("Canvas/LeaderBoard/Back");
        Host.Wait(1);
        Assert.Contains("button Canvas/MainMenu/LeaderBoard", Screen);

        // A new save can't take the same name, because the server still holds it.
        NewSave();
        StartPlaying();
        Tap("Canvas/MainMenu/LeaderBoard");
        Host.Wait(1);
        Host.Type(User + "Name", name);
        Tap(User + "Commit");
        Host.Wait(1);
        Assert.Contains(Fa("این نام کاربری قبلا انتخاب شده"), Screen);
    }

    [Fact]
    public void LeaderboardWithoutTheServerSaysThereIsNoConnection()
    {
        StartPlaying();
        Tap("Canvas/MainMenu/LeaderBoard");
        Host.Wait(1);
        Host.Type(User + "Name", "player" + Guid.NewGuid().ToString("N").Substring(0, 6));
        Tap(User + "Commit");
        Host.Wait(1);
        Tap("Canvas/LeaderBoard/Back");
        Host.Wait(1);

        // The port is saved so the server comes back on the same one. The finally restarts it even
        // when the assertion fails.
        var port = Server.Port;
        Server.Stop();
        try
        {
            // Reopening the leaderboard after registering, with the server down, shows the
            // no-connection message.
            Tap("Canvas/MainMenu/LeaderBoard");
            Host.Wait(1);
            Assert.Contains(Line(User + "Message", Fa("شما به اینترنت متصل نیستید")), Screen);
        }
        finally
        {
            StartServer(port);
        }
    }

    [Fact]
    public void NewsBoardGivesDailyAndVipGiftsOnceAndItsOfferOpensTheShopWithTheSalePrice()
    {
        StartPlaying();
        // A second start on the same save shows the news board once the 2.5-second wait is over.
        Start();
        Host.Wait(2.5f);
        var screen = Screen;
        Assert.Contains(Line(News + "[0]/Title", Fa("تخفیف ویژه")), screen);
        Assert.Contains(Line(News + "[3]/Title", Fa("سکه رایگان")), screen);
        // Item 1 gives 50 coins and item 2 gives 100 more (100 + 50 + 100 = 250). With both taken,
        // the board closes.
        Tap(News + "[1]/Button");
        Assert.Equal(150, Coins);
        Tap(News + "[2]/Button");
        Assert.Equal(250, Coins);
        Assert.DoesNotContain(News, Screen);

        // A focus event brings the board back. Item 1 is now off and no longer a button, and the
        // VIP gift text is gone, so each gift pays once.
        Host.Run("focus");
        Host.Wait(1);
        screen = Screen;
        Assert.Contains(Line(News + "[1]/Button", "button-off"), screen);
        Assert.DoesNotContain("button " + News + "[1]/Button", screen);
        Assert.DoesNotContain(Fa("هدیه ویژه"), screen);

        // Item 0 is the offer; it opens the shop showing pack 5's sale price.
        Tap(News + "[0]/Button");
        Host.Wait(1);
        screen = Screen;
        Assert.Contains(Line("Canvas/Purchase/Sale5/Price", Fa("تومان") + "14000"), screen);
        Assert.Contains("button Canvas/Purchase/Pack5/Buy", screen);
    }

    [Fact]
    public void VoteGiftOpensTheVotePageGivesCoinsOnceAndTheSoundButtonTakesItsPlace()
    {
        StartPlaying();
        Tap("Canvas/MainMenu/Gift");
        Host.Wait(1);
        // The gift button shows the vote prompt. Commit opens the vote page and pays 500 (100 +
        // 500 = 600), and then the sound button takes the gift button's place.
        Assert.Contains(Line(User + "Message", Rate), Screen);
        Tap(User + "Commit");
        Host.Wait(1);
        Assert.Contains("http://www.game-server.example/vote", EngineHost.OpenedUrls);
        Assert.Equal(600, Coins);
        var screen = Screen;
        Assert.Contains("button Canvas/MainMenu/Sound", screen);
        Assert.DoesNotContain("Canvas/MainMenu/Gift", screen);
    }

    [Fact]
    public void FourthStarAsksForTheVoteWhileTheGiftIsUnused()
    {
        // Three tables across two packs give three stars, and the third tutorial is closed with no
        // vote prompt yet.
        StartPlaying();
        OpenTable(Pack(0), 0);
        CompleteTable(0, 0);
        Tap(TableButton(1));
        Host.Wait(1);
        CompleteTable(0, 1);
        Host.Wait(3);
        Tap("Canvas/MainMenu/Tabs/TabButton");
        OpenTable(Pack(2), 0);
        CompleteTable(3, 0);
        Host.Wait(3);
        Tap(Slides + "Done");
        Host.Wait(1);
        Assert.DoesNotContain(Rate, Screen);

        // The pack now first in the unsolved tab asks before opening. After yes, its first table
        // gives the fourth star, which brings up the vote prompt.
        Tap("Canvas/MainMenu/Tabs/TabButton");
        Tap(Pack(0));
        Tap(Popup + "Yes");
        Host.Wait(3);
        OpenTable(Pack(0), 0);
        CompleteTable(1, 0);
        Host.Wait(3);
        Assert.Contains(Line(User + "Message", Rate), Screen);
        var coins = Coins;
        // Commit pays 500. A second click no longer reaches the button, and the count stays the
        // same.
        Tap(User + "Commit");
        Assert.Equal(coins + 500, Coins);
        Assert.NotEqual("tapped " + User + "Commit", Host.Click(User + "Commit"));
        Assert.Equal(coins + 500, Coins);
    }

    [Fact]
    public void GiftNotificationCreditsItsCoinsAndSaleNotificationBuysThatPack()
    {
        StartPlaying();
        // A 40-coin present opens the panel, shown by an x scale of 1, and tapping the billboard
        // adds 40 to reach 140.
        GameManager.Ins.StartPrepareShowPresent(Fa("هدیه"), "http://www.game-server.example/gift.png", 40, 9);
        Host.Wait(1);
        Assert.Equal(1, Host.Find("Canvas/Notification").transform.localScale.x);
        Tap("Canvas/Notification/Billboard");
        Assert.Equal(140, Coins);

        // A simple notification with an empty image string puts the Warning image on the
        // billboard.
        Host.Find("Canvas/Notification").GetComponent<NotificationPanel>()
            .ShowSimpleNotification(GameManager.fadeSpeed, "t", string.Empty, () => { }, () => { });
        Host.Wait(1);
        Assert.Contains(Line("Canvas/Notification/Billboard", "Warning"), Screen);
        Tap("Canvas/Notification/Close");

        // The sale tap is observed through the store's cancel event, which must report Coin_5
        // while coins stay at 140. The handler is removed in finally so it doesn't outlive the
        // test.
        string cancelled = null;
        Action<PurchasableVirtualItem> onCancel = item => cancelled = item.ItemId;
        StoreEvents.OnMarketPurchaseCancelled += onCancel;
        try
        {
            GameManager.Ins.StartShowOffSellNotification(Fa("تخفیف"), "Coin_5");
            Host.Wait(1);
            Assert.Contains(Line("Canvas/Notification/Billboard", "sale-Coin_5"), Screen);
            Tap("Canvas/Notification/Billboard");
            Assert.Equal("Coin_5", cancelled);
            Assert.Equal(140, Coins);
        }
        finally
        {
            StoreEvents.OnMarketPurchaseCancelled -= onCancel;
        }
    }
}
