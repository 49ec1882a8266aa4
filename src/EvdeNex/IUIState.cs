/*
 * Contract for UI items that hold a UIStates value and can switch to a given, default or previous
 * state.
 */
namespace EvdeNex
{
	public interface IUIState
	{
		UIStates CurrentState { get; }

		void SetState(UIStates state);

		void SetDefaultState();

		void SetPrevState();
	}
}
