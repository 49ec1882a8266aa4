/*
 * Object pool contract: initialize, check for pools by name or prefab, spawn from them and despawn
 * instances.
 */
using UnityEngine;

public interface IObjectsPoolService
{
	void Initialize();

	bool PoolExists(string name);

	bool PoolExists(GameObject go);

	GameObject Spawn(string name);

	GameObject Spawn(GameObject go);

	void Despawn(GameObject go);
}
