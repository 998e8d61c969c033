// Stand-in for Unity Ads 3 (UnityEngine.Monetization and UnityEngine.Advertisements). No ad service is
// reached: once initialized every placement is ready, and showing one logs which placement played and
// reports it finished.
namespace UnityEngine.Advertisements
{
    // SceneLoader imports this namespace and calls nothing in it.
    internal static class Advertisement { }
}

namespace UnityEngine.Monetization
{
    public enum ShowResult { Failed, Skipped, Finished }

    public delegate void ShowAdFinishCallback(ShowResult result);

    public class ShowAdCallbacks
    {
        public ShowAdFinishCallback finishCallback;
    }

    public class PlacementContent
    {
        internal readonly string placementId;
        internal PlacementContent(string placementId) { this.placementId = placementId; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId) { }

        public void Show(ShowAdCallbacks callbacks)
        {
            Debug.Log("Video ad played: " + placementId);
            callbacks.finishCallback?.Invoke(ShowResult.Finished);
        }
    }

    public static class Monetization
    {
        static bool initialized;

        public static void Initialize(string gameId, bool testMode) { initialized = true; }

        public static bool IsReady(string placementId) { return initialized; }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return initialized ? new ShowAdPlacementContent(placementId) : null;
        }
    }
}
