/*
 * Drives the menu, how-to-play, credits, countdown, gameplay, pause, victory and game-over
 * canvases by switching them on and off. Buttons play the shared sound effect and raise named
 * events through EventManager, leaving the game logic to their listeners. Once Setup has
 * subscribed it, the lives handler redraws each player's life icons and raises PlayerDiedEvent at
 * zero lives. Grading texts are cleared by Update three seconds after UpdateGrading shows them.
 */
using System;
using static Data;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Score = System.Int32;

public class UIManager : MonoBehaviour
{
    [Header("MainMenuCanvas")] public GameObject MainMenuCanvas;

    public GameObject HowToPlayCanvas;
    public GameObject[] HowToPlayPagesList;

    public GameObject[] HowToPlayPageDotList;

    /// <summary>
    /// Index into both HowToPlayPagesList and HowToPlayPageDotList. The next and previous buttons
    /// clamp it to the range from 0 to the page count minus one.
    /// </summary>
    private int _currentPageIndex;

    public GameObject CreditCanvas;

    [Header("GameOverCanvas")]
    public GameObject GameOverCanvas;
    public Text GameOverSongNameText;
    public Text GameOverNightNumberText;


    [Header("VictoryCanvas")]
    public GameObject VictoryCanvas;
    public Text VictorySongNameText;
    public Text VictoryNightNumberText;
    public GameObject WinnerGameObjectPlaceholder;

    [Header("CountDownCanvas")]
    public GameObject CountDownCanvas;
    public Text CountDownText;


    [Header("GameplayCanvas")]
    public GameObject GameplayCanvas;
    public GameObject  NotesSpawnParent;
    public GameObject Threshold;
    public Text GameplaySongNameText;
    public Text GameplayNightNumberText;

    public GameObject PauseCanvas;
    public Text PauseSongNameText;
    public Text PauseNightNumberText;



    public Text WhiteGradingText;
    public Text BlackGradingText;
    

    public GameObject WhiteDeadGameObject;

    /// <summary>
    /// FormerlySerializedAs keeps icon references that were saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("WhiteLives")]public GameObject[] WhiteLivesList;

    public GameObject BlackDeadGameObject;
    [FormerlySerializedAs("BlackLives")]public GameObject[] BlackLivesList;


    /// <summary>
    /// Set by UpdateData. Retry sends one less than this in its PlayGameEvent, so night 3 sends 2.
    /// </summary>
    private int _currentLevel;

    /// <summary>
    /// Flipped by UpdatePause and forced to false by UpdateData, so the first toggle after new data
    /// shows the pause canvas.
    /// </summary>
    private bool _pause;


    private bool _isShowingBlackText;
    private bool _isShowingWhiteText;

    private float _blackTextTimer;
    private float _whiteTextTimer;
    /// <summary>
    /// Seconds a grading text stays on screen before Update blanks it.
    /// </summary>
    private float _maxAllowedShowTime = 3f;

    public void Start()
    {
        _Reset();
        MainMenuCanvas.SetActive(true);
    }

    /// <summary>
    /// A side's timer runs only while its flag is set, and reaching the limit clears the flag, so
    /// the timer stops. A new grade shown at 2.5 seconds restarts the timer from zero and stays a
    /// full 3 seconds.
    /// </summary>
    public void Update()
    {
        if (_isShowingBlackText)
        {
            _blackTextTimer += Time.deltaTime;
            if (_blackTextTimer >= _maxAllowedShowTime)
            {
                BlackGradingText.text = "";
                _isShowingBlackText = false;
            }
        }

        if (_isShowingWhiteText)
        {
            _whiteTextTimer += Time.deltaTime;
            if (_whiteTextTimer >= _maxAllowedShowTime)
            {
                WhiteGradingText.text = "";
                _isShowingWhiteText = false;
            }
        }
    }

    /// <summary>
    /// Writes the song title into all four canvases and formats the night with two digits: 3
    /// becomes "NIGHT 03" and 12 stays "NIGHT 12".
    /// </summary>
    public void UpdateData(int currentLevel,SongObject songObject)
    {
        _pause = false;
        _currentLevel = currentLevel;
        GameOverSongNameText.text = songObject.SongTitle;
        VictorySongNameText.text = songObject.SongTitle;
        GameplaySongNameText.text = songObject.SongTitle;
        PauseSongNameText.text = songObject.SongTitle;

        GameOverNightNumberText.text = $"NIGHT {_currentLevel:D2}";
        VictoryNightNumberText.text = $"NIGHT {_currentLevel:D2}";
        GameplayNightNumberText.text = $"NIGHT {_currentLevel:D2}";
        PauseNightNumberText.text = $"NIGHT {_currentLevel:D2}";
    }

    /// <summary>
    /// Must be called before the lives event is raised, or life icons never change.
    /// </summary>
    public void Setup()
    {
        _SetUpEvents();
    }

    private void _SetUpEvents()
    {
        EventManager.StartListening("UpdateLivesUIEvent",_OnUpdateLivesUIEvent);
    }

    private void _OnUpdateLivesUIEvent(object arg0)
    {
        // The cast throws if the payload is not an UpdateLivesUIEvent.
        UpdateLivesUIEvent args = (UpdateLivesUIEvent)arg0;
        Debug.Log("_OnUpdateLivesLeftEvent::_OnUpdateLivesLeftEvent::_OnUpdateLivesLeftEvent");
        var playerType = args.PlayerType;

        switch (playerType)
        {
            case PlayerType.Black:
                BlackDeadGameObject.SetActive(args.LivesLeft <= 0);
                for (int i = 0; i < BlackLivesList.Length; i++)
                {
                    // Icon i stays visible while i is below the lives left: with three icons and
                    // one life, only icon 0 shows.
                    BlackLivesList[i].SetActive(i < args.LivesLeft);
                }

                break;
            case PlayerType.White:
                WhiteDeadGameObject.SetActive(args.LivesLeft <= 0 );
                for (int i = 0; i < WhiteLivesList.Length; i++)
                {
                    WhiteLivesList[i].SetActive(i < args.LivesLeft);
                }

                break;
            default:
                // Player types other than Black and White throw here, before any death event is
                // raised.
                throw new ArgumentOutOfRangeException();
        }

        // Raised after the icons are drawn, and again for each later update that still reports
        // zero or fewer lives.
        if (args.LivesLeft <= 0)
        {
            EventManager.TriggerEvent("PlayerDiedEvent",new PlayerDiedEvent(args.PlayerType));
        }
    }

