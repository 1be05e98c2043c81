using GooglePlayGames;
using UnityEngine;
using Xunit;

public class CloudSaveTests
{
    static GameObject Login(ButtonEvent e)
    {
        GameObject go = new GameObject(e.ToString());
        go.AddComponent<UIButton>();
        go.AddComponent<GPLogin>().m_event = e;
        return go;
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
        Assert.False(UICamera.Tap(achievements));

        UICamera.Tap(login);
        Host.Run(5f);

        Assert.True(GoogleServiceManager.instance.connected);
        Assert.True(UICamera.Tap(achievements));
        Assert.Equal("achievements", PlayGamesPlatform.Instance.shownUI);
        Assert.True(UICamera.Tap(leaderboard));
        Assert.Equal("leaderboard", PlayGamesPlatform.Instance.shownUI);
        Assert.Empty(Host.Errors);
    }
}
