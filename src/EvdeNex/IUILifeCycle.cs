/*
 * Lifecycle hooks for a UI element: init and deinit, and start and finish callbacks for appearing
 * and disappearing, animated by default.
 */
namespace EvdeNex
{
	public interface IUILifeCycle
	{
		void Init();

		void Deinit();

		void StartingAppearingAction(bool animated = true);

		void OnAppearedAction();

		void StartingDisappearingAction(bool animated = true);

		void OnDisappearedAction();
	}
}
