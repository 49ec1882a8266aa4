// Stands in for the native Game Center reporter (GkAchievementReporter): there is no Game Center here, so each call
// only prints what would be reported. Leaves out the native bridge.
using UnityEngine;

public static class GkAchievementReporter
{
    public static void ReportAchievement(string achievementId, float percentComplete, bool showsCompletionBanner)
    {
        Debug.Log("GkAchievementReporter: achievement " + achievementId + " " + percentComplete + "% (no Game Center)");
    }

    public static void ReportScore(int score, string leaderboardId)
    {
        Debug.Log("GkAchievementReporter: score " + score + " on " + leaderboardId + " (no Game Center)");
    }
}
