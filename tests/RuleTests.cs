/*
 * Checks PlayerPrefsMaster's saved-data rules by calling it directly, with no host started: skin
 * ids and lookups, unlock bits, cash, and the one-way updates of scores, records and stages, plus
 * each stage's fixed limit and defaults. Every test starts from the prefs GameTest has emptied.
 */
using System.Linq;
using Xunit;
using Skin = PlayerPrefsMaster.Skin;

/// <summary>The prefs rules the jobs rest on: skins, unlocks, cash, scores, records and limits.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void GoatSkinsAreOneToTwentyOneAndDroneOneIsTwentyTwo()
    {
        Assert.Equal(Enumerable.Range(1, 21), Skin.GetAllGoatSkins().Select(s => s.id));
        Assert.Equal(new[] { 22 }, Skin.GetAllDroneSkins().Select(s => s.id));
        Assert.Equal(PlayerPrefsMaster.SkinType.Drone, Skin.GetDroneSkin(1).type);
        Assert.Equal(new[] { 5, 6 }, Skin.GetGoatSkins(5, 6).Select(s => s.id));
        // An id past the last skin, 23 here, gives a skin whose id is 0 rather than failing.
        Assert.Equal(0, Skin.Get(23).id);
    }

    [Fact]
    public void UnlockingASkinKeepsTheOthers()
    {
        // Unlocking 1, 22 and 3 in turn leaves all three unlocked, so each unlock adds to what is
        // stored instead of replacing it.
        PlayerPrefsMaster.UnlockSkin(1);
        PlayerPrefsMaster.UnlockSkin(22);
        PlayerPrefsMaster.UnlockSkin(3);
        Assert.True(PlayerPrefsMaster.IsSkinUnlocked(1) && PlayerPrefsMaster.IsSkinUnlocked(3) && PlayerPrefsMaster.IsSkinUnlocked(22));
        Assert.False(PlayerPrefsMaster.IsSkinUnlocked(2));
        Assert.False(PlayerPrefsMaster.IsSkinUnlocked(21));
    }

    [Fact]
    public void CashAddsOverwritesAndSpends()
    {
        PlayerPrefsMaster.AddCashBy(30);
        PlayerPrefsMaster.AddCashBy(12);
        Assert.Equal(42, PlayerPrefsMaster.GetCash());
        PlayerPrefsMaster.UseCash(40);
        Assert.Equal(2, PlayerPrefsMaster.GetCash());
        // AddCashTo sets the total outright: the 2 left after spending becomes 7, not 9.
        PlayerPrefsMaster.AddCashTo(7);
        Assert.Equal(7, PlayerPrefsMaster.GetCash());
    }

    [Fact]
    public void ScoresOnlyRiseRecordsOnlyFallAndStagesOnlyUnlockForward()
    {
        PlayerPrefsMaster.UpdateHighScore(2, 50);
        PlayerPrefsMaster.UpdateHighScoreIfNeeded(2, 40);
        Assert.Equal(50, PlayerPrefsMaster.GetHighScore(2));
        PlayerPrefsMaster.UpdateHighScoreIfNeeded(2, 60);
        Assert.Equal(60, PlayerPrefsMaster.GetHighScore(2));

        // With no record stored the read gives 0, and a 30 second run does not replace it; only
        // UpdateBestRecord writes the first record, after which a slower 31 is ignored and a
        // faster 29.5 is kept.
        PlayerPrefsMaster.UpdateBestRecordIfNeeded(2, 30f);
        Assert.Equal(0f, PlayerPrefsMaster.GetBestRecord(2));
        PlayerPrefsMaster.UpdateBestRecord(2, 30f);
        PlayerPrefsMaster.UpdateBestRecordIfNeeded(2, 31f);
        Assert.Equal(30f, PlayerPrefsMaster.GetBestRecord(2));
        PlayerPrefsMaster.UpdateBestRecordIfNeeded(2, 29.5f);
        Assert.Equal(29.5f, PlayerPrefsMaster.GetBestRecord(2));

        // Asking for stage 2 while 3 is unlocked keeps 3; from 4, asking for 5 also keeps 4.
        PlayerPrefsMaster.UnlockStage(3);
        PlayerPrefsMaster.UnlockStageIfNeeded(2);
        Assert.Equal(3, PlayerPrefsMaster.GetUnlockedStages());
        PlayerPrefsMaster.UnlockStageIfNeeded(4);
        PlayerPrefsMaster.UnlockStageIfNeeded(5);
        Assert.Equal(4, PlayerPrefsMaster.GetUnlockedStages());
    }

    /// <summary>
    /// The last row pins what stage 9, outside 1 to 4, gets: a 120 second limit and 999 for the
    /// default score, the default record and the difficult score.
    /// </summary>
    [Theory]
    [InlineData(1, 120f, 100, 130f, 150)]
    [InlineData(2, 150f, 120, 190f, 180)]
    [InlineData(3, 210f, 50, 230f, 65)]
    [InlineData(4, 120f, 80, 260f, 150)]
    [InlineData(9, 120f, 999, 999f, 999)]
    public void EachStageHasItsLimitAndDefaults(int stage, float limit, int score, float record, int difficultScore)
    {
        Assert.Equal(limit, PlayerPrefsMaster.GetAdventureTimeLimit(stage));
        Assert.Equal(score, PlayerPrefsMaster.GetDefaultHighScore(stage));
        Assert.Equal(record, PlayerPrefsMaster.GetDefaultBestRecord(stage));
        Assert.Equal(difficultScore, PlayerPrefsMaster.GetDifficultHighScore(stage));
    }
}
