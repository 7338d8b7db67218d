/// <summary>
/// Shared helpers and enums for the game. Convert2DArrayToArrayIndex flattens grid coordinates row
/// by row, so length 5, x 2 and y 3 give index 17. SPLIT_RE splits on commas that lie outside
/// double quotes, and LINE_SPLIT_RE splits on any common line ending. TRIM_CHARS strips quotes and
/// spaces. PlayerState and OccupyingOwner are flag sets, combined bitwise.
/// </summary>
public static class Data 
{
    public static int Convert2DArrayToArrayIndex(int length, int x, int y)
    {
        return (y * length) + x;
    }

    public static string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
    public static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
    
    public static char[] TRIM_CHARS = {'\"', ' '};

    public enum Conditions
    {
        None, IsSameRhythm, HasItem   
    }
    
    public enum FloorType
    {
        None, Black, White, Gray, Goal, BlackAndWhite
    }

    public enum ItemType
    {
        None, Scissors, Key, GoalSheet
    }

    public enum ItemStatus
    {
        OnLevel = 1,
        PickedUp = 2
    }

    public enum IllegalMoveError
    {
        WrongColor
    }

    public enum PlayerType
    {
        None = -1, Black, White, Mixed
    }

    [System.Flags]
    public enum PlayerState
    {
        Dead = 1,
        Alive = 2,
        Mixed = 4,
    }

    [System.Flags]
    public enum OccupyingOwner
    {
        None = 1,
        Player = 2,
        Item = 4,
        Symbols = 8,
    }
    
    public enum Rank
    {
        None, Perfect, Good, Bad, Miss
    }
}
