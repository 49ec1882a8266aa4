/*
 * Four lifecycle stages a UI element can be in: Init, Deinit, Active and Hide.
 */
namespace EvdeNex
{
	public enum UILifeCyrcleState
	{
		Init,
		Deinit,
		Active,
		Hide
	}
}
