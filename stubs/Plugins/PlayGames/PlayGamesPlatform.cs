// Stands in for Google Play Games (GooglePlayGames, .BasicApi): the client configuration builder and
// PlayGamesPlatform.InitializeInstance/Activate. Activate makes the platform UnityEngine.Social's active one; it is
// the engine stand-in's sign-in stand-in (UnityEngine.SocialPlatforms.Local): authentication fails unless a test's
// own call, Local.SignIn(id, userName), set a user. Leaves out the configuration options, saved games, events and
// native UI.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform _instance;

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (_instance == null)
            {
                _instance = new PlayGamesPlatform();
            }
            Social.Active = _instance;
            return _instance;
        }
    }
}
