/*
 * Spawns the white, black and mixed player objects for a level and turns input and game events
 * into grid moves, merges, splits, life changes and deaths. Setup must run first: it fetches the
 * level manager and instantiates one copy of each player prefab, and those instances are reused
 * across levels. UpdateData stores the level, subscribes the handlers and places white and black
 * on their spawn tiles. Reset parks all three off the board, restores their scales and
 * unsubscribes the same handlers. Move handlers turn a direction into a one-step offset, clamped
 * to zero at the grid edge, and _CheckAndMovePlayer asks the level manager for permission before
 * changing coordinates and world position.
 */
using static Data;
using UnityEngine;

public class PlayerManager
{
    #region  Private Variables

    private GameObject _whitePlayerGameObject;
    private GameObject _blackPlayerGameObject;
    private GameObject _mixedPlayerGameObject;

    private PlayerMonoObject _whitePlayer;
    private PlayerMonoObject _blackPlayer;
    private PlayerMonoObject _mixedPlayer;

    private LevelManager _levelManager;
    private LevelObject _levelObject;
    
    /// <summary>
    /// Parking spot off the board for players not in play; the mixed player waits here until a
    /// merge places it.
    /// </summary>
    private Vector3 _pendingPosition = new Vector3(1000,1000,1000);

    /// <summary>
    /// Scale of a visible player; players are hidden by scaling to zero rather than deactivating,
    /// so Reset and the merge and split handlers must keep the three scales in step.
    /// </summary>
    private float _playerScale = 5f;
    #endregion

    #region Public Void

    /// <summary>
    /// Must run before UpdateData or Reset, since both use the player instances created by
    /// _ResourcesLoad. A null level manager is only logged and setup carries on.
    /// </summary>
    public void Setup()
    {
        _levelManager = Core.Instance.GetLevelManager();

        if (_levelManager == null)
        {
            Debug.Log("LEVEL MANAGER IS NULL");
        }

        _ResourcesLoad();
    }

    /// <summary>
    /// The level must be stored before _CreatePlayers reads its spawn coordinates, and handlers are
    /// subscribed first so the lives events sent during creation reach _OnUpdatePlayerLivesEvent.
    /// </summary>
    public void UpdateData(LevelObject levelObject)
    {
        _levelObject = levelObject;
        _SetupEvents();
        _CreatePlayers();
    }

    /// <summary>
    /// Restores the split layout even if the level ended merged; the Mixed flag is not cleared
    /// here, but PlayerMonoObject.Setup overwrites the state on the next UpdateData.
    /// </summary>
    public void Reset()
    {
        //Remove data
        _levelObject = null;
        _blackPlayer.transform.position = _pendingPosition;
        _whitePlayer.transform.position = _pendingPosition;
        _mixedPlayer.transform.position = _pendingPosition;
        _whitePlayer.transform.localScale = Vector3.one * _playerScale;
        _blackPlayer.transform.localScale = Vector3.one * _playerScale;
        _mixedPlayer.transform.localScale = Vector3.zero;
        _TearDownEvents();
    }

    #endregion

    #region Private Void

    #region Player Void

    /// <summary>
    /// Each of white and black is set up, moved to its spawn tile and then sent an
    /// UpdatePlayerLives with delta 0, which adds nothing but makes UpdateLife re-broadcast the
    /// fresh count of 3 to the lives UI.
    /// </summary>
    private void _CreatePlayers()
    {
        _whitePlayer.Setup(PlayerType.White, _levelObject.WhitePlayerSpawnCoordinates);
        _MovePlayer(_whitePlayer, _levelObject.WhitePlayerSpawnCoordinates);
        EventManager.TriggerEvent("UpdatePlayerLives", new UpdatePlayerLivesEvent(_whitePlayer.PlayerType,0));
        _blackPlayer.Setup(PlayerType.Black, _levelObject.BlackPlayerSpawnCoordinates);
        _MovePlayer(_blackPlayer, _levelObject.BlackPlayerSpawnCoordinates);
        EventManager.TriggerEvent("UpdatePlayerLives", new UpdatePlayerLivesEvent(_blackPlayer.PlayerType,0));
        // The mixed player's coordinates are never read in this class; while merged, its position
        // follows the pair through _MovePlayer.
        _mixedPlayer.Setup(PlayerType.Mixed, new Vector2Int(-1, -1));
        _mixedPlayer.transform.position = _pendingPosition;
    }

