using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does (the Launcher scene) and runs its frames at about 60 a second,
    /// real pace, since the game's delays follow the real clock.
    /// </summary>
    public static class Play
    {
        private const float FrameSeconds = 1f / 60f;

        public static string Root
        {
            get { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "..")); }
        }

        private static string SourceFile([CallerFilePath] string path = null)
        {
            return path;
        }

        public static string NewDataFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>Boots from the Launcher scene and runs until the main menu is open and its buttons have started.</summary>
        public static void Boot(string dataFolder = null)
        {
            Engine.Init(Path.Combine(Root, "src", "Assets"), dataFolder ?? NewDataFolder(), Path.Combine(Root, "stubs", "Scenes"));
            Engine.LoadScene("Launcher");
            Until(() => IsOpen(PopupType.MainMenu), "the main menu");
            Frame();
        }

        public static bool IsOpen(PopupType type)
        {
            var popup = NavigationController.CurrentPopup;
            return popup != null && popup.PopupType == type && popup.gameObject.activeInHierarchy;
        }

        public static void For(float seconds)
        {
            Run(() => false, seconds);
        }

        public static void Until(Func<bool> done, string what, float timeoutSeconds = 20f)
        {
            if (!Run(done, timeoutSeconds))
            {
                throw new TimeoutException("Waited in vain for " + what);
            }
        }

        public static void Frame()
        {
            Run(() => true, 0f);
        }

        private static bool Run(Func<bool> done, float seconds)
        {
            var clock = Stopwatch.StartNew();
            var next = 0.0;
            do
            {
                Engine.Frame(FrameSeconds);
                if (done())
                {
                    return true;
                }
                next += FrameSeconds;
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            while (clock.Elapsed.TotalSeconds < seconds);
            return false;
        }
    }
}
