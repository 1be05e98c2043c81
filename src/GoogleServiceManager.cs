using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Sign-in to the platform's game services; connected once signed in.
/// </summary>
public class GoogleServiceManager : MonoBehaviour
{
    public static GoogleServiceManager instance;

    public bool connected;

    void Awake()
    {
        instance = this;
    }

    public void ConnectToGoogleService()
    {
        PlayGamesPlatform.Instance.Authenticate(success => connected = success);
    }

    public void ShowAchievement()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public void ShowLeaderboard()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }
}
