// Stand-in for Google Play Games' platform entry point: sign-in (always granted, at once), the saved-game client, and the platform's own screens, recorded by name.
using System;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public ISavedGameClient SavedGame { get; } = new MemorySavedGameClient();

        // Stand-in only: the platform screen last shown ("achievements" or "leaderboard").
        public string shownUI;

        public void Authenticate(Action<bool> callback)
        {
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            shownUI = "achievements";
        }

        public void ShowLeaderboardUI()
        {
            shownUI = "leaderboard";
        }
    }
}
