/*
 * Groups storage variables under one key prefix and passes load, reset and save to each of them in
 * list order. Init must run before any other member: it stores the prefix, creates the list and
 * calls the overridable SetVariables, whose overrides register variables through AddVariable.
 */
using System;
using System.Collections.Generic;
using Assets.Plugins.ValdariaUtils;

public class StorageDataContainerBase : IStorageDataContainer
{
    private Type _type;
    private string _keyPrefix;

    public List<StorageDataVariableBase> StorageDataVariableList
    {
        get; set;
    }

    public Type Type
    {
        // Caches the concrete container's runtime type on first access. AddVariable stamps it on
        // every variable so that duplicate-key reports can name the owning container.
        get { return _type ?? (_type = GetType()); }
    }

    public StorageDataContainerBase()
    {

    }


    private void Log(string method, string message = null)
    {
        CzDebug.RegistredLog(message, GetType(), method);
    }

    public void Init(string keyPrefix)
    {
        _keyPrefix = keyPrefix;
        StorageDataVariableList = new List<StorageDataVariableBase>();
        SetVariables();
    }

    protected virtual void SetVariables()
    {
        Log("SetVariables");
    }

    protected void AddVariable(StorageDataVariableBase variable)
    {
        variable.ContainerType = Type;
        variable.SetKeyPrefix(_keyPrefix);
        StorageDataVariableList.Add(variable);
    }


    public bool Load(StorageBase storage)
    {
        Log("Load");
        bool isSuccess = true;

        StorageDataVariableList.ForEach(variable =>
        {
            // Using &= still calls LoadFromStorage on every variable after one fails, so a single
            // false result fails the whole load without skipping the rest.
            isSuccess &= variable.LoadFromStorage(storage);
        });
        return isSuccess;
    }

    public void Reset()
    {
        Log("Reset");
        StorageDataVariableList.ForEach(variable =>
        {
            variable.ResetToDefault();
        });
    }

    public void Save(StorageBase storage)
    {
        Log("Save");
        StorageDataVariableList.ForEach(variable =>
        {
            variable.SaveToStorage(storage);
        });
    }
}
