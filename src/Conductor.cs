using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the song on this prefab's AudioSource and keeps the song position in beats. It sends each
/// note down toward the threshold line and grades the notes that the pieces play.
/// </summary>
public class Conductor : MonoBehaviour
{
    /// <summary>
    /// Beats a note is shown before it reaches the threshold.
    /// </summary>
    [SerializeField] private float _beatsShownInAdvance = 4f;
    /// <summary>
    /// Beats either side of a note within which a move plays it; Perfect and Good are closer still.
    /// </summary>
    [SerializeField] private float _hitWindow = 0.5f;
    [SerializeField] private float _perfectLimit = 0.1f;
    [SerializeField] private float _goodLimit = 0.25f;
    [SerializeField] private float _startY = 300f;
    [SerializeField] private float _removeLineY = -300f;
    [SerializeField] private float _firstTrackX = -350f;
    [SerializeField] private float _trackSpacing = 700f;

    private AudioSource _audioSource;
    private SongObject _song;
    private float _secondsPerBeat;
    private float _songTime;
    private bool _isPaused;
    private int[] _nextNoteIndexList;
    private readonly List<MusicNode> _nodeList = new List<MusicNode>();

    public float SongPositionInBeats { get; private set; }

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        EventManager.StartListening("MoveToFloorEvent", _OnMoveToFloorEvent);
    }

    /// <summary>
    /// Starts the song from its beginning. Beat 0 comes SongOffset seconds after the start.
    /// </summary>
    public void UpdateData(SongObject song)
    {
        _song = song;
        _secondsPerBeat = 60f / song.BPM;
        _songTime = 0f;
        _isPaused = false;
        _nextNoteIndexList = new int[song.tracks.Length];
        SongPositionInBeats = -song.SongOffset / _secondsPerBeat;
        _audioSource.clip = song.SongClip;
        _audioSource.Play();
    }

    private void Update()
    {
        if (_song == null || _isPaused) return;

        _songTime += Time.deltaTime;
        SongPositionInBeats = (_songTime - _song.SongOffset) / _secondsPerBeat;

        var uiManager = Core.Instance.GetUIManager();
        if (SongPositionInBeats < 0)
        {
            uiManager.CountDownText.text = Mathf.CeilToInt(-SongPositionInBeats).ToString();
        }
        else
        {
            uiManager.CountDownCanvas.SetActive(false);
        }

        // Nodes that went back to the pool are dropped before any is taken again.
        _nodeList.RemoveAll(n => !n.gameObject.activeSelf);
        for (int i = 0; i < _song.tracks.Length; i++)
        {
            var notes = _song.tracks[i].notes;
            while (_nextNoteIndexList[i] < notes.Length && notes[_nextNoteIndexList[i]].Note <= SongPositionInBeats + _beatsShownInAdvance)
            {
                var note = notes[_nextNoteIndexList[i]++];
                _nodeList.Add(MusicNodePool.Instance.GetNode(_firstTrackX + i * _trackSpacing, _startY,
                    uiManager.Threshold.transform.position.y, _removeLineY, 0f, note.Note, note.PlayerType));
            }
        }
    }

    /// <summary>
    /// The nearest active node of the player's colour, when it is within the hit window.
    /// </summary>
    public bool IsInThreshold(PlayerMonoObject player, out MusicNode musicNode)
    {
        musicNode = null;
        foreach (var node in _nodeList)
        {
            var distance = Mathf.Abs(node.Beat - SongPositionInBeats);
            if (node.gameObject.activeSelf && node.PlayerType == player.PlayerType && distance <= _hitWindow &&
                (musicNode == null || distance < Mathf.Abs(musicNode.Beat - SongPositionInBeats)))
            {
                musicNode = node;
            }
        }

        return musicNode != null;
    }

    private void _OnMoveToFloorEvent(object arg0)
    {
        var evt = (MoveToFloorEvent)arg0;
        // The in-sync merged move carries no node and is not graded.
        if (evt.MusicNode == null) return;

        var distance = Mathf.Abs(evt.MusicNode.Beat - SongPositionInBeats);
        var rank = distance <= _perfectLimit ? Data.Rank.Perfect : distance <= _goodLimit ? Data.Rank.Good : Data.Rank.Bad;
        evt.MusicNode.gameObject.SetActive(false);
        EventManager.TriggerEvent("BeatHitEvent", new BeatHitEvent(evt.PlayerType, rank));
    }

    /// <summary>
    /// A toggle: stops or resumes the song, its position and so the notes.
    /// </summary>
    public void Pause()
    {
        _isPaused = !_isPaused;
        if (_isPaused)
        {
            _audioSource.Pause();
        }
        else
        {
            _audioSource.UnPause();
        }
    }

    /// <summary>
    /// Stops the song; nothing moves or spawns until the next UpdateData.
    /// </summary>
    public void Reset()
    {
        _song = null;
        _audioSource.Stop();
    }
}
