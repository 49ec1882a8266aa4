/*
 * Contract for an achievement service that lists achievement ids, raises Loaded when they are
 * available, and takes percentage progress reports.
 */
using System;
using System.Collections.Generic;

namespace Assets.Game.Scripts.Services.AchievementsService
{
	public interface IAchivementService
	{
		IEnumerable<string> Achievements { get; }

		event Action Loaded;

		void ReportProgress(string achievementId, double precentProgress);
	}
}
