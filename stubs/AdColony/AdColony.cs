// Stand-in for a video ads SDK (class AdColony). There is no ad network here: no video is ever
// available unless a test says so; showing one logs it and reports it finished.
using UnityEngine;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool canceled);

    public static VideoFinishedDelegate OnVideoFinished;

    // Set by a test alone, to reach the game's video branch.
    internal static bool videoAvailable;

    public static void Configure(string version, string appId, string[] zoneIds) { Debug.Log("video ad configure " + appId); }
    public static bool IsVideoAvailable() { return videoAvailable; }

    public static void ShowVideoAd()
    {
        Debug.Log("video ad shown");
        videoAvailable = false;
        if (OnVideoFinished != null)
            OnVideoFinished(false);
    }
}
