using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the start program does and drives it with the start program's
/// commands. Night 01's song has White's notes on beats 4, 8, 12... and Black's on 6, 10, 14...;
/// beat b comes 2 + b/2 seconds after Play.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly StringWriter _console = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(_console);
        StartProgram.Boot();
    }

    /// <summary>
    /// A test fails too when a script threw: the engine logs that as an ERROR and goes on.
    /// </summary>
    public void Dispose() => Assert.DoesNotContain("ERROR", Heard);

    /// <summary>
    /// What the console has printed, the speakers' lines among it.
    /// </summary>
    protected string Heard => _console.ToString();

    protected static UIManager UI => Core.Instance.GetUIManager();

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) StartProgram.Run(line);
    }

    protected static Transform Find(string name) => Engine.Roots.First(o => o.name == name).transform;

    /// <summary>
    /// Where a piece stands on the tile (x, y).
    /// </summary>
    protected static Vector3 At(int x, int y) => new Vector3(x * 10, 3, -y * 10);

    /// <summary>
    /// The colour the tile (x, y) shows, or null where there is no tile.
    /// </summary>
    protected static string Floor(int x, int y)
    {
        var levelManager = Core.Instance.GetLevelManager();
        var floor = levelManager.FloorPlanList[levelManager.Convert2DArrayToArrayIndex(x, y)];
        return floor == null ? null : floor.transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).gameObject.name;
    }

    /// <summary>
    /// The notes on their way down.
    /// </summary>
    protected static IEnumerable<Transform> ActiveNotes =>
        UI.NotesSpawnParent.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf);

    protected static int Lives(GameObject[] icons) => icons.Count(icon => icon.activeSelf);

    /// <summary>
    /// On night 01, White walks up the gray middle, plays its note on beat 4 onto (1, 1) and takes
    /// the key on (1, 0).
    /// </summary>
    protected static void TakeTheKey()
    {
        Run("key D", "key W", "key W", "key W", "wait 3.9", "key A", "key W");
    }

    /// <summary>
    /// White takes the key and enters the goal.
    /// </summary>
    protected static void WinNightOne()
    {
        Run("click PlayButtonClicked");
        TakeTheKey();
        Run("key D");
    }
}
