using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests
{
    internal static GameObject Panel(string name, bool active = false, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    // The data singleton of the first scene, placed with the menu scene's objects.
    internal static GameDataManager Data()
    {
        GameObject data = new GameObject("GameDataManager");
        data.AddComponent<AttributeModifiers>();
        GameDataManager gdm = data.AddComponent<GameDataManager>();
        gdm.mainData = Host.MakePrefab("PlayerAttributes").AddComponent<PlayerAttributes>();
        gdm.consume = Host.MakePrefab("PlayerConsumable").AddComponent<PlayerConsumable>();
        return gdm;
    }

    static MainMenu LoadMenu()
    {
        Host.Reset();
        MainMenu menu = null;
        Host.Scenes["menu"] = () =>
        {
            Data();
            menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            menu.defaultBtnSet = Panel("Buttons", true);
        };
        Host.LoadScene("menu");
        Host.Frame();
        return menu;
    }

    [Fact]
    public void SpendingTakesTheAmountOnlyWhenThePlayerHasIt()
    {
        MainMenu menu = LoadMenu();
        GameDataManager gdm = GameDataManager.instance;
        gdm.gold = 100;
        gdm.ruby = 5;

        Assert.False(menu.CanSpendGold(150));
        Assert.False(menu.CanSpendRuby(6));
        Assert.True(menu.CanSpendGold(60));
        Assert.True(menu.CanSpendRuby(5));
        Host.Run(1.1f);

        string saved = PlayerPrefs.GetString("gamedata");
        Assert.Contains("\"gold\":40,\"ruby\":0,", saved);
        Assert.Contains("\"stat_goldSpent\":60,", saved);
        Assert.Contains("\"stat_rubySpent\":5,", saved);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StageProceedGoesThroughTheLoadScene()
    {
        LoadMenu();
        PlayerPrefs.SetString("loadLevel", "treasure");

        MainMenu.instance.StageProceed();
        Host.Frame();

        Assert.Equal("load", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DefenceTooltipShowsWhileHovered()
    {
        LoadMenu();
        PlayerStatusWindow window = Panel("Status", true).AddComponent<PlayerStatusWindow>();
        window.defTooltip = Panel("DefTooltip", false, window.gameObject);
        GameObject btn = Panel("Def", true, window.gameObject);
        btn.AddComponent<DefTooltipBtn>().gui = window;

        UICamera.Notify(btn, "OnHover", true);
        Assert.True(window.defTooltip.activeSelf);
        UICamera.Notify(btn, "OnHover", false);
        Assert.False(window.defTooltip.activeSelf);
    }
}
