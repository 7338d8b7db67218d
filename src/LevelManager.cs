/*
 * Builds a level's floor grid from the CSV in a LevelObject and decides whether a player may move
 * onto a cell. Setup must run first: it fetches the rhythm and item managers, loads the prefabs
 * and creates the background material. UpdateData then sets the background texture and builds the
 * grid, and Reset destroys the cells and their parent. A move flows from CheckIsMoveAvailable,
 * which tests the target cell and its condition and raises split or merge events, into
 * _UpdateFloorPlanList, which moves the player's occupancy flag and raises an item pickup. All of
 * these share FloorPlanList and the grid sizes that _SetupGrid writes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class LevelManager
{
    private GameObject _floorGameObject;
    /// <summary>
    /// Flat, row-major cell array; a null entry means no floor at that position.
    /// </summary>
    public FloorMonoObject[] FloorPlanList;
    private LevelObject _levelObject;
    /// <summary>
    /// Grid width and height, set only by _SetupGrid; the width is taken from the first CSV row.
    /// </summary>
    public int _xSize, _ySize;
    private GameObject _parentGameObject;
    private GameObject _base;

    private RhythmManager _rhythmManager;
    private ItemManager _itemManager;
    /// <summary>
    /// Set for each Goal cell parsed, so with several goals the last one in row-major order is
    /// kept; stays (0,0) if there is none.
    /// </summary>
    private Vector2Int _goalIndexCoordinates;

    private GameObject _backgroundGameObject;
    private Material _backgroundMaterial;

    public void Setup()
    {
        _rhythmManager = Core.Instance.GetRhythmManager();
        _itemManager = Core.Instance.GetItemManager();

        _ResourcesLoad();
        _SetupEvents();
    }

    public void UpdateData(LevelObject levelObject)
    {
        _levelObject = levelObject;
        // _backgroundMaterial is created in _ResourcesLoad, so Setup must have run before this.
        _backgroundMaterial.mainTexture = _levelObject.Background;
        _SetupGrid();
    }

    public void Reset()
    {
        _levelObject = null;

        if(FloorPlanList != null)
        {
            for (var i = 0; i < FloorPlanList.Length; i++)
            {
                if(FloorPlanList[i] != null)
                {
                    GameObject.Destroy(FloorPlanList[i].gameObject);
                }
            }
        }
        
        GameObject.Destroy(_parentGameObject);
        // An empty array rather than null, so a later Reset still finds a valid Length.
        FloorPlanList = new FloorMonoObject[0];
    }

    public int Convert2DArrayToArrayIndex(int x, int y)
    {
        // Row-major mapping: with _xSize 5, (2,3) gives 3*5+2 = 17; nothing is bounds-checked
        // here, so callers must pass coordinates inside the grid.
        return y * _xSize + x;
    }

    /// <summary>
    /// Check if player can move based on conditions and move the player if possible.
    /// </summary>
    public bool CheckIsMoveAvailable(PlayerMonoObject player, Vector2Int newDirectionCoordinates, bool inSync = false)
    {
        // If level manager has not level object loaded. This is not possible normally.
        if (_levelObject == null) { return false; }

        MusicNode selectedNode = null;
        // A zero direction is never a move.
        if (newDirectionCoordinates == Vector2Int.zero) { return false; }
        var newFloorIndexCoordinates = new Vector2Int(player.IndexCoordinates.x + newDirectionCoordinates.x, player.IndexCoordinates.y + newDirectionCoordinates.y);
        // A missing cell refuses the move without any life penalty.
        if (FloorPlanList[Convert2DArrayToArrayIndex(newFloorIndexCoordinates.x, newFloorIndexCoordinates.y)] == null)
        {
            Debug.Log("LevelManager:: No Floor");
            return false;
        }
        
        // A synced move skips every cell condition and the split and merge events, and passes a
        // null music node on.
        if (inSync)
        {
            Debug.Log("LevelManager:: Is In Sync!");
            _UpdateFloorPlanList(player, newFloorIndexCoordinates, selectedNode);
            return true;
        }

        var cell = FloorPlanList[Convert2DArrayToArrayIndex(newFloorIndexCoordinates.x, newFloorIndexCoordinates.y)];
        // The cell returns false when it rejects this player outright, which is logged as a wrong
        // color.
        if (cell.CheckIsMovePossible(player, out var condition))
        {
            // Since only 1 condition can be valid, I am using a switch statement to create a hierarchy over conditions.
            // ex: If dark floor needs to be crossed, it doesn't matter if player has key or not. Player still needs to have a music node in range.
            switch (condition)
            {
                // Only a rhythm miss costs a life; on success selectedNode is filled and later
                // handed to the floor update.
                case Data.Conditions.IsSameRhythm:
                    if(!_rhythmManager.CheckIsMovePossible(player, out selectedNode))
                    {
                        Debug.Log("RhythmManager:: Not In Threshold");
                        player.UpdateLife(-1);
                        return false;
                    }
                    break;
                // A missing item refuses the move with no life lost.
                case Data.Conditions.HasItem:
                    if(!_itemManager.HasRequiredItem(player.PlayerType))
                    {
                        Debug.Log("LevelManager:: Doesn't Have Item");
                        return false;
                    }
                    break;
            }
        }
        else
        {
            Debug.Log("LevelManager:: Wrong Color");
            return false;
        }

        // inSync is already false here because the synced case returned above, so a Mixed player
        // splits on every move that reaches this point.
        if (player.PlayerStateContains(Data.PlayerState.Mixed) && !inSync)
        {
            Debug.Log("LevelManager:: Is In Sync!");
            EventManager.TriggerEvent("SplitEvent", null);
        }

        // Checked before occupancy is moved, so it still sees the other player standing on the
        // target cell.
        if (cell.OccupyingOwnerContains(Data.OccupyingOwner.Player))
        {
            Debug.Log("PlayerManager:: Merge Players");
            EventManager.TriggerEvent("MergeEvent", null);
        }

        _UpdateFloorPlanList(player, newFloorIndexCoordinates, selectedNode);
        return true;
    }

    private void _ResourcesLoad()
    {
        _floorGameObject = Resources.Load<GameObject>("Floor");
        _base = Resources.Load<GameObject>("Base");
        _backgroundGameObject = Resources.Load<GameObject>("Background");
        // Each call instantiates a new background object and uses its renderer's shared material.
        _backgroundMaterial = GameObject.Instantiate(_backgroundGameObject).GetComponent<MeshRenderer>().sharedMaterial;
    }

    private void _UpdateFloorPlanList(PlayerMonoObject player, Vector2Int newIndexCoordinates, MusicNode musicNode)
    {
        // The old cell drops the Player flag and is marked None.
        FloorPlanList[Convert2DArrayToArrayIndex(player.IndexCoordinates.x, player.IndexCoordinates.y)].UnSetOccupyingOwner(Data.OccupyingOwner.Player);
        FloorPlanList[Convert2DArrayToArrayIndex(player.IndexCoordinates.x, player.IndexCoordinates.y)].SetOccupyingOwner(Data.OccupyingOwner.None);

        // This runs before the target is marked Player, so the pickup still sees the Item flag.
        if(FloorPlanList[Convert2DArrayToArrayIndex(newIndexCoordinates.x, newIndexCoordinates.y)].OccupyingOwnerContains(Data.OccupyingOwner.Item))
        {
            EventManager.TriggerEvent("PickUpItemEvent", new PickUpItemEvent(player, _itemManager.GetItemBasedOnCoordinates(newIndexCoordinates)));
        }
        FloorPlanList[Convert2DArrayToArrayIndex(newIndexCoordinates.x, newIndexCoordinates.y)].UnSetOccupyingOwner(Data.OccupyingOwner.None);
        FloorPlanList[Convert2DArrayToArrayIndex(newIndexCoordinates.x, newIndexCoordinates.y)].SetOccupyingOwner(Data.OccupyingOwner.Player);

        // musicNode is null unless the rhythm condition supplied one.
        FloorPlanList[Convert2DArrayToArrayIndex(newIndexCoordinates.x, newIndexCoordinates.y)].UpdateFloor(player, musicNode);
    }

    private void _SetupEvents()
    {
        
    }

    private void _SetupGrid()
    {
        string[] lines = Regex.Split(_levelObject.CSV.text, Data.LINE_SPLIT_RE);

        // Text with one line or none leaves the previous grid, sizes and parent object unchanged.
        if (lines.Length <= 1) return;

        _ySize = lines.Length;

        _xSize = Regex.Split(lines[0], Data.SPLIT_RE).Length;

        FloorPlanList = new FloorMonoObject[_xSize * _ySize];

        _parentGameObject = new GameObject("FloorParentObject");
        for (int y = 0; y < lines.Length; y++)
        {
            string[] row = Regex.Split(lines[y], Data.SPLIT_RE);
            for (int x = 0; x < row.Length; x++)
            {
                var floorTypeString = row[x];
                // Strips Data.TRIM_CHARS from both ends and removes backslashes; empty fields and
                // names that don't parse as a FloorType leave a null cell.
                floorTypeString = floorTypeString.TrimStart(Data.TRIM_CHARS).TrimEnd(Data.TRIM_CHARS).Replace(@"\", "");
                
                if (string.IsNullOrEmpty(floorTypeString))
                {
                    continue;
                }

                if(Enum.TryParse(floorTypeString, out Data.FloorType result))
                {
                    FloorPlanList[Convert2DArrayToArrayIndex(x, y)] = GameObject.Instantiate(_floorGameObject).GetComponent<FloorMonoObject>();
                    FloorPlanList[Convert2DArrayToArrayIndex(x, y)].transform.parent = _parentGameObject.transform;
                    // The cell receives its floor type and its (x, y) grid position.
                    FloorPlanList[Convert2DArrayToArrayIndex(x, y)].Setup(result, (x, y));
                
                    if(result == Data.FloorType.Goal)
                    {
                        _goalIndexCoordinates = new Vector2Int(x, y);
                    }
                }
            }
        }

        // Spawn and item cells are marked after parsing, so each of these coordinates must hold a
        // floor cell or the call throws.
        FloorPlanList[Convert2DArrayToArrayIndex(_levelObject.WhitePlayerSpawnCoordinates.x, _levelObject.WhitePlayerSpawnCoordinates.y)].SetOccupyingOwner(Data.OccupyingOwner.Player);
        FloorPlanList[Convert2DArrayToArrayIndex(_levelObject.BlackPlayerSpawnCoordinates.x, _levelObject.BlackPlayerSpawnCoordinates.y)].SetOccupyingOwner(Data.OccupyingOwner.Player);
        // Item cells have None cleared before Item is set, the same order the move update uses for
        // Player.
        FloorPlanList[Convert2DArrayToArrayIndex(_levelObject.ScissorItemSpawnCoordinates.x, _levelObject.ScissorItemSpawnCoordinates.y)].UnSetOccupyingOwner(Data.OccupyingOwner.None);
        FloorPlanList[Convert2DArrayToArrayIndex(_levelObject.ScissorItemSpawnCoordinates.x, _levelObject.ScissorItemSpawnCoordinates.y)].SetOccupyingOwner(Data.OccupyingOwner.Item);
        FloorPlanList[Convert2DArrayToArrayIndex(_levelObject.KeyItemSpawnCoordinates.x, _levelObject.KeyItemSpawnCoordinates.y)].UnSetOccupyingOwner(Data.OccupyingOwner.None);
        FloorPlanList[Convert2DArrayToArrayIndex(_levelObject.KeyItemSpawnCoordinates.x, _levelObject.KeyItemSpawnCoordinates.y)].SetOccupyingOwner(Data.OccupyingOwner.Item);

        // The base is parented and keeps its world position because the last argument is true.
        var baseGameObject = GameObject.Instantiate(_base, _parentGameObject.transform, true);
        // Sums the world positions of all children, including the base just added; the sum is
        // divided by childCount, which counts the base as well.
        var centerPoint = _parentGameObject.transform
                .Cast<Transform>()
                .Aggregate(Vector3.zero, (current, child) => current + child.position);

        var center = centerPoint / _parentGameObject.transform.childCount;
        // Only x and z follow the grid's center; y is fixed at -10 so the base sits below the
        // floor.
        center.y = -10f;
        baseGameObject.transform.position = center;
    }

    /// <summary>
    /// Returns (0,0) when the grid had no Goal cell.
    /// </summary>
    public Vector2Int GetGoalPosition()
    {
        return _goalIndexCoordinates;
    }
}
