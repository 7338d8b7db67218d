/*
 * Boots the game scene and runs each night of play. On Start it reuses or adds the input and event
 * managers, obtains the UI manager, builds plain level, player, rhythm and item managers, and
 * starts the menu music. It then subscribes to game events and sets the managers up. After Start,
 * its work happens in event handlers: they load a night's song and level from SongLevelList, route
 * beat hits, and stop every manager on quit, game over or victory. Instance is assigned in Awake,
 * and the getters read the managers through Instance rather than through the receiver.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The backbone of the core game
/// </summary>
public class Core : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so when several Core objects exist, the last one to wake is the one held
    /// here.
    /// </summary>
    public static Core Instance;

    public AudioSource BGMAudio;
    public AudioSource SFXAudio;

    private InputManager _inputManager;
    private EventManager _eventManager;
    private LevelManager _levelManager;
    [SerializeField] private UIManager _uiManager;
    private PlayerManager _playerManager;
    private RhythmManager _rhythmManager;
    private ItemManager _itemManager;

    /// <summary>
    /// Zero-based index into SongLevelList, used when a PlayEvent carries no level. It starts at 0
    /// and each victory advances it.
    /// </summary>
    private int _currentLevel;

    /// <summary>
    /// Pairs the level number shown by the UI with the Resources paths of that night's song and
    /// level assets.
    /// </summary>
    private struct SongLevelData
    {
        public int LevelNumber;
        public string SongObjectPath;
        public string LevelObjectPath;
    }

    /// <summary>
    /// A position in this list is what PlayGameEvent.Level and _currentLevel select. LevelNumber is
    /// one higher and is passed only to the UI.
    /// </summary>
    private List<SongLevelData> SongLevelList;

    private PlayerMonoObject _winnerGameObject;

    /// <summary>
    /// The table is filled here, so it already exists before Awake or Start runs.
    /// </summary>
    public Core()
    {
        SongLevelList = new List<SongLevelData>();
        
        SongLevelList.Add(new SongLevelData { LevelNumber = 1, SongObjectPath = "Songs/0-Song", LevelObjectPath = "TutorialLevel"});
        SongLevelList.Add(new SongLevelData { LevelNumber = 2, SongObjectPath = "Songs/1-Song", LevelObjectPath = "Level1"});
        SongLevelList.Add(new SongLevelData { LevelNumber = 3, SongObjectPath = "Songs/2-Song", LevelObjectPath = "Level2"});
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // An InputManager or EventManager already on this GameObject is reused; a new one is added
        // only when none is found.
        _inputManager = gameObject.GetComponent<InputManager>() == null ? gameObject.AddComponent<InputManager>() : gameObject.GetComponent<InputManager>();
        _eventManager = gameObject.GetComponent<EventManager>() == null ? gameObject.AddComponent<EventManager>() : gameObject.GetComponent<EventManager>();
        // A UIManager assigned in the Inspector is used as it is. Otherwise the UIManager prefab
        // is loaded from Resources and instantiated. Either way Setup runs before any other
        // manager is built.
        if (_uiManager == null)
        {
            _uiManager = Instantiate(Resources.Load("UIManager") as GameObject).GetComponent<UIManager>();
        }
        _uiManager.Setup();

        // LevelManager must exist before _LevelSetup runs, because ItemManager.Setup fetches it
        // through Core.Instance.
        _levelManager = new LevelManager();
        _playerManager = new PlayerManager();
        _rhythmManager = new RhythmManager();
        _itemManager = new ItemManager();

        BGMAudio.Play();

        _SetupEvents();
        _RhythmManagerSetup();
        _LevelSetup();
    }

    private void _SetupEvents()
    {
        EventManager.StartListening("PlayEvent", _OnPlayEvent);
        EventManager.StartListening("QuitEvent", _OnQuitEvent);
        EventManager.StartListening("VictoryEvent", _OnVictoryEvent);
        EventManager.StartListening("GameOverEvent", _OnGameOverEvent);
        EventManager.StartListening("BeatHitEvent", _OnBeatHitEvent);
        EventManager.StartListening(InputManager.PauseEvent.ToString(), _OnPauseEvent);
        // The pause button raises "PauseEvent", which does what the pause key does.
        EventManager.StartListening("PauseEvent", _OnPauseEvent);
        EventManager.StartListening(InputManager.ResetEvent.ToString(), _OnResetEvent);
    }

    private void _OnResetEvent(object arg0)
    {
        // Only during play, neither paused nor over: the night being played starts again as Retry
        // starts it.
        if (!_uiManager.GameplayCanvas.activeSelf || _uiManager.PauseCanvas.activeSelf || _uiManager.GameOverCanvas.activeSelf)
        {
            return;
        }

        _uiManager.RetryButtonClicked();
    }

    private void _OnPauseEvent(object arg0)
    {
        // On the how-to-play or credits screen, the pause key backs out through the quit button
        // handler. This check does not return, so the gameplay check below still runs afterwards.
        if (_uiManager.HowToPlayCanvas.activeSelf || _uiManager.CreditCanvas.activeSelf)
        {
            _uiManager.QuitButtonClicked();
        }

        // During play, each press calls UpdatePause on the UI and also calls Pause on the rhythm
        // manager's conductor.
        if (_uiManager.GameplayCanvas.activeSelf)
        {
            _uiManager.UpdatePause();
            _rhythmManager.Conductor.Pause();   
        }
    }

    private void _OnQuitEvent(object arg0)
    {
        _GameplayStop();
    }

    private void _OnPlayEvent(object arg0)
    {
        var playGameEvent = (PlayGameEvent)arg0;
        // A night still running, as on Retry or R, is stopped and cleared before one is built.
        _GameplayStop();

        // A level number carried by the event wins. A null event replays _currentLevel.
        var songLevelData = SongLevelList[playGameEvent?.Level ?? _currentLevel];
        // Both assets are loaded by their Resources paths each time a night starts.
        var song = Resources.Load<SongObject>(songLevelData.SongObjectPath);
        var levelObject = Resources.Load<LevelObject>(songLevelData.LevelObjectPath);

        // The winner model left over from the previous victory screen is removed before the new
        // night is built.
        if (_winnerGameObject != null)
        {
            Destroy(_winnerGameObject.gameObject);
        }
        
        // Each manager is handed the new night's data. The UI receives the one-based LevelNumber,
        // so list index 1 shows level 2.
        _rhythmManager.UpdateData(song);
        _levelManager.UpdateData(levelObject);
        _playerManager.UpdateData(levelObject);
        _itemManager.UpdateData(levelObject);
        _uiManager.UpdateData(songLevelData.LevelNumber, song);

        // The menu music stops once the night has been built.
        BGMAudio.Stop();
    }

    private void _OnBeatHitEvent(object arg0)
    {
        BeatHitEvent eventArgs = (BeatHitEvent)arg0;
      
        // A miss costs that player one life through UpdatePlayerLives and shows no grade. Any
        // other rank plays the note sound for Black or White, with no sound for other player
        // types, and then shows the grade.
        if (eventArgs.Rank == Data.Rank.Miss)
        {
            EventManager.TriggerEvent("UpdatePlayerLives", new UpdatePlayerLivesEvent(eventArgs.PlayerType, -1));
        }
        else
        {
            switch (eventArgs.PlayerType)
            {
                case Data.PlayerType.Black:
                    _rhythmManager.BlackNoteSource.Play();
                    break;
                case Data.PlayerType.White:
                    _rhythmManager.WhiteNoteSource.Play();
                    break;
            }
            
            _uiManager.UpdateGrading(eventArgs.PlayerType, eventArgs.Rank);
        }

        Debug.Log($"PlayerType:{eventArgs.PlayerType} hit a {eventArgs.Rank}~!");
    }

    private void _OnGameOverEvent(object arg0)
    {
        _uiManager.GameOverCanvasOn();
        Debug.Log("GAMEOVER.....");
        _GameplayStop();
    }

    private void _OnVictoryEvent(object arg0)
    {
        VictoryEvent victoryEvent = (VictoryEvent)arg0;
        // Advancing before the reset means a later PlayEvent without a level loads the next entry;
        // after the last night it goes back to the first.
        _currentLevel = (_currentLevel + 1) % SongLevelList.Count;
        // The winner's model is cloned under the UI placeholder, then given a fixed local offset
        // and a scale of 250 for the victory screen.
        _winnerGameObject = Instantiate(victoryEvent.PlayerMonoObject, _uiManager.WinnerGameObjectPlaceholder.transform);
        _winnerGameObject.transform.localPosition = new Vector3(-10f, -70f, 130f);
        _winnerGameObject.transform.localScale = Vector3.one * 250;
        _uiManager.VictoryCanvasOn();
        Debug.Log("VICTORY~~~");
        _GameplayStop();
    }

    /// <summary>
    /// Resets the rhythm, level, player and item managers in that order. Quit, play, game over and
    /// victory all share this step.
    /// </summary>
    private void _GameplayStop()
    {
        _rhythmManager.Reset();
        _levelManager.Reset();
        _playerManager.Reset();
        _itemManager.Reset();
    }

    private void _RhythmManagerSetup()
    {
        _rhythmManager.Setup();
    }

    private void _LevelSetup()
    {
        _levelManager.Setup();
        _playerManager.Setup();
        _itemManager.Setup();
    }

    /// <summary>
    /// Reads through Instance, so calling this on any Core returns the awake instance's manager;
    /// the other getters work the same way.
    /// </summary>
    public LevelManager GetLevelManager()
    {
        return Instance._levelManager;
    }
    
    public UIManager GetUIManager()
    {
        return Instance._uiManager;
    }

    public RhythmManager GetRhythmManager()
    {
        return Instance._rhythmManager;
    }

    public ItemManager GetItemManager()
    {
        return Instance._itemManager;
    }
}
