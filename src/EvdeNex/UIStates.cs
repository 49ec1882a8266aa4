/*
 * Five states a UI element can take, including disabled interaction and highlighting.
 */
namespace EvdeNex
{
	public enum UIStates
	{
		Enable,
		Disable,
		InteractionDisabled,
		Highlight,
		Hide
	}
}
