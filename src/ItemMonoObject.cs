/*
 * State and motion of one collectible. Setup places it unowned on a grid cell, and Update spins it
 * about the y axis at 10 degrees per second while it lies on the level. UpdateStatus hands it to
 * the player who picked it up.
 */
using UnityEngine;

public class ItemMonoObject : MonoBehaviour
{
    public Data.ItemType ItemType { get; private set; }
    public Vector2Int IndexCoordinates { get; private set; }
    public Data.ItemStatus ItemStatus { get; private set; }
    public Data.PlayerType Owner { get; private set; }
    
    private float _speedFactor = 10f;
    private bool _hasPlayedPickUpAnimation = false;

    private void Update()
    {
        if (ItemStatus == Data.ItemStatus.OnLevel)
        {
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y + Time.deltaTime * _speedFactor, 0);
        }
    }

    public void Setup(Data.ItemType itemType, Vector2Int indexCoordinates)
    {
        ItemType = itemType;
        IndexCoordinates = indexCoordinates;
        ItemStatus = Data.ItemStatus.OnLevel;
        Owner = Data.PlayerType.None;
    }

    public void UpdateStatus(PickUpItemEvent evt)
    {
        Owner = evt.Player.PlayerType;
        ItemStatus = Data.ItemStatus.PickedUp;
        // Parented to the player's item belt, it sits at the belt's centre at half scale. It stops
        // spinning because its status is no longer OnLevel.
        this.transform.SetParent(evt.Player.RotatingItemBelt.transform);
        this.transform.localScale = Vector3.one * 0.5f;
        this.transform.localPosition = Vector3.zero;
    }
}
