using System.Collections.Generic;
using UnityEngine;

public static class FontMaterialManager
{
    private static Dictionary<string, Material> colorMaterialList = new Dictionary<string, Material>();

    public static bool ExistMaterial(TMPro.TMP_FontAsset font, Color color)
    {
        string strTemp = color.r.ToString("0.0000") + color.g.ToString("0.0000") + color.b.ToString("0.0000") + color.a.ToString("0.0000");
        string strKey = font.name + strTemp;
        return colorMaterialList.ContainsKey(strKey);
    }

    public static Material GetColorMaterial(TMPro.TMP_FontAsset font, Color color)
    {
        string strTemp = color.r.ToString("0.0000") + color.g.ToString("0.0000") + color.b.ToString("0.0000") + color.a.ToString("0.0000");
        string strKey = font.name + strTemp;
        Material tempMat = null;
        if (ExistMaterial(font, color))
        {
            tempMat = colorMaterialList[strKey];
        }
        else
        {
            tempMat = new Material(font.material);
            tempMat.SetColor("_UnderlayColor", color);
            colorMaterialList.Add(strKey, tempMat);
        }

        return tempMat;
    }
}
