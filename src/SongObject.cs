/*
 * Asset describing one song: its audio clip, identifiers, display text, timing values and note
 * tracks. It is created through the asset menu entry below.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Duelt/Song Object")]
public class SongObject : ScriptableObject
{
    [System.Serializable]
    public class NoteData
    {
        public float Note;

        public Data.PlayerType PlayerType; 
    }

    [System.Serializable]
    public class Track
    { 
        /// <summary>
        /// Notes of this track, each a float value tagged with the player it belongs to.
        /// </summary>
        public NoteData[] notes;
    }

    [Header("Conductor info")]
    public AudioClip SongClip;

    [Header("Every Song Has a Unique ID")]
    public int SongId;

    public int Collection;

    public int SongNumber;

    [Header("Song Text Information")]
    public string SongTitle;

    public string Composer;

    public string Arranger;

    public float BPM;

    public float SongOffset;

    public float timeSignature;

    public Track[] tracks;
}
