/*
 * Payload classes passed as the object argument of EventManager events. Listeners cast the
 * argument back to the class they expect, so for each event name the sender and receiver must
 * agree on the type. PauseEvent and ResetEvent carry no data and only mark that their key was
 * pressed.
 */
using UnityEngine;

public class PauseEvent
{
}

public class PlayGameEvent
{
    /// <summary>
    /// Zero-based index of the night to play.
    /// </summary>
    public int Level;
    public PlayGameEvent(int level)
    {
        Level = level;
    }
}

public class MoveToFloorEvent
{
    public Data.PlayerType PlayerType;
    public MusicNode MusicNode;
    public MoveToFloorEvent(Data.PlayerType playerType, MusicNode musicNode)
    {
        PlayerType = playerType;
        MusicNode = musicNode;
    }
}

public class BeatHitEvent
{
    public Data.PlayerType PlayerType;
    public Data.Rank Rank;
    public BeatHitEvent(Data.PlayerType playerType, Data.Rank rank)
    {
        PlayerType = playerType;
        Rank = rank;
    }
}

public class UpdateLivesUIEvent
{
    public Data.PlayerType PlayerType;
    public int LivesLeft;
    public UpdateLivesUIEvent(Data.PlayerType playerType, int livesLeft)
    {
        PlayerType = playerType;
        LivesLeft = livesLeft;
    }
}

public class UpdatePlayerLivesEvent
{
    public Data.PlayerType PlayerType;
    /// <summary>
    /// A change added to the player's lives; Core sends -1 for each Miss.
    /// </summary>
    public int UpdateValue;
    public UpdatePlayerLivesEvent(Data.PlayerType playerType, int updateValue)
    {
        PlayerType = playerType;
        UpdateValue = updateValue;
    }
}

public class PickUpItemEvent
{
    public PlayerMonoObject Player;
    public Data.ItemType ItemType;

    public PickUpItemEvent(PlayerMonoObject player, Data.ItemType itemType)
    {
        Player = player;
        ItemType = itemType;
    }
}

public class ResetEvent
{
}

public class VictoryEvent
{
    /// <summary>
    /// The player who reached the goal. Core clones this object's model for the victory screen.
    /// </summary>
    public PlayerMonoObject PlayerMonoObject;
    public VictoryEvent(PlayerMonoObject playerMonoObject)
    {
        PlayerMonoObject = playerMonoObject;
    }
}

public class PlayerDiedEvent
{
    public Data.PlayerType PlayerType;

    public PlayerDiedEvent(Data.PlayerType playerType)
    {
        PlayerType = playerType;
    }
}

public class KeyPressedEvent
{
    /// <summary>
    /// True only when this press closed a pair opened by the other player's matching key within
    /// InputManager's time window.
    /// </summary>
    public bool IsInSyncPressed;

    public KeyPressedEvent(bool isInSyncPressed)
    {
        IsInSyncPressed = isInSyncPressed;
    }
}
