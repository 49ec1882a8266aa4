// Stands in for Unity's coroutine types: Coroutine, WaitForSeconds (scaled time), WaitForEndOfFrame,
// AsyncOperation (scene loads). Engine runs them; a yielded IEnumerator runs nested; anything else
// yielded (null, 0) waits one frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour _owner;
        internal bool _done;
        internal object _wait;
        internal int _resumeFrame;
        internal float _resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal void Complete()
        {
            isDone = true;
        }
    }
}
