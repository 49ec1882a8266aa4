using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Assets.Game.Scripts.Services;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does (the Launcher scene) and runs its frames at about 60 a second,
    /// real pace, since the game's delays follow the real clock.
    /// </summary>
    public static class Play
    {
        private const float FrameSeconds = 1f / 60f;
        private const string SharedDataFolderKey = "Game.Tests.SharedDataFolder";

        public static GameSessionDataContainer Session
        {
            get { return ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>(); }
        }

        public static GameDataContainer Data
        {
            get { return ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>(); }
        }

        /// <summary>
        /// The data folder that the starts of one test share when it runs the app more than once
        /// (each start in its own <see cref="Isolated"/> context); kept in the process, across contexts.
        /// </summary>
        public static string SharedDataFolder
        {
            get { return (string)AppDomain.CurrentDomain.GetData(SharedDataFolderKey); }
            set { AppDomain.CurrentDomain.SetData(SharedDataFolderKey, value); }
        }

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
        public static void Boot(string dataFolder = null, string scenesFolder = null)
        {
            Engine.Init(Path.Combine(Root, "src", "Assets"), dataFolder ?? NewDataFolder(), scenesFolder ?? Path.Combine(Root, "stubs", "Scenes"));
            Engine.LoadScene("Launcher");
            Until(() => IsOpen(PopupType.MainMenu), "the main menu");
            Frame();
        }

        /// <summary>A data folder holding the saved keys that the action writes, for the next Boot.</summary>
        public static string Saved(Action write)
        {
            var folder = NewDataFolder();
            Engine.Init(Path.Combine(Root, "src", "Assets"), folder, Path.Combine(Root, "stubs", "Scenes"));
            write();
            PlayerPrefs.Save();
            return folder;
        }

        /// <summary>A drag of the character selection list that ends over the cell at the index, until the list has snapped.</summary>
        public static void Browse(Component popup, int index)
        {
            var list = popup.GetComponentInChildren<CharacterSelectionScrollList>();
            list.OnBeginDrag(new PointerEventData(EventSystem.current));
            list.ScrollRect.horizontalNormalizedPosition = (index + 0.2f) / 6f;
            list.OnEndDrag(new PointerEventData(EventSystem.current));
            For(1.1f);
        }

        public static bool IsOpen(PopupType type)
        {
            var popup = NavigationController.CurrentPopup;
            return popup != null && popup.PopupType == type && popup.gameObject.activeInHierarchy;
        }

        /// <summary>What the action prints (the game's log lines).</summary>
        public static string Output(Action action)
        {
            var old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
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
