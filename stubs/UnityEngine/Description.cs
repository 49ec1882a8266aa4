// Not a Unity type: the loader of the plain JSON descriptions that stand in for Unity's prefabs and
// scenes (Unity's own YAML serialization is left out).
//
// Prefab: a file `<Resources path>.prefab` under any folder named `Resources` below Application.dataPath,
//   holding one <object>; Resources.Load gives it as a template that is not in the world (no messages);
//   Instantiate clones it into the world.
// Scene: `stubs/Scenes/<Name>.json` = {"objects": [<object>, ...]} (the root objects).
//
// <object> = {
//   "name": "Canvas",                   // GameObject name (a prefab root defaults to the file name)
//   "id": "canvas",                     // optional: target of {"ref": "canvas"}
//   "active": true,                     // default true
//   "tag": "Player",                    // optional
//   "position": [x, y, z],              // optional local position
//   "components": [ <component>, ... ], // Transform is implicit (a RectTransform when a component requires one,
//                                       //  or give {"type": "RectTransform"}); a listed type that RequireComponent
//                                       //  already added is that same component
//   "children": [ <object>, ... ]
// }
// <component> = {
//   "type": "LauncherSceneHandler",     // full type name (Namespace.Class, nested with '+') or the simple name when
//                                       //  unique, searched in Game, UnityEngine, Plugins
//   "id": "launcher",                   // optional
//   "enabled": true,                    // optional
//   "fields": { "<name>": <value>, ... } // fields of any visibility on the class and its base classes (or settable properties)
// }
// <value> =
//   number | string | bool              // converted to the field type: enums by name (or number), types with an implicit
//                                       //  conversion from a number, bool or string (ObscuredInt...) through it
//   [ ... ]                             // List<T> or T[]; Vector2/Vector3/Color/Rect may also be written [x, y, (z, w)]
//   {"ref": "<id>"}                     // the GameObject with that id, or the component with that id, or the first
//                                       //  component of the field's type on the object with that id
//   {"resource": "<path>"}              // Resources.Load: a prefab GameObject, the component of the field's type on a
//                                       //  prefab's root, a TextAsset, a Sprite placeholder...
//   { "<field>": <value>, ... }         // a plain [Serializable] class or struct, filled recursively
//   null
// A UnityEvent field (Button "onClick") takes [{"target": "<id>", "method": "Name", "arg": <value>}]:
//   target is an object id (the method is looked up on its components) or a component id; "arg" is optional, for a
//   one-parameter method.
// After loading, as Unity's serializer does, on components that are not engine types: a serialized field (public or
// [SerializeField], not static/readonly/[NonSerialized]) of a List/array type that is null gets an empty one, of a
// [Serializable] plain class gets a new instance; a null field of an engine component type (UnityEngine.*: Text,
// Image, Button, Animator, Transform, SpriteRenderer, Collider2D...) gets a blank placeholder: a new child object
// named after the field carrying that component. Game types and prefab references must be written explicitly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal class Description
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static Dictionary<string, Type> _types;
        private static Dictionary<string, Type> _simpleNames;

        private readonly Dictionary<string, Object> _ids = new Dictionary<string, Object>();
        private readonly List<KeyValuePair<Component, JObject>> _fields = new List<KeyValuePair<Component, JObject>>();
        private readonly List<GameObject> _built = new List<GameObject>();

        public static GameObject LoadPrefab(string file, string name)
        {
            var loader = new Description();
            GameObject prefab = loader.Build(JObject.Parse(File.ReadAllText(file)), null, name);
            loader.Finish();
            return prefab;
        }

        public static void LoadScene(string file)
        {
            var loader = new Description();
            List<GameObject> roots = JObject.Parse(File.ReadAllText(file))["objects"].Select(o => loader.Build((JObject)o, null, "GameObject")).ToList();
            loader.Finish();
            roots.ForEach(Engine.Activate);
        }

        #region Objects

        private GameObject Build(JObject description, Transform parent, string defaultName)
        {
            var go = new GameObject((string)description["name"] ?? defaultName, false);
            go._activeSelf = (bool?)description["active"] ?? true;
            go.tag = (string)description["tag"] ?? go.tag;
            _built.Add(go);
            Register(description, go);
            if (parent != null)
            {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            var listed = new List<Component>();
            foreach (JObject entry in description["components"] ?? new JArray())
            {
                Type type = FindType((string)entry["type"]);
                if (type == null)
                {
                    Debug.LogError("Description: no component type '" + entry["type"] + "' (or its simple name is not unique) on " + go.name);
                    continue;
                }
                Component component = go._components.FirstOrDefault(c => c.GetType() == type && !listed.Contains(c)) ?? go.AddComponent(type);
                listed.Add(component);
                Register(entry, component);
                if (component is Behaviour behaviour)
                {
                    behaviour._enabled = (bool?)entry["enabled"] ?? true;
                }
                if (entry["fields"] is JObject fields)
                {
                    _fields.Add(new KeyValuePair<Component, JObject>(component, fields));
                }
            }
            if (description["position"] != null)
            {
                go._transform.localPosition = (Vector3)Convert(description["position"], typeof(Vector3), null);
            }
            foreach (JObject child in description["children"] ?? new JArray())
            {
                Build(child, go._transform, "GameObject");
            }
            return go;
        }

        private void Register(JObject description, Object target)
        {
            if (description["id"] != null)
            {
                _ids[(string)description["id"]] = target;
            }
        }

        private void Finish()
        {
            foreach (KeyValuePair<Component, JObject> pair in _fields)
            {
                foreach (KeyValuePair<string, JToken> field in pair.Value)
                {
                    SetMember(pair.Key, field.Key, field.Value);
                }
            }
            foreach (GameObject go in _built.ToList())
            {
                foreach (Component component in go._components.Where(c => c.GetType().Assembly != typeof(Component).Assembly).ToList())
                {
                    FillDefaults(component, go, 0, _fields.FirstOrDefault(pair => pair.Key == (object)component).Value);
                }
            }
        }

        // Empty lists, new [Serializable] instances and placeholder children for engine components left out
        // (a field the description names, even as null, is left as it says).
        private static void FillDefaults(object target, GameObject owner, int depth, JObject named = null)
        {
            foreach (FieldInfo field in Cloner.SerializedFields(target.GetType()).Where(f => named?[f.Name] == null || named[f.Name].Type != JTokenType.Null))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    field.SetValue(target, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
                }
                else if (value == null && typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Component).Assembly)
                {
                    var child = new GameObject(field.Name, false);
                    child._transform._parent = owner._transform;
                    owner._transform._children.Add(child._transform);
                    Type concrete = type.IsAbstract ? type.Assembly.GetTypes().First(t => type.IsAssignableFrom(t) && !t.IsAbstract) : type;
                    field.SetValue(target, child.AddComponent(concrete));
                }
                else if (Cloner.IsPlainSerializable(type) && depth < 7)
                {
                    if (value == null)
                    {
                        field.SetValue(target, value = Cloner.New(type));
                    }
                    FillDefaults(value, owner, depth + 1);
                }
            }
        }

        private static Type FindType(string name)
        {
            if (_types == null)
            {
                _types = new Dictionary<string, Type>();
                _simpleNames = new Dictionary<string, Type>();
                foreach (string assembly in new[] { "Game", "UnityEngine", "Plugins" })
                {
                    Type[] types;
                    try
                    {
                        types = AssemblyLoadContext.GetLoadContext(typeof(Description).Assembly).LoadFromAssemblyName(new AssemblyName(assembly)).GetTypes();
                    }
                    catch (Exception e) when (e is FileNotFoundException || e is ReflectionTypeLoadException)
                    {
                        types = (e as ReflectionTypeLoadException)?.Types.Where(t => t != null).ToArray() ?? new Type[0];
                    }
                    foreach (Type type in types.Where(t => typeof(Component).IsAssignableFrom(t)))
                    {
                        _types[type.FullName] = type;
                        // A simple name found twice is not unique: only the full name finds it then.
                        _simpleNames[type.Name] = _simpleNames.ContainsKey(type.Name) ? null : type;
                    }
                }
            }
            return _types.TryGetValue(name, out Type found) || _simpleNames.TryGetValue(name, out found) ? found : null;
        }

        #endregion

        #region Values

        // A value that does not fit is reported and skipped, so the rest of the description still loads.
        private void SetMember(object target, string name, JToken token)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Members);
                PropertyInfo property = field == null ? type.GetProperty(name, Members) : null;
                try
                {
                    if (field != null)
                    {
                        field.SetValue(target, Convert(token, field.FieldType, field.GetValue(target)));
                        return;
                    }
                    if (property != null && property.CanWrite)
                    {
                        property.SetValue(target, Convert(token, property.PropertyType, property.CanRead ? property.GetValue(target) : null));
                        return;
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    Debug.LogError("Description: " + target.GetType().FullName + "." + name + " = " + token.ToString(Newtonsoft.Json.Formatting.None) + ": " + e.Message);
                    return;
                }
            }
            Debug.LogWarning("Description: no field '" + name + "' on " + target.GetType().FullName);
        }

        private object Convert(JToken token, Type type, object current)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type) && token is JArray calls)
            {
                var unityEvent = (UnityEventBase)(current ?? Cloner.New(type));
                foreach (JObject call in calls)
                {
                    unityEvent.AddPersistentListener(Reference((string)call["target"], typeof(Object)), (string)call["method"], ((JValue)call["arg"])?.Value);
                }
                return unityEvent;
            }
            if (token is JObject obj)
            {
                if (obj["ref"] != null)
                {
                    return Reference((string)obj["ref"], type);
                }
                if (obj["resource"] != null)
                {
                    return typeof(Component).IsAssignableFrom(type) || type.IsInterface
                        ? Resources.Load<GameObject>((string)obj["resource"])?.GetComponent(type)
                        : Resources.Load((string)obj["resource"], type == typeof(object) ? typeof(Object) : type);
                }
                object value = current ?? Cloner.New(type);
                foreach (KeyValuePair<string, JToken> member in obj)
                {
                    SetMember(value, member.Key, member.Value);
                }
                return value;
            }
            if (token is JArray array)
            {
                if (type.IsValueType)
                {
                    return Activator.CreateInstance(type, array.Select(n => (object)(float)n).ToArray());
                }
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = type.IsArray ? Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = Convert(array[i], element, null);
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            object plain = ((JValue)token).Value;
            if (type.IsEnum)
            {
                return plain is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, plain);
            }
            if (type == typeof(string) || type.IsPrimitive || type == typeof(object))
            {
                return type == typeof(object) ? plain : System.Convert.ChangeType(plain, type, CultureInfo.InvariantCulture);
            }
            // ObscuredInt and the like: through the implicit conversion from the JSON value's kind.
            Type source = plain is string ? typeof(string) : plain is bool ? typeof(bool) : plain is double ? typeof(float) : typeof(int);
            MethodInfo implicitConversion = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == "op_Implicit" && m.ReturnType == type
                    && (m.GetParameters()[0].ParameterType.IsPrimitive || m.GetParameters()[0].ParameterType == typeof(string)))
                .OrderBy(m => m.GetParameters()[0].ParameterType == source ? 0 : 1).FirstOrDefault();
            if (implicitConversion == null)
            {
                throw new ArgumentException("Description: cannot make a " + type.FullName + " from " + token);
            }
            Type parameter = implicitConversion.GetParameters()[0].ParameterType;
            return implicitConversion.Invoke(null, new[] { System.Convert.ChangeType(plain, parameter, CultureInfo.InvariantCulture) });
        }

        private Object Reference(string id, Type type)
        {
            if (!_ids.TryGetValue(id, out Object target))
            {
                Debug.LogError("Description: no object or component with id '" + id + "'");
                return null;
            }
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            return type.IsInstanceOfType(target) ? target : type == typeof(GameObject) ? go : go.GetComponent(type);
        }

        #endregion
    }
}
