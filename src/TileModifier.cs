/*
 * Applies a tile's modifier when the tile attaches. DoubleScore makes the tile worth 2 points.
 * DoubleTime, HalfTime and Hidden have empty cases, and None has no case, so all four leave the
 * tile unchanged.
 */
using UnityEngine;

public class TileModifier : MonoBehaviour
{
    public static void ModifierBehavior(Modifiers mod, MoveTile tile)
    {
        switch (mod)
        {
            case Modifiers.DoubleScore:
                {
                    tile.score = 2; 
                    break;
                }
            case Modifiers.DoubleTime:
                {
                    break;
                }
            case Modifiers.HalfTime:
                {
                    break;
                }
            case Modifiers.Hidden:
                {
                    break;
                }
        }
    }


    public enum Modifiers
    {
        None,
        DoubleScore,
        DoubleTime,
        HalfTime,
        Hidden
    }
}
