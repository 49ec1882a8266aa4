/*
 * Implements IAudioService with no audio at all. Playback and volume calls do nothing, and queries
 * return null, 0 or false. Play returns a new AudioObject instead of null. Only the mute-request
 * counter and GlobalVolume hold values, and neither affects any sound.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Services.Audio
{
	public class NullAudioService : IAudioService
	{
		public void PlayMusic(string audioID, float volume)
		{
		}

		public void PauseMusic(float fadeOut)
		{
		}

		public void UnpauseMusic(float fadeIn)
		{
		}

		public void PlaySound(string audioID)
		{
		}

		public void Stop(string audioID)
		{
		}

		public string[] GetMusicPlaylist()
		{
			return null;
		}

		public AudioCategory GetCategory(string name)
		{
			return null;
		}

		public void SetCategoryVolume(string name, float volume)
		{
		}

		public float GetCategoryVolume(string name)
		{
			return 0;
		}

		public void SetMusicPlaylist(string[] audioIDs)
		{
		}

		public void PlayMusicPlaylist()
		{
		}

		public void PlayNextMusicOnPlaylist()
		{
		}

		public void PlayPreviousMusicOnPlaylist()
		{
		}

		public void ClearPlaylist()
		{
		}

		public AudioObject Play(string audioID, Transform parentObj = null)
		{
			return new AudioObject();
		}

		public void StopAll(float fadeOutLength)
		{
		}

		public void PauseAll(float fadeOutLength)
		{
		}

		public void UnpauseAll(float fadeInLength)
		{
		}

		public bool IsPlaying(string audioID)
		{
			return false;
		}

		public void EnableMusic(bool isEnable)
		{
		}

		public void MuteSound(bool isMute)
		{
		}

		public float GlobalVolume { get; set; }

		public bool IsMusicEnabled
		{
			get { return false; }
		}

		public bool IsSoundMuted
		{
			get { return false; }
		}

		public bool IsMusicPaused
		{
			get { return false; }
		}

		public bool IsPlaylistPlaying
		{
			get { return false; }
		}

		public void AddMuteAudioRequest()
		{
			// The counter moves as in the real service but never mutes anything, so
			// MuteAudioRequests still shows whether Add and Remove calls balance.
			MuteAudioRequests++;
		}

		public void RemoveMuteAudioRequest()
		{
			MuteAudioRequests--;
		}

		public int MuteAudioRequests { get; set; }
	}
}
