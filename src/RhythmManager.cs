/*
 * Holds the conductor, the note pool and the two note audio sources, creating each from a
 * Resources prefab. It passes song data, move checks, reset and pause on to them. Setup must be
 * called first, because until then those fields are null.
 */
using static Data;
using UnityEngine;

public class RhythmManager
{
    public Conductor Conductor;
    public MusicNodePool MusicNodePool;

    public AudioSource WhiteNoteSource,BlackNoteSource;


    public void Setup()
    {
        _ResourcesLoad();
        _SetupEvents();
    }

    public void UpdateData(SongObject songObject)
    {
        Conductor.UpdateData(songObject);
    }

    private void _SetupEvents()
    {
        
    }

    private void _ResourcesLoad()
    {

        // Each name must match a prefab in a Resources folder that carries the requested
        // component, otherwise these lines throw.
        Conductor = GameObject.Instantiate(Resources.Load<GameObject>("Conductor")).GetComponent<Conductor>();
        MusicNodePool = GameObject.Instantiate(Resources.Load<GameObject>("MusicNodePool")).GetComponent<MusicNodePool>();
        WhiteNoteSource = GameObject.Instantiate(Resources.Load<GameObject>("WhiteNoteAudioSource")).GetComponent<AudioSource>();
        BlackNoteSource = GameObject.Instantiate(Resources.Load<GameObject>("BlackNoteAudioSource")).GetComponent<AudioSource>();
    }

    public bool CheckIsMovePossible(PlayerMonoObject player, out MusicNode musicNode)
    {
        return Conductor.IsInThreshold(player,out musicNode);
    }

    public void Reset()
    {
        Conductor.Reset();
        // The conductor is reset before the pool hides its notes.
        MusicNodePool.Reset();
    }

    public void Pause()
    {
        Conductor.Pause();
    }
}
