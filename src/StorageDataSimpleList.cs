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
        // Value and default start as one list object, so in-place changes to Value also show after
        // a reset.
        _value = _defaultValue = defaultList;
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
        _value = _defaultValue;
    }

    public List<T> Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
