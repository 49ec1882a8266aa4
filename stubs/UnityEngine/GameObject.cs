// Stands in for Unity's GameObject: active state, hierarchy through Transform, tag,
// AddComponent (with RequireComponent types), GetComponent* by class or interface, Find and
// FindGameObjectsWithTag. Leaves out SendMessage, scenes and static batching.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _inWorld;
        internal bool _dying;
        internal bool _dontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        // Outside the world: a prefab template or an object the loader or Instantiate is still building.
        internal GameObject(string name, bool inWorld)
        {
            _name = name;
            AttachTransform(new Transform());
            if (inWorld)
            {
                Engine.AddToWorld(this);
            }
        }

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in its tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        #region Active state

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Engine.Refresh(this);
            }
        }

        #endregion

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                // One transform per object: a RectTransform takes the plain Transform's place.
                if (type == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    _transform.ReplaceWith(new RectTransform());
                }
                return _transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            Engine.Refresh(component);
            return component;
        }

        internal void AttachTransform(Transform transform)
        {
            transform._gameObject = this;
            if (_transform != null)
            {
                _components[_components.IndexOf(_transform)] = transform;
            }
            else
            {
                _components.Add(transform);
            }
            _transform = transform;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault(c => !((Component)(object)c)._destroyed);
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in _transform._children.ToArray())
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                T component = t.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }

        #endregion

        #region Find

        // An active object by name; "/name" only among the roots.
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            // A name with a slash after its first character is compared whole with each object's
            // name, whereas Unity walks it as a path through the hierarchy, so such a lookup finds
            // nothing here unless an object's own name holds the slash.
            return Engine.WorldObjects.FirstOrDefault(go => !go._destroyed && go.activeInHierarchy && go.name == name.TrimStart('/')
                && (!rootOnly || go._transform._parent == null));
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array in this stub, unlike Unity, which throws.
            return Engine.WorldObjects.Where(go => !go._destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
        }

        #endregion
    }
}
