// Stands in for Unity's Object: Unity's null rule (a destroyed object == null, implicit bool), name,
// Instantiate (clone with references into the copy remapped), Destroy at the end of the frame,
// DestroyImmediate, DontDestroyOnLoad, FindObjectOfType. Leaves out hideFlags and the editor side.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastInstanceId;

        private int _instanceId = ++_lastInstanceId;
        internal string _name;
        internal bool _destroyed;

        public string name
        {
            get { return this is Component component && component._gameObject != null ? component._gameObject._name : _name; }
            set
            {
                if (this is Component component && component._gameObject != null)
                {
                    component._gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null);
        }

        // A fresh copy of this object's fields for a plain asset (not a GameObject or component).
        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = ++_lastInstanceId;
            return copy;
        }

        #endregion

        #region Destroy and find

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // Kept when it is a root at scene unload (a child goes with its root, as in Unity).
                go._dontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        private static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        // Components (or GameObjects) of active objects in the world; prefab templates are not included.
        private static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.WorldObjects)
            {
                if (!go.activeInHierarchy || go._destroyed)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go._components.Where(c => !c._destroyed && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        #endregion
    }
}
