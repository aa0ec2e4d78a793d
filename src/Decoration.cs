/*
 * Keeps a decoration sprite drawn just above its parent sprite and tints it from a given colour.
 * Update fetches the parent renderer once and then keeps this sprite's sorting order one above it.
 * UpdateColor brightens and saturates the colour and jitters its hue.
 */
using UnityEngine;

public class Decoration : MonoBehaviour
{
    public bool autoUpdateColor;
    private SpriteRenderer parentRenderer;
    private SpriteRenderer sRenderer;
    
    [SerializeField]
    private bool randomizeColorR;
    [SerializeField]
    private bool randomizeColorG;
    [SerializeField]
    private bool randomizeColorB;
    [SerializeField]
    private Vector3 amount;

    private void Start()
    {
        
    }
    
    private void Update()
    {
        if (transform.parent != null)
        {
            if (parentRenderer == null)
                parentRenderer = transform.parent.GetComponent<SpriteRenderer>();
            else
            {
                // sRenderer is assigned only in UpdateColor, so UpdateColor must run before this
                // line executes.
                sRenderer.sortingOrder = parentRenderer.sortingOrder + 1;
            }
        }
    }

    public void UpdateColor(Color c)
    {
        Color newCol = c;
        Vector3 hsv = new Vector3();
        Color.RGBToHSV(c, out hsv.x, out hsv.y, out hsv.z);
        
        hsv.z += 0.2f;
        hsv.y += 0.2f;
        hsv.x += UnityEngine.Random.Range(-amount.x, amount.x);
        
        newCol = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
        if (!sRenderer)
        {
            sRenderer = GetComponent<SpriteRenderer>();
        }
        sRenderer.color = newCol;
    }
}
