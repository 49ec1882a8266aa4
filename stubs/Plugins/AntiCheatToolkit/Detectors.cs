// Stands in for Anti-Cheat Toolkit's detectors (CodeStage.AntiCheat.Detectors), components of the CheatDetector prefab
// with a static StartDetection(Action). ObscuredCheatingDetector calls back once when an obscured value is read whose
// decoy copy no longer matches its hidden value. SpeedHackDetector, while its component is in the world, compares every
// second the time passed on the monotonic clock with the time passed on the system clock and calls back once when they
// part by more than MaxDriftSeconds. Leaves out the vendor's other detectors, options and events.
using System;
using System.Diagnostics;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public class ObscuredCheatingDetector : MonoBehaviour
    {
        private static Action _callback;

        public static void StartDetection(Action callback)
        {
            _callback = callback;
        }

        internal static void Check(bool isIntact)
        {
            if (isIntact || _callback == null)
            {
                return;
            }
            Action callback = _callback;
            _callback = null;
            callback();
        }
    }

    public class SpeedHackDetector : MonoBehaviour
    {
        private const double MaxDriftSeconds = 5;
        private static Action _callback;

        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private DateTime _lastClock = DateTime.UtcNow;
        private TimeSpan _lastElapsed;

        public static void StartDetection(Action callback)
        {
            _callback = callback;
        }

        private void Update()
        {
            TimeSpan elapsed = _stopwatch.Elapsed;
            if (_callback == null || (elapsed - _lastElapsed).TotalSeconds < 1)
            {
                return;
            }
            DateTime clock = DateTime.UtcNow;
            double drift = Math.Abs(((clock - _lastClock) - (elapsed - _lastElapsed)).TotalSeconds);
            _lastClock = clock;
            _lastElapsed = elapsed;
            if (drift > MaxDriftSeconds)
            {
                Action callback = _callback;
                _callback = null;
                callback();
            }
        }
    }
}
