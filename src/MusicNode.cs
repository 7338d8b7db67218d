using UnityEngine;

/// <summary>
/// One note of a song on its way down to the threshold line. A node counts as in play while its
/// GameObject is active.
/// </summary>
public class MusicNode : MonoBehaviour
{
    private float _startY;
    private float _endY;
    private float _removeLineY;
    private float _startBeat;

    public float Beat { get; private set; }
    public Data.PlayerType PlayerType { get; private set; }

    public void Initialize(float posX, float startY, float endY, float removeLineY, float posZ, float beat, Data.PlayerType playerType)
    {
        transform.position = new Vector3(posX, startY, posZ);
        _startY = startY;
        _endY = endY;
        _removeLineY = removeLineY;
        Beat = beat;
        PlayerType = playerType;
        _startBeat = Core.Instance.GetRhythmManager().Conductor.SongPositionInBeats;
    }

    /// <summary>
    /// Follows the song position: startY when taken, endY on its beat, and on at the same pace. Past
    /// the remove line it is a Miss.
    /// </summary>
    private void Update()
    {
        var songPosition = Core.Instance.GetRhythmManager().Conductor.SongPositionInBeats;
        var y = _startY + (_endY - _startY) * (songPosition - _startBeat) / (Beat - _startBeat);
        transform.position = new Vector3(transform.position.x, y, transform.position.z);

        if (y < _removeLineY)
        {
            gameObject.SetActive(false);
            EventManager.TriggerEvent("BeatHitEvent", new BeatHitEvent(PlayerType, Data.Rank.Miss));
        }
    }
}
