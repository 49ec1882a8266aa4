/// <summary>
/// Lazily builds one shared T on the first Instance read, runs its Init hook once and sets
/// IsInitialized; InitInstance only forces that creation early.
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
  #region Variables
  private static T sm_instance;
  #endregion
  
  #region Constructors
  // need for correct work of: SingletonGameObject
  protected virtual void Init()
  {
  }

  // need for correct work of: SingletonGameObject
  protected virtual void DeInit()
  {
  }
  #endregion

  public static void InitInstance()
  {
    sm_instance = Instance;
  }
  #region Public members
  public static T Instance
  {
    get
    {
      // If Init throws, the instance stays stored while IsInitialized remains false.
      if (sm_instance == null)
      {
        sm_instance = new T();
        sm_instance.Init();
        IsInitialized = true;
      }
      return sm_instance;
    }
  }

  public static bool IsInitialized { get; private set; }
  #endregion
}
