/*
 * Parses the JSON in tx_ with JsonManager.JsonDeserialize into a map of arrays and logs each key
 * with its array's elements.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class JsonTest : MonoBehaviour
{

    public TextAsset tx_;
    // Use this for initialization
    void Start()
    {
        Dictionary<string, Array> m_dic = JsonManager.JsonDeserialize(tx_.text);

        Dictionary<string, Array>.Enumerator it = m_dic.GetEnumerator();
        while (it.MoveNext())
        {
            string temp = string.Empty;
            Array a = it.Current.Value;
            for (int i = 0; i < a.Length; ++i)
            {
                // Every element gets a trailing separator, so [1, 2] logs as "1 , 2 , ". An empty
                // array logs only the key and the "||" separator.
                temp += a.GetValue(i) + " , ";
            }
            Debug.Log(it.Current.Key + " || " + temp);
        }

    }
}