    /// <summary>
    /// Looks up the floor tile for a grid coordinate through the level manager's flattened index
    /// and places the player 4 units above it: a tile at (10, 0, 20) puts the player at (10, 4,
    /// 20).
    /// </summary>
    private void _MovePlayer(PlayerMonoObject player, Vector2Int indexCoordinate)
    {
        // A null or empty floor list returns early.
        if ((_levelManager.FloorPlanList?.Length ?? 0) == 0)
        {
            return;
        }

        // No bounds check here; the index stays inside FloorPlanList only because the move
        // handlers clamp each step at the grid edge.
        Vector3 targetFloorPosition = _levelManager.FloorPlanList[_levelManager.Convert2DArrayToArrayIndex(indexCoordinate.x, indexCoordinate.y)].transform.position;

        // While merged, all three objects snap to the same tile and the player argument is
        // ignored; when _CheckAndMovePlayer moves both, the later call decides the shared
        // position.
        if (_blackPlayer.PlayerStateContains(PlayerState.Mixed) &&
            _whitePlayer.PlayerStateContains(PlayerState.Mixed))
        {
            _blackPlayer.transform.position = new Vector3(targetFloorPosition.x, targetFloorPosition.y + 4,
                targetFloorPosition.z);
            _whitePlayer.transform.position = new Vector3(targetFloorPosition.x, targetFloorPosition.y + 4,
                targetFloorPosition.z);
            _mixedPlayer.transform.position = new Vector3(targetFloorPosition.x, targetFloorPosition.y + 4,
                targetFloorPosition.z);
        }
        else
        {
            player.transform.position = new Vector3(targetFloorPosition.x, targetFloorPosition.y + 4,
                targetFloorPosition.z);
        }
    }

    #endregion

    #region Event Void

    #region Core Events

    /// <summary>
    /// Loads the prefabs by name from a Resources folder and instantiates one of each; GetComponent
    /// yields null if a prefab lacks PlayerMonoObject.
    /// </summary>
    private void _ResourcesLoad()
    {
        _whitePlayerGameObject = Resources.Load<GameObject>("WhitePlayer");
        _blackPlayerGameObject = Resources.Load<GameObject>("BlackPlayer");
        _mixedPlayerGameObject = Resources.Load<GameObject>("MixedPlayer");

        _whitePlayer = Object.Instantiate(_whitePlayerGameObject).GetComponent<PlayerMonoObject>();
        _blackPlayer = Object.Instantiate(_blackPlayerGameObject).GetComponent<PlayerMonoObject>();
        _mixedPlayer = Object.Instantiate(_mixedPlayerGameObject).GetComponent<PlayerMonoObject>();

    }

    /// <summary>
    /// Input keys are the ToString of InputManager members; every pair here must be mirrored in
    /// _TearDownEvents or the handler stays subscribed after Reset.
    /// </summary>
    private void _SetupEvents()
    {
        EventManager.StartListening(InputManager.WhitePlayerUpEvent.ToString(), _MoveWhitePlayerUpEvent);
        EventManager.StartListening(InputManager.WhitePlayerRightEvent.ToString(), _MoveWhitePlayerRightEvent);
        EventManager.StartListening(InputManager.WhitePlayerDownEvent.ToString(), _MoveWhitePlayerDownEvent);
        EventManager.StartListening(InputManager.WhitePlayerLeftEvent.ToString(), _MoveWhitePlayerLeftEvent);
        EventManager.StartListening(InputManager.BlackPlayerUpEvent.ToString(), _MoveBlackPlayerUpEvent);
        EventManager.StartListening(InputManager.BlackPlayerRightEvent.ToString(), _MoveBlackPlayerRightEvent);
        EventManager.StartListening(InputManager.BlackPlayerDownEvent.ToString(), _MoveBlackPlayerDownEvent);
        EventManager.StartListening(InputManager.BlackPlayerLeftEvent.ToString(), _MoveBlackPlayerLeftEvent);
        EventManager.StartListening("MergeEvent", _OnMergePlayersEvent);
        EventManager.StartListening("SplitEvent", _OnSplitPlayersEvent);
        EventManager.StartListening("UpdatePlayerLives", _OnUpdatePlayerLivesEvent);
        EventManager.StartListening("PlayerDiedEvent", _OnPlayerDiedEvent);
    }
    
