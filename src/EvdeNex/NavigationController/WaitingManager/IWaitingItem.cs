using System;

namespace EvdeNex.NavigationController.WaitingManager
{
    /// <summary>
    /// All object, that must be loaded before leave waiting screen, must implemented this interface.
    /// NavigationController and WaitingManager requires this interface.
    /// </summary>
	public interface IWaitingItem
	{
        /// <summary>
        /// Event, what mean, when this waiting item finish loading.
        /// </summary>
        event Action<IWaitingItem> EventLoaded;

        /// <summary>
        /// This propeterty return true, if item was completly loaded.
        /// Otherwise it must return false.
        /// Warning: Do not implemented Unity coroutine in this method!
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// NavigationController call this method, before waiting screen start.
        /// Warning: Do not immediately call event EventLoaded, when this item is loaded!
        /// Warning: Do not implemented Unity coroutine in this method!
        /// </summary>
		void StartLoading();
	}
}
