// Stands in for Unity's PlayerPrefs: ints, floats and strings kept in memory and in the JSON file
// PlayerPrefs.json under Application.persistentDataPath (read at Engine.Init, written by Save and at
// Engine.Shutdown). A key holds one value; a getter of another type gives its default.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return _values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return _values.TryGetValue(key, out object value) && value is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return _values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            _values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            _values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            _values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            _values.Remove(key);
        }

        public static void DeleteAll()
        {
            _values.Clear();
        }

        // JSON keeps the type: an integer, a number with a fraction part (floats are written with one) or a string.
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values, Formatting.Indented));
        }

        internal static void Load()
        {
            _values.Clear();
            if (!File.Exists(FilePath))
            {
                return;
            }
            // Strings are read as written: a date-like one is not turned into a date.
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            foreach (KeyValuePair<string, JToken> pair in JsonConvert.DeserializeObject<JObject>(File.ReadAllText(FilePath), settings))
            {
                JToken token = pair.Value;
                _values[pair.Key] = token.Type == JTokenType.Integer ? (object)token.Value<int>()
                    : token.Type == JTokenType.Float ? (object)token.Value<float>() : token.Value<string>();
            }
        }
    }
}
