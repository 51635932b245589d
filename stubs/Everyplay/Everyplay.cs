// Stand-in for a gameplay recording SDK (class Everyplay). Nothing is recorded here: the recording
// state and its metadata are kept, and the sharing dialog is logged with the metadata.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Everyplay
{
    static bool recording;
    static Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static void StartRecording()
    {
        recording = true;
        Debug.Log("recording started");
    }

    public static void StopRecording()
    {
        recording = false;
        Debug.Log("recording stopped");
    }

    public static bool IsRecording() { return recording; }
    public static void SetMetadata(Dictionary<string, object> data) { metadata = data; }

    public static void ShowSharingModal()
    {
        Debug.Log("recording share {" + string.Join(", ", metadata.Select(kv => kv.Key + "=" + kv.Value)) + "}");
    }
}
