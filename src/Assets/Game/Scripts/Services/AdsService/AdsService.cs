using System;


namespace Assets.Game.Scripts.Services.AdsService
{
	/// <summary>
	/// Wraps one replaceable video ad provider and re-raises its events, so listeners subscribe
	/// here once and survive a provider swap.
	/// </summary>
	public class AdsService
	{
		private IVideoAdsService _videoService;

		/// <summary>
		/// Occurs when ad is opened
		/// </summary>
		public event Action OnAdOpened;

		/// <summary>
		/// Occurs when ad is closed
		/// </summary>
		public event Action OnAdClosed;

		/// <summary>
		/// Occurs when user recieved reward
		/// </summary>
		public event Action OnReward;

		/// <summary>
		/// Occurs when user dismissed ad
		/// </summary>
		public event Action OnDissmiss;

		/// <summary>
		/// Occurs when error occured
		/// </summary>
		public event Action OnError;

		/// <summary>
		/// Gets or sets the Video ad sevice.
		/// </summary>
		/// <value>
		/// The video ad service.
		/// </value>
		public IVideoAdsService VideoService
		{
			get { return _videoService; }
			set
			{
				//remove old service
				if (_videoService != null)
				{
					// Unhooking the old provider first keeps a replaced provider from still
					// raising events through this wrapper; assigning the same provider twice never
					// doubles the handlers.
					_videoService.OnAdOpened -= VideoServiceOnOnAdOpened;
					_videoService.OnAdClosed -= ServiceOnOnAdClosed;
					_videoService.OnReward -= VideoServiceOnOnReward;
					_videoService.OnDissmiss -= VideoServiceOnOnDissmiss;
					_videoService.OnError -= VideoServiceOnOnError;
				}

				//set new service
				_videoService = value;

				//add callbacks
				if (_videoService != null)
				{
					_videoService.OnAdOpened += VideoServiceOnOnAdOpened;
					_videoService.OnAdClosed += ServiceOnOnAdClosed;
					_videoService.OnReward += VideoServiceOnOnReward;
					_videoService.OnDissmiss += VideoServiceOnOnDissmiss;
					_videoService.OnError += VideoServiceOnOnError;
				}
			}
		}

		public bool IsShoving
		{
			// False with no provider, so callers may poll this before one is set.
			get { return VideoService != null && VideoService.IsShoving; }
		}

		private void VideoServiceOnOnError()
		{
			OnError.SafeInvoke();
		}

		private void VideoServiceOnOnDissmiss()
		{
			OnDissmiss.SafeInvoke();
		}

		private void VideoServiceOnOnReward()
		{
			UnityEngine.Debug.Log("VideoServiceOnOnReward");
			OnReward.SafeInvoke();
		}

		private void ServiceOnOnAdClosed()
		{
			// Must pair with the add in the opened handler; an ad that closes without having
			// opened would push the mute count below zero.
			ServicesLocator.AudioService.RemoveMuteAudioRequest();

			OnAdClosed.SafeInvoke();
		}

		private void VideoServiceOnOnAdOpened()
		{
			// Mute goes through the shared counted request, so it stacks with other mute requests
			// instead of overriding them.
			ServicesLocator.AudioService.AddMuteAudioRequest();

			OnAdOpened.SafeInvoke();
		}

		public void ShowVideo()
		{
			UnityEngine.Debug.Log("Show ads video");

			// With no provider set, a show request is ignored and no event fires.
			if (_videoService != null)
			{
				_videoService.ShowVideo();
			}
		}
	}
}
