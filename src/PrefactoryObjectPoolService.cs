/*
 * Object pool service backed by a PoolManager, which is created from the prefab at
 * PoolManagerPrefabPath when the service is constructed. Every query, spawn and despawn is passed
 * straight to that manager.
 */
using UnityEngine;

public class PrefactoryObjectPoolService : IObjectsPoolService
{
    private const string PoolManagerPrefabPath = "Prefabs/Services/ObjectsPool/PoolManager";

    private PoolManager _poolManager;

    /// <summary>
    /// The pools are initialized once here, and Initialize repeats InitializePrefabPools on the
    /// same manager.
    /// </summary>
    public PrefactoryObjectPoolService()
    {
        _poolManager = CzUnityUtils.InstantiateObjectByPrefabPath<PoolManager>(PoolManagerPrefabPath, true);
        _poolManager.InitializePrefabPools();
    }

    public void Initialize()
    {
        _poolManager.InitializePrefabPools();
    }

    public bool PoolExists(string name)
    {
        return _poolManager.PoolExists(name);
    }

    public bool PoolExists(GameObject go)
    {
        return _poolManager.PoolExists(go);
    }

    public GameObject Spawn(string name)
    {
        return _poolManager.Spawn(name);
    }

    public GameObject Spawn(GameObject go)
    {
        return _poolManager.Spawn(go);
    }

    public void Despawn(GameObject go)
    {
        _poolManager.Despawn(go);
    }
}
