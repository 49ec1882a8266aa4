using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persists a whole dictionary under one key.
/// </summary>
public class StorageDataSimpleDictionary<Tkey, TValue> : StorageDataVariableBase
{
    private Dictionary<Tkey, TValue> _defaultValue;
    private Dictionary<Tkey, TValue> _value;

    public StorageDataSimpleDictionary(string name, Dictionary<Tkey, TValue> defauldDictionary) : base(name)
    {
        // The base constructor runs ResetToDefault before this line, while _defaultValue is still
        // null, so the reset is run again once the default is set.
        _defaultValue = defauldDictionary;
        ResetToDefault();
    }

    public override void SaveToStorage(StorageBase storage)
    {
        storage.SetDictionary(_value, Key);
    }

    public override bool LoadFromStorage(StorageBase storage)
    {
        // Returns the storage result; _value is overwritten through the out parameter, with
        // _defaultValue passed in.
        return storage.GetDictionary(out _value, Key, _defaultValue);
    }

    public override void ResetToDefault()
    {
        // Assigns a copy of the default dictionary, so later edits through Value leave the default
        // as it was.
        _value = _defaultValue == null ? null : new Dictionary<Tkey, TValue>(_defaultValue);
    }

    public Dictionary<Tkey, TValue> Value
    {
        get { return _value; }
        set { _value = value;  }
    }

}
