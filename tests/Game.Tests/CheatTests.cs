/*
 * Checks the hidden debug menu tap counter, the full data reset, and the level-up and hero-save
 * cheats. Load registers a "menu" scene that builds the Cheat button, with activateThese pointing
 * at the debug menu, then loads that scene and runs a frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CheatTests
{
    static Cheat Load(GameObject debugMenu)
    {
        Cheat cheat = null;
        // The builder only runs when the scene loads, so cheat is set by Host.LoadScene below and
        // not before.
        Host.Scenes["menu"] = () =>
        {
            GameObject go = new GameObject("Secret");
            go.AddComponent<AudioSource>();
            cheat = go.AddComponent<Cheat>();
            go.AddComponent<UIButton>().onClick.Add(new EventDelegate(cheat, "SecretButtonClicked"));
            cheat.activateThese = new[] { debugMenu };
        };
        Host.LoadScene("menu");
        Host.Frame();
        return cheat;
    }

    [Fact]
    public void TheDebugMenuOpensOnExactlyTheTwentiethTap()
    {
        Host.Reset();
        GameObject debugMenu = Host.MakePrefab("Debug");
        Cheat cheat = Load(debugMenu);
        debugMenu.SetActive(false);

        // Nineteen taps must leave the menu closed. The twentieth opens it, and a twenty-first tap
        // does not open it again.
        for (int i = 0; i < 19; i++) UICamera.Tap(cheat.gameObject);
        Assert.False(debugMenu.activeSelf);
        UICamera.Tap(cheat.gameObject);
        Assert.True(debugMenu.activeSelf);
        debugMenu.SetActive(false);
        UICamera.Tap(cheat.gameObject);
        Assert.False(debugMenu.activeSelf);
    }

    [Fact]
    public void ResetDataDeletesEverythingAndRestartsTheFirstScene()
    {
        Host.Reset();
        // "start" is the first build scene, and ResetData is expected to reload it.
        Host.BuildScenes.Add("start");
        Host.BuildScenes.Add("menu");
        Cheat cheat = Load(Host.MakePrefab("Debug"));
        PlayerPrefs.SetInt("premium", 1);

        cheat.ResetData();
        Host.Frame();

        Assert.Equal("start", SceneManager.GetActiveScene().name);
        Assert.False(PlayerPrefs.HasKey("premium"));
    }

    [Fact]
    public void LevelUpRaisesTheHeroAndResetCharaDataDeletesItsSave()
    {
        Host.Reset();
        GameDataManagerTests.LoadTitle();
        PlayerStatus hero = PlayerStatusTests.LoadStage();
        hero.gameObject.AddComponent<ActivePlayer>();
        Cheat cheat = new GameObject("Cheat").AddComponent<Cheat>();

        cheat.LevelUp();
        Host.Run(1.1f);
        Assert.Equal(2, hero.level);
        Assert.Equal("2", GameManager.instance.playerLevel.text);
        // The saved attributes JSON must hold the new level, "\"level\":2,", matching hero.level
        // after one LevelUp.
        Assert.Contains("\"level\":2,", PlayerPrefs.GetString("alaster_attributes"));

        cheat.ResetCharaData();
        Assert.False(PlayerPrefs.HasKey("alaster_attributes"));
        Assert.Empty(Host.Errors);
    }
}
