// Stand-in for UnityEngine.Analytics: each event is printed to the log instead of being sent.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult GameStart() => Send("GameStart");

        public static AnalyticsResult LevelComplete(string levelName) => Send("LevelComplete " + levelName);

        public static AnalyticsResult LevelFail(string levelName) => Send("LevelFail " + levelName);

        public static AnalyticsResult AchievementUnlocked(string achievementId) => Send("AchievementUnlocked " + achievementId);

        /// <summary>
        /// Always returns Ok, whereas Unity's real calls can also return failure results.
        /// </summary>
        static AnalyticsResult Send(string analyticsEvent)
        {
            Debug.Log("Analytics: " + analyticsEvent);
            return AnalyticsResult.Ok;
        }
    }
}
