/*
 * Tests how GameDataManager saves. LoadTitle builds the title scene's data singleton, and the
 * tests check four things: loading saved JSON keeps the assigned prefabs, DataUpdated writes one
 * second after its last call, it does nothing in combat, and currency changes save even in combat.
 */
using UnityEngine;
using Xunit;

public class GameDataManagerTests
{
    // The first scene's data singleton with its assigned prefabs; loads "title" and returns it.
    public static GameDataManager LoadTitle()
    {
        Host.Scenes["title"] = () =>
        {
            GameObject go = new GameObject("GameDataManager");
            GameDataManager gdm = go.AddComponent<GameDataManager>();
            AttributeModifiers mod = go.AddComponent<AttributeModifiers>();
            mod.Patk = 2f;
            mod.Matk = 3f;
            mod.Hp = 10f;
            gdm.mainData = Host.MakePrefab("PlayerAttributes").AddComponent<PlayerAttributes>();
            gdm.expTable = Host.MakePrefab("EXPDataTable").AddComponent<EXPDataTable>();
            // The experience table gets three rows, needing 100, 200 and 400 points to the next
            // level.
            gdm.expTable.table = new[] { Row(100f), Row(200f), Row(400f) };
            gdm.consume = Host.MakePrefab("PlayerConsumable").AddComponent<PlayerConsumable>();
            go.AddComponent<DailyQuest>();
        };
        Host.LoadScene("title");
        Host.Frame();
        return GameDataManager.instance;
    }

    static EXPDataTable.LevelUp Row(float exp)
    {
        return new EXPDataTable.LevelUp { nextLevelExp = exp };
    }

    [Fact]
    public void LoadOverwritesTheSavedValuesButKeepsTheAssignedPrefabs()
    {
        Host.Reset();
        // The saved JSON names mainData and consume only by instanceID 0; the assertions show the
        // loaded manager still holds the prefabs LoadTitle assigned.
        PlayerPrefs.SetString("gamedata", "{\"gold\":120,\"stageProgress\":4,\"mainData\":{\"instanceID\":0},\"consume\":{\"instanceID\":0}}");

        GameDataManager gdm = LoadTitle();

        Assert.Equal(120, gdm.GetGold());
        Assert.Equal(4, gdm.GetStageProgress());
        Assert.Equal("PlayerAttributes", gdm.mainData.name);
        Assert.Equal("PlayerConsumable", gdm.consume.name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DataUpdatedSavesOneSecondAfterTheLastChange()
    {
        Host.Reset();
        GameDataManager gdm = LoadTitle();
        gdm.ruby = 9;

        // The second call, 0.5 s after the first, restarts the one-second wait: 1.4 s after the
        // first call nothing is saved, and 0.2 s later, 1.1 s after the second call, both
        // "gamedata" and "consumable" are written.
        gdm.DataUpdated();
        Host.Run(0.5f);
        gdm.DataUpdated();
        Host.Run(0.9f);
        Assert.False(PlayerPrefs.HasKey("gamedata"));

        Host.Run(0.2f);
        Assert.Contains("\"ruby\":9", PlayerPrefs.GetString("gamedata"));
        Assert.True(PlayerPrefs.HasKey("consumable"));
    }

    [Fact]
    public void DataUpdatedIsIgnoredInCombat()
    {
        Host.Reset();
        GameDataManager gdm = LoadTitle();

        gdm.SetCombat(true);
        gdm.DataUpdated();
        Host.Run(2f);

        Assert.False(PlayerPrefs.HasKey("gamedata"));
    }

    [Fact]
    public void CurrenciesAndTheirStatisticsAreSavedEvenInCombat()
    {
        Host.Reset();
        GameDataManager gdm = LoadTitle();
        gdm.SetCombat(true);

        gdm.AddGold(100);
        gdm.UseGold(30);
        gdm.AddRuby(5);
        gdm.UseRuby(2);
        // Gold 100 − 30 = 70 and ruby 5 − 2 = 3 are saved after 1.1 s despite combat, along with
        // their earned and spent totals, while "consumable" stays unwritten.
        Host.Run(1.1f);

        string saved = PlayerPrefs.GetString("gamedata");
        foreach (string field in new[] { "\"gold\":70", "\"ruby\":3", "\"stat_goldEarned\":100", "\"stat_goldSpent\":30", "\"stat_rubyEarned\":5", "\"stat_rubySpent\":2" })
        {
            Assert.Contains(field, saved);
        }
        Assert.False(PlayerPrefs.HasKey("consumable"));
    }
}
