// The start: plays Unity's part for the game's scripts. Points the engine stand-in at the project's data,
// loads the scene Launcher, runs frames at about 60 a second, and ends on Application.Quit() or after the
// seconds given as the only argument. Saved data (PlayerPrefs) is kept in persistent/ at the repo's root.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        private const float FrameSeconds = 1f / 60f;

        public static void Main(string[] args)
        {
            var seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;
            var root = FindRoot();
            var stop = false;
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };

            Engine.Init(Path.Combine(root, "src", "Assets"), Path.Combine(root, "persistent"), Path.Combine(root, "stubs", "Scenes"));
            Engine.LoadScene("Launcher");

            var clock = Stopwatch.StartNew();
            var next = 0.0;
            while (!stop && !Engine.QuitRequested && clock.Elapsed.TotalSeconds < seconds)
            {
                Engine.Frame(FrameSeconds);
                next += FrameSeconds;
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            Engine.Shutdown();
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "stubs", "Scenes")))
            {
                dir = dir.Parent;
            }
            return dir != null ? dir.FullName : Directory.GetCurrentDirectory();
        }
    }
}
