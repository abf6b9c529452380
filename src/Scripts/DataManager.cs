/*
 * Holds the localized text table loaded from a JSON text asset and serves strings for the current
 * game language, recording each successful lookup in a history buffer. It also reorders mixed
 * Arabic and Latin text for display. The table is filled in Awake, so GetVaule and HasKey need
 * Awake to have run with keywordData assigned; otherwise the container is null and they throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DataManager : Singleton<DataManager>
{
    [SerializeField]
    private TextAsset keywordData;
    /// <summary>
    /// Maps each key to an array with one entry per language, in languageHash order.
    /// </summary>
    private Dictionary<string, Array> keywordDataContainer_;

    private StringBuilder kvHistory = new StringBuilder();
    public string KVHistory
    {
        get
        {
            return kvHistory.ToString();
        }
        set
        {
            kvHistory = new StringBuilder(value);
        }
    }

    private string[] languageHash = new string[] { "korean", "english", "japanese", "chinese", "german", "french", "spanish", "portuguess", "italian", "russian", "vietnamese", "thai", "indonesian", "turkish", "arabic" };

    public DataManager()
    {
    }

    private void Awake()
    {
        if (keywordData != null)
        {
            keywordDataContainer_ = JsonManager.JsonDeserialize(keywordData.text);
        }
    }

    public string GetVaule(string key)
    {
        // The language name is matched against languageHash: english gives column 1, and an
        // unmatched name falls back to column 0.
        string strLanguage = Singleton<GameManager>.instance.Language.ToString();
        int nIndexLanguage = 0;

        for (int i = 0; i < languageHash.Length; i++)
        {
            if (languageHash[i] == strLanguage)
            {
                nIndexLanguage = i;
                break;
            }
        }

        // Missing keys return an empty string and are not added to the history.
        if (!keywordDataContainer_.ContainsKey(key))
        {
            return string.Empty;
        }

        string ret = keywordDataContainer_[key].GetValue(nIndexLanguage).ToString();
        kvHistory.AppendFormat("{0} == {1}\n", key, ret);
        return ret;
    }

    /// <summary>
    /// Splits the text into runs of printable ASCII (codes 33–126) and runs of everything else,
    /// spaces included. It rebuilds the text with the run order reversed and each non-ASCII run's
    /// characters reversed, while ASCII runs keep their order, so "ab cd" becomes "cd ab".
    /// </summary>
    public string ArabicString(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return s;
        }

        char[] chars = s.ToCharArray();

        // Non-ASCII runs take keys from 0 upward and ASCII runs take keys from 1001 upward, so the
        // key alone tells which runs to reverse.
        int nKey = 0;
        int nKeyEng = 1000;
        bool bPriorEng = false;

        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        Dictionary<int, List<char>> dic = new Dictionary<int, List<char>>();
        dic.Add(nKey, new List<char>());

        for (int i = 0; i < chars.Length; i++)
        {
            // space unicode is 32
            if (Convert.ToInt32(chars[i]) > 32 && Convert.ToInt32(chars[i]) < 127)
            {
                if (bPriorEng == false)
                {
                    bPriorEng = !bPriorEng;
                    nKeyEng++;
                    dic.Add(nKeyEng, new List<char>());
                }

                dic[nKeyEng].Add(chars[i]);
            }
            else
            {
                if (bPriorEng == true)
                {
                    bPriorEng = !bPriorEng;
                    nKey++;
                    dic.Add(nKey, new List<char>());
                }

                dic[nKey].Add(chars[i]);
            }
        }

        // With only additions, the dictionary yields runs in the order they were added, and
        // inserting each one at the front reverses that order.
        Dictionary<int, List<char>>.Enumerator etor = dic.GetEnumerator();
        while (etor.MoveNext())
        {
            if (etor.Current.Key < 1000)
            {
                char[] arrCharTemp = dic[etor.Current.Key].ToArray();
                Array.Reverse(arrCharTemp);
                stringBuilder.Insert(0, arrCharTemp);
            }
            else
            {
                stringBuilder.Insert(0, dic[etor.Current.Key].ToArray());
            }
        }

        return stringBuilder.ToString().TrimStart('\n');
    }

    public bool HasKey(string key)
    {
        return keywordDataContainer_.ContainsKey(key);
    }
}
