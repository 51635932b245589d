// Stand-in for an interstitial ads SDK (namespace Chartboost). There is no ad network here:
// nothing is cached unless a test says so, the back key is never taken, and showing an ad logs it
// and closes it at once.
using System;
using UnityEngine;

namespace Chartboost
{
    public static class CBBinding
    {
        // Set by a test alone, to reach the game's other ad branch.
        internal static bool cached;

        public static void init(string appId, string appSignature) { Debug.Log("cached ad init " + appId); }
        public static void cacheInterstitial(string location) { Debug.Log("cached ad cache " + location); }
        public static bool hasCachedInterstitial(string location) { return cached; }
        public static void pause(bool paused) { Debug.Log("cached ad pause " + paused); }
        public static void destroy() { Debug.Log("cached ad destroy"); }
        public static bool onBackPressed() { return false; }

        public static void showInterstitial(string location)
        {
            Debug.Log("cached ad show " + location);
            cached = false;
            if (CBManager.didDismissInterstitialEvent != null)
                CBManager.didDismissInterstitialEvent(location);
        }
    }

    public static class CBManager
    {
        public enum CBImpressionError { Internal, NoAdFound }

        public static Action<string, CBImpressionError> didFailToLoadInterstitialEvent;
        public static Action<string> didDismissInterstitialEvent;
    }
}
