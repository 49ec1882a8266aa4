/*
 * Holds one stored value of type T under the base class's Key and copies it to and from a
 * StorageBase. The base constructor's reset runs before _defaultValue is assigned, so Value is
 * default(T) until ResetToDefault or LoadFromStorage runs.
 */
using UnityEngine;

public sealed class StorageDataSimpleVariable<T> : StorageDataVariableBase
{
    private T _defaultValue;
    private T _value;

    public StorageDataSimpleVariable(string name, T defaultValue) : base(name)
    {
        _defaultValue = defaultValue;
    }

    public override void SaveToStorage(StorageBase storage)
    {
        storage.SetSimpleValue(Key, Value);
    }

    public override bool LoadFromStorage(StorageBase storage)
    {
        return storage.GetSimpleValue(Key, out _value, _defaultValue);
    }

    public override void ResetToDefault()
    {
        _value = _defaultValue;
    }

    public T Value
    {
        get { return _value; }
        set { _value = value; }
    }
}
