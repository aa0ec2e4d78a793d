/*
 * Holds small helpers: one resets a transform to the origin with identity rotation and unit scale,
 * and one shifts a colour's HSV value while keeping its alpha.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public static class ExtensionMethods
{
	public static void ResetTransformation(this Transform trans)
	{
		trans.position = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = new Vector3(1,1,1);
	}


	public static Color ModifyBrightness(this Color color, float value)
	{
		Color newCol = new Color();
		// Here the r, g and b fields hold hue, saturation and value.
		Color.RGBToHSV(color, out newCol.r, out newCol.g, out newCol.b);
		newCol.b += value;
		Color final = Color.HSVToRGB(newCol.r, newCol.g, newCol.b);
		final.a = color.a;
		return final;
	}

}
