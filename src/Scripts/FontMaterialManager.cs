/*
 * Caches one underlay-colored material per font and color, so repeated requests share a Material
 * instead of creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FontMaterialManager
{
    private static Dictionary<string, Material> colorMaterialList = new Dictionary<string, Material>();

    public static bool ExistMaterial(TMPro.TMP_FontAsset font, Color color)
    {
        // The key is the font name plus R, G, B and A, each formatted to four decimals. Opaque red
        // on a font named F gives F1.00000.00000.00001.0000, and colors equal to four decimals
        // share an entry.
        string colorKey = color.r.ToString("0.0000") + color.g.ToString("0.0000") + color.b.ToString("0.0000") + color.a.ToString("0.0000");
        string strKey = font.name + colorKey;
        return colorMaterialList.ContainsKey(strKey);
    }

    public static Material GetColorMaterial(TMPro.TMP_FontAsset font, Color color)
    {
        string colorKey = color.r.ToString("0.0000") + color.g.ToString("0.0000") + color.b.ToString("0.0000") + color.a.ToString("0.0000");
        string strKey = font.name + colorKey;
        Material material = null;
        if (ExistMaterial(font, color))
        {
            material = colorMaterialList[strKey];
        }
        else
        {
            // A cache miss copies the font's material and sets only its underlay color on the
            // copy.
            material = new Material(font.material);
            material.SetColor("_UnderlayColor", color);
            colorMaterialList.Add(strKey, material);
        }

        return material;
    }
}
