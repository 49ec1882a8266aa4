// Stands in for Unity's serializer where Instantiate needs it: serialized fields (public or
// [SerializeField]; not static, readonly or [NonSerialized]; not of an interface type) are copied
// from the original's components to new instances (made by their parameterless constructors, so
// other fields keep their initializers). Lists, arrays and [Serializable] classes are deep-copied;
// references to objects inside the copied hierarchy point at the copies, other references stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();
        private static readonly Dictionary<Type, FieldInfo[]> _serializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (!_serializedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.FieldType.IsInterface
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
                }
                _serializedFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        // A [Serializable] class of the game or a stand-in (not a .NET collection), filled field by field.
        internal static bool IsPlainSerializable(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type)
                && !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string) && type.Namespace?.StartsWith("System") != true;
        }

        internal static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return original.CloneAsset();
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            Engine.Activate(copy);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag };
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            if (from is RectTransform rect)
            {
                to.ReplaceWith(to = new RectTransform { anchorMin = rect.anchorMin, anchorMax = rect.anchorMax, pivot = rect.pivot, sizeDelta = rect.sizeDelta });
            }
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            foreach (Component component in source._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone._gameObject = copy;
                if (clone is Behaviour behaviour)
                {
                    behaviour._enabled = ((Behaviour)component)._enabled;
                }
                copy._components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in from._children)
            {
                Transform childCopy = CopyTree(child.gameObject, map).transform;
                childCopy._parent = to;
                to._children.Add(childCopy);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                object value = CopyValue(field.GetValue(source), map, depth);
                if (value != Skip)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // Null and every struct come back unchanged: a null [Serializable] class field stays
            // null in the clone and a struct without [Serializable] is still copied, whereas
            // Unity's serializer gives the clone a new instance for the former and skips the
            // latter.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    // Arrays of arrays and lists of lists are copied level by level too, which
                    // Unity's serializer does not do.
                    copy.SetValue(Element(CopyValue(array.GetValue(i), map, depth)), i);
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(Element(CopyValue(item, map, depth)));
                }
                return copy;
            }
            // New takes the runtime type, so a derived instance held in a base-typed field stays
            // derived in the clone; Unity's serializer rebuilds it as the field's declared type.
            if (IsPlainSerializable(type) && depth < 7)
            {
                object copy = New(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }

        private static object Element(object copied)
        {
            return copied == Skip ? null : copied;
        }
    }
}
