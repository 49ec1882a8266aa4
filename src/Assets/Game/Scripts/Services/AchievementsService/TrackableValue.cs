/*
 * Enumerates five kinds of counted player action that achievement progress can track.
 */
namespace Assets.Game.Scripts.Services.AchievementsService
{
	public enum TrackableValue
	{
		MadedStepsCount,
		MadedRotateCount,
		MadedReverceCount,
		MadedReviveCount,
		MadedDailyCount
	}
}
