/*
 * Implements IAudioService over the static AudioController. The constructor instantiates the audio
 * controller prefab, and almost every member then forwards straight to the matching static call.
 * Play is one exception: it chooses the overload by whether a parent transform is given. The
 * mute-request pair is the other: it keeps a counter so sound is muted on the first request and
 * unmuted only when the last one is removed.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Services.Audio
{
	public class AudioToolkitService : IAudioService
	{
		/// <summary>
		/// Resources path of the prefab that the constructor instantiates.
		/// </summary>
		private const string AudioControllerPrefabPath = "Prefabs/Services/Audio/AudioController";

		public AudioToolkitService()
		{
			CzUnityUtils.InstantiateObjectByPrefabPath(AudioControllerPrefabPath, true);
		}

		public void PlayMusic(string audioID, float volume)
		{
			AudioController.PlayMusic(audioID, volume);
		}

		public void PauseMusic(float fadeOut)
		{
			AudioController.PauseMusic(fadeOut);
		}

		public void UnpauseMusic(float fadeIn)
		{
			AudioController.UnpauseMusic(fadeIn);
		}

		public void PlaySound(string audioID)
		{
			AudioController.Play(audioID);
		}

		public void Stop(string audioID)
		{
			AudioController.Stop(audioID);
		}

		public string[] GetMusicPlaylist()
		{
			return AudioController.GetMusicPlaylist();
		}

		public AudioCategory GetCategory(string name)
		{
			return AudioController.GetCategory(name);
		}

		public void SetCategoryVolume(string name, float volume)
		{
			AudioController.SetCategoryVolume(name, volume);
		}

		public float GetCategoryVolume(string name)
		{
			return AudioController.GetCategoryVolume(name);
		}

		public void SetMusicPlaylist(string[] audioIDs)
		{
			AudioController.SetMusicPlaylist(audioIDs);
		}

		public void PlayMusicPlaylist()
		{
			AudioController.PlayMusicPlaylist();
		}

		public void PlayNextMusicOnPlaylist()
		{
			AudioController.PlayNextMusicOnPlaylist();
		}

		public void PlayPreviousMusicOnPlaylist()
		{
			AudioController.PlayPreviousMusicOnPlaylist();
		}

		public void ClearPlaylist()
		{
			AudioController.ClearPlaylist();
		}

		public AudioObject Play(string audioID, Transform parentObj = null)
		{
			// Without a parent, the parameterless overload is used instead of passing null to the
			// parent overload.
			if (parentObj == null)
			{
				return AudioController.Play(audioID);
			}

			return AudioController.Play(audioID, parentObj);
		}

		public void StopAll(float fadeOutLength)
		{
			AudioController.StopAll(fadeOutLength);
		}

		public void PauseAll(float fadeOutLength)
		{
			AudioController.PauseAll(fadeOutLength);
		}

		public void UnpauseAll(float fadeInLength)
		{
			AudioController.UnpauseAll(fadeInLength);
		}

		public bool IsPlaying(string audioID)
		{
			return AudioController.IsPlaying(audioID);
		}

		public void EnableMusic(bool isEnable)
		{
			AudioController.EnableMusic(isEnable);
		}

		public void MuteSound(bool isMute)
		{
			AudioController.MuteSound(isMute);
		}

		public float GlobalVolume
		{
			get { return AudioController.GetGlobalVolume(); }
			set { AudioController.SetGlobalVolume(value); }
		}

		public bool IsMusicEnabled
		{
			get { return AudioController.IsMusicEnabled(); }
		}

		public bool IsSoundMuted
		{
			get { return AudioController.IsSoundMuted(); }
		}

		public bool IsMusicPaused
		{
			get { return AudioController.IsMusicPaused(); }
		}

		public bool IsPlaylistPlaying
		{
			get { return AudioController.IsPlaylistPlaying(); }
		}

		/// <summary>
		/// Counts overlapping mute requests, such as the one AdsService adds while an ad is open.
		/// Sound is muted only when the count goes from 0 to 1, so nested requests do not mute it
		/// again.
		/// </summary>
		public void AddMuteAudioRequest()
		{
			if (MuteAudioRequests == 0)
			{
				MuteSound(true);
			}

			MuteAudioRequests++;
		}

		public void RemoveMuteAudioRequest()
		{
			// The count is decremented before the check. With two requests, the first removal
			// leaves 1 and sound stays muted; the second leaves 0 and unmutes.
			MuteAudioRequests--;

			if (MuteAudioRequests == 0)
			{
				MuteSound(false);
			}
		}

		/// <summary>
		/// The public setter changes the count without the mute and unmute transitions that the two
		/// methods above perform.
		/// </summary>
		public int MuteAudioRequests { get; set; }
	}
}