    /// <summary>
    /// Returns to the main menu with every other canvas hidden and the how-to-play pages back on
    /// the first page. _UpdatePageView indexes the dot list with page indices, so it needs at least
    /// as many dots as pages.
    /// </summary>
    private void _Reset()
    { 
        MainMenuCanvas.SetActive(true);

        _currentPageIndex = 0;
        _UpdatePageView();
        HowToPlayCanvas.SetActive(false);
        CreditCanvas.SetActive(false);
        GameOverCanvas.SetActive(false);
        VictoryCanvas.SetActive(false);
        CountDownCanvas.SetActive(false);

        GameplayCanvas.SetActive(false);
        PauseCanvas.SetActive(false);
    }

    public void PlayButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        // A fresh start sends level index 0, while Continue and Next Song send no payload.
        EventManager.TriggerEvent("PlayEvent", new PlayGameEvent(0));
        MainMenuCanvas.SetActive(false);
        GameplayCanvas.SetActive(true);
        PauseCanvas.SetActive(false);
    }

    public void ContinueButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        EventManager.TriggerEvent("PlayEvent", null);
        MainMenuCanvas.SetActive(false);
        GameplayCanvas.SetActive(true);
        PauseCanvas.SetActive(false);
    }

    public void HowToPlayButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        HowToPlayCanvas.SetActive(true);
    }

    public void CreditsButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        CreditCanvas.SetActive(true);
    }

    public void NextPageButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        // Clamped at the last page: with 4 pages, index 3 stays 3.
        _currentPageIndex = Mathf.Min(HowToPlayPagesList.Length-1,_currentPageIndex+1);
        _UpdatePageView();
    }

    private void _UpdatePageView()
    {
        for (int i = 0; i < HowToPlayPagesList.Length; i++)
        {
            HowToPlayPagesList[i].SetActive(i == _currentPageIndex);
            // The current page's dot turns cyan and all others gray. Every dot needs an Image
            // component.
            HowToPlayPageDotList[i].GetComponent<Image>().color = i == _currentPageIndex ? Color.cyan : Color.gray;
        }
    }

    public void PreviousPageButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        _currentPageIndex = Mathf.Max(0,_currentPageIndex-1);
        _UpdatePageView();
    }


    public void QuitButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        // Quit and Give Up both raise QuitEvent and then return to the main menu.
        EventManager.TriggerEvent("QuitEvent", null);
        _Reset();
    }

    public void PauseButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        // Only raises the event. The pause canvas itself changes when UpdatePause is called.
        EventManager.TriggerEvent("PauseEvent", null);
    }

    /// <summary>
    /// Each call flips the state, so two calls bring the canvas back to where it was.
    /// </summary>
    public void UpdatePause()
    {
        _pause = !_pause;
        PauseCanvas.SetActive(_pause);
    }

    public void NextSongButtonClicked()
    {
        Core.Instance.SFXAudio.Play();
        EventManager.TriggerEvent("PlayEvent", null);
        GameplayCanvas.SetActive(true);
        VictoryCanvas.SetActive(false);
        PauseCanvas.SetActive(false);
    }


    public void RetryButtonClicked()
    {
        Core.Instance.SFXAudio.Play();

        MainMenuCanvas.SetActive(false);
        HowToPlayCanvas.SetActive(false);
        CreditCanvas.SetActive(false);
        GameOverCanvas.SetActive(false);
        VictoryCanvas.SetActive(false);
        // The countdown and gameplay canvases are shown before the event is raised, so listeners
        // find them already visible.
        CountDownCanvas.SetActive(true);
        GameplayCanvas.SetActive(true);
        PauseCanvas.SetActive(false);
        
        EventManager.TriggerEvent("PlayEvent", new PlayGameEvent(_currentLevel-1));

    }

    public void GiveUpClicked()
    {
        Core.Instance.SFXAudio.Play();
        EventManager.TriggerEvent("QuitEvent",null);
        
        _Reset();
    }

    /// <summary>
    /// Swaps the gameplay canvas for the victory canvas.
    /// </summary>
    public void VictoryCanvasOn()
    {
        VictoryCanvas.SetActive(true);
        GameplayCanvas.SetActive(false);
    }

    /// <summary>
    /// Swaps the gameplay canvas for the game-over canvas.
    /// </summary>
    public void GameOverCanvasOn()
    {
        GameOverCanvas.SetActive(true);
        GameplayCanvas.SetActive(false);
    }

    /// <summary>
    /// Shows the rank's ToString text for that player and restarts its timer from zero. Other
    /// player types are ignored.
    /// </summary>
    public void UpdateGrading(PlayerType playerType, Rank rank)
    {
        switch (playerType)
        {
            case PlayerType.Black:
                BlackGradingText.text = rank.ToString();
                _isShowingBlackText = true;
                _blackTextTimer = 0f;
                break;
            case PlayerType.White:
                WhiteGradingText.text = rank.ToString();
                _isShowingWhiteText = true;
                _whiteTextTimer = 0f;
                break;
        }
    }
}
