// Stands in for the maker's native share sheet plugin (CZPlugins): CZShare's Share* calls print what would be shared,
// and on the next frame CZShareMonoBehaviour reports that the share view closed with nothing shared
// (EventGeneralShareViewWasHided). The activity events are never raised. Leaves out the native share sheets.
using System;
using UnityEngine;

namespace CZPlugins
{
    public static class CZShare
    {
        public static void ShareImage(byte[] image) { Show("an image of " + Length(image) + " bytes"); }
        public static void ShareText(string text) { Show("\"" + text + "\""); }
        public static void ShareUrl(string url) { Show(url); }

        public static void ShareWithBytes(string text, byte[] image, string url)
        {
            Show("\"" + text + "\", " + url + " and an image of " + Length(image) + " bytes");
        }

        private static int Length(byte[] bytes)
        {
            return bytes == null ? 0 : bytes.Length;
        }

        private static void Show(string content)
        {
            Debug.Log("CZShare: share sheet with " + content + " (stand-in: closed, nothing shared)");
            PluginCallbacks.NextFrame(CZShareMonoBehaviour.RaiseViewHidden);
        }
    }

    public static class CZShareMonoBehaviour
    {
        public static event Action EventGeneralShareViewWasHided;
#pragma warning disable CS0067 // never raised: nothing is shared
        public static event Action<string> EventActivityWasCompleted;
        public static event Action<string> EventActivityWasDeclined;
#pragma warning restore CS0067

        internal static void RaiseViewHidden()
        {
            if (EventGeneralShareViewWasHided != null)
            {
                EventGeneralShareViewWasHided();
            }
        }
    }
}
