/*
 * Contract for starting speed-hack and obscured-type cheat detection; each takes an optional
 * callback and has a matching event.
 */
using System;

public interface ICheatDetectorService
{
	event Action EventObscuredTypeCheatDetected;

	event Action EventSpeedHackCheatDetected;

	void StartSpeedHackDetection(Action callback = null);

	void StartObscuredTypesDetection(Action callback = null);
}
