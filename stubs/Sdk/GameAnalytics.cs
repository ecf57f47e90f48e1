// Plain stand-in for the GameAnalytics SDK: each call logs the event it got (and records it in GameAnalytics.Events).
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start = 1,
        Complete = 2,
        Fail = 3
    }

    public class GameAnalytics : MonoBehaviour
    {
        /// <summary>Every call received, in order (not the SDK's API; for tests).</summary>
        public static readonly List<string> Events = new List<string>();

        internal static void Record(string line)
        {
            Events.Add(line);
            Debug.Log("GameAnalytics: " + line);
        }

        /// <summary>
        /// Only records the call, whereas the SDK reads its game keys from its settings asset and
        /// starts a session.
        /// </summary>
        public static void Initialize() { Record("Initialize"); }

        public static void NewDesignEvent(string eventName) { Record("Design " + eventName); }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Record("Progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Record("Progression " + progressionStatus + " " + progression01 + " score " + score);
        }

        public static void SetBuildAllPlatforms(string build) { Record("Build " + build); }

        public static void SetCustomDimension01(string customDimension) { Record("CustomDimension01 " + customDimension); }
    }
}

namespace GameAnalyticsSDK.Events
{
    public static class GA_Setup
    {
        public static void SetAvailableCustomDimensions01(List<string> customDimensions)
        {
            GameAnalytics.Record("AvailableCustomDimensions01 " + string.Join(",", customDimensions));
        }
    }
}
