/*
 * Animates a slowly cycling two-colour gradient on the attached mesh. Start reads the serialized
 * colour as HSV. Each frame then advances the hue and writes a lighter and a darker variant into a
 * 1x2 texture, which becomes the material's main texture. ResetColor restores saturation and value
 * from the original colour and picks a random hue.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class Background : MonoBehaviour
{
    public static Background instance;
    [SerializeField]
    private Color primaryColor;
    private MeshRenderer render;
    private Texture2D rainbow;
    private Sprite finalSprite;
    private Color secondaryColor;
    private Vector3 HSV1;
    private Vector3 HSV2;
    private Color originalColor;

    [SerializeField]
    private float HSVdifferece = 0.1f;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
	void Start ()
	{
	    originalColor = primaryColor;
	    render = GetComponent<MeshRenderer>();
	    rainbow = new Texture2D(1, 2);
        HSV1 = new Vector3();
	    Color.RGBToHSV(primaryColor, out HSV1.x, out HSV1.y, out HSV1.z);
	}
	
	// Update is called once per frame
	void Update () {
	    // Hue moves 0.01 per second, so one full cycle takes 100 seconds.
	    HSV1.x += 0.01f * Time.deltaTime;
        HSV2.x = HSV1.x;

	    // Wraps hue back into 0..1. HSV2 copies the hue first, so both wrap the same way.
	    if (HSV1.x > 1)
	    {
	        HSV1.x = HSV1.x - 1;
	    }
	    
        if (HSV2.x > 1)
	    {
	        HSV2.x = HSV2.x - 1;
	    }
	    
        primaryColor = Color.HSVToRGB(HSV1.x, HSV1.y, HSV1.z + HSVdifferece);
	    secondaryColor = Color.HSVToRGB(HSV2.x, HSV1.y - HSVdifferece, HSV1.z - HSVdifferece);

	    rainbow.SetPixel(0, 0, primaryColor);
	    rainbow.SetPixel(0, 1, secondaryColor);
	    rainbow.filterMode = FilterMode.Point;
	    rainbow.Apply();
	    
	    render.material.SetTexture("_MainTex", rainbow);
	}

    public void ResetColor()
    {
        Color.RGBToHSV(originalColor, out HSV1.x, out HSV1.y, out HSV1.z);
        HSV1.x = Random.Range(0, 1f);
    }
}
