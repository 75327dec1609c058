// Stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi): client configuration.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public enum DataSource { ReadCacheOrNetwork }
}
