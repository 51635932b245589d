// Stand-in for a push notification SDK (class GrowthPush). There is no push service here: each
// call is logged.
using UnityEngine;

public static class GrowthPush
{
    public enum Environment { Development, Production }

    public static void Initialize(int applicationId, string credentialId, Environment environment, bool debug, string senderId)
    {
        Debug.Log("push initialize " + applicationId + " " + environment);
    }

    public static void TrackEvent(string name) { Debug.Log("push event " + name); }
    public static void SetDeviceTags() { Debug.Log("push device tags"); }
    public static void ClearBadge() { Debug.Log("push clear badge"); }
}
