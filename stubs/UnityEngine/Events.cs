// Stands in for Unity's UnityEngine.Events: UnityEvent with runtime listeners (AddListener...) and persistent calls (a
// target object and a method name, as a description's "onClick" gives them), which Instantiate copies like any
// serialized field, so a cloned button calls the cloned target. Leaves out UnityEvent<T>, the other arities and the
// editor API.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;       // a component, or a GameObject whose first component with the method is called
        public string methodName;
        public object argument;     // for a one-parameter method

        public void Invoke()
        {
            if (target == null || string.IsNullOrEmpty(methodName))
            {
                return;
            }
            var gameObject = target as GameObject;
            var candidates = gameObject != null ? gameObject.GetComponents<Component>() : new Component[] { target as Component };
            foreach (var candidate in candidates)
            {
                MethodInfo method = FindMethod(candidate == null ? null : candidate.GetType());
                if (method == null)
                {
                    continue;
                }
                var parameters = method.GetParameters();
                var args = parameters.Length == 0 ? null : new[] { Convert(argument, parameters[0].ParameterType) };
                method.Invoke(candidate, args);
                return;
            }
            Debug.LogError("PersistentCall: no method " + methodName + " on " + target.name);
        }

        private MethodInfo FindMethod(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (; type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && method.GetParameters().Length <= 1)
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
            }
            return System.Convert.ChangeType(value, type);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        // Used by the description loader for "onClick": [{"target": ..., "method": ..., "arg": ...}].
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void InvokePersistent()
        {
            foreach (var call in _persistentCalls.ToArray())
            {
                call.Invoke();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (var listener in Listeners.ToArray())
            {
                listener();
            }
        }

        private List<UnityAction> Listeners { get { return _listeners ?? (_listeners = new List<UnityAction>()); } }
    }
}
