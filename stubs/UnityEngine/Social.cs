// Stand-in for the engine's sign-in and leaderboard service (UnityEngine.Social). No service can be
// had here: sign-in answers false, reports are logged and answer false.
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static LocalUser localUser = new LocalUser();

        public static void ShowLeaderboardUI() { Debug.Log("social leaderboard"); }
        public static void ShowAchievementsUI() { Debug.Log("social achievements"); }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("social score " + board + " " + score);
            callback(false);
        }

        public static void ReportProgress(string achievement, double progress, Action<bool> callback)
        {
            Debug.Log("social progress " + achievement + " " + progress);
            callback(false);
        }
    }

    public class LocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("social sign-in: not signed in");
            callback(false);
        }
    }
}
