// Stands in for Unity's platform enum SystemLanguage with the values the stand-ins use and the
// Unity 5 UnityEngine.Profiler (no memory is measured: every size is 0). Leaves out everything else in them.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English
    }

    public static class Profiler
    {
        public static int GetRuntimeMemorySize(Object o)
        {
            return 0;
        }
    }
}
