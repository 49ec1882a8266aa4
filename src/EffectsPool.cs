/*
 * Lazily creates one effect object per EffectType from a prefab list, parents it under the pool
 * and reuses it on later requests. A shared active flag is pushed to every created effect when set
 * and copied onto each new one, so late effects match earlier ones.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EffectsPool : MonoBehaviour {
	private const string PrefabPath = "Prefabs/Effects/EffectsPool";
	[SerializeField]
	private List<FieldObjectEffectBase> _effectsPrefabs;

	public static EffectsPool Instantiate(GameObject parent = null)
	{
		var effectPool = CzUnityUtils.InstantiateObjectByPrefabPath<EffectsPool>(PrefabPath, false);
		if (parent != null) {
			effectPool.transform.parent = parent.transform;
		}
		return effectPool;
	}

	public FieldObjectEffectBase GetEffectByType(EffectType type)
	{
		// Reuses an effect already created for this type; a prefab is instantiated only on the
		// first request.
		var effectObj = _instantiatedEffects.Find(effect => effect.Type == type);
		if (effectObj == null) {
			var prefab = _effectsPrefabs.Find(effect => effect.Type == type);
			Assert.Test(prefab != null, "Cant find prefab with type: " + type);
			effectObj = CzUnityUtils.InstantiateObjectByPrefab<FieldObjectEffectBase>(prefab.gameObject, false);
			effectObj.gameObject.transform.parent = transform;
			effectObj.IsDisabled = !_isEffectsActive;
			_instantiatedEffects.Add(effectObj);
		}
		return effectObj;
	}

	public void ResetEffectsData()
	{
		_instantiatedEffects.ForEach(effect => effect.Reset());
	}

	public List<FieldObjectEffectBase> InstantiatedEffects 
	{
		get { return _instantiatedEffects; }
	}

	private List<FieldObjectEffectBase> _instantiatedEffects
		= new List<FieldObjectEffectBase>();

	/// <summary>
	/// Defaults to false, so effects created before IsEffectsActive is set start disabled.
	/// </summary>
	private bool _isEffectsActive;

	public bool IsEffectsActive
	{
		set {
			_isEffectsActive = value;
			_instantiatedEffects.ForEach(effect => effect.IsDisabled = !_isEffectsActive);
		}
	}
}
