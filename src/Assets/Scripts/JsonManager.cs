/*
 * Thin static wrappers over the JsonFx JsonWriter and JsonReader, so callers can serialize and
 * deserialize without referencing the library directly.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

public class JsonManager {
    public static string JsonSerialize(object value)
    {
        return JsonWriter.Serialize(value);
    }
    public static T JsonDeserialize<T>(string value)
    {
        return JsonReader.Deserialize<T>(value);
    }
    /// <summary>
    /// This non-generic overload reads a JSON object whose values are arrays into a dictionary
    /// keyed by string.
    /// </summary>
    public static Dictionary<string, System.Array> JsonDeserialize(string value)
    {
        return JsonReader.Deserialize<Dictionary<string, System.Array>>(value);
    }
}