    private void _TearDownEvents()
    {
        EventManager.StopListening(InputManager.WhitePlayerUpEvent.ToString(), _MoveWhitePlayerUpEvent);
        EventManager.StopListening(InputManager.WhitePlayerRightEvent.ToString(), _MoveWhitePlayerRightEvent);
        EventManager.StopListening(InputManager.WhitePlayerDownEvent.ToString(), _MoveWhitePlayerDownEvent);
        EventManager.StopListening(InputManager.WhitePlayerLeftEvent.ToString(), _MoveWhitePlayerLeftEvent);
        EventManager.StopListening(InputManager.BlackPlayerUpEvent.ToString(), _MoveBlackPlayerUpEvent);
        EventManager.StopListening(InputManager.BlackPlayerRightEvent.ToString(), _MoveBlackPlayerRightEvent);
        EventManager.StopListening(InputManager.BlackPlayerDownEvent.ToString(), _MoveBlackPlayerDownEvent);
        EventManager.StopListening(InputManager.BlackPlayerLeftEvent.ToString(), _MoveBlackPlayerLeftEvent);
        EventManager.StopListening("MergeEvent", _OnMergePlayersEvent);
        EventManager.StopListening("SplitEvent", _OnSplitPlayersEvent);
        EventManager.StopListening("UpdatePlayerLives", _OnUpdatePlayerLivesEvent);
        EventManager.StopListening("PlayerDiedEvent", _OnPlayerDiedEvent);
    }

    /// <summary>
    /// The payload is cast unchecked, so any other type throws InvalidCastException. UpdateValue is
    /// a delta added to the current count; a Mixed player type matches no case and is ignored.
    /// </summary>
    private void _OnUpdatePlayerLivesEvent(object arg0)
    {
        UpdatePlayerLivesEvent evt = (UpdatePlayerLivesEvent)arg0;
        
        switch (evt.PlayerType)
        {
            case PlayerType.Black:
                _blackPlayer.UpdateLife(evt.UpdateValue);
                break;
            case PlayerType.White:
                _whitePlayer.UpdateLife(evt.UpdateValue);
                break;
        }
    }

    /// <summary>
    /// Assigning Dead replaces the whole state, dropping Mixed as well. GameOverEvent fires only
    /// once both players are dead, and the move handlers of a dead player return early.
    /// </summary>
    private void _OnPlayerDiedEvent(object o)
    {
        PlayerDiedEvent evt = (PlayerDiedEvent)o;
        
        if (evt.PlayerType == PlayerType.Black)
        {
            _blackPlayer.PlayerState = PlayerState.Dead;
        }

        if (evt.PlayerType == PlayerType.White)
        {
            _whitePlayer.PlayerState = PlayerState.Dead;
        }

        if (_blackPlayer.PlayerStateContains(PlayerState.Dead) && _whitePlayer.PlayerStateContains(PlayerState.Dead))
        {
            EventManager.TriggerEvent("GameOverEvent", null);
        }
    }

    #endregion

    #region Merge Events
    
