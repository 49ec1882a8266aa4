/*
 * Contract for the game's audio: music with fades and a playlist, one-shot sounds, per-category
 * volume, a global volume, and stop, pause and unpause for everything with fade lengths. Muting
 * exists in two forms: a MuteSound flag, and a counter of mute requests that can be raised and
 * lowered with add and remove methods.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Services.Audio
{
	public interface IAudioService
	{
		float GlobalVolume { get; set; }

		bool IsMusicEnabled { get; }

		bool IsSoundMuted { get; }

		bool IsMusicPaused { get; }

		bool IsPlaylistPlaying { get; }

		int MuteAudioRequests { get; set; }

		void PlayMusic(string audioID, float volume);

		void PauseMusic(float fadeOut);

		void UnpauseMusic(float fadeIn);

		void PlaySound(string audioID);

		void Stop(string audioID);

		string[] GetMusicPlaylist();

		AudioCategory GetCategory(string name);

		void SetCategoryVolume(string name, float volume);

		float GetCategoryVolume(string name);

		void SetMusicPlaylist(string[] audioIDs);

		void PlayMusicPlaylist();

		void PlayNextMusicOnPlaylist();

		void PlayPreviousMusicOnPlaylist();

		void ClearPlaylist();

		/// <summary>
		/// Unlike PlaySound, returns the AudioObject that was started, optionally attached under a
		/// given transform.
		/// </summary>
		AudioObject Play(string audioID, Transform parentObj = null);

		void StopAll(float fadeOutLength);

		void PauseAll(float fadeOutLength);

		void UnpauseAll(float fadeInLength);

		bool IsPlaying(string audioID);

		void EnableMusic(bool isEnable);

		void MuteSound(bool isMute);

		void AddMuteAudioRequest();

		void RemoveMuteAudioRequest();
	}
}
