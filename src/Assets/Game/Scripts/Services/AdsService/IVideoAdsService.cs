/*
 * Contract for showing a video ad and reporting its opening, closing, reward, dismissal and errors
 * through separate events.
 */
using System;

namespace Assets.Game.Scripts.Services.AdsService
{
	public interface IVideoAdsService
	{
		bool IsShoving { get; }

		event Action OnAdOpened;

		event Action OnAdClosed;

		event Action OnReward;

		event Action OnDissmiss;

		event Action OnError;

		void ShowVideo();
	}
}
