/*
 * Drives the game through whole jobs from the main menu: each test boots it, sends clicks, keys
 * and waits through the start program, and then reads canvases, piece positions, tile colours,
 * life icons and the console's sound lines. Time passes only through "wait", so each wait lands on
 * a known beat of the night's song; for example "wait 3" right after Play is beat 2, two beats
 * before White's first note.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of shared/JOBS.md.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartShowsTheMainMenuAndPlaysTheMenuMusic()
    {
        Assert.True(UI.MainMenuCanvas.activeSelf);
        Assert.False(UI.GameplayCanvas.activeSelf || UI.HowToPlayCanvas.activeSelf || UI.CreditCanvas.activeSelf);
        Assert.Contains("plays MenuMusic", Heard);
        var rhythmManager = Core.Instance.GetRhythmManager();
        // A UnityEngine.Object converts to bool as a check that it exists and is not destroyed, so
        // this holds only when all four parts are set up before anything is clicked.
        Assert.True(rhythmManager.Conductor && rhythmManager.MusicNodePool && rhythmManager.WhiteNoteSource && rhythmManager.BlackNoteSource);
    }

    [Fact]
    public void PlayBuildsNightOne()
    {
        Run("click PlayButtonClicked");

        // Null marks cells with no tile, so row 0 here has the goal between two gray tiles, with
        // empty corners on both sides.
        Assert.Equal(new[] { null, "Gray", "Goal", "Gray", null }, Enumerable.Range(0, 5).Select(x => Floor(x, 0)));
        Assert.Equal(new[] { "Black", "Black", "Gray", "White", "White" }, Enumerable.Range(0, 5).Select(x => Floor(x, 1)));
        // At(1, 4) is (10, 3, -40): x grows by 10 per column and z shrinks by 10 per row.
        Assert.Equal(At(1, 4), Find("WhitePlayer").position);
        Assert.Equal(At(3, 4), Find("BlackPlayer").position);
        // The key hangs over the cell of tile (1, 0), with the same x and z as At(1, 0), but at
        // height 9.5 instead of 3.
        Assert.Equal(new Vector3(10, 9.5f, 0), Find("ItemKey").position);
        Assert.Equal(new Vector3(30, 9.5f, 0), Find("ItemScissor").position);
        Assert.Equal(new Vector3(20, 10, 0), Find("GoalSheet").position);
        Assert.True(Find("ItemKey").gameObject.activeSelf && Find("GoalSheet").gameObject.activeSelf);
        Assert.Contains("stops MenuMusic", Heard);
        Assert.Contains("plays 0-Song", Heard);
        Assert.Equal("Moonlit Steps", UI.GameplaySongNameText.text);
        Assert.Equal("NIGHT 01", UI.GameplayNightNumberText.text);
        Assert.Equal(3, Lives(UI.WhiteLivesList));
        Assert.Equal(3, Lives(UI.BlackLivesList));
        Assert.False(UI.MainMenuCanvas.activeSelf);
    }

    [Fact]
    public void ContinuePlaysTheCurrentNight()
    {
        // On a fresh start Continue opens night 01 because no night has been won yet.
        Run("click ContinueButtonClicked");
        Assert.Equal("NIGHT 01", UI.GameplayNightNumberText.text);

        // GiveUp returns to the main menu, where WinNightOne clicks Play again. Its victory is
        // what moves Continue on to night 02.
        Run("click GiveUpClicked");
        WinNightOne();
        Run("click QuitButtonClicked", "click ContinueButtonClicked");

        Assert.Equal("NIGHT 02", UI.GameplayNightNumberText.text);
        Assert.Equal("Checkerboard Waltz", UI.GameplaySongNameText.text);
    }

    [Fact]
    public void HowToPlayPagesAreClampedAndEscapeReturns()
    {
        Run("click HowToPlayButtonClicked");
        Assert.True(UI.HowToPlayCanvas.activeSelf);

        // Three clicks on three pages: the third one finds the last page already open and changes
        // nothing.
        Run("click NextPageButtonClicked", "click NextPageButtonClicked", "click NextPageButtonClicked");
        Assert.Equal(new[] { false, false, true }, UI.HowToPlayPagesList.Select(p => p.activeSelf));
        // The cyan dot marks the open page, and gray marks the others.
        Assert.Equal(new[] { Color.gray, Color.gray, Color.cyan }, UI.HowToPlayPageDotList.Select(d => d.GetComponent<UnityEngine.UI.Image>().color));

        Run("click PreviousPageButtonClicked", "click PreviousPageButtonClicked", "click PreviousPageButtonClicked");
        Assert.Equal(new[] { true, false, false }, UI.HowToPlayPagesList.Select(p => p.activeSelf));
        Assert.Equal(Color.cyan, UI.HowToPlayPageDotList[0].GetComponent<UnityEngine.UI.Image>().color);

        // Escape leaves from page 2, but opening the screen again shows page 1, so the page does
        // not carry over.
        Run("click NextPageButtonClicked", "key Escape");
        Assert.False(UI.HowToPlayCanvas.activeSelf);
        Assert.True(UI.MainMenuCanvas.activeSelf);

        Run("click HowToPlayButtonClicked");
        Assert.True(UI.HowToPlayPagesList[0].activeSelf);
    }

    [Fact]
    public void CreditsOpenAndQuitReturns()
    {
        Run("click CreditsButtonClicked");
        Assert.True(UI.CreditCanvas.activeSelf);

        Run("click QuitButtonClicked");
        Assert.False(UI.CreditCanvas.activeSelf);
        Assert.True(UI.MainMenuCanvas.activeSelf);
    }

    [Fact]
    public void EachPlayerMovesItsPieceOneTile()
    {
        // WASD moves White and the arrow keys move Black, each by one tile. Here they step onto
        // gray tiles, which need no note.
        Run("click PlayButtonClicked", "key D", "key RightArrow");

        Assert.Equal(At(2, 4), Find("WhitePlayer").position);
        Assert.Equal(At(4, 4), Find("BlackPlayer").position);
        // A tile a piece steps onto takes that piece's colour.
        Assert.Equal("White", Floor(2, 4));
        Assert.Equal("Black", Floor(4, 4));
    }

    [Fact]
    public void ANoteIsGradedOrMissed()
    {
        Run("click PlayButtonClicked", "wait 3");
        var note = ActiveNotes.Single();
        // At 3 s only White's beat-4 note is on its way, and it is still above the threshold.
        Assert.InRange(note.position.y, UI.Threshold.transform.position.y, 300f);

        // This is 4 s after Play, exactly beat 4, so the move onto the black tile (1, 3) gets
        // Perfect.
        Run("wait 1", "key W");
        Assert.Equal(At(1, 3), Find("WhitePlayer").position);
        Assert.Equal("Perfect", UI.WhiteGradingText.text);
        Assert.Contains("plays WhiteNote", Heard);
        Assert.Equal(3, Lives(UI.WhiteLivesList));

        // Black lets its note of beat 6 pass.
        Run("wait 2");
        // Black's beat-6 note came at 5 s and had no press, so by 6 s it has cost one life.
        Assert.Equal(2, Lives(UI.BlackLivesList));
        Run("wait 1");
        // By 7 s the White grade from beat 4 has gone blank.
        Assert.Equal("", UI.WhiteGradingText.text);

        // With every white node of the pool in play, a new one joins the notes on their way down.
        MusicNode node = null;
        // Only the node returned last is checked.
        for (var i = 0; i < 6; i++) node = MusicNodePool.Instance.GetNode(-350f, 300f, -200f, -300f, 0f, 99f, Data.PlayerType.White);
        Assert.Same(UI.NotesSpawnParent.transform, node.transform.parent);
    }

    [Fact]
    public void BlackTakesTheScissorsAndOnlyThenEntersTheGoal()
    {
        // Left takes Black to (2, 4) and three Ups take it to (2, 1). The fourth Up, onto the goal
        // (2, 0), is refused while Black has no scissors.
        Run("click PlayButtonClicked", "key LeftArrow", "key UpArrow", "key UpArrow", "key UpArrow", "key UpArrow");
        Assert.Equal(At(2, 1), Find("BlackPlayer").position);

        // Black's beat-6 note is due at 5 s. The step right onto White's tile (3, 1) uses it, and
        // the step up reaches the scissors on (3, 0).
        Run("wait 4.9", "key RightArrow", "key UpArrow");
        Assert.Equal("Perfect", UI.BlackGradingText.text);
        Assert.Contains("plays BlackNote", Heard);
        var belt = Find("BlackPlayer").GetComponent<PlayerMonoObject>().RotatingItemBelt.transform;
        Assert.Contains(belt.Cast<Transform>(), t => t.gameObject.name == "ItemScissor");

        // With the scissors on its belt, Black steps left onto the goal (2, 0) and wins.
        Run("key LeftArrow");
        Assert.True(UI.VictoryCanvas.activeSelf);
        Assert.Equal("BlackPlayer", UI.WinnerGameObjectPlaceholder.transform.Cast<Transform>().Single().gameObject.name);
    }

    [Fact]
    public void PiecesMergeMoveInSyncAndSplit()
    {
        // White's two steps end on (3, 4), Black's tile. Both pieces shrink to nothing and the
        // merged piece appears there.
        Run("click PlayButtonClicked", "key D", "key D");
        Assert.Equal(Vector3.zero, Find("WhitePlayer").localScale);
        Assert.Equal(Vector3.zero, Find("BlackPlayer").localScale);
        Assert.Equal(Vector3.one * 5, Find("MixedPlayer").localScale);
        Assert.Equal(At(3, 4), Find("MixedPlayer").position);

        // Both players press Up within 0.45 s, so the merged piece moves as one without using any
        // note, which is why Black's grade stays blank.
        Run("key W", "wait 0.45", "key UpArrow");
        Assert.Equal(At(3, 3), Find("MixedPlayer").position);
        Assert.Equal(At(3, 3), Find("BlackPlayer").position);
        Assert.Equal("Gray", Floor(3, 3));
        Assert.Equal("", UI.BlackGradingText.text);

        // Up and then Left are not the same direction: White steps out alone and the pieces split.
        Run("key W", "key LeftArrow");
        // When the pieces split, the merged piece shrinks away and White shows again at full size.
        Assert.Equal(Vector3.zero, Find("MixedPlayer").localScale);
        Assert.Equal(Vector3.one * 5, Find("WhitePlayer").localScale);
        Assert.Equal(At(2, 3), Find("WhitePlayer").position);
        Assert.Equal(At(3, 3), Find("BlackPlayer").position);
    }

    [Fact]
    public void LivesRunOutPieceByPieceThenTheGameIsOver()
    {
        // By 9 s White has missed beats 4, 8 and 12. Black has missed beats 6 and 10, while beat
        // 14, due at exactly 9 s, has not counted yet.
        Run("click PlayButtonClicked", "wait 9");
        Assert.Equal(0, Lives(UI.WhiteLivesList));
        Assert.True(UI.WhiteDeadGameObject.activeSelf);
        Assert.Equal(1, Lives(UI.BlackLivesList));
        Assert.False(UI.BlackDeadGameObject.activeSelf || UI.GameOverCanvas.activeSelf);

        // A piece with no lives left stays where it is.
        Run("key D");
        Assert.Equal(At(1, 4), Find("WhitePlayer").position);

        // At 9.5 s Black's beat-14 note has passed and its last life is gone, so the game ends and
        // the floor is torn down.
        Run("wait 0.5");
        Assert.True(UI.GameOverCanvas.activeSelf);
        Assert.True(UI.BlackDeadGameObject.activeSelf);
        Assert.DoesNotContain(Engine.Roots, o => o.name == "FloorParentObject");
    }

    [Fact]
    public void VictoryShowsTheWinnerAndNextSongPlaysTheNextNight()
    {
        WinNightOne();

        Assert.True(UI.VictoryCanvas.activeSelf);
        Assert.False(UI.GameplayCanvas.activeSelf);
        Assert.Equal("NIGHT 01", UI.VictoryNightNumberText.text);
        Assert.Equal("Moonlit Steps", UI.VictorySongNameText.text);
        var winner = UI.WinnerGameObjectPlaceholder.transform.Cast<Transform>().Single();
        Assert.Equal("WhitePlayer", winner.gameObject.name);
        // On the victory screen the winner is shown at a scale of 250.
        Assert.Equal(Vector3.one * 250, winner.localScale);

        Run("click NextSongButtonClicked", "wait 1");
        Assert.False(UI.VictoryCanvas.activeSelf);
        Assert.Empty(ActiveNotes);
        Assert.Equal(0, UI.WinnerGameObjectPlaceholder.transform.childCount);
        Assert.Equal("NIGHT 02", UI.GameplayNightNumberText.text);
        // Night 02 is built with 36 tiles, and White starts on row 5, one row lower than on night
        // 01.
        Assert.Equal(36, Core.Instance.GetLevelManager().FloorPlanList.Length);
        Assert.Equal(At(1, 5), Find("WhitePlayer").position);
        Assert.Contains("plays 1-Song", Heard);
    }

    [Fact]
    public void PauseHoldsTheSongAndItsNotes()
    {
        // Pausing at 3 s holds the single beat-4 note in flight.
        Run("click PlayButtonClicked", "wait 3", "click PauseButtonClicked");
        Assert.True(UI.PauseCanvas.activeSelf);
        Assert.Contains("pauses 0-Song", Heard);
        var note = ActiveNotes.Single();
        var held = note.position;

        Run("wait 1");
        Assert.Equal(held, note.position);

        // Escape on the pause screen resumes, and half a second later the same note has moved
        // further down.
        Run("key Escape", "wait 0.5");
        Assert.False(UI.PauseCanvas.activeSelf);
        Assert.Contains("resumes 0-Song", Heard);
        Assert.True(note.position.y < held.y);
    }

    [Fact]
    public void RetryPlaysTheSameNightWithACountdown()
    {
        // By 10 s both pieces are out of lives, as traced above, so Retry is clicked from the
        // game-over screen.
        Run("click PlayButtonClicked", "wait 10", "click RetryButtonClicked", "wait 0.5");

        Assert.False(UI.GameOverCanvas.activeSelf);
        Assert.True(UI.CountDownCanvas.activeSelf);
        // Half a second after Retry the countdown still reads 3. The night has already been
        // rebuilt with full lives and the starting positions.
        Assert.Equal("3", UI.CountDownText.text);
        Assert.Equal("NIGHT 01", UI.GameplayNightNumberText.text);
        Assert.Equal(3, Lives(UI.WhiteLivesList));
        Assert.Equal(At(1, 4), Find("WhitePlayer").position);

        // The countdown is gone 2.1 s after Retry.
        Run("wait 1.6");
        Assert.False(UI.CountDownCanvas.activeSelf);
    }

    [Fact]
    public void GiveUpClearsTheGameplayAndShowsTheMenu()
    {
        Run("click PlayButtonClicked", "wait 3", "click GiveUpClicked");

        Assert.True(UI.MainMenuCanvas.activeSelf);
        Assert.False(UI.GameplayCanvas.activeSelf);
        Assert.Contains("stops 0-Song", Heard);
        Assert.DoesNotContain(Engine.Roots, o => o.name == "FloorParentObject");
        // The key is hidden rather than destroyed, so it can still be found by name.
        Assert.False(Find("ItemKey").gameObject.activeSelf);
        Assert.Empty(ActiveNotes);
    }

    [Fact]
    public void ResetKeyStartsTheNightAgainOnlyDuringPlay()
    {
        // On the main menu R starts nothing, and no night song is played.
        Run("key R");
        Assert.True(UI.MainMenuCanvas.activeSelf);
        Assert.DoesNotContain("0-Song", Heard);

        Run("click PlayButtonClicked", "key D", "wait 3", "key R");

        Assert.Equal(At(1, 4), Find("WhitePlayer").position);
        // R rebuilds the night, so the tile White coloured on (2, 4) is gray again and the song
        // starts a second time.
        Assert.Equal("Gray", Floor(2, 4));
        Assert.Equal(2, Regex.Matches(Heard, "plays 0-Song").Count);
        Assert.Empty(ActiveNotes);
    }
}
