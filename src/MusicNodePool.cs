/*
 * Keeps one pool of note objects per player colour, so notes are reused instead of being created
 * for every beat. Start fills each pool with inactive copies of its prefab under the UI manager's
 * note spawn parent. GetNode hands out a free note or grows the pool, and Reset hides every note
 * so it counts as free again. Start must have run before GetNode or Reset, because the lists are
 * created there.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicNodePool : MonoBehaviour
{
    public int initialAmount = 10;

    public GameObject WhiteNodePrefab;
    public GameObject BlackNodePrefab;

    /// <summary>
    /// Set in Awake, so other objects can reach the pool from their own Start. If several instances
    /// wake, the last one assigned wins.
    /// </summary>
    public static MusicNodePool Instance;

    private List<MusicNode> _WhiteNodeObjectList;
    private List<MusicNode> _BlackNodeObjectList;
    private UIManager _uiManager;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        _uiManager = Core.Instance.GetUIManager();

        _WhiteNodeObjectList = new List<MusicNode>();
        // Integer division splits the amount between the two colours: 10 gives 5 of each, and 7
        // gives 3 of each.
        for (int i = 0; i < initialAmount / 2; i++)
        {
            var obj = GameObject.Instantiate(WhiteNodePrefab, _uiManager.NotesSpawnParent.transform, false);
            obj.SetActive(false);
            _WhiteNodeObjectList.Add(obj.GetComponent<MusicNode>());
        }

        _BlackNodeObjectList = new List<MusicNode>();
        for (int i = 0; i < initialAmount / 2; i++)
        {
            var obj = GameObject.Instantiate(BlackNodePrefab, _uiManager.NotesSpawnParent.transform, false);
            obj.SetActive(false);
            _BlackNodeObjectList.Add(obj.GetComponent<MusicNode>());
        }
    }

    public MusicNode GetNode(float posX, float startY, float endY,float removeLineY, float posZ, float beat, Data.PlayerType playerType)
    {
        List<MusicNode> list;
        GameObject prefab;
        // Any player type other than White takes the black pool and prefab.
        if (playerType != Data.PlayerType.White)
        {
            list = _BlackNodeObjectList;
            prefab = BlackNodePrefab;

        }
        else
        {
            list = _WhiteNodeObjectList;
            prefab = WhiteNodePrefab;
        }

        foreach (var n in list)
        {
            // A node is free when it is not active in the hierarchy. Its data is set before it is
            // shown again.
            if (!n.gameObject.activeInHierarchy)
            {
                n.Initialize(posX, startY,endY,removeLineY, posZ, beat, playerType);
                n.gameObject.SetActive(true);
                return n;
            }
        }

        // When no node is free, one more copy is made and kept in the list, so a pool only ever
        // grows.
        var noteObj = GameObject.Instantiate(prefab, _uiManager.NotesSpawnParent.transform, false).GetComponent<MusicNode>();

        noteObj.Initialize(posX, startY, endY, removeLineY, posZ, beat, playerType);

        list.Add(noteObj);
        return noteObj;
    }


    /// <summary>
    /// Returns every node to the pool by deactivating it, also under a hidden canvas. The list sizes
    /// stay the same.
    /// </summary>
    public void Reset()
    {
        foreach (var n in _WhiteNodeObjectList)
        {
            if (n.gameObject.activeSelf)
            {
                n.gameObject.SetActive(false);
            }
        }

        foreach (var n in _BlackNodeObjectList)
        {
            if (n.gameObject.activeSelf)
            {
                n.gameObject.SetActive(false);
            }
        }
    }
}
