/*
 * Contract raising events when a touch starts and when a screen touch ends.
 */
using System;
using UnityEngine;

public interface IInputHandler
{
	event Action EventTouchedStarted;

	event Action EventScreenTouchedEnded;
}
