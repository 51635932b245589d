// Stand-in for the expansion-file downloader (class GooglePlayDownloader). The expansion folder is
// GAME_EXPANSION_DIR (by default "expansion" in the working folder); a main or patch file is one
// named main.*.obb or patch.*.obb there. A download cannot be made here: asking for one is logged.
using System;
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid() { return SystemInfo.operatingSystem.Contains("Android"); }

    public static string GetExpansionFilePath()
    {
        return Environment.GetEnvironmentVariable("GAME_EXPANSION_DIR") ?? Path.GetFullPath("expansion");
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
