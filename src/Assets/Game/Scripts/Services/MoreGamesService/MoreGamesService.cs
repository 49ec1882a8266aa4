/*
 * Wraps a swappable more-games provider and keeps the game muted while its panel is open. The
 * Service setter moves the open and close handlers from the old provider to the new one. Each open
 * adds one mute request that the matching close removes, and IsShoving mirrors that state.
 */
using Assets.Game.Scripts.Services;
using UnityEngine;

namespace Assets.Game.Scripts.Services.MoreGamesService
{
    public class MoreGamesService
    {
        private IMoreGamesService _service;

        public IMoreGamesService Service
        {
            get { return _service; }
            set
            {
                // Unsubscribing the old provider first keeps a replaced provider from still muting
                // or unmuting the game.
                if (_service != null)
                {
                    _service.MoreAppsOpened -= ServiceOnMoreAppsOpened;
                    _service.MoreAppsClosed -= ServiceOnMoreAppsClosed;
                }
                _service = value;
                // Setting null leaves no provider subscribed, and ShowMoreApps then does nothing
                // beyond logging.
                if (_service == null)
                {
                    return;
                }
                _service.MoreAppsOpened += ServiceOnMoreAppsOpened;
                _service.MoreAppsClosed += ServiceOnMoreAppsClosed;
            }
        }

        public bool IsShoving { get; private set; }

        private void ServiceOnMoreAppsClosed()
        {
            ServicesLocator.AudioService.RemoveMuteAudioRequest();
            IsShoving = false;
        }

        private void ServiceOnMoreAppsOpened()
        {
            ServicesLocator.AudioService.AddMuteAudioRequest();
            IsShoving = true;
        }

        public virtual void ShowMoreApps()
        {
            Debug.Log("MoreGamesService: RequestMoreApps");
            if (Service != null)
            {
                Service.RequestMoreApps();
            }
        }
    }
}
