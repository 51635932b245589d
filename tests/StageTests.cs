/*
 * Plays the game's scenes through the host and checks what a player would see, hear and keep: the
 * credit roll, each mode's stage setup and countdown, timers, pausing, the finish results with
 * their saved scores and records, retry and ads, the sticks and camera, and the stage props. Tests
 * drive it with typed commands, namely taps and touch down, move and up at screen pixels, key
 * presses, frame counts and forced trigger or hit events on named objects, then read objects by
 * name, HUD texts, the screen dump, PlayerPrefsMaster and the log. Frames(seconds) runs
 * ceil(seconds × 60) frames, so Frames(1.1f) is 66.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The credit roll and the stage scenes' jobs, run through the host.</summary>
public class StageTests : GameTest
{
    [Fact]
    public void CreditLinesRiseAndTheHomeButtonReturnsToTitle()
    {
        // The 1050,200 tap on the title opens the credit scene, as the next test confirms by name;
        // after 2.6 seconds the first line has begun rising at x -20 while the third still waits
        // at y -100.
        Start();
        Run("tap 1050 200");
        Frames(2.6f);
        Vector3 first = Find("CreditText1").transform.position;
        Assert.Equal(-20f, first.x, 2);
        Assert.InRange(first.y, -9f, -5f);
        Assert.Equal(-100f, Find("CreditText3").transform.position.y);
        // Nineteen more seconds take the first line out of the scene, so Find no longer sees it,
        // while the third is still there.
        Frames(19);
        Assert.Null(Find("CreditText1"));
        Assert.NotNull(Find("CreditText3"));
        Run("tap 1070 60");
        Frames(2.1f);
        Assert.Equal("Title", Application.loadedLevelName);
    }

    [Fact]
    public void CreditEndsByItselfAfterItsDuration()
    {
        Start();
        Run("tap 1050 200");
        // Left alone the roll is still on Credit at 30 seconds and on Title 2.2 seconds later, so
        // its own end falls between the two.
        Frames(30);
        Assert.Equal("Credit", Application.loadedLevelName);
        Frames(2.2f);
        Assert.Equal("Title", Application.loadedLevelName);
    }

    [Fact]
    public void StageStartsWithTheModesHudAndTheEquippedSkinsThenCountsDown()
    {
        // The skin is chosen before Start so the Goat helper looks for GoatGame2(Clone).
        PlayerPrefsMaster.SetCurrentSkinGoat(2);
        Start();
        Run("tap 900 400", Adventure);
        // Play is split open here: after the 66 frames for the fade and the load, the world is
        // paused for the countdown and the stage is checked before it runs.
        Frames(1.1f);
        Assert.True(World.isPausing());
        Assert.NotNull(Goat);
        Assert.Equal(new Vector3(42, 2.6f, 0), Drone.transform.position);
        Assert.Equal(270f, Drone.transform.eulerAngles.y, 2);
        Assert.Contains("bgm bgm_stage2", Log);
        // Adventure's score reads as keys found out of three, with keys and coins placed and no
        // time-attack marker.
        Assert.Contains("TextScore \"0 / 3\"", Screen);
        Assert.DoesNotContain("IconScore", Screen);
        Assert.NotNull(Find("Key1"));
        Assert.NotNull(Find("Coin1"));
        Assert.Null(Find("Marker1"));
        Frames(4.2f);
        // IndexOf gives -1 for a missing line, so 0 < three also proves the first sound was
        // logged; the chain then fixes the order 3, 2, 1 and the goat's sound after them.
        int three = Log.IndexOf("se se_countdown3"), two = Log.IndexOf("se se_countdown2"), one = Log.IndexOf("se se_countdown1");
        Assert.True(0 < three && three < two && two < one && one < Log.IndexOf("se se_goat2"));
        Assert.False(World.isPausing());
    }

    [Theory]
    [InlineData(TimeAttack, false, false, true)]
    [InlineData(ScoreAttack, true, false, false)]
    [InlineData(FreeRun, true, false, false)]
    public void EachModeShowsItsPieces(string mode, bool coins, bool keys, bool marker)
    {
        Play(mode);
        Assert.Equal(coins, Find("Coin1") != null);
        Assert.Equal(keys, Find("Key1") != null);
        Assert.Equal(marker, Find("Marker1") != null);
        // Marker2 is absent in every mode at the start; in Time Attack it appears only once
        // Marker1 is triggered.
        Assert.Null(Find("Marker2"));
    }

    [Fact]
    public void StageThreeHidesCanonBallsAndCountsDownWithIyopon()
    {
        // With stage 3 unlocked the run logs bgm_stage6 and se_iyo instead of the numbered
        // countdown, and has no CanonBall.
        PlayerPrefsMaster.UnlockStage(3);
        Play(FreeRun);
        Assert.Null(Find("CanonBall"));
        Assert.Contains("bgm bgm_stage6", Log);
        Assert.Contains("se se_iyo", Log);
        Assert.DoesNotContain("se se_countdown3", Log);
    }

    [Fact]
    public void TimeLimitCountsDownTicksAndEndsInTimeOver()
    {
        Play(ScoreAttack);
        // Just after the countdown a score attack shows 89; 89.9 more seconds, 5394 frames, take
        // it to the end with exactly ten se_timelimit lines, counted by splitting the whole log on
        // that line.
        Assert.Equal("89", Text("GUI/Header/TextTime"));
        Frames(89.9f);
        Assert.Equal(10, Count("se se_timelimit"));
        Assert.Contains("se se_timeover", Log);
        Assert.Contains("Head \"TIME OVER\"", Screen);
        Assert.True(World.isPausing());
    }

    [Fact]
    public void WithoutALimitTheTimerCountsUp()
    {
        Play(TimeAttack);
        Frames(2);
        // Counting up, two seconds must read between 2 and 2.4, allowing 0.4 seconds of slack.
        Assert.InRange(float.Parse(Text("GUI/Header/TextTime")), 2f, 2.4f);
    }

    [Fact]
    public void PauseStopsPlayAndResumeGoesOnAndTitleLeaves()
    {
        Play(FreeRun);
        // The 1090,600 tap pauses; gravity is zero while paused and comes back on Resume at
        // 560,370, with the sticks hidden and shown in step.
        Run("tap 1090 600");
        Assert.True(World.isPausing());
        Assert.Equal(Vector3.zero, Physics.gravity);
        Assert.Contains("Pause/Resume", Screen);
        Assert.DoesNotContain("StickMove", Screen);
        Run("tap 560 370");
        Assert.False(World.isPausing());
        Assert.NotEqual(Vector3.zero, Physics.gravity);
        Assert.Contains("StickMove", Screen);
        // Pausing again and tapping 560,260 goes back to Title; leaving this way leaves the video
        // ad counter at 0, unlike Retry below.
        Run("tap 1090 600", "tap 560 260");
        Frames(1.1f);
        Assert.Equal("Title", Application.loadedLevelName);
        Assert.Equal(0, TitleGUI.videoAdCall);
    }

    [Fact]
    public void AndroidBackKeyResumesThePause()
    {
        Play(FreeRun);
        // Play uses the Android OS string by default, and there the back key acts as Resume.
        Run("tap 1090 600", "key back");
        Assert.False(World.isPausing());
        Assert.DoesNotContain("Pause/Resume", Screen);
    }

    [Fact]
    public void ThirdDistinctKeyEndsTheAdventureAndBanksTheCash()
    {
        Play(Adventure, IPhone);
        // Coin1 gives the one cash and Key1 the first key; adding key 1 again by hand and then
        // Key2 still shows 2 / 3, so a key counts once. Key3 then finishes, banks the cash and
        // unlocks stage 2.
        Run("trigger Coin1", "trigger Key1");
        World.getInstance().addKey(1);
        Run("trigger Key2");
        Assert.Equal("2 / 3", Text("GUI/Header/TextScore"));
        Run("trigger Key3");
        Assert.Equal("GREAT !!\nUNLOCKED NEXT STAGE !", Text("GUI/Finish/Head"));
        Assert.Equal(1, PlayerPrefsMaster.GetCash());
        Assert.Equal(2, PlayerPrefsMaster.GetUnlockedStages());
        Frames(3.1f);
        Assert.Contains("GUI/Finish/Resume", Screen);
    }

    [Fact]
    public void AdventureTimeOverShowsTheKeysFound()
    {
        Play(Adventure);
        Run("trigger Key2");
        // 123 seconds pass stage 1's 120 second limit; one key of three does not unlock the next
        // stage.
        Frames(123);
        Assert.Contains("Result \"YOU FOUND 1 / 3 KEYS\"", Screen);
        Assert.Equal(1, PlayerPrefsMaster.GetUnlockedStages());
    }

    [Fact]
    public void ScoreAttackSavesANewScoreAtTimeOver()
    {
        // A stored score of 1 lets two coins be a new score, where the stage-1 default of 100
        // would stand, as the next test shows; 93.2 seconds outlasts the timer and reaches the
        // result text.
        PlayerPrefsMaster.UpdateHighScore(1, 1);
        Play(ScoreAttack, IPhone);
        Run("trigger Coin1", "trigger Coin2");
        Frames(93.2f);
        Assert.Equal("NEW SCORE : 2\nNEXT STAGE UNLOCKED !", Text("GUI/Finish/Result"));
        Assert.Equal(2, PlayerPrefsMaster.GetHighScore(1));
        Assert.Equal(2, PlayerPrefsMaster.GetUnlockedStages());
        Assert.Contains("social score GD_ScoreAttack1 2", Log);
    }

    [Fact]
    public void LowerScoreShowsBothAndEarnsNoDifficultAchievement()
    {
        Play(ScoreAttack, IPhone);
        Frames(93.2f);
        // A score of 0 stays under stage 1's difficult score of 150, so no GD_ScoreAttack_D1
        // report is logged.
        Assert.Equal("HIGH SCORE : 100\nSCORE : 0", Text("GUI/Finish/Result"));
        Assert.Equal(100, PlayerPrefsMaster.GetHighScore(1));
        Assert.DoesNotContain("GD_ScoreAttack_D1", Log);
    }

    [Fact]
    public void TimeAttackMarkersLeadToGoalAndANewRecord()
    {
        Play(TimeAttack, IPhone);
        // Both markers back to back make a run well under a second, beating stage 1's default
        // record of 130; the result text is read 3.1 seconds after GOAL.
        Run("trigger Marker1");
        Assert.NotNull(Find("Marker2"));
        Run("trigger Marker2");
        Assert.Equal("GOAL !!", Text("GUI/Finish/Head"));
        Frames(3.1f);
        Assert.StartsWith("NEW RECORD : \n", Text("GUI/Finish/Result"));
        Assert.InRange(PlayerPrefsMaster.GetBestRecord(1), 0.01f, 1f);
        Assert.Equal(2, PlayerPrefsMaster.GetUnlockedStages());
        Assert.Contains("social score GD_TimeAttack1", Log);
    }

    [Fact]
    public void SlowerRunShowsYourAndTheBestRecord()
    {
        // A stored 1.5 is what makes this run slower: 120 frames between the markers give about
        // two seconds, printed with two decimals above the kept best of 1.50.
        PlayerPrefsMaster.UpdateBestRecord(1, 1.5f);
        Play(TimeAttack);
        Run("trigger Marker1");
        Frames(2);
        Run("trigger Marker2");
        Frames(3.1f);
        Assert.Matches(@"^YOUR RECORD\n2\.\d\d\nBEST RECORD\n1\.50$", Text("GUI/Finish/Result"));
        Assert.Equal(1.5f, PlayerPrefsMaster.GetBestRecord(1));
    }

    [Fact]
    public void RetryReloadsTheStageAndTheRecordingIsShared()
    {
        Start(IPhone);
        Run("tap 50 30", "tap 900 400", TimeAttack);
        // 5.3 seconds covers the 1.1 and 4.2 that Play waits, after which Everyplay is recording;
        // the finish shares the recording with stage, mode and time and stops it.
        Frames(5.3f);
        Assert.True(Everyplay.IsRecording());
        Run("trigger Marker1", "trigger Marker2");
        Frames(6.2f);
        Assert.Contains("recording share {stage=1, mode=Time Attack Mode, time=", Log);
        Assert.False(Everyplay.IsRecording());
        // The 400,150 tap is Retry: Stage1 is loaded a second time and the video ad counter goes
        // from 0 to 1.
        Run("tap 400 150");
        Frames(1.1f);
        Assert.Equal(2, Count("scene Stage1"));
        Assert.Equal(1, TitleGUI.videoAdCall);
    }

    [Theory]
    [InlineData(0, "video ad shown")]
    [InlineData(2, "cached ad show Default")]
    [InlineData(3, "ad interstitial load")]
    public void TheAdCounterChoosesAVideoACachedAdOrAnInterstitial(int counter, string ad)
    {
        // With a video available and an ad cached, the counter picks the ad: 0 shows the video, 2
        // the cached ad and 3 an interstitial, whose load line appears twice; each Retry adds one
        // to the counter.
        Play(TimeAttack);
        Run("trigger Marker1", "trigger Marker2");
        Frames(13);
        AdColony.videoAvailable = true;
        Chartboost.CBBinding.cached = true;
        TitleGUI.videoAdCall = counter;
        Run("tap 400 150");
        Frames(1.1f);
        Assert.Equal(ad == "ad interstitial load" ? 2 : 1, Count(ad));
        Assert.Equal(ad == "video ad shown", Log.Contains("video ad shown"));
        Assert.Equal(ad == "cached ad show Default", Log.Contains("cached ad show"));
        Assert.Equal(2, Count("scene Stage1"));
        Assert.Equal(counter + 1, TitleGUI.videoAdCall);
    }

    [Fact]
    public void GoStickLiftsTheDroneWhichLandsAsTheGoatAndRuns()
    {
        Play(FreeRun);
        float start = Drone.transform.position.y;
        // Touches take an optional finger id; pushing the touch at 1032,104 up by 56 pixels lifts
        // the drone more than a unit within a second.
        Run("down 1032 104 1", "move 1032 160 1");
        Frames(1);
        Assert.True(Drone.transform.position.y > start + 1);
        // Pulling the stick down lets the drone sink until its collider turns into a trigger,
        // which the loop waits for over at most 240 frames.
        Run("move 1032 48 1");
        float lowest = float.MaxValue;
        for (int i = 0; i < 240 && !Drone.collider.isTrigger; i++) {
            Run("frames 1");
            if (!Drone.collider.isTrigger)
                lowest = Math.Min(lowest, Drone.transform.position.y);
        }
        Assert.True(Drone.collider.isTrigger);
        // Held at 0.7 above the ground each frame; a frame's fall is at most a little below.
        Assert.InRange(lowest, -2.5f, -2.2f);
        // Once released, the goat stands at -2.95 with the drone 0.2 above it; the touch at
        // 104,104 then runs it more than a unit toward -x, and the camera pivot follows its x.
        Run("up 1", "frames 30");
        Assert.Equal(-2.95f, Goat.transform.position.y, 3);
        Assert.Equal(Goat.transform.position.y + 0.2f, Drone.transform.position.y, 3);
        float x = Goat.transform.position.x;
        Run("down 104 104", "move 104 160", "frames 30");
        Assert.True(Goat.transform.position.x < x - 1);
        Vector3 pivot = Find("CameraPivot").transform.position;
        Assert.Equal(Goat.transform.position.x, pivot.x, 1);
    }

    [Fact]
    public void DragTurnsTheCameraWhileTheSticksRest()
    {
        Play(FreeRun);
        float yaw = Find("CameraPivot").transform.eulerAngles.y;
        // A 100 pixel drag, from 600 to 700, turns the camera 10 degrees.
        Run("down 600 300", "move 700 300");
        Assert.Equal(10f, Mathf.DeltaAngle(yaw, Find("CameraPivot").transform.eulerAngles.y), 2);
    }

    [Fact]
    public void DroneTiltStaysWithinTheBalanceLimit()
    {
        Play(FreeRun);
        // Both sticks pushed 62 pixels up for two seconds tilt the drone's pitch to between 25 and
        // 30 degrees, and no frame goes past 30.
        Run("down 1032 104 1", "move 1032 166 1", "down 104 104", "move 104 166");
        float pitch = 0;
        for (int i = 0; i < 120; i++) {
            Run("frames 1");
            pitch = Mathf.DeltaAngle(0, Drone.transform.localEulerAngles.x);
            Assert.True(pitch <= 30.01f);
        }
        Assert.InRange(pitch, 25f, 30.01f);
    }

    [Fact]
    public void StickTakesTouchesInItsGrownAreaAndSkipsMovesPastTheThreshold()
    {
        Play(FreeRun);
        ControllerStick go = ControllerStick.getInstance(ControllerStick.StickType.Go);
        // A down at 960, 72 pixels left of 1032, still takes the go stick; 32 pixels up reads 0.5,
        // and a jump to 132 pixels is skipped, leaving 0.5. After up it is neutral with no entry,
        // and a down at 950, 82 pixels left, is not taken.
        Run("down 960 104 1");
        Assert.False(go.isNeutral);
        Run("move 960 136 1");
        Assert.Equal(0.5f, go.EntryPercent().y);
        Run("move 960 236 1");
        Assert.Equal(0.5f, go.EntryPercent().y);
        Run("up 1");
        Assert.True(go.isNeutral);
        Assert.Equal(Vector2.zero, go.EntryPosition());
        Run("down 950 104 1");
        Assert.True(go.isNeutral);
    }

    [Fact]
    public void CoinAddsScoreAndCashAndDrugRaisesThresholds()
    {
        Play(ScoreAttack);
        // One coin adds 1 to both score and cash; the drug then sets the player's two thresholds
        // to 33 and 1320.
        Run("trigger Coin1");
        Assert.Equal("1", Text("GUI/Header/TextScore"));
        Assert.Equal("1", Text("GUI/Header/TextCash"));
        Assert.Null(Find("Coin1"));
        Run("trigger Drug");
        Assert.Equal(33f, Player.getInstance().gyroTreshold, 3);
        Assert.Equal(1320f, Player.getInstance().hoverTreshold, 3);
        Assert.Null(Find("Drug"));
    }

    [Fact]
    public void LaunchersAndBoostsMoveThePlayer()
    {
        Play(FreeRun);
        Rigidbody body = Drone.rigidbody;
        // Each launcher fires as a trigger on the drone's body: the speed panel pushes along +z
        // and faces it to yaw 0, and the high-speed zone and invisible wall add more.
        Run("trigger SpeedPanel");
        Assert.True(body.velocity.z > 0.04f);
        Assert.Equal(0f, Mathf.DeltaAngle(0, Drone.transform.eulerAngles.y), 1);
        float z = body.velocity.z;
        Run("trigger HighSpeedZone stay");
        Assert.True(body.velocity.z > z + 0.45f);
        Run("trigger InvisibleWall");
        Assert.True(body.velocity.z > z + 10f);
        float y = body.velocity.y;
        Run("frames 1");
        // natural is one unaided frame's change in vertical speed, so Marilyn must add at least
        // 0.03 over it.
        float natural = body.velocity.y - y;
        y = body.velocity.y;
        Run("trigger Marilyn");
        Assert.True(body.velocity.y - y > natural + 0.03f);

        // The shuttle holds the drone at 230,-2,100 within 30 frames, then sends it past z 105 at
        // over 8; the canon throws it up at more than 15 from x 120, and the parachute is used up
        // and makes the drone's collider a trigger.
        Run("trigger Shuttle", "frames 30");
        Assert.True(Vector3.Distance(new Vector3(230, -2f, 100), Drone.transform.position) < 0.01f);
        Frames(1.6f);
        Assert.True(Drone.transform.position.z > 105);
        Assert.True(body.velocity.z > 8f);

        Run("trigger Canon");
        Assert.True(body.velocity.y > 15f);
        Assert.Equal(120f, Drone.transform.position.x, 1);

        Run("trigger Parachute");
        Assert.Null(Find("Parachute"));
        Assert.True(Drone.collider.isTrigger);
    }

    [Fact]
    public void BreakablesCollapseFromSpeedAndWalkersAreKnockedOver()
    {
        Play(ScoreAttack);
        // Hitting at 3,-10,-1 breaks the prop at once for 1 point; knocking over a walker adds 2,
        // turns its gravity on and stops its walking, so its z holds for 60 frames.
        Body.velocity = new Vector3(3, -10, -1);
        Run("trigger Breakables");
        Assert.Null(Find("Breakables"));
        Assert.Contains("effect BreakablesDamage(Clone)", Log);
        Assert.Contains("se se_explosion4", Log);
        Assert.Equal("1", Text("GUI/Header/TextScore"));

        Run("hit Walk");
        Assert.Contains("se se_man", Log);
        Assert.Equal("3", Text("GUI/Header/TextScore"));
        Assert.True(Find("Walk").rigidbody.useGravity);
        Vector3 fallen = Find("Walk").transform.position;
        Run("frames 60");
        Assert.Equal(fallen.z, Find("Walk").transform.position.z, 3);
    }

    [Fact]
    public void SlowHitsDoNoDamageButWakeThePropWhichFallsRestsAndTurnsBackIntoATrigger()
    {
        Play(FreeRun);
        GameObject prop = Find("Breakables");
        // Falling at 30 with only 0.5 and 0.4 sideways does no damage, but the prop wakes and
        // drops to -2.95; a hit at 1,0,1 then damages it without removing it, and after 3 seconds
        // it is a trigger again.
        Body.velocity = new Vector3(0.5f, -30, 0.4f);
        Run("trigger Breakables", "frames 60");
        Assert.DoesNotContain("effect BreakablesDamage", Log);
        Assert.False(prop.collider.isTrigger);
        Assert.Equal(-2.95f, prop.transform.position.y, 3);
        Body.velocity = new Vector3(1, 0, 1);
        Run("hit Breakables");
        Assert.Contains("effect BreakablesDamage(Clone)", Log);
        Assert.NotNull(Find("Breakables"));
        Frames(3);
        Assert.True(prop.collider.isTrigger);
    }

    [Fact]
    public void WalkersWalkAndResetAfterTheirDistance()
    {
        Play(FreeRun);
        Transform walker = Find("WalkRepeat").transform;
        float z = walker.position.z;
        Run("frames 60");
        // A walker covers 2 units in a second; 5 seconds later its z lies between 100 and z + 2,
        // so it has been sent back.
        Assert.Equal(z + 2, walker.position.z, 1);
        Frames(5);
        Assert.InRange(walker.position.z, 100f, z + 2);
        Assert.Equal(-2.95f, walker.position.y, 3);
    }

    [Fact]
    public void TrapsAndRoomsReactToThePlayer()
    {
        Play(FreeRun);
        // Within 12 frames the ninja floor and its parent are gone with an explosion; the sudden
        // wall turns its collider and renderer on.
        Run("trigger NinjaFloor", "frames 12");
        Assert.Null(Find("NinjaFloor"));
        Assert.Null(Find("NinjaFloorParent"));
        Assert.Contains("se se_explosion2", Log);

        Run("trigger SuddenWall");
        GameObject wall = Find("SuddenWallWall");
        Assert.True(wall.collider.enabled && wall.renderer.enabled);
        Assert.Contains("effect SuddenWallEffect(Clone)", Log);

        Run("trigger RotateRoom");
        // The room lifts from -2.4 to -2 while turning 90 degrees about y in 1.2 seconds; switched
        // to x, two turns of 72 frames each point its up vector down.
        Assert.Equal(-2.4f, Find("RotateRoom").transform.position.y, 3);
        Frames(1.2f);
        Assert.Equal(90f, Find("RotateRoomRoom").transform.eulerAngles.y, 2);
        Assert.Equal(-2f, Find("RotateRoom").transform.position.y, 3);
        RotateRoom rotate = Find("RotateRoom").GetComponent<RotateRoom>();
        rotate.y = false;
        rotate.x = true;
        Run("trigger RotateRoom", "frames 72", "trigger RotateRoom", "frames 72");
        Assert.Equal(-1f, (Find("RotateRoomRoom").transform.rotation * Vector3.up).y, 2);

        // Each trigger of the zone flips its target: shown on the first, gone on the second.
        Run("trigger TriggerZoneEnable");
        Assert.NotNull(Find("TriggerZoneEnableTarget"));
        Run("trigger TriggerZoneEnable");
        Assert.Null(Find("TriggerZoneEnableTarget"));
    }

    [Fact]
    public void MoversSpinFallAndRelaunch()
    {
        Play(FreeRun);
        Transform spin = Find("ContinuouseRotation").transform, fall = Find("EternalFall").transform, ball = Find("CanonBall").transform;
        // After 3 seconds, 180 more frames turn the spinner 270 degrees and drop the faller 15
        // units, wrapped into 0 to 50; the canon ball's highest point lies between 11 and 11.3.
        Frames(3);
        float yaw = spin.eulerAngles.y, height = fall.position.y, highest = float.MinValue;
        for (int i = 0; i < 180; i++) {
            Run("frames 1");
            highest = Math.Max(highest, ball.position.y);
        }
        Assert.InRange(Mathf.DeltaAngle(yaw + 270, spin.eulerAngles.y), -0.5f, 0.5f);
        Assert.InRange(fall.position.y, Mathf.Repeat(height - 15, 50) - 0.2f, Mathf.Repeat(height - 15, 50) + 0.2f);
        Assert.InRange(highest, 11f, 11.3f);
    }
}
