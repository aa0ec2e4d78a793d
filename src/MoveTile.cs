using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The collection is keyed by exact position, so only tiles snapped to whole-number cells are found
/// by lookups with rounded coordinates.
/// </summary>
public struct Key : System.IComparable<Key>
{
    private Vector2 position;

    public Key(Vector2 position)
    {
        this.position = position;
    }

    public int CompareTo(Key other)
    {
        if (position.x == other.position.x)
        {
            if (position.y == other.position.y)
            {
                return 0;
            }
            // The difference is truncated to int, so positions under one unit apart on the same x
            // compare as equal.
            return (int)(position.y - other.position.y);
        }
        return (int)(other.position.x - position.x);
    }
}

public class MoveTile : IsometricTile
{
    #region UnityExposedFields

    [Header("Movement")]
    public float moveSpeed;
    #endregion

    #region PrivateFields

    [HideInInspector]
    public int score = 1;
    private Key dictionaryKey;
    private Vector2 direction;
    private int type;
    private bool stop;
    private GameManagerV2 manager;
    private SpriteRenderer sRenderer;
    private bool fade;
    /// <summary>
    /// Shared across all tiles and rounds; tiles remove themselves on destroy.
    /// </summary>
    public static SortedDictionary<Key, MoveTile> TileCollection = new SortedDictionary<Key, MoveTile>();
    private TileModifier.Modifiers modifier;
    private bool glow;
    private Color originalGlowColor;
    private float colorOffset;
    private float colorChangeFactor = 1.0f;
    private float colorChangeRate;
    private SpriteRenderer childRenderer;
    #endregion

    protected override void TileStart()
    {
        base.TileStart();
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManagerV2>();
        sRenderer = GetComponent<SpriteRenderer>();
    }

    protected override void TileUpdate()
    {
        // A stopped tile no longer has its position synced to world space, so the tween that makes
        // it fall is not overwritten.
        if (!stop)
        {
            base.TileUpdate();
            isometricTransform = isometricTransform + direction*Time.deltaTime*moveSpeed;
        }

        if (glow && !stop && !fade)
        {
            // The brightness offset swings between 0 and 0.2, taking about 0.4 seconds each way.
            colorChangeRate = Time.deltaTime/2.0f * colorChangeFactor;
            if (colorOffset > 0.2f)
            {
                colorOffset = 0.2f;
                colorChangeFactor = -1;
            }
            else if(colorOffset < 0)
            {
                colorOffset = 0;
                colorChangeFactor = 1;
            }
            colorOffset += colorChangeRate;
            sRenderer.color = originalGlowColor.ModifyBrightness(colorOffset);
        }

        if (fade)
        {
            // Speed decays by a factor of 1.1 per frame while fading.
            moveSpeed /= 1.1f;
        }
    }

