/*
 * Builds a default Google Play Games client configuration and makes that platform active when this
 * Android social platform is created.
 */
using Assets.DralaLor.Plugins;

public class SocialPlatformAndroid : SocialPlatformBase {

    public SocialPlatformAndroid()
    {
        // Create client configuration
        var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
            .Build();

        // Initialize and activate the platform
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

}
