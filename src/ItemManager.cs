/*
 * Owns the scissors, key and goal sheet placed on each night's grid. Setup keeps Core's
 * LevelManager, instantiates the three item prefabs once, and subscribes to PickUpItemEvent.
 * UpdateData then shows the items and places them for a level, and Reset hides them.
 * HasRequiredItem answers whether a player holds their item, and GetItemBasedOnCoordinates answers
 * which item sits on a grid cell.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ItemManager
{
    private GameObject _scissorObject;
    private GameObject _keyObject;
    private GameObject _sheetObject;
    private ItemMonoObject _scissors;
    private ItemMonoObject _key;
    private ItemMonoObject _sheet;
    private LevelManager _levelManager;
    private LevelObject _levelObject;

    public void Setup()
    {
        // Taken from Core, so Core must build its LevelManager before calling Setup; a null here
        // is only logged.
        _levelManager = Core.Instance.GetLevelManager();

        if (_levelManager == null)
        {
            Debug.Log("LEVEL MANAGER IS NULL");
        }

        _ResourcesLoad();
        _SetupEvents();
    }

    /// <summary>
    /// Setup must have run first, because this works on the instances Setup created.
    /// </summary>
    public void UpdateData(LevelObject levelObject)
    {
        _levelObject = levelObject;
        _scissors.gameObject.SetActive(true);
        _key.gameObject.SetActive(true);
        _sheet.gameObject.SetActive(true);

        _CreateItems();
    }

    public void Reset()
    {
        _levelObject = null;
        _scissors.gameObject.SetActive(false);
        _key.gameObject.SetActive(false);
        _sheet.gameObject.SetActive(false);
    }

    private void _CreateItems()
    {
        // Setup resets each item to OnLevel with no owner before placement, so the scale step sees
        // OnLevel and uses 10. The sheet goes on the goal cell reported by LevelManager.
        _scissors.Setup(Data.ItemType.Scissors, _levelObject.ScissorItemSpawnCoordinates);
        _UpdatePosition(_scissors);
        _UpdateScale(_scissors);
        _key.Setup(Data.ItemType.Key, _levelObject.KeyItemSpawnCoordinates);
        _UpdatePosition(_key);
        _UpdateScale(_key);
        _sheet.Setup(Data.ItemType.GoalSheet, _levelManager.GetGoalPosition());
        _UpdatePosition(_sheet);
        _UpdateScale(_sheet);
    }
    
    private void _UpdateScale(ItemMonoObject item)
    {
        var scale = 1;

        switch (item.ItemStatus)
        {
            case Data.ItemStatus.OnLevel:
                scale = 10;
                break;
            case Data.ItemStatus.PickedUp:
                scale = 5;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // Detaches the item, for example from a player's belt after a pickup, so the scale set
        // next applies in world terms. Assigning parent this way keeps the world position already
        // set.
        item.transform.parent = null;
        item.transform.localScale = Vector3.one * scale;
    }

    private void _UpdatePosition(ItemMonoObject item)
    {
        // Finds the floor tile through LevelManager's index for the item's cell, then puts the
        // item 10 units above that tile.
        var floor = _levelManager.FloorPlanList[_levelManager.Convert2DArrayToArrayIndex(item.IndexCoordinates.x, item.IndexCoordinates.y)];
        var newFloorPosition = floor.transform.position;
        item.transform.position = new Vector3(newFloorPosition.x, newFloorPosition.y + 10f, newFloorPosition.z);
    }

    private void _SetupEvents()
    {
        EventManager.StartListening("PickUpItemEvent", _OnPickUpItemEvent);
    }

    private void _OnPickUpItemEvent(object arg0)
    {
        var evt = (PickUpItemEvent) arg0;

        if (evt.ItemType == Data.ItemType.None)
        {
            return;
        }
        
        // Only the White player can take the key, and only the Black player can take the scissors;
        // every other pairing is ignored.
        if (evt.ItemType == Data.ItemType.Key && evt.Player.PlayerType == Data.PlayerType.White)
        {
           _key.UpdateStatus(evt);
        }

        if (evt.ItemType == Data.ItemType.Scissors && evt.Player.PlayerType == Data.PlayerType.Black)
        {
            _scissors.UpdateStatus(evt);
        }
    }
    
    private void _ResourcesLoad()
    {
        _scissorObject = Resources.Load<GameObject>("ItemScissor");
        _keyObject = Resources.Load<GameObject>("ItemKey");
        _sheetObject = Resources.Load<GameObject>("GoalSheet");
        _scissors = Object.Instantiate(_scissorObject).GetComponent<ItemMonoObject>();
        _key = Object.Instantiate(_keyObject).GetComponent<ItemMonoObject>();
        _sheet = Object.Instantiate(_sheetObject).GetComponent<ItemMonoObject>();
    }

    public bool HasRequiredItem(Data.PlayerType playerType)
    {
        // Black counts as equipped only with scissors it has picked up, and White only with a key
        // it has picked up. Any other player type gets false.
        if (playerType == Data.PlayerType.Black && 
            _scissors.Owner == Data.PlayerType.Black &&
            _scissors.ItemStatus == Data.ItemStatus.PickedUp)
        {
            return true;
        }
        
        if (playerType == Data.PlayerType.White &&
            _key.Owner == Data.PlayerType.White &&
            _key.ItemStatus == Data.ItemStatus.PickedUp)
        {
            return true;
        }

        return false;
    }

    public Data.ItemType GetItemBasedOnCoordinates(Vector2Int newIndexCoordinates)
    {
        // Scissors are checked first, so a cell holding both items reports Scissors. The sheet is
        // never reported.
        if (newIndexCoordinates == _scissors.IndexCoordinates)
        {
            return Data.ItemType.Scissors;
        }
        if (newIndexCoordinates == _key.IndexCoordinates)
        {
            return Data.ItemType.Key;
        }
        return Data.ItemType.None;
    }
}