    private IEnumerator Fade()
    {
        moveSpeed = 0;

        while (sRenderer.color.a > 0.0f)
        {
            var newColor = sRenderer.color;
            newColor.a -= 0.03f;
            sRenderer.color = newColor;
            if (childRenderer != null)    
                childRenderer.color = newColor;

            yield return new WaitForEndOfFrame();
        }

        // Alpha drops 0.03 per frame, so the tile is gone after about 34 frames.
        if (sRenderer.color.a <= 0.0f)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sets the direction in which the tile should be moving
    /// </summary>
    /// <param name="dir">Direction in which the tile is supposed to be moving</param>
    public void SetDirection(Vector2 dir)
    {
        direction = dir;
    }

    /// <summary>
    /// Sets the position of the tile
    /// </summary>
    /// <param name="isoPos">Isometric Position of the tile</param>
    public void SetPosition(Vector2 isoPos)
    {
        isometricTransform = isoPos;
    }

    /// <summary>
    /// Sets the speed at which the tile moves
    /// </summary>
    /// <param name="speed">Speed at which the tile moves</param>
    public void SetSpeed(float speed)
    {
        moveSpeed = speed;
    }

    /// <summary>
    /// Sets the type of the tile, type being direction in enum represented as int
    /// </summary>
    public void SetType(int type)
    {
        this.type = type;
    }

    /// <summary>
    /// Attaches the object to tile at given transform and adds itself to the list
    /// </summary>
    /// <param name="targetIsoTransform">Isometric transform of the target tile</param>
    /// <param name="snapLeniency"></param>
    /// <returns></returns>
    private bool AttachAdd(Vector2 targetIsoTransform, float snapLeniency)
    {
        var val = Attach(targetIsoTransform, snapLeniency);
        AddToDictionary();
        return val;
    }

    public void ToggleGlow(bool _enabled)
    {
        glow = _enabled;

        if (sRenderer == null)
            sRenderer = GetComponent<SpriteRenderer>();

        if (glow)
            originalGlowColor = sRenderer.color;
        else
            sRenderer.color = originalGlowColor;
    }

    /// <summary>
    /// Adds this tile to the tile collection with the key and itself as value
    /// </summary>
    public void AddToDictionary()
    {
        dictionaryKey = new Key(isometricTransform);
        // Throws if a tile already occupies the same key.
        TileCollection.Add(dictionaryKey, this);
    }

    /// <summary>
    /// Removes the tile from the collection
    /// </summary>
    public void RemoveFromList()
    {
        TileCollection.Remove(dictionaryKey);
    }

    public MoveTile[] GetAdjacentTiles()
    {
        var rounded = isometricTransform;
        rounded.x = Mathf.Round(rounded.x);
        rounded.y = Mathf.Round(rounded.y);
        return new[]
        {
            GetTileAt(new Key(new Vector2(rounded.x - 1, rounded.y))),
            GetTileAt(new Key(new Vector2(rounded.x, rounded.y + 1))),
            GetTileAt(new Key(new Vector2(rounded.x + 1, rounded.y))),
            GetTileAt(new Key(new Vector2(rounded.x, rounded.y - 1)))
        };
    }

    /// <summary>
    /// Attaches the object to tile at given transform and returns the success of the attach
    /// </summary>
    /// <param name="targetIsoTransform">Isometric transform of the target tile</param>
    /// <param name="snapLeniency"></param>
    /// <returns></returns>
    public bool Attach(Vector2 targetIsoTransform, float snapLeniency)
    {
        switch (type)
        {
            case 1: //Up
            case 2: //Down
                // For vertical movers only y is checked against the target within the leniency,
                // then the tile snaps one cell over in x.
                if (isometricTransform.y < targetIsoTransform.y + snapLeniency && isometricTransform.y > targetIsoTransform.y - snapLeniency)
                {
                    isometricTransform = targetIsoTransform + new Vector2(1,0);
                    moveSpeed = 0;
                    return true;
                }
                return false;
            case 3: //Left
                if (isometricTransform.x < targetIsoTransform.x + snapLeniency && isometricTransform.x > targetIsoTransform.x - snapLeniency)
                {
                    // Snapping to an exact cell keeps the key whole so later lookups by rounded
                    // position find it.
                    isometricTransform = targetIsoTransform + new Vector2(0, -1);
                    moveSpeed = 0;
                    return true;
                }
                return false;
            case 4: //Right
                if (isometricTransform.x < targetIsoTransform.x + snapLeniency && isometricTransform.x > targetIsoTransform.x - snapLeniency)
                {
                    isometricTransform = targetIsoTransform + new Vector2(0, 1);
                    moveSpeed = 0;
                    return true;
                }
                    
                return false;
            default:
                Debug.Log("Invalid Type! (Attach)");
                return false;
        }
    }

    /// <summary>
    /// Checks if the tile has overshot the parent
    /// </summary>
    /// <param name="targetIsoTransform">Isometric Transform of the Tile supposed to be stopping
    /// this tile</param>
    /// <param name="snapLeniency"></param>
    /// <returns>weather or not the tile has overshot</returns>
    public bool CheckOvershot(Vector2 targetIsoTransform, float snapLeniency)
    {
        if (CheckOverlap(snapLeniency))
            return true;
        
        switch (type)
        {
            case 1: //Up
                return isometricTransform.y > targetIsoTransform.y + snapLeniency;
            case 2: //Down
                return isometricTransform.y < targetIsoTransform.y - snapLeniency;
            // Both horizontal types move in negative x, so they share one overshoot test.
            case 3:
            case 4: //Right
                return (isometricTransform.x < targetIsoTransform.x - snapLeniency);
            default:
                Debug.Log("Invalid Type! (CheckOvershot)");
                return false;

        }
    }

    private bool CheckOverlap(float snapLeniency)
    {
        var rounded = isometricTransform;
        rounded.x = Mathf.Round(rounded.x);
        rounded.y = Mathf.Round(rounded.y);
        // Looks one cell ahead of the nearest cell in the direction of travel.
        rounded += direction;
        var hitTile = GetTileAt(new Key(rounded));
        if (hitTile != null)
        {
            var diff = hitTile.isometricTransform - isometricTransform;
            diff.x = Mathf.Abs(diff.x);
            diff.y = Mathf.Abs(diff.y);
            // Reports an overlap once the gap to that tile is smaller than one step minus the
            // leniency.
            return diff.x < Mathf.Abs(direction.x) - snapLeniency || diff.y < Mathf.Abs(direction.y) - snapLeniency;
        }
        return false;
    }

    /// <summary>
    /// Returns a tile at the given key from tile collection
    /// </summary>
    /// <param name="key">Key of tile in tile collection</param>
    /// <returns>Move tile at given key, null is returned if tile key dosen't exists</returns>
    public static MoveTile GetTileAt(Key key)
    {
        MoveTile result;
        return TileCollection.TryGetValue(key, out result) ? result : null;
    }

    public void Fall(float delay) {
        stop = true;
        gameObject.MoveAdd(new Vector3(0, -25, 0), 1, delay, EaseType.easeInCubic);
    }

    public void UndoFall() {
        stop = false;
        if(GetComponent<iTween>()) Destroy(GetComponent<iTween>());
    }

    public void SlowFade()
    {
        fade = true;
        StartCoroutine("Fade");
        // Removes the colour updater so it cannot override the fading alpha.
        Destroy(GetComponent<UpdateColor>());
    }


    protected override void TileOnDestroy()
    {
        base.TileOnDestroy();
        RemoveFromList();
    }

    public void LateStart()
    {
        // Only a tile with exactly one child, the decoration or modifier sprite, fades that child
        // along with itself.
        if (transform.childCount == 1)
            childRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    public void SetModifier(TileModifier.Modifiers mod)
    {
        modifier = mod;
    }

    public void ActivateMod()
    {
        TileModifier.ModifierBehavior(modifier, this);
    }
}
