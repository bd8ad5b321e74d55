// Stand-in for the ad service (UnityEngine.Monetization): shows nothing and reports the ad finished,
// unless a test sets another result.
using System;

namespace UnityEngine.Monetization
{
    public enum ShowResult { Finished, Skipped, Failed }

    public class PlacementContent { }

    public class ShowAdPlacementContent : PlacementContent
    {
        public void Show(Action<ShowResult> callback) => callback(Monetization.result);
    }

    public static class Monetization
    {
        public static ShowResult result = ShowResult.Finished;
        static bool initialized;

        public static bool isSupported => true;
        public static void Initialize(string gameId, bool testMode) => initialized = true;
        public static bool IsReady(string placementId) => initialized;
        public static PlacementContent GetPlacementContent(string placementId) => new ShowAdPlacementContent();
    }
}
