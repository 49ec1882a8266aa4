// Stands in for the prefab pool manager (global PoolManager): a component of the PoolManager prefab whose serialized
// list of pools (name + prefab) the prefab fills. InitializePrefabPools makes a pool per entry, or, when called again,
// returns every spawned clone to its pool. Spawn by pool name or prefab reuses an inactive clone or instantiates one
// under the manager and activates it; Despawn deactivates a pooled clone (and destroys any other object). Leaves out
// preloading, limits, culling and spawn events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    [Serializable]
    public class PrefabPool
    {
        public string Name;
        public GameObject Prefab;

        [NonSerialized] internal List<GameObject> Spawned = new List<GameObject>();
        [NonSerialized] internal List<GameObject> Despawned = new List<GameObject>();
    }

    public List<PrefabPool> Pools = new List<PrefabPool>();

    public void InitializePrefabPools()
    {
        foreach (PrefabPool pool in Pools)
        {
            pool.Spawned = pool.Spawned ?? new List<GameObject>();
            pool.Despawned = pool.Despawned ?? new List<GameObject>();
            foreach (GameObject clone in pool.Spawned.ToArray())
            {
                Despawn(clone);
            }
        }
    }

    public bool PoolExists(string poolName)
    {
        return FindPool(poolName) != null;
    }

    public bool PoolExists(GameObject prefab)
    {
        return FindPool(prefab) != null;
    }

    public GameObject Spawn(string poolName)
    {
        return Spawn(FindPool(poolName), poolName);
    }

    public GameObject Spawn(GameObject prefab)
    {
        return Spawn(FindPool(prefab), prefab == null ? "null" : prefab.name);
    }

    public void Despawn(GameObject clone)
    {
        PrefabPool pool = Pools.FirstOrDefault(p => p.Spawned != null && p.Spawned.Contains(clone));
        if (pool == null)
        {
            Destroy(clone);
            return;
        }
        pool.Spawned.Remove(clone);
        if (clone != null)
        {
            clone.SetActive(false);
            pool.Despawned.Add(clone);
        }
    }

    private PrefabPool FindPool(string poolName)
    {
        return Pools.FirstOrDefault(pool => pool.Name == poolName);
    }

    private PrefabPool FindPool(GameObject prefab)
    {
        return prefab == null ? null : Pools.FirstOrDefault(pool => pool.Prefab == prefab);
    }

    private GameObject Spawn(PrefabPool pool, string askedFor)
    {
        if (pool == null || pool.Spawned == null)
        {
            Debug.LogError("PoolManager: no initialized pool for " + askedFor);
            return null;
        }
        pool.Despawned.RemoveAll(clone => clone == null);
        GameObject spawned = pool.Despawned.FirstOrDefault();
        if (spawned != null)
        {
            pool.Despawned.Remove(spawned);
        }
        else
        {
            spawned = Instantiate(pool.Prefab);
            spawned.transform.parent = transform;
        }
        pool.Spawned.Add(spawned);
        spawned.SetActive(true);
        return spawned;
    }
}
