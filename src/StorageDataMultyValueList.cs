using System.Collections.Generic;

/// <summary>
/// Persists a list of storage variables under this variable's key, using the storage's multi-value
/// list format.
/// </summary>
public class StorageDataMultyValueList<T> : StorageDataVariableBase where T : StorageDataVariableBase, new ()
{
    private readonly List<T> _defaultValue;
    private List<T> _value;

    public StorageDataMultyValueList(string name, List<T> defaultList) : base(name)
    {
        // Value starts as a copy of the default, so in-place edits to Value leave the default as it
        // was for ResetToDefault.
        _defaultValue = defaultList;
        ResetToDefault();
    }

    public override void SaveToStorage(StorageBase storage)
    {
        storage.SetMultyValueList(_value, Key);
    }

    public override bool LoadFromStorage(StorageBase storage)
    {
        // Returns the storage result; the out parameter replaces _value, with _defaultValue passed
        // for when the key is absent.
        return storage.GetMultyValueList(out _value, Key, _defaultValue);
    }

    public override void ResetToDefault()
    {
        _value = _defaultValue == null ? null : new List<T>(_defaultValue);
    }

    public List<T> Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
