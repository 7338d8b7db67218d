/*
 * A single grid tile whose colour decides which player may step on it, and which changes as
 * players walk over it. Setup places the tile and shows its colour model. CheckIsMovePossible
 * answers whether a player may enter and under what extra condition. UpdateFloor handles a player
 * landing: it raises MoveToFloorEvent or VictoryEvent through EventManager and repaints the tile.
 * A flag set of occupying owners lowers the tile under a player or a lone item.
 */
using System;
using UnityEngine;

public class FloorMonoObject : MonoBehaviour
{
    [SerializeField] private Data.FloorType _floorType;
    [SerializeField] private GameObject[] _boxModelList;
    private float _floorScale = 10f;
    private float PlayerWeightDisplacement = -1f;
    private float ItemWeightDisplacement = -0.5f;

    public Data.OccupyingOwner OccupyingOwner { get; private set; }
    
    public void Setup(Data.FloorType floorType, (int, int) index)
    {
        _floorType = floorType;
        // Grid x maps to world x and grid y to negative world z, at 10 units per cell, so index
        // (2, 3) sits at (20, 0, -30).
        transform.position = new Vector3(index.Item1 * _floorScale, 0f, -(index.Item2 * _floorScale));
        OccupyingOwner = Data.OccupyingOwner.None;
        UpdateColor();
    }

    public void UpdateFloor(PlayerMonoObject player, MusicNode musicNode)
    {
        // if floor type is already goal
        if (_floorType == Data.FloorType.Goal)
        {
            // Stepping on the goal reports the winner and returns before the tile is recoloured.
            EventManager.TriggerEvent("VictoryEvent", new VictoryEvent(player));
            return;
        }
        
        // A mixed player turns any tile Gray. Landing on White raises MoveToFloorEvent for Black,
        // and landing on Black raises it for White.
        if (player.PlayerStateContains(Data.PlayerState.Mixed))
        {
            if (_floorType == Data.FloorType.White)
            {
                EventManager.TriggerEvent("MoveToFloorEvent", new MoveToFloorEvent(Data.PlayerType.Black, musicNode));
            }
            if (_floorType == Data.FloorType.Black)
            {
                EventManager.TriggerEvent("MoveToFloorEvent", new MoveToFloorEvent(Data.PlayerType.White, musicNode));
            }
            _floorType = Data.FloorType.Gray;
        }
        else
        {
            // A single-colour player raises MoveToFloorEvent only on the opposite colour: Black
            // landing on White, or White landing on Black.
            switch (player.PlayerType)
            {
                case Data.PlayerType.Black:
                    if (_floorType == Data.FloorType.White)
                    {
                        EventManager.TriggerEvent("MoveToFloorEvent", new MoveToFloorEvent(player.PlayerType, musicNode));
                    }
                    
                    break;
                case Data.PlayerType.White:
                    if (_floorType == Data.FloorType.Black)
                    {
                        EventManager.TriggerEvent("MoveToFloorEvent", new MoveToFloorEvent(player.PlayerType, musicNode));
                    }

                    break;
            }

            // Gray takes the player's colour by matching enum names, so a Black player turns Gray
            // into Black. Any other tile becomes Gray.
            if (_floorType == Data.FloorType.Gray)
            {
                _floorType =
                    (Data.FloorType) Enum.Parse(typeof(Data.FloorType), player.PlayerType.ToString(), true);
            }
            else
            {
                _floorType = Data.FloorType.Gray;
            }
        }

        UpdateColor();
    }

    public void UpdateColor()
    {
        // Types not listed here, such as BlackAndWhite and None, keep index 0 and show the first
        // model.
        int colorIndex = 0;
        switch (_floorType)
        {
            case Data.FloorType.Black:
                colorIndex = 0;
                break;
            case Data.FloorType.White:
                colorIndex = 1;
                break;
            case Data.FloorType.Gray:
                colorIndex = 2;
                break;
            case Data.FloorType.Goal:
                colorIndex = 3;
                break;
        }

        // Only the model at colorIndex stays active. If the list has fewer entries than that
        // index, every model is hidden.
        for (int i = 0; i < _boxModelList.Length; i++)
        {
            _boxModelList[i].SetActive(colorIndex == i);
        }
    }

    public bool CheckIsMovePossible(PlayerMonoObject player, out Data.Conditions extraCondition)
    {
        extraCondition = Data.Conditions.None;
        
        // Gray admits anyone with no condition. Goal admits anyone but requires HasItem.
        if (_floorType == Data.FloorType.Gray)
        {
            return true;
        }
        if (_floorType == Data.FloorType.Goal)
        {
            extraCondition = Data.Conditions.HasItem;
            return true;
        }

        // A single-colour player may not enter a tile of its own colour, compared by enum name, so
        // Black onto Black returns false. Every remaining case passes with IsSameRhythm.
        if (!player.PlayerStateContains(Data.PlayerState.Mixed) && player.PlayerType.ToString() == _floorType.ToString())
        {
            return false;
        }
        
        extraCondition = Data.Conditions.IsSameRhythm;
        return true;
    }

    public void SetOccupyingOwner(Data.OccupyingOwner occupyingOwner)
    {
        // Owners accumulate. None, set by Setup, stays set until unset; the exact Item test below
        // matches only once it is.
        OccupyingOwner |= occupyingOwner;
        _UpdateFloorHeight();
    }

    public void UnSetOccupyingOwner(Data.OccupyingOwner occupyingOwner)
    {
        // Clears only the given bits and leaves any other owners in place.
        OccupyingOwner &= ~occupyingOwner;
        _UpdateFloorHeight();
    }

    public bool OccupyingOwnerContains(Data.OccupyingOwner occupyingOwner)
    {
        // True only when every bit of the argument is set, so a combined mask needs all of its
        // owners present.
        return (OccupyingOwner & occupyingOwner) == occupyingOwner;
    }

    private void _UpdateFloorHeight()
    {
        var yPosition = 0f;
        // Any player present lowers the tile by 1, whatever else is there. An item alone lowers it
        // by 0.5, and every other combination leaves it at 0.
        if ((OccupyingOwner & Data.OccupyingOwner.Player) == Data.OccupyingOwner.Player)
        {
            yPosition = PlayerWeightDisplacement;
        }
        else if (OccupyingOwner == Data.OccupyingOwner.Item)
        {
            yPosition = ItemWeightDisplacement;
        }

        transform.localPosition = new Vector3(transform.localPosition.x, yPosition, transform.localPosition.z);
    }
}
