/*
 * Checks pack unlocking on the main menu, the table list and the coin shop by tapping through
 * screens and comparing rendered lines and the coin count. Coins start at 100, so each asserted
 * amount follows from a price: an 80-coin unlock leaves 20, and the video adds 50. Two tests call
 * game objects directly to reach states that taps alone don't reach: one fills the table chooser
 * with made-up ids, and one raises the store's purchase event.
 */
using System.Linq;
using Soomla.Store;
using Xunit;

/// <summary>
/// Main menu, packs and shop: coin unlock, free and star unlocks, table list, shop, ad reward.
/// </summary>
public class MenuTests : GameTest
{
    [Fact]
    public void CoinUnlockAsksThenOpensAndTooDearAsksToBuy()
    {
        StartPlaying();
        // The first tap only asks. No dismisses the prompt, and yes on the second tap pays 80 of
        // the 100 coins.
        Tap(Pack(1));
        Assert.Contains("button " + Popup + "Yes", Screen);
        Tap(Popup + "No");
        Host.Wait(1);
        Tap(Pack(1));
        Tap(Popup + "Yes");
        Host.Wait(3);
        Assert.Equal(20, Coins);
        Assert.Contains(Line(Pack(1) + "/State", "open"), Screen);

        // With 20 coins left the next pack costs too much, so yes on its prompt opens the shop
        // with its buy buttons.
        Tap(Pack(2));
        Tap(Popup + "Yes");
        Host.Wait(1);
        Assert.Contains("button Canvas/Purchase/Pack1/Buy", Screen);

        // A restart keeps the bought unlock.
        Start();
        Assert.Contains(Line(Pack(1) + "/State", "open"), Screen);
    }

    [Fact]
    public void FreePackOpensNewOneIsBadgedAndStarPackOpensAfterFirstStar()
    {
        StartPlaying();
        var screen = Screen;
        // On a new save pack 3 is open and badged NEW, while pack 4 is locked behind one star.
        Assert.Contains(Line(Pack(3) + "/State", "open"), screen);
        Assert.Contains(Line(Pack(3) + "/Badge(Clone)/Text", "NEW"), screen);
        Assert.Contains(Line(Pack(4) + "/State", "lock"), screen);

        OpenTable(Pack(0), 0);
        CompleteTable(0, 0);
        // After going back from the table list and a four-second wait, the first star has opened
        // pack 4 and it can be tapped.
        Tap("Canvas/ChooseTable/Back");
        Host.Wait(4);
        Assert.Contains(Line(Pack(4) + "/State", "open"), Screen);
        Assert.Contains("button " + Pack(4), Screen);
    }

    [Fact]
    public void TableListShowsNumberedTablesWithStateAndSecondTutorialOnce()
    {
        StartPlaying();
        Tap(Pack(0));
        Host.Wait(1);
        var screen = Screen;
        // Pack 0 lists exactly two tables, numbered from 1.
        Assert.Contains(Line(TableButton(0) + "/Number", "1"), screen);
        Assert.Contains(Line(TableButton(1) + "/Number", "2"), screen);
        Assert.DoesNotContain(TableButton(2), screen);

        Tap(TableButton(0));
        Host.Wait(1);
        // The second tutorial shows on the first table opened and takes two Next taps to dismiss.
        Assert.Contains("tutorial2-1", Screen);
        Tap(Slides + "Next");
        Tap(Slides + "Next");
        Host.Wait(1);
        Answer(AnswerKeys(0, 0)[0]);
        Tap("Canvas/Gameplay/Back");
        Host.Wait(1);
        screen = Screen;
        // One answered question marks the table half done; the untouched second table has no
        // marker.
        Assert.Contains(Line(TableButton(0) + "/Half", "half"), screen);
        Assert.DoesNotContain(TableButton(1) + "/Half", screen);

        Tap(TableButton(1));
        Host.Wait(1);
        // The second tutorial is not shown a second time.
        Assert.DoesNotContain("tutorial2", Screen);
        Tap("Canvas/Gameplay/Back");
        Host.Wait(1);

        int chosen = 0;
        // Refills the chooser directly with ids 1 to 26 and 26 zero states, and the callback
        // stores the chosen id. Tapping the button at the doubled-clone path must report id 26.
        GameManager.Ins.chooseMenu.SetData(null, 0, Enumerable.Range(1, 26).ToArray(), new int[26], (id, number) => chosen = id);
        Tap("Canvas/ChooseTable/Grid/TableButton(Clone)(Clone)");
        Assert.Equal(26, chosen);
        Tap("Canvas/ChooseTable/Back");
        Host.Wait(1);
        Assert.Contains("button " + Pack(0), Screen);
    }

    [Fact]
    public void ShopListsCoinPacksBillingAnswersUnpaidAndBackReturns()
    {
        StartPlaying();
        Tap("Canvas/Header/AddCoin");
        Host.Wait(1);
        // While the shop is open, a tap on the menu behind it misses, and the host names the
        // covering panel.
        Assert.Equal("tap missed " + Pack(0) + ": covered by Canvas/Purchase", Host.Click(Pack(0)));
        var screen = Screen;
        Assert.Contains(Line("Canvas/Purchase/Pack4/Amount", "1500"), screen);
        Assert.Contains(Line("Canvas/Purchase/Pack4/Cost", Fa("تومان") + " 9000"), screen);

        Tap("Canvas/Purchase/Pack4/Buy");
        Host.Wait(1);
        // Pressing Buy by itself leaves coins at 100.
        Assert.Equal(100, Coins);

        // Only a test answers paid: the billing stand-in never does.
        StoreEvents.OnMarketPurchase(new VirtualCurrencyPack("", "", "Coin_4", 1500, "coin",
            new PurchaseWithMarket("Coin_4", 9000)), string.Empty, null);
        // The event for Coin_4 credits its 1500 coins: 100 + 1500 = 1600.
        Assert.Equal(1600, Coins);

        Tap("Canvas/Purchase/Back");
        Host.Wait(1);
        Assert.Contains("button " + Pack(0), Screen);
    }

    [Fact]
    public void VideoButtonOnTableListGivesFiftyCoins()
    {
        StartPlaying();
        Tap(Pack(0));
        Host.Wait(1);
        Tap("Canvas/ChooseTable/Video");
        // The table list's video button pays 50 at once, and the header shows the new 150.
        Assert.Equal(150, Coins);
        Assert.Contains(Line("Canvas/Header/Coins", "150"), Screen);
    }
}
