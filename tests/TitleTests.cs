/*
 * Tests that drive the title scene through the GameTest helpers. Start launches it, optionally for
 * a platform. Run taps screen coordinates, and Frames advances time. The checks read Screen, Log,
 * Find and PlayerPrefsMaster, and Count tallies matches in Log, which keeps growing across Starts
 * within a test. One test points GAME_WEB_HOST at a local HttpListener so it can capture the
 * launch's web requests, and Receive collects them. Environment variables a test changes are set
 * back in finally blocks, so later tests see their prior values.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>The title scene's jobs: launch, stage select, starting a stage, shop, packs and buttons.</summary>
public class TitleTests : GameTest
{
    /// <summary>
    /// Collects the RawUrl (path plus query string) of up to count requests, waiting at most five
    /// seconds for each one. On a timeout it stops and returns what has arrived so far, so a
    /// missing request makes the caller's assertions fail rather than hang the test.
    /// </summary>
    static List<string> Receive(HttpListener listener, int count)
    {
        List<string> paths = new List<string>();
        while (paths.Count < count) {
            Task<HttpListenerContext> next = listener.GetContextAsync();
            if (!next.Wait(TimeSpan.FromSeconds(5)))
                break;
            paths.Add(next.Result.Request.RawUrl);
            // Closing the response ends each exchange before the next context is awaited.
            next.Result.Response.Close();
        }
        return paths;
    }

    [Fact]
    public void LaunchSetsUpPrefsAndAdsAndSendsInstallThenAccessLogs()
    {
        // Binding to port 0 lets the OS pick a free loopback port. The probe is then stopped so
        // the HttpListener can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // The install and access requests asserted below arrive at this address.
        Environment.SetEnvironmentVariable("GAME_WEB_HOST", "127.0.0.1:" + port);
        try {
            Start(IPhone);
            // The first launch yields two requests. Assert.Contains accepts them in either arrival
            // order, while the Log check below requires install to be logged before access.
            List<string> first = Receive(listener, 2);
            Assert.Equal(1, PlayerPrefsMaster.GetUnlockedStages());
            Assert.True(PlayerPrefsMaster.IsSkinUnlocked(1) && PlayerPrefsMaster.IsSkinUnlocked(22) && !PlayerPrefsMaster.IsSkinUnlocked(2));
            Assert.Equal(1, PlayerPrefsMaster.GetCurrentSkinGoat());
            Assert.Equal(1, PlayerPrefsMaster.GetCurrentSkinDrone());
            Assert.Contains(first, p => p.StartsWith("/goatdrone/install?source=new&id="));
            // The access request carries the installation date stored in prefs as its install
            // parameter.
            Assert.Contains(first, p => p.StartsWith("/goatdrone/access?install=" + PlayerPrefsMaster.GetInstallationDate() + "&"));
            Assert.True(Log.IndexOf("/goatdrone/install?") < Log.IndexOf("/goatdrone/access?"));
            foreach (string call in new[] { "bgm bgm_title", "ad banner load", "ad interstitial load", "cached ad cache Default", "video ad configure", "social sign-in", "push initialize" })
                Assert.Contains(call, Log);
            Assert.Same(Find("ShopGoat1").transform, Find("OrbitCamera").GetComponent<SmoothOrbit>().target);

            // A second launch with the same prefs sends only an access request. The install count
            // in Log stays at 1.
            Start(IPhone);
            List<string> later = Receive(listener, 1);
            Assert.StartsWith("/goatdrone/access?install=" + PlayerPrefsMaster.GetInstallationDate() + "&", later[0]);
            Assert.Equal(1, Count("/goatdrone/install?"));
        } finally {
            // This runs even when an assertion fails, and it resets the host before the listener
            // stops.
            Environment.SetEnvironmentVariable("GAME_WEB_HOST", "127.0.0.1:9");
            listener.Stop();
        }
    }

    [Fact]
    public void ExpansionFileIsAskedForOnlyWhenMissing()
    {
        Start(Android);
        Assert.Contains("expansion download asked for", Log);
        // The real expansion path is kept so it can be restored after the no-storage case.
        string folder = GooglePlayDownloader.GetExpansionFilePath();
        // With this directory the game shows the external-storage message, yet the tap still opens
        // stage select.
        Environment.SetEnvironmentVariable("GAME_EXPANSION_DIR", "/no-storage/expansion");
        try {
            Start(Android);
            Run("tap 900 400");
            Assert.Contains("label \"External storage is not available!\"", Screen);
            Assert.Contains("Number \"STAGE 1\"", Screen);
        } finally {
            Environment.SetEnvironmentVariable("GAME_EXPANSION_DIR", folder);
        }
        // Both main and patch obb files are created. After this launch, Count staying at 1 shows
        // that neither the no-storage launch nor this one logged a new download request.
        System.IO.Directory.CreateDirectory(folder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "main.1.game.obb"), "");
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "patch.1.game.obb"), "");
        try {
            Start(Android);
            Assert.Equal(1, Count("expansion download asked for"));
        } finally {
            // The folder is removed recursively even if the assertion fails.
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void StageSelectShowsTheStageAndWrapsAndGoesHome()
    {
        // With stage 2 unlocked, stage select opens on stage 2, the highest unlocked stage.
        PlayerPrefsMaster.UnlockStage(2);
        Start();
        Run("tap 900 400");
        Assert.Contains("Number \"STAGE 2\"", Screen);
        Assert.Contains("Name \"GRAND THEFT GOAT\"", Screen);
        Assert.Contains("HighScoreValue \"120\"", Screen);
        Assert.Contains("BestRecordValue \"190.00\"", Screen);
        // The shown high score matches the value stored for stage 2.
        Assert.Equal(120, PlayerPrefsMaster.GetHighScore(2));
        // The right arrow wraps from stage 2 to stage 1, and the left arrow wraps back to stage 2.
        Run("tap 1080 400");
        Assert.Contains("Number \"STAGE 1\"", Screen);
        Run("tap 50 400");
        Assert.Contains("Number \"STAGE 2\"", Screen);
        // The top-right tap returns to the main menu and removes the stage select GUI.
        Run("tap 1070 60");
        Assert.Contains("GUIMain/Start", Screen);
        Assert.DoesNotContain("GUIStageSelect", Screen);
    }

    [Fact]
    public void StageArrowsHideWithOneStage()
    {
        Start();
        Run("tap 900 400");
        // With only stage 1 unlocked, neither arrow is on screen.
        Assert.DoesNotContain("IdRight", Screen);
        Assert.DoesNotContain("IdLeft", Screen);
    }

    [Fact]
    public void ScoreAttackButtonStartsTheStageAndTheRecording()
    {
        Start(IPhone);
        // The 50,30 tap turns REC on first, so Score Attack begins recording. Log order shows
        // recording starts before Stage1 loads.
        Run("tap 50 30", "tap 900 400", ScoreAttack);
        // Advancing 1.1 seconds lets the scene change take effect before loadedLevelName is read.
        Frames(1.1f);
        Assert.Equal(90, World.timeLimit);
        Assert.Equal(World.GameMode.ScoreAttack, World.gameMode);
        Assert.Equal("Stage1", Application.loadedLevelName);
        Assert.Contains("recording started", Log);
        Assert.True(Log.IndexOf("recording started") < Log.IndexOf("scene Stage1"));
    }

    [Theory]
    [InlineData(Adventure, World.GameMode.Adventure, 150)]
    [InlineData(TimeAttack, World.GameMode.TimeAttack, 0)]
    [InlineData(FreeRun, World.GameMode.FreeRun, 0)]
    public void ModeButtonsSetTheirTimeLimits(string tap, World.GameMode mode, float limit)
    {
        // Stage 2 is unlocked so each mode loads Stage2. Without the REC tap, no recording starts.
        // Adventure gets 150 seconds; the other modes get 0.
        PlayerPrefsMaster.UnlockStage(2);
        Start();
        Run("tap 900 400", tap);
        Frames(1.1f);
        Assert.Equal(limit, World.timeLimit);
        Assert.Equal(mode, World.gameMode);
        Assert.Equal("Stage2", Application.loadedLevelName);
        Assert.DoesNotContain("recording started", Log);
    }

    [Fact]
    public void ShopBuysWhatTheCashPaysAndEquips()
    {
        // 150 cash buys the 100-priced skin 2, leaving 50.
        PlayerPrefsMaster.AddCashTo(150);
        Start();
        Run("tap 900 300");
        Assert.Contains("ListItem1 \"THE GOAT\"", Screen);
        Assert.Contains("ListPrice1 \"SOLD\"", Screen);
        Assert.Contains("ListPrice2 \"100\"", Screen);
        // A red price marks an item the current cash can't cover; white marks one it can.
        Assert.Equal(Color.red, Find("GUIShop/ListPrice4").guiText.color);
        Assert.Equal(Color.white, Find("GUIShop/ListPrice2").guiText.color);

        Run("tap 900 408");
        Assert.NotNull(Find("ShopGoat2"));
        Assert.Contains("Purchase \"BUY\"", Screen);
        Run("tap 40 390");
        Assert.True(PlayerPrefsMaster.IsSkinUnlocked(2));
        Assert.Equal(50, PlayerPrefsMaster.GetCash());
        Assert.Equal(2, PlayerPrefsMaster.GetCurrentSkinGoat());
        Assert.Contains("ListPrice2 \"SOLD\"", Screen);
        Assert.Contains("GUIShop/Cash \"50\"", Screen);

        // With 50 left, the buy tap on the next item changes neither skin 3 nor cash.
        Run("tap 900 316", "tap 40 390");
        Assert.False(PlayerPrefsMaster.IsSkinUnlocked(3));
        Assert.Equal(50, PlayerPrefsMaster.GetCash());

        // Selecting an owned skin turns the button into EQUIP, and tapping it makes skin 1 current
        // again.
        Run("tap 900 500");
        Assert.Contains("Purchase \"EQUIP\"", Screen);
        Run("tap 40 390");
        Assert.Equal(1, PlayerPrefsMaster.GetCurrentSkinGoat());

        // The next page starts with MILK GOAT and swaps the preview to ShopGoat5.
        Run("tap 1080 160");
        Assert.Contains("ListItem1 \"MILK GOAT\"", Screen);
        Assert.NotNull(Find("ShopGoat5"));
        // Going home removes the shop preview and brings back ShopGoat1.
        Run("tap 1070 60");
        Assert.Contains("GUIMain/Start", Screen);
        Assert.NotNull(Find("ShopGoat1"));
        Assert.Null(Find("ShopGoat5"));
    }

    [Fact]
    public void ShopPagesWrapThroughThePackListOnIPhone()
    {
        Start(IPhone);
        // On iPhone the page list includes the currency-pack page and wraps. Paging left from the
        // first skin page reaches the pack page, then THE ZOMBEE; paging right reverses that path.
        Run("tap 900 300", "tap 980 160");
        Assert.Contains("ListItem1 \"5000\"", Screen);
        Run("tap 980 160");
        Assert.Contains("ListItem1 \"THE ZOMBEE\"", Screen);
        Run("tap 1080 160");
        Assert.Contains("ListItem1 \"5000\"", Screen);
        Run("tap 1080 160");
        Assert.Contains("ListItem1 \"THE GOAT\"", Screen);
    }

    [Fact]
    public void ShopPagesStopAtTheEndsOffIPhone()
    {
        Start();
        Run("tap 900 300", "tap 980 160");
        Assert.Contains("ListItem1 \"THE GOAT\"", Screen);
        // Off iPhone, paging left at the first page stays put, and six right taps end on the last
        // page, THE ZOMBEE.
        for (int i = 0; i < 6; i++)
            Run("tap 1080 160");
        Assert.Contains("ListItem1 \"THE ZOMBEE\"", Screen);
    }

    [Fact]
    public void CurrencyPacksAreUnpaidUnlessTheMarketPays()
    {
        Start(IPhone);
        Run("tap 900 300", "tap 100 450");
        Assert.Contains("ListItem1 \"5000\"", Screen);
        Assert.Contains("ListPrice3 \"4.99\"", Screen);
        // While the market doesn't pay, buying DG_BAA_S logs unpaid, leaves cash at 0 and shows no
        // cover.
        Run("tap 900 500");
        Frames(0.6f);
        Assert.Contains("store asks the market for DG_BAA_S: unpaid", Log);
        Assert.Equal(0, PlayerPrefsMaster.GetCash());
        Assert.DoesNotContain("cover", Screen);

        // Once the market pays, the pack at 408 adds 18000, and the cash label updates to match.
        StoreInventory.marketPays = true;
        Run("tap 900 408");
        Assert.Equal(18000, PlayerPrefsMaster.GetCash());
        Assert.Contains("GUIShop/Cash \"18000\"", Screen);
    }

    [Fact]
    public void CurrencyPacksAreIPhoneOnly()
    {
        Start();
        Run("tap 900 300", "tap 100 450");
        // Off iPhone the pack tab shows no reward list and never asks the store.
        Assert.DoesNotContain("GUIShop/Reward", Screen);
        Assert.DoesNotContain("store asks", Log);
    }

    [Fact]
    public void CreditsButtonFadesOutAndLoadsCredit()
    {
        Start();
        // The cover appears first, and Credit loads after 1.1 seconds of frames.
        Run("tap 1050 200");
        Assert.Contains("cover", Screen);
        Frames(1.1f);
        Assert.Equal("Credit", Application.loadedLevelName);
    }

    [Fact]
    public void OfferWallOpensThroughTheBridgeOrThePromotionWall()
    {
        Start();
        // Off iPhone the wall opens through a showWall bridge call. On iPhone the promotion wall
        // is shown instead.
        Run("tap 900 200");
        Assert.Contains(".showWall(", Log);
        Start(IPhone);
        Run("tap 900 200");
        Assert.Contains("promotion wall shown", Log);
    }

    [Fact]
    public void GameCenterAndRecButtonsOnIPhone()
    {
        Start(IPhone);
        // The Game Center button opens the leaderboard. Each 50,30 tap then flips the REC label on
        // and off.
        Run("tap 760 200");
        Assert.Contains("social leaderboard", Log);
        Run("tap 50 30");
        Assert.Contains("Rec \"REC ON\"", Screen);
        Run("tap 50 30");
        Assert.Contains("Rec \"REC OFF\"", Screen);
    }
}
