/*
 * Contract for requesting a more-apps view, with events for opened, closed and error.
 */
using System;

namespace Assets.Game.Scripts.Services.MoreGamesService
{
	public interface IMoreGamesService
	{
		event Action MoreAppsOpened;

		event Action MoreAppsClosed;

		event Action Error;

		void RequestMoreApps();
	}
}
