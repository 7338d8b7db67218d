/*
 * Holds one player's grid coordinates, lives and flag-style state, and spins its item belt every
 * frame. PlayerManager drives it: Setup resets it for a level, UpdateCoordinates applies relative
 * steps, and the state helpers combine PlayerState values bitwise.
 */
using static Data;
using UnityEngine;

public class PlayerMonoObject : MonoBehaviour
{
    #region Serialized Variables

    public PlayerType PlayerType;
    public GameObject RotatingItemBelt;
    public PlayerState PlayerState;

    #endregion

    #region Private Variables

    /// <summary>
    /// Belt spin in degrees per second.
    /// </summary>
    private float _speedFactor = 30f;

    #endregion
    
    #region Properties

    public Vector2Int IndexCoordinates { get; private set; }
    
    public int LivesLeft { get; private set; }

    #endregion
    
    #region Public Void
    
    public void Setup(PlayerType playerType, Vector2Int indexCoordinate)
    {
        this.PlayerType = playerType;
        IndexCoordinates = indexCoordinate;
        PlayerState = PlayerState.Alive;
        // Each Setup restores 3 lives and overwrites the state with Alive, clearing Mixed and
        // Dead.
        LivesLeft = 3;
    }
    
    public void Update()
    {
        // At 50 frames per second the belt turns 30 × 0.02 = 0.6 degrees per frame.
        RotatingItemBelt.transform.eulerAngles = new Vector3(0,
            RotatingItemBelt.transform.localEulerAngles.y + Time.deltaTime * _speedFactor, 0);
    }

    public void UpdateCoordinates(Vector2Int newCoordinates)
    {
        // The argument is a relative step: (2,3) plus (-1,0) gives (1,3).
        IndexCoordinates = new Vector2Int(IndexCoordinates.x + newCoordinates.x, IndexCoordinates.y + newCoordinates.y);
    }

    public void UpdateLife(int updateValue)
    {
       // No lower bound; reaching zero raises no death event here.
       LivesLeft += updateValue;

       EventManager.TriggerEvent("UpdateLivesUIEvent", new UpdateLivesUIEvent(PlayerType, LivesLeft));
    }

    public void SetPlayerState(PlayerState playerState)
    {
        PlayerState |= playerState;
    }

    public void UnSetPlayerState(PlayerState playerState)
    {
        PlayerState &= ~playerState;
    }

    public bool PlayerStateContains(PlayerState playerState)
    {
        // True only when every bit of the argument is set.
        return (PlayerState & playerState) == playerState;
    }

    #endregion
}
