/*
 * Records failed checks as an editor-only list: Test and Log send a message to LogError, which
 * does nothing outside the editor. In the editor, LogError captures the caller's stack with file
 * and line data and drops frames from methods marked DebuggerStepThrough and from mscorlib. It
 * stores the remaining frames and the message as an AssertInfo in the shared static _asserts list,
 * writes the message to the Unity console as an error, and then raises EventUpdateAssetsList.
 * AssertInfo.ToString turns one entry into a short summary line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using System.Reflection;

public static class Assert
{
    /// <summary>
    /// Raised after each new entry is added to _asserts; SafeInvoke makes an event with no
    /// subscribers a no-op.
    /// </summary>
    public static Action EventUpdateAssetsList;

    /// <summary>
    /// Shared by all callers and appended to only by LogError, always with Assert importance and a
    /// null context.
    /// </summary>
    public static List<AssertInfo> _asserts = new List<AssertInfo>();

    public static void Log(object message)
    {
        // A null message throws here, before the editor check is reached.
        LogError(message.ToString());
    }

    private static void LogError(string message)
    {
        if (!Application.isEditor)
        {
            return;
        }

        // Skipping one frame leaves out LogError itself; passing true asks for file names and line
        // numbers.
        StackTrace stackTrace = new StackTrace(1, true);

        List<StackFrame> cleared_stackList = new List<StackFrame>(stackTrace.FrameCount);

        for (int i = 0; i < stackTrace.FrameCount; i++)
        {
            StackFrame stackFrame = stackTrace.GetFrame(i);


            // Helper methods marked DebuggerStepThrough and frames from mscorlib are left out of
            // the stored stack.
            if (stackFrame.GetMethod().IsDefined(typeof(DebuggerStepThroughAttribute), false))
            {
                continue;
            }

            if (stackFrame.GetMethod().Module.Assembly.GetName().Name == "mscorlib")
            {
                continue;
            }

            cleared_stackList.Add(stackFrame);
        }

        _asserts.Add(new AssertInfo(cleared_stackList, message, null, AssertImportance.Assert));
        UnityEngine.Debug.LogError(message);
        EventUpdateAssetsList.SafeInvoke();
    }

    public static void Test(bool isConditionTrue, string message = "something wrong")
    {
        if (!isConditionTrue)
        {
            LogError(message);
        }
    }


    public enum AssertImportance
    {
        LogInfo,
        LogWarning,
        LogError,
        Assert
    }

    public class AssertInfo
    {
        public AssertInfo(List<StackFrame> callStack, string message, UnityEngine.Object context, AssertImportance importance)
        {
            CallStack = callStack;
            Message = message;
            Context = context;
            Importance = importance;
        }

        [STAThread]
        public override string ToString()
        {
            int indexOfEnter = Message.IndexOf('\n');
            var message = Message.Substring(0, indexOfEnter != -1 ? indexOfEnter : Message.Length);

            if (CallStack.Count == 0)
            {
                return string.Format("{0}{1}", message, Environment.NewLine);
            }

            var stackFrame = CallStack[0];

            // A top frame named ParseStackTraceMessage gives the message line alone, as an empty
            // stack does.
            if (stackFrame.GetMethod().Name == "ParseStackTraceMessage")
            {
                return string.Format("{0}{1}", message, Environment.NewLine);
            }

            return string.Format(
                "{0}{1}{2}.{3}:{4}",
                message,
                Environment.NewLine,
                stackFrame.GetMethod().ReflectedType.Name,
                stackFrame.GetMethod().Name,
                stackFrame.GetFileLineNumber());
        }

        #region Properties

        public List<StackFrame> CallStack
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public UnityEngine.Object Context
        {
            get;
            set;
        }

        public AssertImportance Importance
        {
            get;
            set;
        }

        #endregion
    }
}
