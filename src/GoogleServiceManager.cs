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
        // One instance, from the first scene, lives across scenes so a sign-in lasts.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
            Destroy(gameObject);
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
