using System;
using System.IO;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The engine is one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game through the host as a player would: each test starts the host on its own prefs
/// file, types commands and reads the screen, the objects and the log. It leaves the prefs and the
/// stand-ins' state as it found them.
/// </summary>
public abstract class GameTest : IDisposable
{
    public const string Android = "Android OS 4.4.2 / API-19 (KOT49H/1234)", IPhone = "iPhone OS 8.1";
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected Host host;

    static GameTest()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(dir, "prefs.txt"));
        Environment.SetEnvironmentVariable("GAME_EXPANSION_DIR", Path.Combine(dir, "expansion"));
        // Nothing listens there: requests fail at once unless a test starts a listener.
        Environment.SetEnvironmentVariable("GAME_WEB_HOST", "127.0.0.1:9");
    }

    protected GameTest()
    {
        Console.SetOut(log);
        Reset();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Reset();
    }

    static void Reset()
    {
        PlayerPrefs.DeleteAll();
        TitleGUI.banner = null;
        TitleGUI.interstitial = null;
        TitleGUI.videoAdCall = 0;
        typeof(TitleGUI).GetField("isStoreInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        StoreEvents.OnItemPurchased = null;
        StoreEvents.OnMarketPurchaseCancelled = null;
        StoreEvents.OnUnexpectedErrorInStore = null;
        StoreInventory.marketPays = false;
        Chartboost.CBBinding.cached = false;
        Chartboost.CBManager.didDismissInterstitialEvent = null;
        Chartboost.CBManager.didFailToLoadInterstitialEvent = null;
        AdColony.videoAvailable = false;
        AdColony.OnVideoFinished = null;
        if (Everyplay.IsRecording())
            Everyplay.StopRecording();
    }

    protected string Log { get { return log.ToString(); } }
    protected int Count(string line) { return Log.Split(line).Length - 1; }
    protected string Screen { get { return string.Join("\n", Host.ScreenLines()); } }

    protected void Start(string os = Android) { host = new Host(os, 1136, 640); }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
            host.Run(command);
    }

    protected void Frames(float seconds) { Run("frames " + (int)Math.Ceiling(seconds * 60)); }

    /// <summary>From the title: Start, a mode button, the fade, the load and the countdown.</summary>
    protected void Play(string modeTap, string os = Android)
    {
        Start(os);
        Run("tap 900 400", modeTap);
        Frames(1.1f);
        Frames(4.2f);
    }

    protected const string Adventure = "tap 300 450", FreeRun = "tap 700 450", ScoreAttack = "tap 300 300", TimeAttack = "tap 700 300";

    protected static GameObject Find(string name) { return GameObject.Find(name); }
    protected static string Text(string name) { return Find(name).guiText.text; }
    protected static GameObject Drone { get { return Find("DroneGame1(Clone)"); } }
    protected static Rigidbody Body { get { return Host.ActiveBody().rigidbody; } }
    protected static GameObject Goat { get { return Find("GoatGame" + PlayerPrefsMaster.GetCurrentSkinGoat() + "(Clone)"); } }
}
