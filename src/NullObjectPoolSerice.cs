/*
 * Object pool service with no pools: PoolExists always answers false, Spawn always returns null
 * and Despawn leaves the object alone. Each spawn or despawn call only logs through Assert.Log.
 */
using UnityEngine;

public class NullObjectPoolSerice : IObjectsPoolService
{
    public void Initialize() { }

    public bool PoolExists(string name)
    {
        return false;
    }

    public bool PoolExists(GameObject go)
    {
        return false;
    }

    public GameObject Spawn(string name)
    {
        Assert.Log("Using NullObjectPoolSerice Spawn()");
        return null;
    }

    public GameObject Spawn(GameObject go)
    {
        Assert.Log("Using NullObjectPoolSerice Spawn()");
        return null;
    }

    public void Despawn(GameObject go)
    {
        Assert.Log("Using NullObjectPoolSerice Despawn()");
    }
}
