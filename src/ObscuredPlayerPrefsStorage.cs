/*
 * Keeps simple values in ObscuredPrefs on top of StorageBase. GetSimpleValue and SetSimpleValue
 * choose a typed getter or setter by the generic type, handle the four Obscured types here, and
 * pass other types to the base. Each typed override calls its base version first and then uses
 * ObscuredPrefs, and the getters return the ObscuredPrefs value.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class ObscuredPlayerPrefsStorage : StorageBase
{
    #region StorageBase realization

    /// <summary>
    /// Runs the base deletion and then removes the key from ObscuredPrefs.
    /// </summary>
    public override void DeleteKey(string key)
    {
        base.DeleteKey(key);
        ObscuredPrefs.DeleteKey(key);
    }

    public override bool GetSimpleValue<T>(string key, out T value, T defaultValue)
    {
        Log("GetSimpleValue", "key: " + key + " defaultValue: " + defaultValue);
        Type variableType = typeof (T);
        Assert.Test(IsCorrectStorageType(variableType), string.Format("Storage don't support {0}", variableType.Name));

        // The default is set before the key check. For example, a missing ObscuredInt key with
        // default 3 returns false with value 3.
        value = defaultValue;

        // Presence is decided by IsHasKey, which checks ObscuredPrefs only.
        if (!IsHasKey(key))
            return false;
        if (variableType == typeof (ObscuredInt))
        {
            ObscuredInt localValue = GetInt(key);
            // The target is T's own type, so Convert.ChangeType serves to box the local value,
            // which lets it be cast to the generic T.
            value = (T) Convert.ChangeType(localValue, variableType);
            return true;
        }
        if (variableType == typeof (ObscuredFloat))
        {
            ObscuredFloat localValue = GetFloat(key);
            value = (T) Convert.ChangeType(localValue, variableType);
            return true;
        }
        if (variableType == typeof (ObscuredString))
        {
            ObscuredString localValue = GetString(key);
            value = (T) Convert.ChangeType(localValue, variableType);
            return true;
        }
        if (variableType == typeof (ObscuredBool))
        {
            ObscuredBool localValue = GetBool(key);
            value = (T) Convert.ChangeType(localValue, variableType);
            return true;
        }
        // Types other than the four Obscured ones go to the base implementation.
        return base.GetSimpleValue(key, out value, defaultValue);
    }

    public override void SetSimpleValue<T>(string key, T value)
    {
        Log("SetValue", "key: " + key + " value: " + value);
        Type variableType = typeof (T);
        Assert.Test(IsCorrectStorageType(variableType), string.Format("Storage don't support {0} type", variableType.Name));
        if (variableType == typeof (ObscuredInt))
        {
            // SetInt takes an int, so the ObscuredInt is converted implicitly before it is
            // written.
            SetInt(key, (ObscuredInt) Convert.ChangeType(value, variableType));
            return;
        }
        if (variableType == typeof (ObscuredFloat))
        {
            SetFloat(key, (ObscuredFloat) Convert.ChangeType(value, variableType));
            return;
        }
        if (variableType == typeof (ObscuredString))
        {
            SetString(key, (ObscuredString) Convert.ChangeType(value, variableType));
            return;
        }
        if (variableType == typeof (ObscuredBool))
        {
            SetBool(key, (ObscuredBool) Convert.ChangeType(value, variableType));
            return;
        }
        base.SetSimpleValue(key, value);
    }

    /// <summary>
    /// Adds the four Obscured types to the types the base accepts, so the asserts in both
    /// simple-value methods accept them.
    /// </summary>
    protected override bool IsCorrectStorageType(Type checkedType)
    {
        return typeof (ObscuredInt) == checkedType ||
               typeof (ObscuredFloat) == checkedType ||
               typeof (ObscuredString) == checkedType ||
               typeof (ObscuredBool) == checkedType || base.IsCorrectStorageType(checkedType);
    }

    protected override void SetInt(string key, int value)
    {
        base.SetInt(key, value);
        ObscuredPrefs.SetInt(key, value);
    }

    protected override void SetFloat(string key, float value)
    {
        base.SetFloat(key, value);
        ObscuredPrefs.SetFloat(key, value);
    }

    protected override void SetString(string key, string value)
    {
        base.SetString(key, value);
        ObscuredPrefs.SetString(key, value);
    }

    protected override void SetBool(string key, bool value)
    {
        base.SetBool(key, value);
        ObscuredPrefs.SetBool(key, value);
    }

    protected override int GetInt(string key)
    {
        // The base result is discarded, and only the ObscuredPrefs value is returned.
        base.GetInt(key);
        return ObscuredPrefs.GetInt(key);
    }

    protected override float GetFloat(string key)
    {
        base.GetFloat(key);
        return ObscuredPrefs.GetFloat(key);
    }

    protected override string GetString(string key)
    {
        base.GetString(key);
        return ObscuredPrefs.GetString(key);
    }

    protected override bool GetBool(string key)
    {
        base.GetBool(key);
        return ObscuredPrefs.GetBool(key);
    }

    /// <summary>
    /// Does not consult the base, so a key that exists only in the base store counts as missing.
    /// </summary>
    protected override bool IsHasKey(string key)
    {
        return ObscuredPrefs.HasKey(key);
    }

    #endregion
}
