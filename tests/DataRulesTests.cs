/*
 * Checks how MainData stores coins and stars, and the save checks it runs on start-up. It also
 * checks the rules of SaveGame, PackData prices, MetaPlayState, MetaTable's id reuse, MinHeap and
 * MetaGroup2. The start-up tests create a MainData through Awake and read the save back with
 * DataStore.LoadData; the other tests build the types directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GamepalyData;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that saves and prices rest on: MainData's encoding and save checks, GameData.
/// </summary>
public class DataRulesTests : GameTest
{
    public DataRulesTests()
    {
        // Resets the engine host before each test; Dispose in the base class does the same after
        // it.
        EngineHost.Reset();
    }

    private static MainData Awake()
    {
        // Adding the component to a new object runs MainData's start-up, whose effects on the save
        // and PlayerPrefs the tests then read.
        return new GameObject("MainData").AddComponent<MainData>();
    }

    [Fact]
    public void CoinsAndStarsAreStoredOffsetWithARandomDigitAndCoinsAreCapped()
    {
        Assert.Equal(0, MainData.GetCoinCount);
        Assert.Equal(0, MainData.GetStarCount);
        MainData.AddCoin(250);
        MainData.RemoveCoin(50);
        MainData.AddStar(3);
        Assert.Equal(200, MainData.GetCoinCount);
        Assert.Equal(3, MainData.GetStarCount);
        // For 200 coins the stored value without its last digit is 4913, so the count is not saved
        // as it is; for stars only the last digit is checked, and it must be 1 to 9.
        Assert.Equal(4913, PlayerPrefs.GetInt("Coin") / 10);
        Assert.InRange(PlayerPrefs.GetInt("Star") % 10, 1, 9);

        // Going past the cap leaves the count at 999999.
        MainData.AddCoin(2000000);
        Assert.Equal(999999, MainData.GetCoinCount);
    }

    [Fact]
    public void CheckDataStartsAFirstInstallAndReplacesASaveOfAnotherApp()
    {
        Awake();
        Assert.Equal(100, MainData.GetCoinCount);
        var save = DataStore.LoadData<SaveGame>("GameData");
        Assert.Equal(MainData.GetAppId(), save.appId);
        // A first start gives 100 coins, stamps the save with the app id and sets the first pack's
        // state to 10.
        Assert.Equal(10, save.GetPackState(DataStore.LoadPackAsset()[0].name));

        save.GetTableSave(1).questionState[0] = true;
        DataStore.SaveData(save, "GameData");
        // Storing another app id under codeApp makes the next start discard the save: its table
        // saves are empty and coins are back at 100.
        PlayerPrefs.SetInt("codeApp", save.appId + 1);
        Awake();
        save = DataStore.LoadData<SaveGame>("GameData");
        Assert.Equal(MainData.GetAppId(), save.appId);
        Assert.Empty(save.tableSave);
        Assert.Equal(100, MainData.GetCoinCount);
    }

    [Fact]
    public void ANewBundleVersionAddsThePacksTheSaveLacks()
    {
        Awake();
        var packs = DataStore.LoadPackAsset();
        var save = new SaveGame(packs.Take(3).ToArray(), MainData.GetAppId());
        DataStore.SaveData(save, "GameData");
        // A save holding only the first three packs, with versionKey at 11, is brought up to the
        // full pack list, and versionKey becomes 12.
        PlayerPrefs.SetInt("versionKey", 11);
        Awake();
        save = DataStore.LoadData<SaveGame>("GameData");
        Assert.Equal(packs.Length, save.PackCount);
        Assert.Equal(12, PlayerPrefs.GetInt("versionKey"));
    }

    [Fact]
    public async Task TwoSavesOfOneFileAtOnceBothSucceedAndTheFileReadsBack()
    {
        Awake();
        var save = DataStore.LoadData<SaveGame>("GameData");
        save.GetTableSave(1).questionState[0] = true;
        // A hundred rounds of two saves of the same file on two threads; each save must return
        // true, and the file must still read back afterwards.
        for (int i = 0; i < 100; i++)
        {
            var saves = await Task.WhenAll(Task.Run(() => DataStore.SaveData(save, "GameData")),
                Task.Run(() => DataStore.SaveData(save, "GameData")));
            Assert.Equal(new[] { true, true }, saves);
        }
        Assert.True(DataStore.LoadData<SaveGame>("GameData").GetTableSave(1).questionState[0]);
    }

    [Fact]
    public void PackPricesReadBackWhatWasSet()
    {
        var pack = new PackData("p");
        Assert.Equal(0, pack.CoinCost);
        // A coin cost of -1 is kept as set.
        pack.CoinCost = -1;
        pack.StarCost = 4;
        pack.GiftCoin = 35;
        Assert.Equal(-1, pack.CoinCost);
        Assert.Equal(4, pack.StarCost);
        Assert.Equal(35, pack.GiftCoin);
    }

    [Fact]
    public void SaveGameOpensTheFirstPackKeepsTableSavesAndResetKeepsHints()
    {
        var save = new SaveGame(new[] { new PackData("a"), new PackData("b") }, 7);
        Assert.Equal(10, save.GetPackState("a"));
        Assert.Equal(0, save.GetPackState("b"));
        var table = save.GetTableSave(3);
        Assert.Same(table, save.GetTableSave(3));
        table.questionState[2] = true;
        table.buttonState[5] = true;
        table.hintStatus[2] = 2;
        // Reset clears the question and key states but keeps the hint levels.
        table.Reset();
        Assert.DoesNotContain(true, table.questionState);
        Assert.DoesNotContain(true, table.buttonState);
        Assert.Equal(2, table.hintStatus[2]);
    }

    [Fact]
    public void MetaPlayStateKeepsOneStateATable()
    {
        var meta = new MetaPlayState(1);
        var first = new PlayState(4, new bool[7], DateTime.Now.AddDays(-1));
        meta.SetTableState(first);
        var state = new bool[7];
        state[0] = true;
        var date = DateTime.Now;
        meta.SetTableState(new PlayState(4, state, date));
        // The second state for table 4 is written into the first PlayState object, which stays the
        // only entry; an unknown table gives a null state and adds no entry.
        Assert.Same(first, meta.ToArray().Single());
        Assert.True(first.state[0]);
        Assert.Equal(date, first.date);
        Assert.Null(meta.GetTableState(5).state);
        Assert.Single(meta.ToArray());
    }

    [Fact]
    public void MetaTableReusesRemovedIdsSmallestFirst()
    {
        var meta = new MetaTable();
        Assert.Equal(1, meta.RemoveSuitId());
        Assert.Equal(2, meta.RemoveSuitId());
        Assert.Equal(3, meta.RemoveSuitId());
        meta.AddRemovedTable(3);
        meta.AddRemovedTable(1);
        // GetSuitId only peeks: it returns the smallest removed id, 1, which RemoveSuitId then
        // takes, followed by 3 and only then the next new id, 4.
        Assert.Equal(1, meta.GetSuitId());
        Assert.Equal(1, meta.RemoveSuitId());
        Assert.Equal(3, meta.RemoveSuitId());
        Assert.Equal(4, meta.RemoveSuitId());
    }

    [Fact]
    public void MinHeapPopsInOrderAndRemovesAnyItem()
    {
        var heap = new MinHeap(4);
        foreach (var item in new[] { 9, 4, 7, 1, 8, 2 })
        {
            // Six pushes, more than the constructor's argument of 4.
            heap.Push(item);
        }
        Assert.True(heap.Remove(4));
        Assert.False(heap.Remove(5));
        Assert.Equal(new[] { 1, 2, 7, 8, 9 }, Enumerable.Range(0, 5).Select(i => heap.Pop()));
        // Popping an empty heap returns int.MinValue.
        Assert.Equal(int.MinValue, heap.Pop());

        foreach (var item in new[] { 1, 4, 2, 5, 6, 7, 3 })
        {
            heap.Push(item);
        }
        Assert.True(heap.Remove(5));
        Assert.Equal(new[] { 1, 2, 3, 4, 6, 7 }, Enumerable.Range(0, 6).Select(i => heap.Pop()));
    }

    [Fact]
    public void MetaGroup2IsSavedAndAMemberIsDeletedFromIt()
    {
        Directory.CreateDirectory(DataStore.DataPath + "/Data");
        var meta = new MetaGroup2();
        meta.GetGroup("p").Push(4);
        meta.GetGroup("p").Push(9);
        Assert.True(DataStore.SaveMetaGroup2(meta));
        // Deleting member 4 of group p from the saved file leaves only 9 when the file is loaded
        // again.
        Assert.True(DataStore.DeleteMetaGroupMember2("p", 4));
        Assert.Equal(new[] { 9 }, DataStore.LoadMetaGroup2().TryGetGroup("p").ToArray());
    }
}
