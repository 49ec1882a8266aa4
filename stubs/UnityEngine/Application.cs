// Stands in for Unity's Application and Time. Paths come from Engine.Init; the platform is an Android
// player (isEditor false); a scene load unloads what is not DontDestroyOnLoad and loads
// stubs/Scenes/<name>.json on the next frame.
// Time advances with Engine.Frame; realtimeSinceStartup is the real clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get; private set; }

        public static string persistentDataPath { get; private set; }

        public static bool isEditor
        {
            get { return false; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English here, whatever the machine's language; Unity reports the device's
            // language.
            get { return SystemLanguage.English; }
        }

        // Tests may set it to NotReachable.
        public static NetworkReachability internetReachability { get; set; }

        /// <summary>
        /// Only stored, so it caps nothing here, unlike Unity.
        /// </summary>
        public static int targetFrameRate { get; set; }

        internal static void Reset(string data, string persistentData)
        {
            dataPath = data;
            persistentDataPath = persistentData;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var operation = new AsyncOperation();
            Engine.LoadSceneAsync(name, operation);
            return operation;
        }
    }

    public static class Time
    {
        private static readonly Stopwatch _clock = new Stopwatch();
        private static float _deltaTime;
        private static bool _inFixedStep;

        /// <summary>
        /// Frame time even during FixedUpdate, where Unity returns fixedTime instead.
        /// </summary>
        public static float time { get; private set; }

        public static float deltaTime
        {
            get { return _inFixedStep ? fixedDeltaTime : _deltaTime; }
        }

        public static float unscaledDeltaTime { get; private set; }

        public static float timeScale { get; set; }

        public static float fixedDeltaTime { get; set; }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)_clock.Elapsed.TotalSeconds; }
        }

        internal static void Reset()
        {
            time = _deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            _clock.Restart();
        }

        internal static void Advance(float realDelta)
        {
            frameCount++;
            unscaledDeltaTime = realDelta;
            // Not capped by a maximum delta as in Unity, so one long real delta becomes an equally
            // long deltaTime.
            _deltaTime = realDelta * timeScale;
            time += _deltaTime;
        }

        internal static void InFixedStep(bool value)
        {
            _inFixedStep = value;
        }
    }
}
