/*
 * Base for named storage entries: it derives the Key each subclass saves and loads under and fixes
 * the save, load and reset contract. The constructor calls the abstract ResetToDefault before any
 * derived constructor body has run.
 */
using System;
using UnityEngine;

public abstract class StorageDataVariableBase : IStorageDataVariable
{
    public abstract void SaveToStorage(StorageBase storage);
    public abstract bool LoadFromStorage(StorageBase storage);
    public abstract void ResetToDefault();

    protected StorageDataVariableBase(string name)
    {
        Name = name;
        Key = name + "_key";
        ResetToDefault();
    }

    private Type _containerType;

    public Type ContainerType
    {
        get { return _containerType; }
        set
        {
            _containerType = value;
            // Rebuilds the key from the type and Name, dropping any prefix added earlier.
            Key = _containerType + "_" + Name + "_key";
        }
    }

    public void SetKeyPrefix(string keyPrefix)
    {
        Key = keyPrefix + "_" + Key;
    }

    public void DeleteKeyPrefix(string keyPrefix)
    {
        // Removes every occurrence of the prefix and underscore, not just a leading one.
        Key = Key.Replace(keyPrefix + "_", string.Empty);
    }

    //Definitions by IStorageDataVariable interface
    public string Key { get; private set; }
    protected string Name { get; private set; }
}
