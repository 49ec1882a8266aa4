/*
 * Defines a typed key-value store over four value types: int, float, string and bool. The public
 * generic methods check the type and then dispatch on typeof(T) to protected SetX and GetX hooks.
 * Subclasses override those hooks to reach real storage; the base versions only log and return
 * defaults. Lists are flattened into a count plus one key per item, and dictionaries into a key
 * list and a value list, so a backend that stores single values can hold both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.ValdariaUtils;

public abstract class StorageBase
{
    protected StorageBase()
    {

    }

    protected void Log(string method, string message = null)
    {
        CzDebug.RegistredLog(message, GetType(), method);
    }

    public virtual bool Save()
    {
        Log("Save");
        return true;
    }

    public virtual bool Load()
    {
        Log("Load");
        return true;
    }

    public virtual void Clear()
    {
        Log("Clear");
    }

    public virtual void DeleteKey(string key)
    {
        Log("DeleteKey", "key: " + key);
    }

    public virtual void SetSimpleValue<T>(string key, T value)
    {
        Log("SetValue", "key: " + key + " value: " + value);
        Type type = typeof(T);

        Assert.Test(IsCorrectStorageType(type), string.Format("Storage don't support {0} type", type.Name));
        
        // If T is none of the four types and Assert.Test returns, no branch matches and nothing is
        // written.
        if (type == typeof(int))
        {
            SetInt(key, Convert.ToInt32(value));
        }
        else if (type == typeof(float))
        {
            SetFloat(key, (float)Convert.ToDouble(value));
        }
        else if (type == typeof(string))
        {
            SetString(key, Convert.ToString(value));
        }
        else if (type == typeof(bool))
        {
            SetBool(key, Convert.ToBoolean(value));
        }
    }

    public void SetList<T>(IList<T> list, string keyPrefix)
    {
        Type type = typeof(T);

        Assert.Test(IsCorrectStorageType(type), string.Format("Storage don't support {0}", type.Name));

        // For the list [5, 7] under "lvl" this writes lvl_lc = 2, lvl_l_0 = 5 and lvl_l_1 = 7.
        // Items beyond the new count left over from an earlier, longer list stay in storage but
        // are no longer read.
        SetSimpleValue(keyPrefix + "_lc", list.Count);

        for (int vI = 0; vI < list.Count; vI++)
        {
            SetSimpleValue(keyPrefix + "_l_" + vI, list[vI]);
        }
    }

    public void SetMultyValueList<T>(IList<T> list, string keyPrefix) where T : StorageDataVariableBase
    {

        SetSimpleValue(keyPrefix + "_lc", list.Count);

        for (int vI = 0; vI < list.Count; vI++)
        {
            StorageDataVariableBase vItem = list[vI];
            // The prefix is set only for this save and removed right after, using the same
            // per-index string pattern as SetList.
            vItem.SetKeyPrefix(keyPrefix + "_l_" + vI);
            vItem.SaveToStorage(this);
            vItem.DeleteKeyPrefix(keyPrefix + "_l_" + vI);
        }
    }

    public bool GetMultyValueList<T>(out List<T> list, string keyPrefix, List<T> defaultList)
        where T : StorageDataVariableBase,new()
    {
        int vCount;
        bool vIsSuccess = GetSimpleValue(keyPrefix + "_lc", out vCount, 0);

        list = new List<T>();
        for (int vI = 0; vI < vCount; vI++)
        {
            // Each element is a new T that reads its fields under the same per-index prefix that
            // SetMultyValueList used.
            T vItem = new T();
            vItem.SetKeyPrefix(keyPrefix + "_l_" + vI);
            vIsSuccess &= vItem.LoadFromStorage(this);
            vItem.DeleteKeyPrefix(keyPrefix + "_l_" + vI);
            list.Add(vItem);
        }

        // If the count or any single item fails, a copy of the whole defaultList is returned, not the
        // items read so far.
        if (!vIsSuccess)
        {
            list = new List<T>(defaultList);
        }

        return vIsSuccess;
    }

    public void SetDictionary<TKey, TValue>(IDictionary<TKey, TValue> dictionary, string keyPrefix)
    {
        Type keyType = typeof(TKey);
        Type valueType = typeof(TValue);

        Assert.Test(IsCorrectStorageType(valueType), string.Format("Storage don't support {0}", valueType.Name));

        Assert.Test(IsCorrectStorageType(keyType), string.Format("Storage don't support {0}", keyType.Name));

        // Keys are stored under prefix_dks and values under prefix_dvs as two lists. This relies
        // on Keys and Values enumerating in matching order, as they do for Dictionary.
        List<TKey> keys = dictionary.Keys.ToList();
        List<TValue> values = dictionary.Values.ToList();

        SetList(keys,keyPrefix + "_dks");
        SetList(values, keyPrefix + "_dvs");
    }

    public bool GetSimpleValue<T>(string key, out T value)
    {
        return GetSimpleValue(key,out value,default(T));
    }

    public virtual bool GetSimpleValue<T>(string key, out T value, T defaultValue)
    {
        Log("GetSimpleValue", "key: " + key + " defaultValue: " + defaultValue);
        Type type = typeof(T);
        Assert.Test(IsCorrectStorageType(type), string.Format("Storage don't support {0}", type.Name));
        // value holds defaultValue until the key is found, so a missing key returns false along
        // with the default.
        value = defaultValue;

        if (!IsHasKey(key))
        {
            return false;
        }

        // At most one of these checks matches. Convert.ChangeType returns the typed result as
        // object, which is then unboxed to T.
        if (type == typeof(int))
        {
            value = (T) Convert.ChangeType(GetInt(key), type);
        }

        if (type == typeof(float))
        {
            value = (T) Convert.ChangeType(GetFloat(key), type);
        }

        if (type == typeof(string))
        {
            value = (T)Convert.ChangeType(GetString(key), type);
        }

        if (type == typeof(bool))
        {
            value = (T)Convert.ChangeType(GetBool(key), type);
        }

        return true;
    }

    public T GetSimpleValueException<T>(string key)
    {
        T v;
        if (GetSimpleValue(key,out v))
        {
            return v;
        }
        // A missing key throws here instead of returning default(T).
        throw new KeyNotFoundException();
    }

    public bool GetList<T>(out List<T> list, string keyPrefix, List<T> defaultList)
    {
        Type type = typeof(T);
        Assert.Test(IsCorrectStorageType(type), string.Format("Storage don't support {0}",type.Name) );

        int vCount;
        // If the count is missing, vCount is 0 and the result is false, so the loop is skipped and
        // a copy of defaultList is returned.
        bool vIsSucces = GetSimpleValue(keyPrefix + "_lc", out vCount, 0);

        list = new List<T>();
        for (int vI = 0; vI < vCount; vI++)
        {
            T vValie;
            vIsSucces &= GetSimpleValue(keyPrefix + "_l_" + vI,out vValie);
            list.Add(vValie);
        }

        if (!vIsSucces)
        {
            // Because this is a copy, changing the returned list does not affect defaultList. A
            // null defaultList makes this constructor throw.
            list = new List<T>(defaultList);
        }

        return vIsSucces;
    }

    public bool GetDictionary<TKey, TValue>(out Dictionary<TKey, TValue> dictionary, string prefix, Dictionary<TKey,TValue> defauDictionary)
    {
        Type keyType = typeof(TKey);
        Type valueType = typeof(TValue);

        Assert.Test(IsCorrectStorageType(valueType), string.Format("Storage don't support {0}", valueType.Name));

        Assert.Test(IsCorrectStorageType(keyType), string.Format("Storage don't support {0}", keyType.Name));

        List<TKey> keys = null;
        List<TValue> values = null;

        // If either list fails, both fall back to the default dictionary's keys and values, so they
        // stay paired.
        bool isSuccess = GetList(out keys, prefix + "_dks", defauDictionary.Keys.ToList());
        // Both lists are read even if the first one fails. defauDictionary is dereferenced on
        // every call, so it must not be null.
        isSuccess &= GetList(out values, prefix + "_dvs", defauDictionary.Values.ToList());
        if (!isSuccess)
        {
            keys = defauDictionary.Keys.ToList();
            values = defauDictionary.Values.ToList();
        }

        dictionary = new Dictionary<TKey, TValue>();
        // The key list drives the loop, so values must have at least as many entries as keys. A
        // repeated key keeps its last value through the indexer.
        for (int vI = 0; vI < keys.Count; vI++)
        {
            dictionary[keys[vI]] = values[vI];
        }

        return isSuccess;
    }

    protected virtual bool IsHasKey(string key)
    {
        Log("IsHasKey", "key: " + key);
        return true;
    }

    protected virtual void SetInt(string key, int value)
    {
        Log("SetInt", "key: " + key + " value: " + value);
    }

    protected virtual void SetFloat(string key, float value)
    {
        Log("SetFloat", "key: " + key + " value: " + value);
    }

    protected virtual void SetString(string key, string value)
    {
        Log("SetString", "key: " + key + " value: " + value);
    }

    protected virtual void SetBool(string key, bool value)
    {
        Log("SetBool", "key: " + key + " value: " + value);
    }

    protected virtual int GetInt(string key)
    {
        Log("GetInt", "key: " + key);
        return 0;
    }

    protected virtual float GetFloat(string key)
    {
        Log("GetFloat", "key: " + key);
        return 0.0f;
    }

    protected virtual string GetString(string key)
    {
        Log("GetString", "key: " + key);
        return null;
    }

    protected virtual bool GetBool(string key)
    {
        Log("GetBool", "key: " + key);
        return false;
    }

    protected virtual bool IsCorrectStorageType(Type checkedType)
    {
        // Only exact type matches pass, so nullable forms and other numeric types such as long or
        // double are rejected.
        return typeof(int) == checkedType || typeof(float) == checkedType || typeof(string) == checkedType || typeof(bool) == checkedType;
    }

    public virtual bool IsAvaliable
    {
        get
        {
            return true;
        }
    }
}
