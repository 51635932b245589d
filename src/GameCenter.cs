/*
 * Static wrappers over Unity's Social API for sign-in, leaderboard and achievement screens, and
 * score and progress reports. Each result callback leaves the success flag unread.
 */
using UnityEngine;

public class GameCenter:MonoBehaviour {

    static public void LogIn() {
        Social.localUser.Authenticate(
            (bool success) => {
            });
    }

    static public void ShowLeaderboard() {
        Social.ShowLeaderboardUI();
    }

    static public void ShowAchievement() {
        Social.ShowAchievementsUI();
    }

    /// <summary>
    /// The cast drops the fraction: a time of 12.9 is reported as 12.
    /// </summary>
    static public void PostTime(string leadersboardId, float time) {
        Social.ReportScore((long)time, leadersboardId,
            (bool success) => {
            });
    }

    static public void PostScore(string leadersboardId, int score) {
        Social.ReportScore(score, leadersboardId,
            (bool success) => {
            });
    }

    static public void PostAchievement(string achievementId, float progress) {
        Social.ReportProgress(achievementId, progress,
            (bool success) => {
            });
    }
}
