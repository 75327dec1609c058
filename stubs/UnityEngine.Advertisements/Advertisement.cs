// Stand-in for Unity Ads (UnityEngine.Advertisements). No ad is shown here.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized;

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }
    }

    public enum ShowResult { Failed, Skipped, Finished }
}
