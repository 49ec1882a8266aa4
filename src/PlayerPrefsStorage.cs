/*
 * Stores values directly in Unity PlayerPrefs under the given key. Bools are the exception: they
 * are stored as 1 or 0 under "bool_" plus the key. Save and Load only log and return true.
 */
using UnityEngine;

public sealed class PlayerPrefsStorage : StorageBase
{
    public PlayerPrefsStorage()
    {
    }

    public override bool Save()
    {
        base.Save();
        return true;
    }

    public override bool Load()
    {
        base.Load();
        return true;
    }

    public override void DeleteKey(string key)
    {
        base.DeleteKey(key);
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.DeleteKey("bool_" + key);
    }

    public override void Clear()
    {
        base.Clear();
        // DeleteAll removes every PlayerPrefs key, including keys this class never wrote.
        PlayerPrefs.DeleteAll();
    }

    protected override bool IsHasKey(string key)
    {
        // Either key form counts. If key "x" holds only an int, a bool read still succeeds and
        // returns false, because "bool_x" reads as 0.
        return base.IsHasKey(key) && (PlayerPrefs.HasKey(key) || PlayerPrefs.HasKey("bool_" + key));
    }

    protected override void SetInt(string key, int value)
    {
        base.SetInt(key, value);
        PlayerPrefs.SetInt(key, value);
    }

    protected override void SetFloat(string key, float value)
    {
        base.SetFloat(key, value);
        PlayerPrefs.SetFloat(key, value);
    }

    protected override void SetString(string key, string value)
    {
        base.SetString(key, value);
        PlayerPrefs.SetString(key, value);
    }

    protected override int GetInt(string key)
    {
        base.GetInt(key);
        return PlayerPrefs.GetInt(key);
    }

    protected override float GetFloat(string key)
    {
        base.GetFloat(key);
        return PlayerPrefs.GetFloat(key);
    }

    protected override string GetString(string key)
    {
        base.GetString(key);
        return PlayerPrefs.GetString(key);
    }

    protected override bool GetBool(string key)
    {
        base.GetBool(key);
        // Any stored value other than 1 reads as false.
        return PlayerPrefs.GetInt("bool_" + key) == 1;
    }

    protected override void SetBool(string key, bool value)
    {
        base.SetBool(key, value);
        PlayerPrefs.SetInt("bool_" + key, value ? 1 : 0);
    }
}
