// Stand-in for the expansion-file downloader (class GooglePlayDownloader). The expansion folder is
// GAME_EXPANSION_DIR (by default "expansion" in the working folder), and the folder holding it
// stands for the external storage: when that is missing, storage is not available. A main or
// patch file is one named main.*.obb or patch.*.obb there. A download cannot be made here: asking
// for one is logged.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid() { return SystemInfo.operatingSystem.Contains("Android"); }

    public static string GetExpansionFilePath()
    {
        string folder = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_EXPANSION_DIR") ?? "expansion");
        return Directory.Exists(Path.GetDirectoryName(folder)) ? folder : null;
    }

    public static string GetMainOBBPath(string expansionPath) { return Find(expansionPath, "main."); }
    public static string GetPatchOBBPath(string expansionPath) { return Find(expansionPath, "patch."); }

    static string Find(string folder, string prefix)
    {
        if (!Directory.Exists(folder))
            return null;
        foreach (string file in Directory.GetFiles(folder, prefix + "*.obb"))
            return file;
        return null;
    }

    public static void FetchOBB() { Debug.Log("expansion download asked for"); }
}
