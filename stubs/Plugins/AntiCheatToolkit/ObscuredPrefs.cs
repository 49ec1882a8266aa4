// Stands in for Anti-Cheat Toolkit's ObscuredPrefs: the Get/Set Int/Float/String/Bool, HasKey, DeleteKey and Save
// the code calls, kept in PlayerPrefs under the same keys (a bool as the int 1 or 0); values are stored plainly.
// Missing keys read as 0, 0, "" and false. Leaves out encryption, key hashing and device lock.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
        public static int GetInt(string key) { return PlayerPrefs.GetInt(key, 0); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
        public static float GetFloat(string key) { return PlayerPrefs.GetFloat(key, 0f); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
        public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
        public static bool GetBool(string key) { return PlayerPrefs.GetInt(key, 0) != 0; }
        public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
        public static void Save() { PlayerPrefs.Save(); }
    }
}
