/*
 * Keeps one prefab-backed T per subtype. The first Instance read loads the prefab from Resources,
 * instantiates it, takes its T component and parents it under a shared holder. A failed step is
 * logged and leaves Instance null. FreeInstance runs DeInit, clears the static and destroys the
 * object; OnDestroy routes outside destruction there, and Start removes any other copy.
 */
using UnityEngine;
using System;
using Assets.Plugins.ValdariaUtils;


public class SingletonGameObject<T> : MonoBehaviour where T : SingletonGameObject<T>, new ()
{
  #region variable
  protected const string ParentName = "GOSingletons";
  /// <summary>
  /// Static fields live per closed generic type, so each T has its own instance and flags.
  /// </summary>
  protected static T _instance;
  
  protected static bool _dontDestoyOnLoad = true;

  private static void Log(string method, string message = null)
  {
    CzDebug.RegistredLog(message, typeof(T), method);
  }
  #endregion
  
  #region Init methods
  public static void InitInstance()
  {
    try
    {
      Log(string.Format("SingletonGameObject of '{0}' created!", typeof(T)));

      UnityEngine.Object resource = LoadResource();
      GameObject prefab = InstantiateToGameObject(resource);

      T instance = GetScriptComponent(prefab);

      MoveToParent(prefab);

      // The static is assigned only after every step has succeeded, so a failure leaves Instance
      // returning null and the next read retries.
      _instance = instance;
      _instance.Init();
      IsWasDestroyed = false;
      IsInitialized = true;
    }
    catch (Exception error)
    {
      Debug.LogException(error);
    }
  }

  private static UnityEngine.Object LoadResource()
  {
    Log("LoadResource");
    // For a T named Foo this loads "prefabs/scripts/Foo" from a Resources folder.
    UnityEngine.Object prefab = Resources.Load(PrefabPath);
    if (prefab == null)
    {
      throw new Exception(string.Format("Resource '{0}' is not found! You must specify the path to the prefab in the static constructor '{1}'!", PrefabPath, typeof(T)));
    }
    return prefab;
  }

  private static GameObject InstantiateToGameObject(UnityEngine.Object resource)
  {
    if (!(resource is GameObject))
    {
      throw new Exception(string.Format("Resource '{0}' not a prefab!", PrefabPath));
    }
    return Instantiate(resource, Vector3.zero, Quaternion.identity) as GameObject;
  }

  private static T GetScriptComponent(GameObject prefab)
  {
    T script = prefab.GetComponent<T>();
    if (script == null)
    {
      throw new Exception(string.Format("Component '{0}' is not found in prefab '{1}'!", typeof(T), PrefabPath));
    }
    return script;
  }

  // move to parent - need by for manage prefabs and remove created instances
  private static void MoveToParent(GameObject prefab)
  {
    string parentName = _dontDestoyOnLoad ? "GOSingletons_DontDestroyOnLoad" : "GOSingletons_DestroyOnLoad";
    // The leading slash limits Find to root objects, so one holder per lifetime mode is reused
    // across instances.
    GameObject parent = GameObject.Find("/" + parentName);
    if(!parent)
    {
      parent = new GameObject(parentName);
    }

    if(_dontDestoyOnLoad)
    {
      DontDestroyOnLoad(parent);
    }
        

    prefab.transform.SetParent(parent.transform);
  }
  #endregion

  #region Public members
  public static bool IsInitialized { get; private set; }

  public static void FreeInstance()
  {
    if(_instance)
    {
      Log(string.Format("SingletonGameObject of '{0}' destroyed!", typeof(T)));
      _instance.DeInit();
      GameObject go = _instance.gameObject;
      // Clearing the static before Destroy means OnDestroy, which runs later, finds no match and
      // does not re-enter FreeInstance.
      _instance = null;
      Destroy(go);
      go = null;
      IsWasDestroyed = true;
    }
  }

  #endregion

  #region MonoBehaviour methods
  // need for correct work of: SingletonGameObject
  protected virtual void Init()
  {
  }

  // need for correct work of: SingletonGameObject
  protected virtual void DeInit()
  {
  }
  #endregion

  #region Public properties
	public static T Instance
	{
		get
		{
			// Unity's == treats a destroyed object as null, so reading Instance after the object
			// is gone builds a fresh one.
			if(_instance == null)
			{
        InitInstance();
			}
			return _instance;
		}

		set
		{
      if (value == null)
		  {
		    SingletonGameObject<T>.FreeInstance();
		  }
		  else
		  {
		    Debug.LogError("Use SingletonManual for this purpose");
		  }
		}
	}

  /// <summary>
  /// Relative path key for method 'Load'.
  /// </summary>
  public static string PrefabPath
  {
    get
    {
      return "prefabs/scripts/" + typeof(T).Name;
    }
  }

  public static bool IsWasDestroyed { get; private set; }

  private void Start()
  {
    if(_instance != this as T)
    {
      Log(string.Format("You must remove the object '{0}' from the scene. This object automatic loaded from '{1}'!", gameObject.name, PrefabPath));
      Destroy(gameObject);
    }
  }

  protected void OnDestroy()
  {
    // Covers destruction from outside, such as a scene unload of a DestroyOnLoad holder; the check
    // keeps a rejected duplicate from freeing the real instance.
    if (_instance == this as T)
    {
      FreeInstance();
    }
  }

  #endregion
}
