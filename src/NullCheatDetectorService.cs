/*
 * Implements ICheatDetectorService without detection: both Start methods ignore their callback,
 * and the events are never raised.
 */
using System;

public class NullCheatDetectorService : ICheatDetectorService
{
	public event Action EventObscuredTypeCheatDetected;
	public event Action EventSpeedHackCheatDetected;
	public void StartSpeedHackDetection(Action callback = null)
	{
	}

	public void StartObscuredTypesDetection(Action callback = null)
	{
	}
}
