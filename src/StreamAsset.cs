/*
 * Reference-counted wrapper around a Unity asset, loaded by coroutine on a supplied MonoBehaviour
 * or synchronously. StreamSprite fills it from an image URL: the fetch hands the texture to
 * OnImageLoaded, which builds a sprite, marks it ready and raises EventLoaded. Callers check
 * IsLoaded, then pair IncrementReference and DecrementReference; the last release calls TryUnload
 * when auto-unload is on.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public abstract class StreamAsset<T> where T : UnityEngine.Object
{
  protected T _data;
  private MonoBehaviour _monobehavior = null;
  
  public abstract void LoadImmediate();
  protected abstract IEnumerator LoadAsync();
  protected abstract void Unload();

  protected StreamAsset(MonoBehaviour monobehavior)
  {
    IsLoading = false;
    ReferencesCount = 0;
    AssetType = typeof(T);
    Name = AssetType.Name;
    _monobehavior = monobehavior;
  }

  protected StreamAsset(string name, MonoBehaviour monobehavior) : this(monobehavior)
  {
    Name = name;
  }

  /// <summary>
  /// Calls compile away unless DEBUG_STREAM_ASSET is defined, so the message string is not even
  /// built otherwise.
  /// </summary>
  [Conditional("DEBUG_STREAM_ASSET")]
  protected void Log(string msg, UnityEngine.Object context = null)
  {
    UnityEngine.Debug.Log(string.Format("StreamAsset {0} (name: {1}) {2}", AssetType, Name, msg), context);
  }

  public void Load()
  {
    Assert.Test(_monobehavior != null, "You cant load streaming asset without monobehavior! Passed it as a parameter when creat new asset instance.");
    _monobehavior.StartCoroutine(LoadAsync());
  }

  public bool TryUnload(bool isForce = false)
  {
    Assert.Test(_data != null, "Data is NULL. Check by IsLoaded before!");

    // Without force, a held asset is left alone and false tells the caller nothing was unloaded;
    // force ignores live references and zeroes the count.
    if (ReferencesCount > 0 && !isForce)
    {
      return false;
    }

    Assert.Test(!IsLoading, string.Format("Resource '{0}' in loading progress", Name));
    Assert.Test(ReferencesCount == 0 || isForce, string.Format("Try unload resource '{0}' without references", Name));

    Unload();
    ReferencesCount = 0;

    return true;
  }

  public void DecrementReference()
  {
    Assert.Test(ReferencesCount > 0, "something wrong");
    ReferencesCount--;

    // With auto-unload on, the last release frees the asset at once, so a later user must load it
    // again.
    if (ReferencesCount == 0 && IsAutoUnload)
    {
      TryUnload();
    }
  }

  public void IncrementReference()
  {
    Assert.Test(_data != null, "Data is NULL. Check by IsLoaded() before!");
    ReferencesCount++;
  }

  public override string ToString()
  {
    return string.Format("Name: '{0}' RefCount: {1} Loaded: {2} Size: {3:N0} Type: {4}", Name, ReferencesCount, IsLoaded, Size, typeof(T).Name);
  }

  public T Data
  {
    get
    {
      return _data;
    }
    set
    {
      Assert.Test(value != null, "You try for set NULL-Data!");
      Assert.Test(_data == null, "Data already loaded!");
      Assert.Test(ReferencesCount == 0, "Ref count must be 0!");
      Assert.Test(value.name == string.Empty || value.name == Name, string.Format("Wrong internal name '{0}' in asset '{1}'!", value.name, Name));
      _data = value;
    }
  }

  public string Name { get; protected set; }

  public int ReferencesCount { get; private set; }

  public Type AssetType { get; private set; }

  public int Size
  {
    get { return _data == null ? 0 : Profiler.GetRuntimeMemorySize(_data); }
  }
  
  public bool IsLoading { get; protected set; }

  public virtual bool IsLoaded
  {
    get
    {
      Assert.Test(_data != null || ReferencesCount == 0, string.Format("Resource '{0}' is not loaded but References count is '{1}'", Name, ReferencesCount));
      return _data != null;
    }
  }
  protected virtual bool IsAutoUnload
  {
    get { return true; }
  }
}

public class StreamSprite : StreamAsset<Sprite>
{
  public Action<StreamSprite> EventLoaded;

  /// <summary>
  /// Readiness is tracked apart from _data, because _data may hold the default sprite while nothing
  /// has been downloaded.
  /// </summary>
  private bool _isReady;

  private Sprite _defaultImageSprite;
  private string _imageURL;

  private int _useCount;

  public StreamSprite(MonoBehaviour monobehavior) : base(monobehavior)
  {
    this.ImageURL = string.Empty;
    _useCount = 0;
  }

  public StreamSprite(string url, MonoBehaviour monobehavior) : this(monobehavior)
  {
    this.ImageURL = url;
  }

  public StreamSprite(string url, Sprite defaultImageSprite, MonoBehaviour monobehavior) : this(url, monobehavior)
  {
    // The default sprite fills _data up front, so Data returns it before the download and again
    // after Unload.
    _data = _defaultImageSprite = defaultImageSprite;
  }

  static string FacebookDefauldImageName = "Silhouette";

  public void IncrementUseCount()
  {
    _useCount++;
  }

  public void DecrementUseCount()
  {
    _useCount--;
  }

  public int UseCount
  {
    get
    {
      return _useCount;
    }
  }

  public override void LoadImmediate()
  {
    Assert.Test(!_isReady, "Avatar already loaded");

    WWW www = new WWW(_imageURL);
    IsLoading = true;
    while (!www.isDone)
    {
      System.Threading.Thread.Sleep(1);
    }

    OnImageLoaded(www.texture, _imageURL);
    www.Dispose();
  }
  
  protected override IEnumerator LoadAsync()
  {
    // This is the coroutine that Load starts; on error its callback passes a null texture, which
    // OnImageLoaded treats as a failed load.
    return CzNetworkUtils.FetchImageAtUrl(ImageURL, OnImageLoaded);
  }

   protected override void Unload()
  {
    _isReady = false;

    // The default sprite is shared rather than downloaded, so it is kept, not destroyed.
    if (_data == _defaultImageSprite)
    {
      return;
    }

    // The downloaded texture under the sprite goes with it.
    GameObject.Destroy(_data.texture);
    GameObject.Destroy(_data);
    _data = _defaultImageSprite;
  }

  private void OnImageLoaded(Texture2D texture, string url)
  {
    if (texture == null)
    {
      // On failure only the loading flag clears; _data is left as it was, IsLoaded stays false,
      // and EventLoaded isn't raised.
      IsLoading = false;
      return;
    }

    // The sprite spans the whole texture with its pivot at the centre; for example, a 128x128
    // image gives Rect(0,0,128,128).
    _data = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    IsLoading = false;
    _isReady = true;

    EventLoaded.SafeInvoke(this);
  }

  public override bool IsLoaded
  {
    get
    {
      return _isReady;
    }
  }

  public string ImageURL
  {
    get
    {
      return _imageURL;
    }
    set
    {
      _imageURL = value;
      // Setting the URL resets readiness, except that the "Silhouette" marker counts as ready at
      // once with no download.
      _isReady = _imageURL == FacebookDefauldImageName;
    }
  }
}
