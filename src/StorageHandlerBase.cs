/*
 * MonoBehaviour base that owns one storage backend and a list of data containers, and drives them
 * through a fixed lifecycle. Init picks the backend from the serialized storage type and lets the
 * subclass register containers through SetContainers and AddDataContainer. It then initialises
 * each container with the handler's type name as key prefix and reports duplicate keys. Load must
 * follow Init and may run only once, and Save needs both. GetContainer finds a registered
 * container by its class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Plugins.ValdariaUtils;

[Serializable]
public abstract class StorageHandlerBase : MonoBehaviour, IStorageHandler
{
    #region Members
    [SerializeField]
    protected StorageType _storageType = StorageType.ObfuscatePlayerPrefs;

    [SerializeField]
    private string _binaryFileName = String.Empty;
    private StorageBase _storage;

    /// <summary>
    /// Set while Save runs, so a second Save entered before the first finishes returns false
    /// instead of writing again.
    /// </summary>
    private bool _isSavingToFileStarted;

    #endregion

    #region Fields
    /// <summary>
    /// Filled by subclasses in SetContainers. Its order is the order in which containers are
    /// loaded, saved and reset.
    /// </summary>
    private List<IStorageDataContainer> _storageDataContainersList = new List<IStorageDataContainer>();
    #endregion

    #region Properties

    public string BinaryFileName
    {
        get { return _binaryFileName; }
    }



    public virtual StorageType CurrentStorageType
    {
        get { return _storageType; }
    }


    public bool IsInited { get; private set; }

    public bool IsLoaded { get; private set; }

    #endregion

    #region Ctor

    protected StorageHandlerBase()
    {
    }

    #endregion

    #region IStorageHandler implementation

    protected void Log(string method, string message = null)
    {
        CzDebug.RegistredLog(message, GetType(), method);
    }

    public virtual void Init()
    {
        Log("Init");
        IsLoaded = false;
        _storage = CreatStorageByType(_storageType);
        SetContainers();
        InitContainers();

        IsInited = true;
    }

    protected abstract void SetContainers();

    private void InitContainers()
    {
        List<StorageDataVariableBase> variablesList = new List<StorageDataVariableBase>();

        foreach (var container in _storageDataContainersList)
        {
            // Every container gets the same prefix, the concrete handler's full type name. Keys
            // therefore differ between handler classes but not between containers of one handler.
            container.Init(GetType().ToString());

            Assert.Test(container.StorageDataVariableList.Count != 0, string.Format("Container {0} havn't values!", container.GetType()));

            variablesList.AddRange(container.StorageDataVariableList);
        }

        // Checks all containers together, because the shared prefix means two containers can
        // produce the same key.
        CheckDuplicateKeys(variablesList);
    }

    public CT GetContainer<CT>() where CT : class, IStorageDataContainer
    {
        Log("GetContainer");
        Assert.Test(IsInited, string.Format("Please init storage {0} before calling GetContainer()", GetType()));

        // Returns the first registered container assignable to CT, so a base-class argument also
        // matches a derived container. Returns null when none match.
        var container = _storageDataContainersList.Find(c => c is CT);

        return container != null ? container as CT : null;
    }


    public virtual bool Load()
    {
        Log("Load");
        Assert.Test(IsInited, string.Format("Please init storage {0} before calling GetContainer()", GetType()));
        Assert.Test(!IsLoaded, "Storage already have been loaded!");

        // Short-circuits: if the backend fails to load, the containers are not read from it and
        // the result is false.
        var result = LoadStorage() && LoadFromStorage(_storage);

        IsLoaded = true;
        return result;
        
    }

    public virtual bool Save()
    {
        Log("Save");

        if (_isSavingToFileStarted)
        {
            return false;
        }
        _isSavingToFileStarted = true;

        Assert.Test(IsInited, string.Format("Please init storage {0} before calling GetContainer()", GetType()));
        Assert.Test(IsLoaded, string.Format("You try save of storage {0} value without loading it!", GetType()));

        var result = Save(_storage);
        _isSavingToFileStarted = false;
        return result;
    }

    public virtual void Reset()
    {
        Log("Reset");
        _storageDataContainersList.ForEach(c => c.Reset());

    }
    #endregion

    #region Privates

    private void CheckDuplicateKeys(List<StorageDataVariableBase> variablesList)
    {
        foreach (var variable in variablesList)
        {
            var checkingVariable = variable;
            // Each variable's match list includes the variable itself, so a count of 1 means its
            // key is unique.
            var compatuirList = variablesList.FindAll(v => checkingVariable.Key == v.Key);

            if (compatuirList.Count == 1)
            {
                continue;
            }

            foreach (var compatuir in compatuirList)
            {
                Assert.Log(string.Format("{0} storage have dublicated key {1} in container {2} !", GetType(), compatuir.Key, compatuir.ContainerType));
            }
        }
    }

    /// <summary>
    /// Containers first write their values into the backend, then the backend persists them. The
    /// result comes only from that final call.
    /// </summary>
    private bool Save(StorageBase storage)
    {
        _storageDataContainersList.ForEach(container => container.Save(storage));
        return storage.Save();
    }

    protected virtual bool LoadFromStorage(StorageBase storage)
    {
        bool isSuccess = true;
        _storageDataContainersList.ForEach(container =>
        {
            // Using &= keeps loading the remaining containers after one fails, and returns true
            // only if all succeed.
            isSuccess &= container.Load(storage);
        });

        return isSuccess;
    }


    protected void AddDataContainer(IStorageDataContainer container)
    {
        Log("AddDataContainer()");
        _storageDataContainersList.Add(container);
    }

    protected virtual bool LoadStorage()
    {
        return _storage.Load();
    }

    private StorageBase CreatStorageByType(StorageType type)
    {
        switch (type)
        {
            case StorageType.BinaryStorage:
                // Only the binary backend uses the serialized file name.
                return new BinaryStorage(_binaryFileName);
            case StorageType.PlayerPrefs:
                return new PlayerPrefsStorage();
            case StorageType.ObfuscatePlayerPrefs:
                return new ObscuredPlayerPrefsStorage();
            default:
                Debug.LogError("Undefined storage type!");
                return null;
        }
    }

    #endregion
}
