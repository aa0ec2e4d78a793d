/*
 * Gives a sprite a position in isometric grid coordinates and converts it to world space every
 * frame. TileUpdate writes transform.position from isometricTransform and sets the sorting order,
 * so tiles with larger x − y, or on higher levels, draw on top. Subclasses hook TileStart,
 * TileUpdate and TileOnDestroy instead of the Unity messages.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class IsometricTile : MonoBehaviour
{
    public Vector2 isometricTransform;
    public int height;
    public float projectionDepth;

    [Space(10)] 
    public static float tileWidthRatio = 2;
    public static float tileHeightRatio = 1.68f;
    public static float spacing = 37.5f;
    private static int sortingLayerOffsetPerLevel = 100;
    private static float isoScale = 100f;
    private new SpriteRenderer renderer;

    #region UnityFunctions

    // Use this for initialization
    private void Start()
    {
        TileStart();
    }

    private void Update()
    {
        TileUpdate();
    }

    #endregion

    /// <summary>
    /// iso is first divided by isoScale. For iso (100, 0): x = 1·2·37.5 = 75 and y = −1·1.68·37.5 =
    /// −63.
    /// </summary>
    public static Vector3 IsoToWorldCoordinate(Vector2 iso, float z)
    {
        Vector2 iso2 = iso / isoScale;
        return new Vector3
        {
            x = (iso2.x + iso2.y) * tileWidthRatio * spacing,
            y = (iso2.y - iso2.x) * tileHeightRatio * spacing,
            z = z
        };
    }

    /// <summary>
    /// Inverts IsoToWorldCoordinate and floors the result: world (75, −63) gives worldX 100 and
    /// worldY −100, so y = floor(0/2) = 0 and x = floor(200/2) = 100.
    /// </summary>
    public static Vector2 WorldToIsoCoordinate(Vector3 world)
    {
        Vector2 result = new Vector2();

        float worldX = world.x / (tileWidthRatio * spacing) * isoScale;
        float worldY = world.y / (tileHeightRatio * spacing) * isoScale;

        result.y = Mathf.Floor((worldX + worldY) / 2);
        result.x = Mathf.Floor((worldX - worldY) / 2);

        return result;
    }

    /// <summary>
    /// Scans every IsometricTile in the scene and returns the first one at that position, or null
    /// if none is there.
    /// </summary>
    public static IsometricTile GetTileAt(Vector2 isoCoordinate)
    {
        // Definitely needs optimization
        IsometricTile[] tiles = FindObjectsOfType<IsometricTile>();
        foreach (IsometricTile tile in tiles)
        {
            if (tile.isometricTransform == isoCoordinate)
                return tile;
        }
        return null;
    }

    /// <summary>
    /// Call this function in the Update function
    /// </summary>
    protected virtual void TileUpdate()
    {
        transform.position = IsoToWorldCoordinate(isometricTransform, projectionDepth);
        // With x 3, y 1 and height 0 the order is 2; each level of height adds 100.
        renderer.sortingOrder = Mathf.FloorToInt(isometricTransform.x - isometricTransform.y) +
                                sortingLayerOffsetPerLevel*height;
    }

    /// <summary>
    /// Call this function in the Start function
    /// </summary>
    protected virtual void TileStart()
    {
        renderer = GetComponent<SpriteRenderer>();
    }

    protected void OnDestroy()
    {
        TileOnDestroy();
    }

    protected virtual void TileOnDestroy()
    {
    }
}
