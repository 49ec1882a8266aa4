// Stands in for Unity's network side: NetworkReachability, WWW and Ping. The stand-in has no network: a WWW is done at
// once with an error and no texture; a Ping is done at once with time -1 (no answer).
// Leaves out forms, headers, uploads and asset bundles.
using System.Collections;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    // Yielding it in a coroutine ends at once: it is an enumerator with no steps.
    public class WWW : IEnumerator
    {
        public WWW(string url)
        {
        }

        public bool isDone { get { return true; } }
        public string error { get { return "no network in the stand-in"; } }
        public Texture2D texture { get { return null; } }

        public void Dispose()
        {
        }

        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return false; }
        void IEnumerator.Reset() { }
    }

    public class Ping
    {
        public Ping(string address)
        {
        }

        public bool isDone { get { return true; } }
        public int time { get { return -1; } }

        public void DestroyPing()
        {
        }
    }
}
