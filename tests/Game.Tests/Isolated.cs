using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs a test body in its own load context, with fresh copies of the game, the engine stand-in and the
    /// plug-ins, so that every test starts a new process-like world (static services, singletons, PlayerPrefs).
    /// A test begins with <c>if (Isolated.Enter()) return;</c>: outside, it runs itself inside and returns true.
    /// </summary>
    public static class Isolated
    {
        private static readonly string[] FreshAssemblies = { "Game", "UnityEngine", "Plugins", "Game.Tests" };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Enter([CallerMemberName] string method = null)
        {
            var own = typeof(Isolated).Assembly;
            if (AssemblyLoadContext.GetLoadContext(own) != AssemblyLoadContext.Default)
            {
                return false;
            }
            var testType = new StackFrame(1).GetMethod().DeclaringType;
            var context = new FreshContext(Path.GetDirectoryName(own.Location));
            try
            {
                var type = context.LoadFromAssemblyPath(own.Location).GetType(testType.FullName);
                var body = type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                body.Invoke(body.IsStatic ? null : Activator.CreateInstance(type), null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
            return true;
        }

        private sealed class FreshContext : AssemblyLoadContext
        {
            private readonly string _folder;

            public FreshContext(string folder) : base(isCollectible: true)
            {
                _folder = folder;
            }

            protected override Assembly Load(AssemblyName name)
            {
                return Array.IndexOf(FreshAssemblies, name.Name) >= 0
                    ? LoadFromAssemblyPath(Path.Combine(_folder, name.Name + ".dll"))
                    : null;
            }
        }
    }
}
