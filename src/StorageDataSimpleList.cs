using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persists a plain list under one key.
/// </summary>
public class StorageDataSimpleList<T> : StorageDataVariableBase
{
    private List<T> _defaultValue;
    private List<T> _value;

    public StorageDataSimpleList(string name, List<T> defaultList) : base(name)
    {
        _defaultValue = defaultList;
        ResetToDefault();
    }

    public override void SaveToStorage(StorageBase storage)
    {
        storage.SetList(_value, Key);
    }

    public override bool LoadFromStorage(StorageBase storage)
    {
        // Returns the storage result; _value is overwritten through the out parameter, with
        // _defaultValue passed in.
        return storage.GetList(out _value, Key, _defaultValue);
    }

    public override void ResetToDefault()
    {
        // A copy, so in-place changes to Value leave the default as it is; the base constructor
        // calls this before _defaultValue is set.
        _value = _defaultValue != null ? new List<T>(_defaultValue) : null;
    }

    public List<T> Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
