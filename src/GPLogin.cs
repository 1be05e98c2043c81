/*
 * Routes a button click to one Google Play service call on the GoogleServiceManager singleton,
 * chosen by m_event: sign in, show achievements or show the leaderboard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms.GameCenter;

public class GPLogin : MonoBehaviour {

    /// <summary>
    /// Selects which of the three service calls OnClick makes.
    /// </summary>
    public ButtonEvent m_event;

    void OnClick()
    {
        // Any other value falls through and does nothing.
        switch (m_event)
        {
            case ButtonEvent.login:
                GoogleServiceManager.instance.ConnectToGoogleService();
                break;
            case ButtonEvent.openAchivment:
                GoogleServiceManager.instance.ShowAchievement();
                break;
            case ButtonEvent.openLeaderboard:
                GoogleServiceManager.instance.ShowLeaderboard();
                break;
        }
    }
}
