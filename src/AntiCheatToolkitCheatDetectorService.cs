/*
 * Wraps a cheat-detection library behind ICheatDetectorService. The constructor instantiates a
 * detector prefab and asserts that it carries both detector components. Each Start method stores
 * an optional caller callback, then starts the matching static detector with a private handler.
 * When a detector fires, its handler runs the stored callback first and then raises the matching
 * public event, so both the per-call callback and the event subscribers hear of it.
 */
using System;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;
using Object = UnityEngine.Object;

public class AntiCheatToolkitCheatDetectorService : ICheatDetectorService
{
	public event Action EventObscuredTypeCheatDetected;
	public event Action EventSpeedHackCheatDetected;

	/// <summary>
	/// Resource path of the prefab that the constructor instantiates; the prefab must carry both
	/// the ObscuredCheatingDetector and the SpeedHackDetector component.
	/// </summary>
	public const string AnticheatDetectorPrefabPath = "Prefabs/Services/CheatDetector/CheatDetector";
	/// <summary>
	/// Holds only the callback from the latest StartSpeedHackDetection call; a later call replaces
	/// it, and the default null clears it.
	/// </summary>
	private Action _speedHackCheatDetectedCallback;
    private Action _obscuredTypeCheatDetectedCallback;

    public AntiCheatToolkitCheatDetectorService()
	{
		//Create cheat detector
		GameObject antiCheatDetectorGo = CzUnityUtils.InstantiateObjectByPrefabPath(AnticheatDetectorPrefabPath, false);

		// The components are fetched only to be asserted on and are not kept, because detection is
		// started later through the static StartDetection calls.
		ObscuredCheatingDetector obscuredCheatingDetector = antiCheatDetectorGo.GetComponent<ObscuredCheatingDetector>();
		Assert.Test(obscuredCheatingDetector != null, "Cheat detector object must include ObscuredCheatingDetector component!");

		SpeedHackDetector speedHackDetector = antiCheatDetectorGo.GetComponent<SpeedHackDetector>();
		Assert.Test(speedHackDetector != null, "Cheat detector object must include SpeedHackDetector component!");
	}

	/// <summary>
	/// Start speed hack detection. Tries catch illegal system time and speed manipulations, as well as long lags.
	/// </summary>
	/// <param name="callback"></param>
	public void StartSpeedHackDetection(Action callback = null)
	{
		_speedHackCheatDetectedCallback = callback;
		SpeedHackDetector.StartDetection(OnSpeedHackCheatDetectedCallback);
	}

	/// <summary>
	/// Start detectors in ObscuredTypes mode.
	/// </summary>
	/// <param name="callback"></param>
	public void StartObscuredTypesDetection(Action callback = null)
	{
		_obscuredTypeCheatDetectedCallback = callback;
		ObscuredCheatingDetector.StartDetection(OnObscuredTypeCheatDetectedCallback);
	}

    /// <summary>
    /// The detector calls this handler rather than the caller's callback directly, so that the
    /// public event is raised alongside the stored callback.
    /// </summary>
    private void OnSpeedHackCheatDetectedCallback()
    {
        _speedHackCheatDetectedCallback.SafeInvoke();
        EventSpeedHackCheatDetected.SafeInvoke();
    }

    private void OnObscuredTypeCheatDetectedCallback()
    {
        _obscuredTypeCheatDetectedCallback.SafeInvoke();
        EventObscuredTypeCheatDetected.SafeInvoke();
    }
}
