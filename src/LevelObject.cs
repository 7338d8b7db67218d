using UnityEngine;

/// <summary>
/// Level asset created from the editor's asset menu. It holds the layout, the background and the
/// spawn cells of the pieces and items.
/// </summary>
[CreateAssetMenu(menuName = "Level Object")]
public class LevelObject : ScriptableObject
{
    /// <summary>
    /// One line a row of floor type names; a blank cell has no floor.
    /// </summary>
    public TextAsset CSV;

    public Texture Background;

    public Vector2Int WhitePlayerSpawnCoordinates;
    public Vector2Int BlackPlayerSpawnCoordinates;
    public Vector2Int ScissorItemSpawnCoordinates;
    public Vector2Int KeyItemSpawnCoordinates;
}
