/*
 * Also runs in the editor. Each frame it recolours its own sprite from the parent sprite's colour,
 * adding the s and v offsets and jittering the hue randomly within plus or minus h.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorTest : MonoBehaviour
{
    public float h;
    public float s;
    public float v;
    
    private SpriteRenderer sRenderer;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        var c = transform.parent.GetComponent<SpriteRenderer>().color;
        Vector3 hsv = new Vector3();
        Color.RGBToHSV(c, out hsv.x, out hsv.y, out hsv.z);
        
        hsv.z += v;
        hsv.y += s;
        hsv.x += UnityEngine.Random.Range(-h, h);
        
        c = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
        if (!sRenderer)
        {
            sRenderer = GetComponent<SpriteRenderer>();
        }
        sRenderer.color = c;
    }
}
