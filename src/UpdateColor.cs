using UnityEngine;

/// <summary>
/// Gives the tile's SpriteRenderer the colour it was handed, from its own Update; once applied it
/// writes nothing until it gets a new colour, so the tile's glow shows.
/// </summary>
public class UpdateColor : MonoBehaviour
{
    private Color color;
    private bool changed;

    public void SetNewColor(Color newColor)
    {
        color = newColor;
        changed = true;
    }

    private void Update()
    {
        if (!changed)
            return;
        GetComponent<SpriteRenderer>().color = color;
        changed = false;
    }
}
