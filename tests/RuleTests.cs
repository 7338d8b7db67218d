/*
 * Checks the rules under the jobs on night 01 and the other nights: which tile moves are refused,
 * which of them cost a life, the grade given by the press time within a beat, the half-second sync
 * limit for a merged piece, edges and empty cells, wrapping after the last night, retry from the
 * pause screen, Escape on game over, and the height of an item's tile. It uses the same command
 * driver and beat timing as the job tests.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void FloorRules()
    {
        // White moves to (2, 4) and then to (2, 3), and both tiles turn white.
        Run("click PlayButtonClicked", "key D", "key W");
        Assert.Equal("White", Floor(2, 3));

        // Back onto its own colour: refused, and free.
        Run("key S");
        // The move down to (2, 4), a tile White coloured itself, is refused with no life lost.
        Assert.Equal(At(2, 3), Find("WhitePlayer").position);
        Assert.Equal(3, Lives(UI.WhiteLivesList));

        // Onto the other colour with no note: refused, and a life.
        Run("key A");
        Assert.Equal(At(2, 3), Find("WhitePlayer").position);
        Assert.Equal("Black", Floor(1, 3));
        // The black tile keeps its colour after the refused move.
        Assert.Equal(2, Lives(UI.WhiteLivesList));
    }

    [Fact]
    public void HitWindowGrades()
    {
        // Beat 4.2, 0.2 beat late: Good.
        Run("click PlayButtonClicked", "wait 4.1", "key W");
        // The late press still moves White onto the black tile (1, 3).
        Assert.Equal("Good", UI.WhiteGradingText.text);

        // Beat 7.63, 0.37 beat early: Bad.
        Run("wait 1.7", "key W");
        Assert.Equal("Bad", UI.WhiteGradingText.text);
        // Both graded moves counted, taking White from row 4 to row 2 with no life lost.
        Assert.Equal(At(1, 2), Find("WhitePlayer").position);
        Assert.Equal(3, Lives(UI.WhiteLivesList));

        // Beat 12.6, past the half-beat window: refused, and a life.
        Run("wait 2.4667", "key W");
        Assert.Equal(At(1, 2), Find("WhitePlayer").position);
        Assert.Equal(2, Lives(UI.WhiteLivesList));
    }

    [Fact]
    public void APartnerPressLaterThanHalfASecondIsNotInSync()
    {
        Run("click PlayButtonClicked", "key D", "key D", "key W", "wait 0.55", "key UpArrow");

        // Not in sync, the merged piece needs notes for (3, 3): neither half has one.
        Assert.Equal(At(3, 4), Find("MixedPlayer").position);
        // Each half of the merged piece loses one life for its refused move.
        Assert.Equal(2, Lives(UI.WhiteLivesList));
        Assert.Equal(2, Lives(UI.BlackLivesList));
    }

    [Fact]
    public void EdgesAndMissingTilesRefuseAMoveForFree()
    {
        // For White, Down from row 4 and Left onto the empty cell (0, 4) are refused. For Black,
        // the first Right moves to (4, 4) and the second one would leave the five-column layout.
        Run("click PlayButtonClicked", "key S", "key A", "key RightArrow", "key RightArrow");

        Assert.Equal(At(1, 4), Find("WhitePlayer").position);
        Assert.Null(Floor(0, 4));
        Assert.Equal(At(4, 4), Find("BlackPlayer").position);
        Assert.Equal(3, Lives(UI.WhiteLivesList));
        Assert.Equal(3, Lives(UI.BlackLivesList));

        // On a layout wider than it is tall, each tile keeps its cell and the edges are the layout's.
        var level = Resources.Load<LevelObject>("TutorialLevel");
        var layout = level.CSV;
        level.CSV = Resources.Load<TextAsset>("Layouts/Wide");
        try
        {
            // R rebuilds the night from the wide layout. White steps left to (0, 4), and Black's
            // two Rights reach (5, 4), past where the old edge was. The Down presses are refused
            // at the bottom row.
            Run("key R", "key A", "key S", "key RightArrow", "key RightArrow", "key DownArrow");
        }
        finally
        {
            level.CSV = layout;
        }
        // A tile in column 5 of row 0 shows that the index keeps the wide layout's column count.
        Assert.Equal("Gray", Floor(5, 0));
        Assert.Equal(At(0, 4), Find("WhitePlayer").position);
        Assert.Equal(At(5, 4), Find("BlackPlayer").position);
    }

    [Fact]
    public void AfterTheLastNightNextSongAndContinuePlayNightOne()
    {
        WinNightOne();
        // These command runs win nights 02 and 03, so the victory screen now belongs to the last
        // night.
        Run("click NextSongButtonClicked", "key W", "key A", "wait 3.9", "key W", "wait 1.95", "key W", "wait 1.95",
            "key W", "key W", "key D", "key D", "key D");
        Run("click NextSongButtonClicked", "key A", "key A", "key W", "key W", "wait 3.5", "key W", "key W", "key W",
            "key W", "key D", "key D", "key D");
        Assert.Equal("NIGHT 03", UI.VictoryNightNumberText.text);

        // NextSong after the last night goes back to night 01, and Continue does the same.
        Run("click NextSongButtonClicked");
        Assert.Equal("NIGHT 01", UI.GameplayNightNumberText.text);
        Run("click QuitButtonClicked", "click ContinueButtonClicked");
        Assert.Equal("NIGHT 01", UI.GameplayNightNumberText.text);
    }

    [Fact]
    public void RetryFromThePauseScreenStopsTheRunningNight()
    {
        Run("click PlayButtonClicked", "wait 3", "click PauseButtonClicked", "click RetryButtonClicked", "wait 0.5", "key D");

        Assert.False(UI.PauseCanvas.activeSelf);
        // Only one floor exists, so the retry removed the paused night's floor before it built the
        // new one.
        Assert.Single(Engine.Roots, o => o.name == "FloorParentObject");
        Assert.Empty(ActiveNotes);
        Assert.Equal(At(2, 4), Find("WhitePlayer").position);
        // White moves alone to (2, 4), and no merged piece is left over from the night that was
        // stopped.
        Assert.Equal(Vector3.zero, Find("MixedPlayer").localScale);
    }

    [Fact]
    public void EscapeOnGameOverDoesNotPause()
    {
        Run("click PlayButtonClicked", "wait 10", "key Escape");

        Assert.True(UI.GameOverCanvas.activeSelf);
        Assert.False(UI.PauseCanvas.activeSelf || UI.GameplayCanvas.activeSelf);
        // Escape neither opens the pause screen nor pauses the song while the game-over screen is
        // up.
        Assert.DoesNotContain("pauses", Heard);

        Run("click RetryButtonClicked");
        Assert.True(UI.GameplayCanvas.activeSelf);
    }

    [Fact]
    public void AnItemsTileSinksUntilItIsTaken()
    {
        Run("click PlayButtonClicked");
        // The key hangs over the cell of tile (1, 0), and this is its entry in the list.
        var keyTile = Core.Instance.GetLevelManager().FloorPlanList[1].transform;
        // While the tile holds an item it sits half a unit lower.
        Assert.Equal(-0.5f, keyTile.position.y);

        TakeTheKey();
        // White now stands on the tile after taking the key, and the tile sinks to -1.
        Assert.Equal(-1f, keyTile.position.y);

        Run("key S");
        // Once White steps off, the empty tile rises back to 0.
        Assert.Equal(0f, keyTile.position.y);
    }
}
