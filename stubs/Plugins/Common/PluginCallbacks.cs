// Not a stand-in: the plugin stand-ins' own helper. Native SDKs answer a call later, not inside it; the stand-ins
// queue their answers here and a hidden component (kept across scene loads) runs them on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginCallbacks : MonoBehaviour
{
    private static PluginCallbacks _runner;
    private readonly List<Action> _queue = new List<Action>();

    public static void NextFrame(Action answer)
    {
        if (_runner == null)
        {
            var runnerObject = new GameObject("PluginCallbacks");
            DontDestroyOnLoad(runnerObject);
            _runner = runnerObject.AddComponent<PluginCallbacks>();
        }
        _runner._queue.Add(answer);
    }

    private void Update()
    {
        Action[] answers = _queue.ToArray();
        _queue.Clear();
        foreach (Action answer in answers)
        {
            answer();
        }
    }
}
