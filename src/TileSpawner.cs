/*
 * Creates the next moving tile beside the latest placed tile. SpawnTile rolls one of four approach
 * types, starts the tile some grid steps away on the row or column where it must stop, and
 * configures the MoveTile that GameManagerV2 then drives. A plain tile may get a random decoration
 * child, while a modified tile gets its modifier prefab instead; both get an UpdateColor component
 * holding the round's color. LateStart is called last because it looks for a single child sprite.
 */
using UnityEngine;

public class TileSpawner : MonoBehaviour
{
    #region SerializedFields

    [Header("Tile Properties")]
    public GameObject tilePrefab;
    public GameObject[] decorations;
    public GameObject[] modifierPrefabs;
    #endregion

    #region PublicFunctions

    [Space(10), Range(0, 1)]
    public float decorationFrequency;
    public MoveTile SpawnTile(MoveTile latestTile, float speed, TileModifier.Modifiers modifier, Color color)
    {
        Vector2 position = new Vector2();
        Vector2 direction = new Vector2();
        var transform = latestTile.isometricTransform;
        
        // The upper bound is exclusive, so this rolls types 1 to 4.
        int type = Random.Range(1, 5);
        switch (type)
        {
            case 1:
            {
                // Type 1 starts 8 steps below in y and moves up; Attach snaps it to target + (1,
                // 0). From a latest tile at (2, 0) it starts at (3, −8) and stops at (3, 0).
                position = new Vector2(transform.x + 1, transform.y - 8);
                direction = new Vector2(0, 1);
            }
                break;
            case 2:
            {
                // Type 2 mirrors type 1, starting 8 steps above and moving down.
                position = new Vector2(transform.x + 1, transform.y + 8);
                direction = new Vector2(0, -1);
            }
            break;
            case 3:
            {
                // Type 3 starts 10 steps ahead in x and slides back toward the row y − 1, where
                // Attach snaps it with (0, −1). If that cell is taken, it uses the row y + 1 and
                // becomes type 4, so Attach snaps it with (0, 1).
                position = new Vector2(transform.x + 10, transform.y - 1);
                if (MoveTile.GetTileAt(new Key(transform + new Vector2(0, -1))) != null)
                {
                    position.y = transform.y + 1;
                    type = 4;
                }
                direction = new Vector2(-1, 0);
            }
            break;
            case 4:
            {
                // Type 4 mirrors type 3, falling back to the row y − 1 as type 3 when the cell at
                // y + 1 is taken.
                position = new Vector2(transform.x + 10, transform.y + 1);
                if (MoveTile.GetTileAt(new Key(transform + new Vector2(0, 1))) != null)
                {
                    position.y = transform.y - 1;
                    type = 3;
                }
                direction = new Vector2(-1, 0);
            }
            break;
        }

        // It appears at the spawner's position, and its TileUpdate moves it to the iso position.
        var tile = Instantiate(tilePrefab, base.transform.position, Quaternion.identity) as GameObject;
        var tileComp = tile.GetComponent<MoveTile>();
        tileComp.SetDirection(direction);
        tileComp.SetPosition(position);
        tileComp.SetType(type);
        tileComp.SetModifier(modifier);
        tileComp.SetSpeed(speed);
        if (modifier == TileModifier.Modifiers.None)
        {
            if (Random.Range(0f, 1f) < decorationFrequency)
            {
                // The decoration is parented at the tile's origin and given the same color as the
                // tile.
                var deco = Instantiate(decorations[Random.Range(0, decorations.Length)], Vector3.zero, Quaternion.identity) as GameObject;
                deco.transform.parent = tileComp.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.GetComponent<Decoration>().UpdateColor(color);
            }
            UpdateColor(color, tile);
        }
        else
            ModTile(tileComp, modifier, color);

        tileComp.LateStart();
        return tileComp;
    }

    public void ModTile(MoveTile parent, TileModifier.Modifiers modifiers, Color color)
    {
        int index;
        switch (modifiers)
        {
            case TileModifier.Modifiers.DoubleScore:
                index = 0;
                break;
            case TileModifier.Modifiers.DoubleTime:
                index = 1;
                break;
            case TileModifier.Modifiers.HalfTime:
                index = 2;
                break;
            case TileModifier.Modifiers.Hidden:
                index = 3;
                break;
            default:
                // None has no prefab; SpawnTile only calls ModTile when a modifier is set.
                throw new System.ArgumentOutOfRangeException();
        }
        var hat = Instantiate(modifierPrefabs[index], Vector3.zero, Quaternion.identity) as GameObject;
        hat.transform.parent = parent.transform;
        hat.transform.localPosition = Vector3.zero;
        UpdateColor(color, parent.gameObject);
    }
    #endregion

    #region PrivateFunctions
    /// <summary>
    /// Adds UpdateColor only when it is missing, so repeated calls reuse one component;
    /// MoveTile.SlowFade destroys it before fading.
    /// </summary>
    private void UpdateColor(Color color, GameObject obj)
    {
        if(obj.GetComponent<UpdateColor>() == null)
            obj.AddComponent<UpdateColor>();

        obj.GetComponent<UpdateColor>().SetNewColor(color);
    }

    #endregion
}
