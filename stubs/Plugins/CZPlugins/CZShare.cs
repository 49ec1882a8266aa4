// Stands in for the maker's native share sheet plugin (CZPlugins): CZShare's Share* calls print what would be shared,
// and on the next frame CZShareMonoBehaviour reports that the share view closed with nothing shared
// (EventGeneralShareViewWasHided). Only a test's own call, SetNextShareCompleted, makes the next share complete through
// an activity instead (EventActivityWasCompleted). The declined event is never raised. Leaves out the native share sheets.
using System;
using UnityEngine;

namespace CZPlugins
{
    public static class CZShare
    {
        private static string _nextCompletedActivity;

        /// <summary>
        /// For tests only: the next share completes through this activity (e.g. "com.facebook.katana"); null: none does.
        /// </summary>
        public static void SetNextShareCompleted(string activity)
        {
            _nextCompletedActivity = activity;
        }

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
            string activity = _nextCompletedActivity;
            _nextCompletedActivity = null;
            if (activity != null)
            {
                Debug.Log("CZShare: share sheet with " + content + " (test: shared through " + activity + ")");
                PluginCallbacks.NextFrame(() => CZShareMonoBehaviour.RaiseActivityCompleted(activity));
                return;
            }
            Debug.Log("CZShare: share sheet with " + content + " (stand-in: closed, nothing shared)");
            PluginCallbacks.NextFrame(CZShareMonoBehaviour.RaiseViewHidden);
        }
    }

    public static class CZShareMonoBehaviour
    {
        public static event Action EventGeneralShareViewWasHided;
        public static event Action<string> EventActivityWasCompleted;
#pragma warning disable CS0067 // never raised: nothing is declined
        public static event Action<string> EventActivityWasDeclined;
#pragma warning restore CS0067

        internal static void RaiseViewHidden()
        {
            if (EventGeneralShareViewWasHided != null)
            {
                EventGeneralShareViewWasHided();
            }
        }

        internal static void RaiseActivityCompleted(string activity)
        {
            if (EventActivityWasCompleted != null)
            {
                EventActivityWasCompleted(activity);
            }
        }
    }
}
