/*
 * Covers the platform sign-in buttons and the cloud save window of the title screen. Login makes a
 * GPLogin button named after its ButtonEvent, which is how the menu's achievement button is found
 * again after a scene change. Handler builds the title data, the service manager and a
 * CloudSaveHandler with its info label and result panels, then runs one frame.
 */
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class CloudSaveTests
{
    static GameObject Login(ButtonEvent e)
    {
        // The name comes from the enum value, so ButtonEvent.openAchivment gives "openAchivment",
        // which GameObject.Find looks up later.
        GameObject go = new GameObject(e.ToString());
        go.AddComponent<UIButton>();
        go.AddComponent<GPLogin>().m_event = e;
        return go;
    }

    // The cloud save window of the title screen, with the platform's sign-in.
    static CloudSaveHandler Handler()
    {
        Host.Reset();
        GameDataManagerTests.LoadTitle();
        new GameObject("GoogleServiceManager").AddComponent<GoogleServiceManager>();
        CloudSaveHandler h = new GameObject("CloudSave").AddComponent<CloudSaveHandler>();
        h.sd = h.gameObject.AddComponent<SaveData>();
        h.saveInfo = MainMenuTests.Panel("info", true, MainMenuTests.Panel("SaveWindow")).AddComponent<UILabel>();
        h.saveSuccess = MainMenuTests.Panel("saved");
        h.loadSuccess = MainMenuTests.Panel("loaded");
        h.saveWarning = MainMenuTests.Panel("saveWarning");
        h.loadWarning = MainMenuTests.Panel("loadWarning");
        Host.Frame();
        return h;
    }

    [Fact]
    public void TheLoginButtonConnectsAndTurnsOnTheServiceButtons()
    {
        Host.Reset();
        new GameObject("GoogleServiceManager").AddComponent<GoogleServiceManager>();
        GameObject login = Login(ButtonEvent.login);
        GameObject achievements = Login(ButtonEvent.openAchivment);
        GameObject leaderboard = Login(ButtonEvent.openLeaderboard);
        achievements.AddComponent<GoogleServiceButton>();
        leaderboard.AddComponent<GoogleServiceButton>();
        Host.Frame();
        // Tap returns false here, because before sign-in the service buttons must not react.
        Assert.False(UICamera.Tap(achievements));

        UICamera.Tap(login);
        // Five seconds are allowed for the sign-in to complete before connected is checked.
        Host.Run(5f);

        Assert.True(GoogleServiceManager.instance.connected);
        Assert.True(UICamera.Tap(achievements));
        Assert.Equal("achievements", PlayGamesPlatform.Instance.shownUI);
        Assert.True(UICamera.Tap(leaderboard));
        Assert.Equal("leaderboard", PlayGamesPlatform.Instance.shownUI);

        // After a mission the menu's own buttons find the sign-in still made.
        Host.LoadScene("1-1");
        // The rebuilt menu makes a new GoogleServiceManager. The achievement tap must still work
        // there, so the sign-in has to outlive the mission scene.
        Host.Scenes["menu"] = () =>
        {
            new GameObject("GoogleServiceManager").AddComponent<GoogleServiceManager>();
            Login(ButtonEvent.openAchivment).AddComponent<GoogleServiceButton>();
        };
        Host.LoadScene("menu");
        Host.Frame();
        Assert.True(UICamera.Tap(GameObject.Find("openAchivment")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SaveThenLoadGivesBackTheSavedValuesAndQuits()
    {
        CloudSaveHandler h = Handler();
        // timeCounter is playtime in seconds. 1000000 s is 277 h 46 min 40 s (277 × 3600 = 997200,
        // leaving 2800 s = 46 min 40 s), which is what the info label shows.
        GameDataManager.instance.timeCounter = 1000000f;
        PlayerPrefs.SetString("selected", "edna");
        PlayerPrefs.SetInt("costume_edna_6", 1);

        // The first call leaves the window closed; only the second one opens it.
        h.OpenSavedGame();
        Assert.False(h.saveInfo.transform.parent.gameObject.activeSelf);
        h.OpenSavedGame();
        Assert.True(h.saveInfo.transform.parent.gameObject.activeSelf);
        h.Save();
        Assert.True(h.saveSuccess.activeSelf);
        Assert.Equal("saved at 277:46:40 playtime", h.saveInfo.text);

        // Local data is wiped, so the values seen afterwards can only have come back from the
        // cloud save.
        PlayerPrefs.DeleteAll();
        GameDataManager.instance.timeCounter = 0f;
        h.OpenSavedGame();
        h.Load();
        Assert.True(h.loadSuccess.activeSelf);
        Assert.Equal("edna", PlayerPrefs.GetString("selected"));
        Assert.Equal(1, PlayerPrefs.GetInt("costume_edna_6"));
        // A load must not bring back getOffer.
        Assert.False(PlayerPrefs.HasKey("getOffer"));

        h.CloseLoadInfo();
        Assert.True(Host.Quit);
    }

    [Fact]
    public void LoadingACloudSaveWithLessPlaytimeWarnsFirst()
    {
        CloudSaveHandler h = Handler();
        GameDataManager.instance.timeCounter = 2000000f;
        PlayerPrefs.SetString("selected", "louisa");
        // With local playtime at 2000000 s and a connected service, the load must show the warning
        // and keep the local selection instead of loading.
        GoogleServiceManager.instance.ConnectToGoogleService();

        h.OpenSavedGame();
        h.Load();

        Assert.True(h.loadWarning.activeSelf);
        Assert.False(h.loadSuccess.activeSelf);
        Assert.Equal("louisa", PlayerPrefs.GetString("selected"));
    }
}
