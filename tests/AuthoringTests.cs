/*
 * Runs the table authoring into an Assets folder inside the test's save folder. It then reads back
 * the tables and pack groups it wrote and checks them against the shipped resources under src.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Table authoring: the example's editor calls make the game's table resources.
/// </summary>
public class AuthoringTests : GameTest
{
    [Fact]
    public void AuthoringIntoAFreshFolderWritesTheShippedTables()
    {
        var data = Path.Combine(Save, "Assets");
        Environment.SetEnvironmentVariable("APP_DATA_PATH", data);
        Authoring.Run();

        var tables = DataStore.LoadTableFromDic(
            File.ReadAllBytes(Path.Combine(data, "Resources", "tables.txt")), GameManager.cryptKey);
        var groups = DataStore.LoadMetaGroupFromDic(
            File.ReadAllBytes(Path.Combine(data, "Resources", "MetaGroup.txt")));
        // Restores the data path the base constructor set, so the later reads come from src again.
        Environment.SetEnvironmentVariable("APP_DATA_PATH", Path.Combine(Repo, "src"));

        var shipped = Tables;
        Assert.Equal(shipped.Keys.OrderBy(id => id), tables.Keys.OrderBy(id => id));
        foreach (var id in shipped.Keys)
        {
            Assert.Equal(shipped[id].optionButton, tables[id].optionButton);
            // Clue and answer are joined into one string per question, so both their order and
            // their pairing must match.
            Assert.Equal(shipped[id].questionData.Select(question => question.Clue + "=" + question.Answer),
                tables[id].questionData.Select(question => question.Clue + "=" + question.Answer));
        }
        for (int pack = 0; pack < 5; pack++)
        {
            Assert.Equal(PackTables(pack), groups[DataStore.LoadPackAsset()[pack].name]);
        }
    }
}
