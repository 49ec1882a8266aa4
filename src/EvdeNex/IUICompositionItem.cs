/*
 * Combines waiting, lifecycle and state contracts into a UI item that exposes its child elements.
 */
using System.Collections.Generic;
using EvdeNex.NavigationController;

namespace EvdeNex
{
	public interface IUICompositionItem : NavigationController.WaitingManager.IWaitingItem, IUILifeCycle, IUIState
	{
		List<BaseUIElement> Children { get; }
	}
}
