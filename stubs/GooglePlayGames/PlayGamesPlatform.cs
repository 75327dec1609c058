// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform).
// Nobody is signed in; the saved-game client reports a failed status for every call.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Instance = new PlayGamesPlatform();

        public ISavedGameClient SavedGame = new SavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        public void SignOut()
        {
        }
    }
}
