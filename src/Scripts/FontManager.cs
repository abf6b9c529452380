/*
 * Picks the TextMeshPro font asset to use for a language from four assets held in public fields.
 */
using UnityEngine;

public class FontManager : Singleton<FontManager>
{
    public TMPro.TMP_FontAsset tmpFontNotoSans;
    public TMPro.TMP_FontAsset tmpFontNotoSansCJK;
    public TMPro.TMP_FontAsset tmpFontNotoSansThai;
    public TMPro.TMP_FontAsset tmpFontNotoSansArabic;

    public FontManager()
    {
    }

    public TMPro.TMP_FontAsset GetTMPFontOfLanguage(EnumClass.EnumLanguage language)
    {
        // The base NotoSans asset is the starting value. Korean, Chinese and Japanese share the
        // CJK asset, Thai and Arabic each have their own, and every other language keeps the base
        // asset.
        TMPro.TMP_FontAsset tmpFont = tmpFontNotoSans;

        if (language == EnumClass.EnumLanguage.korean)
        {
            tmpFont = tmpFontNotoSansCJK;
        }
        else if (language == EnumClass.EnumLanguage.chinese)
        {
            tmpFont = tmpFontNotoSansCJK;
        }
        else if (language == EnumClass.EnumLanguage.japanese)
        {
            tmpFont = tmpFontNotoSansCJK;
        }
        else if (language == EnumClass.EnumLanguage.thai)
        {
            tmpFont = tmpFontNotoSansThai;
        }
        else if (language == EnumClass.EnumLanguage.arabic)
        {
            tmpFont = tmpFontNotoSansArabic;
        }
        else
        {
            tmpFont = tmpFontNotoSans;
        }

        return tmpFont;
    }
}
