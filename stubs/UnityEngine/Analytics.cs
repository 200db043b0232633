// Stand-in for Unity Analytics (UnityEngine.Analytics): not the service, only the two events the game
// sends. Each is printed with its parameters and kept where a test can read it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        public static string lastEvent;
        public static IDictionary<string, object> lastParameters;

        public static AnalyticsResult LevelStart(string levelName) { return Send("level_start", levelName, null); }

        public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData)
        {
            return Send("level_complete", levelName, eventData);
        }

        static AnalyticsResult Send(string eventName, string levelName, IDictionary<string, object> eventData)
        {
            lastEvent = eventName;
            lastParameters = eventData ?? new Dictionary<string, object>();
            Debug.Log("Analytics: " + eventName + " " + levelName + string.Concat(lastParameters.Select(p => " " + p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