    /// <summary>
    /// Shows the two players and hides the mixed one; positions and coordinates are left as they
    /// were.
    /// </summary>
    private void _OnSplitPlayersEvent(object o)
    {
        _whitePlayer.UnSetPlayerState(PlayerState.Mixed);
        _blackPlayer.UnSetPlayerState(PlayerState.Mixed);
        _whitePlayer.transform.localScale = Vector3.one * _playerScale;
        _blackPlayer.transform.localScale = Vector3.one * _playerScale;
        _mixedPlayer.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// After this, move input from either colour takes the merged branch of _CheckAndMovePlayer.
    /// The mixed object appears where white stands.
    /// </summary>
    private void _OnMergePlayersEvent(object o)
    {
        _whitePlayer.SetPlayerState(PlayerState.Mixed);
        _blackPlayer.SetPlayerState(PlayerState.Mixed);
        _whitePlayer.transform.localScale = Vector3.zero;
        _blackPlayer.transform.localScale = Vector3.zero;
        _mixedPlayer.transform.localScale = Vector3.one * _playerScale;
        _mixedPlayer.transform.localPosition = _whitePlayer.transform.localPosition;
    }
    
    #endregion
    
    #region Move Events
    
    /// <summary>
    /// Left is an x step of -1, clamped to 0 in column 0; the zero offset is still passed on, so
    /// the move check runs anyway. Example: x=3 gives (-1,0), x=0 gives (0,0).
    /// </summary>
    private void _MoveBlackPlayerLeftEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;
        
        if(_blackPlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int x = _blackPlayer.IndexCoordinates.x <= 0 ? 0 : -1;
        Vector2Int newCoordinates = new Vector2Int(x, 0);
        
        _CheckAndMovePlayer(_blackPlayer, keyPressedEvent, newCoordinates);
    }

    /// <summary>
    /// Down raises y up to _ySize - 1: with _ySize 5, y=3 gives (0,1) and y=4 gives (0,0).
    /// </summary>
    private void _MoveBlackPlayerDownEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;
        
        if(_blackPlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int y = _blackPlayer.IndexCoordinates.y < _levelManager._ySize - 1 ? 1 : 0;
        Vector2Int newCoordinates = new Vector2Int(0, y);

        _CheckAndMovePlayer(_blackPlayer, keyPressedEvent, newCoordinates);
    }

    /// <summary>
    /// Right raises x up to _xSize - 1: with _xSize 6, x=4 gives (1,0) and x=5 gives (0,0).
    /// </summary>
    private void _MoveBlackPlayerRightEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;
        
        if(_blackPlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int x = _blackPlayer.IndexCoordinates.x < _levelManager._xSize - 1 ? 1 : 0;
        Vector2Int newCoordinates = new Vector2Int(x, 0);
        
        _CheckAndMovePlayer(_blackPlayer, keyPressedEvent, newCoordinates);
    }

    /// <summary>
    /// Up lowers y, clamped to 0 in the top row.
    /// </summary>
    private void _MoveBlackPlayerUpEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;

        if(_blackPlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int y = _blackPlayer.IndexCoordinates.y <= 0 ? 0 : -1;
        Vector2Int newCoordinates = new Vector2Int(0, y);
        
        _CheckAndMovePlayer(_blackPlayer, keyPressedEvent, newCoordinates);
    }

    /// <summary>
    /// Same clamping as the black left handler, applied to white.
    /// </summary>
    private void _MoveWhitePlayerLeftEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;

        if(_whitePlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int x = _whitePlayer.IndexCoordinates.x <= 0 ? 0 : -1;
        Vector2Int newCoordinates = new Vector2Int(x, 0);
        
        _CheckAndMovePlayer(_whitePlayer, keyPressedEvent, newCoordinates);
    }

    /// <summary>
    /// Same clamping as the black down handler, applied to white.
    /// </summary>
    private void _MoveWhitePlayerDownEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;

        if(_whitePlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int y = _whitePlayer.IndexCoordinates.y < _levelManager._ySize - 1 ? 1 : 0;
        Vector2Int newCoordinates = new Vector2Int(0, y);

        _CheckAndMovePlayer(_whitePlayer, keyPressedEvent, newCoordinates);
    }

    /// <summary>
    /// Same clamping as the black right handler, applied to white.
    /// </summary>
    private void _MoveWhitePlayerRightEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;

        if(_whitePlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int x = _whitePlayer.IndexCoordinates.x < _levelManager._xSize - 1 ? 1 : 0;
        Vector2Int newCoordinates = new Vector2Int(x, 0);
        
        _CheckAndMovePlayer(_whitePlayer, keyPressedEvent, newCoordinates);
    }

    /// <summary>
    /// Same clamping as the black up handler, applied to white.
    /// </summary>
    private void _MoveWhitePlayerUpEvent(object o)
    {
        KeyPressedEvent keyPressedEvent = (KeyPressedEvent)o;

        if(_whitePlayer.PlayerStateContains(PlayerState.Dead))
        {
            return;
        }
        
        int y = _whitePlayer.IndexCoordinates.y <= 0 ? 0 : -1;
        Vector2Int newCoordinates = new Vector2Int(0, y);
        
        _CheckAndMovePlayer(_whitePlayer, keyPressedEvent, newCoordinates);
    }
    
    /// <summary>
    /// When merged, the offset clamped against the pressing player's coordinates is applied to
    /// white and then black, each gated separately by CheckIsMoveAvailable with the event's
    /// IsInSyncPressed flag, so one may move while the other stays. A null event skips merged moves
    /// entirely.
    /// </summary>
    private void _CheckAndMovePlayer(PlayerMonoObject player, KeyPressedEvent evt, Vector2Int newCoordinates)
    {
        if (player.PlayerStateContains(PlayerState.Mixed))
        {
            if (evt != null)
            {
                if (_levelManager.CheckIsMoveAvailable(_whitePlayer, newCoordinates, evt.IsInSyncPressed))
                {
                    _whitePlayer.UpdateCoordinates(newCoordinates);
                    _MovePlayer(_whitePlayer, _whitePlayer.IndexCoordinates);
                }

                if (_levelManager.CheckIsMoveAvailable(_blackPlayer, newCoordinates, evt.IsInSyncPressed))
                {
                    _blackPlayer.UpdateCoordinates(newCoordinates);
                    _MovePlayer(_blackPlayer, _blackPlayer.IndexCoordinates);
                }
            }
        }
        else
        {
            // An unmerged player is always checked with the sync flag false.
            if (_levelManager.CheckIsMoveAvailable(player, newCoordinates, false))
            {
                player.UpdateCoordinates(newCoordinates);
                _MovePlayer(player, player.IndexCoordinates);
            }
        }
    }

    #endregion

    #endregion

    #endregion
}
