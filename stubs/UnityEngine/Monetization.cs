// Stand-in for the Unity Ads SDK (UnityEngine.Monetization): not the ad network, only the members
// App.AdsManager calls. After Initialize both placements are ready; a show prints a line, ends
// Finished and uses the placement, which is ready again from the next frame, as the SDK reloads it.
using System.Collections.Generic;

namespace UnityEngine.Monetization
{
    public enum ShowResult { Failed, Skipped, Finished }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class ShowAdCallbacks
    {
        public ShowAdFinishCallback finishCallback;
    }

    public class MetaData
    {
        public readonly string category;
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public MetaData(string category) { this.category = category; }

        public void Set(string key, object value) { values[key] = value; }
    }

    public class PlacementContent
    {
        public readonly string placementId;

        public PlacementContent(string placementId) { this.placementId = placementId; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        public ShowAdPlacementContent(string placementId) : base(placementId) { }

        public void Show() { Show(null); }

        public void Show(ShowAdCallbacks callbacks)
        {
            Monetization.Use(placementId);
            Debug.Log("Unity Ads: " + placementId + " shown");
            if (callbacks != null && callbacks.finishCallback != null) callbacks.finishCallback(ShowResult.Finished);
        }
    }

    public static class Monetization
    {
        /// <summary>Set only by a test's own call: then nothing loads and no placement is ready.</summary>
        public static bool noFill;

        static readonly HashSet<string> ready = new HashSet<string>();
        static readonly List<MetaData> metaData = new List<MetaData>();

        public static bool isSupported { get { return true; } }

        public static void Initialize(string gameId, bool testMode)
        {
            ready.Add("video");
            ready.Add("rewardedVideo");
        }

        public static void SetMetaData(MetaData data) { metaData.Add(data); }

        public static bool IsReady(string placementId) { return !noFill && ready.Contains(placementId); }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return IsReady(placementId) ? new ShowAdPlacementContent(placementId) : null;
        }

        internal static void Use(string placementId)
        {
            ready.Remove(placementId);
            UnityEngine.Events.UnityAction reload = null;
            reload = () =>
            {
                Application.onBeforeRender -= reload;
                ready.Add(placementId);
            };
            Application.onBeforeRender += reload;
        }
    }
}
