// Stands in for Audio Toolkit's AudioController: a component of the AudioController prefab whose serialized categories
// (name, volume, items with a name and a length in seconds, default 1) the prefab fills; the static members the audio
// service calls work on the instance the prefab made. Nothing is heard: playing prints what plays (Debug.Log); an item
// plays for its Length of unscaled frame time, then IsPlaying turns false and its AudioObject's
// completelyPlayedDelegate is called. Pause, mute, volumes and the playlist are recorded and reported back.
// Leaves out clips, fades, 3D sound, pooling and most of the vendor's options.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AudioItem
{
    public string Name;
    public float Length = 1f;
}

[Serializable]
public class AudioCategory
{
    public string Name;
    public float Volume = 1f;
    public AudioItem[] AudioItems;
}

public class AudioObject
{
    public Action<AudioObject> completelyPlayedDelegate;

    internal string ItemName;
    internal float TimeLeft;
}

public class AudioController : MonoBehaviour
{
    public AudioCategory[] AudioCategories;

    private static AudioController _instance;
    private readonly List<AudioObject> _playing = new List<AudioObject>();
    private string[] _playlist = new string[0];
    private int _playlistIndex;
    private bool _isPlaylistPlaying;
    private bool _isMusicEnabled = true;
    private bool _isMusicPaused;
    private bool _isSoundMuted;
    private float _globalVolume = 1f;

    private void Awake()
    {
        _instance = this;
    }

    private void Update()
    {
        foreach (AudioObject audioObject in _playing.ToArray())
        {
            // Paused music, and everything after PauseAll, keeps counting down here and still
            // reports completion, because the pause flags are only recorded; a paused Unity
            // AudioSource does not advance.
            audioObject.TimeLeft -= Time.unscaledDeltaTime;
            if (audioObject.TimeLeft <= 0f && _playing.Remove(audioObject) && audioObject.completelyPlayedDelegate != null)
            {
                audioObject.completelyPlayedDelegate(audioObject);
            }
        }
    }

    #region Static members

    public static AudioObject Play(string audioID)
    {
        return PlayItem(audioID, false);
    }

    /// <summary>
    /// parentObj is ignored, so the item follows no transform; Audio Toolkit plays it as a child of
    /// that parent.
    /// </summary>
    public static AudioObject Play(string audioID, Transform parentObj)
    {
        return PlayItem(audioID, false);
    }

    /// <summary>
    /// The volume argument is ignored, and earlier music stays in the playing list beside the new
    /// item, so IsPlaying still reports it until its Length runs out; Audio Toolkit keeps only one
    /// music track at a time and scales it by the given volume.
    /// </summary>
    public static void PlayMusic(string audioID, float volume)
    {
        PlayItem(audioID, true);
    }

    public static void Stop(string audioID)
    {
        if (Instance != null)
        {
            Instance._playing.RemoveAll(audioObject => audioObject.ItemName == audioID);
        }
    }

    public static void StopAll(float fadeOutLength)
    {
        if (Instance != null)
        {
            Instance._playing.Clear();
            Instance._isPlaylistPlaying = false;
        }
    }

    public static void PauseMusic(float fadeOut) { SetMusicPaused(true); }
    public static void UnpauseMusic(float fadeIn) { SetMusicPaused(false); }
    public static void PauseAll(float fadeOutLength) { SetMusicPaused(true); }
    public static void UnpauseAll(float fadeInLength) { SetMusicPaused(false); }

    public static bool IsPlaying(string audioID)
    {
        return Instance != null && Instance._playing.Any(audioObject => audioObject.ItemName == audioID);
    }

    public static AudioCategory GetCategory(string name)
    {
        return Instance == null ? null : Instance.Categories.FirstOrDefault(category => category.Name == name);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        AudioCategory category = GetCategory(name);
        if (category != null)
        {
            category.Volume = volume;
        }
    }

    public static float GetCategoryVolume(string name)
    {
        AudioCategory category = GetCategory(name);
        return category == null ? 0f : category.Volume;
    }

    public static string[] GetMusicPlaylist()
    {
        return Instance == null ? new string[0] : Instance._playlist;
    }

    public static void SetMusicPlaylist(string[] audioIDs)
    {
        if (Instance != null)
        {
            Instance._playlist = audioIDs ?? new string[0];
            Instance._playlistIndex = 0;
        }
    }

    public static void ClearPlaylist() { SetMusicPlaylist(null); }
    public static void PlayMusicPlaylist() { PlayOnPlaylist(0); }
    public static void PlayNextMusicOnPlaylist() { PlayOnPlaylist(1); }
    public static void PlayPreviousMusicOnPlaylist() { PlayOnPlaylist(-1); }

    public static void EnableMusic(bool isEnable)
    {
        if (Instance != null)
        {
            Instance._isMusicEnabled = isEnable;
        }
    }

    public static void MuteSound(bool isMute)
    {
        if (Instance != null)
        {
            Instance._isSoundMuted = isMute;
        }
    }

    public static float GetGlobalVolume() { return Instance == null ? 0f : Instance._globalVolume; }

    public static void SetGlobalVolume(float volume)
    {
        if (Instance != null)
        {
            Instance._globalVolume = volume;
        }
    }

    public static bool IsMusicEnabled() { return Instance != null && Instance._isMusicEnabled; }
    public static bool IsSoundMuted() { return Instance != null && Instance._isSoundMuted; }
    public static bool IsMusicPaused() { return Instance != null && Instance._isMusicPaused; }
    public static bool IsPlaylistPlaying() { return Instance != null && Instance._isPlaylistPlaying; }

    #endregion

    private static AudioController Instance
    {
        get
        {
            if (_instance == null)
            {
                Debug.LogWarning("AudioController: no AudioController in the scene");
            }
            return _instance;
        }
    }

    private IEnumerable<AudioCategory> Categories
    {
        get { return AudioCategories ?? new AudioCategory[0]; }
    }

    private static AudioObject PlayItem(string audioID, bool asMusic)
    {
        if (Instance == null)
        {
            return null;
        }
        AudioCategory category = Instance.Categories.FirstOrDefault(c => c.AudioItems != null && c.AudioItems.Any(item => item.Name == audioID));
        if (category == null)
        {
            Debug.LogWarning("AudioController: no audio item " + audioID);
            return null;
        }
        AudioItem audioItem = category.AudioItems.First(item => item.Name == audioID);
        bool isSilent = Instance._isSoundMuted || (asMusic && !Instance._isMusicEnabled);
        Debug.Log(string.Format("AudioController: plays {0} ({1}, volume {2}){3}", audioID, category.Name,
            category.Volume * Instance._globalVolume, isSilent ? " muted" : ""));
        var audioObject = new AudioObject { ItemName = audioID, TimeLeft = audioItem.Length };
        Instance._playing.Add(audioObject);
        return audioObject;
    }

    private static void SetMusicPaused(bool isPaused)
    {
        if (Instance != null)
        {
            Instance._isMusicPaused = isPaused;
        }
    }

    private static void PlayOnPlaylist(int step)
    {
        if (Instance == null || Instance._playlist.Length == 0)
        {
            return;
        }
        int count = Instance._playlist.Length;
        Instance._playlistIndex = step == 0 ? 0 : ((Instance._playlistIndex + step) % count + count) % count;
        Instance._isPlaylistPlaying = true;
        // Only this one item is started: when it ends no next entry follows and IsPlaylistPlaying
        // stays true, whereas Audio Toolkit moves on through the playlist by itself.
        PlayItem(Instance._playlist[Instance._playlistIndex], true);
    }
}
