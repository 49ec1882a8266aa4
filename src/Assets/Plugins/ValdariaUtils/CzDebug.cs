/*
 * Writes tagged messages to the Unity console in two optional modes. In class filtering,
 * RegistredLog prints only for types that were first passed to RegisterForDebug. In named
 * timestamps, SetLogTimestamp starts a clock under a key, and each later InvokeLogTimestamp on
 * that key prints the message with the seconds since the key was set and since its previous print.
 * The static constructor creates both collections once, and they keep their contents for the whole
 * run. Every message is built by a CzDebugItem, which joins the text, method and class names
 * before printing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Assets.Plugins.ValdariaUtils
{
    public static class CzDebug
    {
        private static Dictionary<string, CzTimestampDebugItem> _logTimestamps;
        private static List<Type> _debugingClasses;

        static CzDebug()
        {
            _debugingClasses = new List<Type>();
            _logTimestamps = new Dictionary<string, CzTimestampDebugItem>();
        }

        public static void RegisterForDebug(Type registredClass)
        {
            // Registering the same type twice has no effect.
            if (_debugingClasses.Contains(registredClass))
            {
                return;
            }
            _debugingClasses.Add (registredClass);
        }

        public static void Log(string message = "", Type fromType = null, string methodName = null)
        {
            CreateDebugItem<CzDebugItem>(message, methodName, fromType).InvokeLog ();
        }

        public static void RegistredLog(string message, Type fromType, string methodName = null)
        {
            // Types that were never registered are ignored without any message.
            if (_debugingClasses.Contains (fromType)) 
            {
                Log(message, fromType, methodName);
            }
        }

        public static void SetLogTimestamp(string timespaneKeyName)
        {
            // Setting an existing key replaces its item, so both of its clocks restart from now.
            _logTimestamps[timespaneKeyName] = CreateDebugItem<CzTimestampDebugItem>();
        }

        public static void InvokeLogTimestamp(string timespaneKeyName, string message, Type fromType = null, string funcName = null)
        {
            if (_logTimestamps.ContainsKey(timespaneKeyName))
            {
                // The message text is rebuilt on every call; only the clock values carry over
                // between prints.
                _logTimestamps[timespaneKeyName].SetMessageParams(message + ", stamp key: " + timespaneKeyName, funcName, fromType);
                _logTimestamps[timespaneKeyName].InvokeLog();
            }
            else
            {
                // An unknown key is reported through Assert.Log, which records it only in the
                // editor.
                Assert.Log(string.Format("Timestamp with key name {0} havn't been found!", timespaneKeyName));
            }
            
        }

        private static T CreateDebugItem<T>(string message = null, string funcName = null, Type fromType = null) 
            where T : CzDebugItem, new()
        {
            T newItem = new T();
            newItem.SetMessageParams(message, funcName, fromType);
            return newItem;
        }

        private class CzDebugItem
        {
            private String _logText;

            public virtual void SetMessageParams(string message, string funcName = null, Type fromType = null)
            {
                // Log("hi", typeof(Foo), "Bar") builds "hi method: Bar class: Foo".
                _logText = message;
                if (funcName != null)
                {
                    _logText += " method: " + funcName;
                }

                if (fromType != null)
                {
                    _logText += " class: " + fromType.Name;
                }
            }

            public virtual void InvokeLog (string additionalMessage = null)
            {
                // With no extra text, the output ends in " []".
                Debug.Log( _logText + " [" + additionalMessage + "]");
            }
        }

        private class CzTimestampDebugItem : CzDebugItem
        {
            private DateTime _creationTime;
            private DateTime _lastInvokedTime;

            public CzTimestampDebugItem() : base()
            {
                _creationTime = DateTime.Now;
                _lastInvokedTime = _creationTime;
            }

            public override void InvokeLog(string additionalMessage = null)
            {
                // A stamp set at 0 s and printed at 1.5 s and then at 2 s gives total 1.5 and
                // delta 1.5, then total 2 and delta 0.5.
                double totalSeconds = (DateTime.Now - _creationTime).TotalSeconds;
                double deltaSeconds = (DateTime.Now - _lastInvokedTime).TotalSeconds;

                base.InvokeLog(" " + additionalMessage + "totalTime: " + totalSeconds + " deltaTime: " + deltaSeconds);
                // Updating after printing makes the next delta count from this print.
                _lastInvokedTime = DateTime.Now;
            }
        }
    }
}
