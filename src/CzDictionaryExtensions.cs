using System.Collections.Generic;

/// <summary>
/// Typed reads of parsed JSON objects (Facebook Graph results); a missing key gives null.
/// </summary>
public static class CzDictionaryExtensions
{
    public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dictionary, string key)
    {
        object value;
        return dictionary.TryGetValue(key, out value) ? value as Dictionary<string, object> : null;
    }

    public static string GetString(this Dictionary<string, object> dictionary, string key)
    {
        object value;
        return dictionary.TryGetValue(key, out value) && value != null ? value.ToString() : null;
    }
}
