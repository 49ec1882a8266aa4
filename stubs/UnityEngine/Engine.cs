// Not a Unity type: the control the host and the tests use to play Unity's part. It keeps the world
// (objects in the scene), sends the messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy, OnApplication*), runs coroutines and the frame loop, destroys at the end of
// the frame and loads scenes (stubs/Scenes/<name>.json, format in Description.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _world = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _messages = new Dictionary<(Type, string, int), MethodInfo>();
        private static string _scenesPath;
        private static string _pendingScene;
        private static AsyncOperation _pendingSceneOperation;
        private static float _fixedTimeLeft;

        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> WorldObjects
        {
            get { return _world.ToArray(); }
        }

        #region Control

        // A fresh world: every static of the stand-in reset, PlayerPrefs read from persistentDataPath.
        public static void Init(string dataPath, string persistentDataPath, string scenesPath)
        {
            // The old world is only flagged destroyed: none of its behaviours gets OnDisable or
            // OnDestroy, unlike a scene unload in Unity.
            foreach (GameObject go in _world)
            {
                MarkDestroyed(go);
            }
            _world.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _pendingScene = null;
            _pendingSceneOperation = null;
            _fixedTimeLeft = 0f;
            _scenesPath = scenesPath;
            QuitRequested = false;
            Directory.CreateDirectory(persistentDataPath);
            Application.Reset(dataPath, persistentDataPath);
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Load();
        }

        // Immediate load, as Application.LoadLevel: everything not DontDestroyOnLoad goes first.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in _world.ToArray())
            {
                if (go._transform._parent == null && !go._dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Description.LoadScene(Path.Combine(_scenesPath, name + ".json"));
        }

        internal static void LoadSceneAsync(string name, AsyncOperation operation)
        {
            _pendingScene = name;
            _pendingSceneOperation = operation;
        }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            if (_pendingScene != null)
            {
                string name = _pendingScene;
                AsyncOperation operation = _pendingSceneOperation;
                _pendingScene = null;
                LoadScene(name);
                operation.Complete();
            }
            StartNewBehaviours();
            _fixedTimeLeft += Time.deltaTime;
            for (int step = 0; _fixedTimeLeft >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; step++)
            {
                _fixedTimeLeft -= Time.fixedDeltaTime;
                // Past ten steps the time is still used up but FixedUpdate is not sent, so a long
                // frame loses fixed steps; Unity limits catch-up through Time.maximumDeltaTime
                // instead.
                if (step < 10)
                {
                    Time.InFixedStep(true);
                    SendToStarted("FixedUpdate");
                    Time.InFixedStep(false);
                }
            }
            SendToStarted("Update");
            ResumeCoroutines(false);
            SendToStarted("LateUpdate");
            ResumeCoroutines(true);
            DestroyPending();
            Input.EndFrame();
        }

        // To every active and enabled behaviour, e.g. Broadcast("OnApplicationPause", true).
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour behaviour in Behaviours().Where(b => b._live))
            {
                Send(behaviour, message, args);
            }
        }

        public static void Shutdown()
        {
            Broadcast("OnApplicationQuit");
            foreach (GameObject go in _world.ToArray())
            {
                if (go._transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            PlayerPrefs.Save();
        }

        #endregion

        #region Messages

        private static IEnumerable<Behaviour> Behaviours()
        {
            return _world.ToArray().SelectMany(go => go._components.OfType<Behaviour>().ToArray());
        }

        private static void StartNewBehaviours()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (Behaviour behaviour in Behaviours().Where(b => b._live && !b._started))
                {
                    if (behaviour._live && !behaviour._started)
                    {
                        any = true;
                        behaviour._started = true;
                        Send(behaviour, "Start");
                    }
                }
            }
        }

        private static void SendToStarted(string message)
        {
            foreach (Behaviour behaviour in Behaviours())
            {
                if (behaviour._live && behaviour._started)
                {
                    Send(behaviour, message);
                }
            }
        }

        // Found by name on the most derived class first, any visibility; an IEnumerator result runs as a coroutine.
        internal static void Send(Behaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            // Only a method with exactly as many parameters as args is found, so a caller of
            // Broadcast must pass the argument Unity would supply itself, such as the bool of
            // OnApplicationPause.
            if (!_messages.TryGetValue((type, message, args.Length), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length && !m.IsGenericMethodDefinition);
                }
                _messages[(type, message, args.Length)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                if (method.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour mono)
                {
                    mono.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // Brings the behaviours of the object and its children in line with their active and enabled state.
        internal static void Refresh(GameObject go)
        {
            if (go._destroyed || !go._inWorld)
            {
                return;
            }
            foreach (Component component in go._components.ToArray())
            {
                Refresh(component);
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Refresh(Component component)
        {
            GameObject go = component._gameObject;
            if (!(component is Behaviour behaviour) || behaviour._destroyed || !go._inWorld)
            {
                return;
            }
            if (!behaviour._awoken && IsActive(go))
            {
                behaviour._awoken = true;
                Send(behaviour, "Awake");
            }
            bool live = behaviour._awoken && behaviour._enabled && !behaviour._destroyed && IsActive(go);
            if (live != behaviour._live)
            {
                behaviour._live = live;
                Send(behaviour, live ? "OnEnable" : "OnDisable");
                if (!live && !IsActive(go))
                {
                    StopAllCoroutines(behaviour);
                }
            }
        }

        private static bool IsActive(GameObject go)
        {
            return go._inWorld && !go._dying && !go._destroyed && go.activeInHierarchy;
        }

        #endregion

        #region World

        internal static void AddToWorld(GameObject go)
        {
            go._inWorld = true;
            _world.Add(go);
        }

        // Puts a built hierarchy (scene root or Instantiate copy) in the world, then sends Awake/OnEnable.
        internal static void Activate(GameObject root)
        {
            AddTree(root);
            Refresh(root);
        }

        private static void AddTree(GameObject go)
        {
            AddToWorld(go);
            foreach (Transform child in go._transform._children)
            {
                AddTree(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void DestroyPending()
        {
            while (true)
            {
                int index = _pendingDestroy.FindIndex(p => p.Value <= Time.time);
                if (index < 0)
                {
                    return;
                }
                Object obj = _pendingDestroy[index].Key;
                _pendingDestroy.RemoveAt(index);
                DestroyNow(obj);
            }
        }

        // OnDisable then OnDestroy (for what was awake) over the whole hierarchy, then the objects are gone.
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go._dying)
                {
                    return;
                }
                List<GameObject> tree = Tree(go);
                tree.ForEach(g => g._dying = true);
                tree.ForEach(g => g._components.ToList().ForEach(Refresh));
                tree.ForEach(g => g._components.OfType<Behaviour>().Where(b => b._awoken).ToList().ForEach(b => Send(b, "OnDestroy")));
                go._transform._parent?._children.Remove(go._transform);
                go._transform._parent = null;
                tree.ForEach(MarkDestroyed);
                _world.RemoveAll(g => g._destroyed);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                if (component is Behaviour behaviour)
                {
                    behaviour._enabled = false;
                    Refresh(behaviour);
                    if (behaviour._awoken)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                }
                component._gameObject._components.Remove(component);
                component._destroyed = true;
                StopAllCoroutines(component);
            }
            else if (!(obj is Transform))
            {
                // Other objects are only flagged; a Transform matches no branch and is silently
                // kept, where Unity logs an error that a Transform cannot be destroyed.
                obj._destroyed = true;
            }
        }

        private static List<GameObject> Tree(GameObject go)
        {
            var tree = new List<GameObject> { go };
            foreach (Transform child in go._transform._children)
            {
                tree.AddRange(Tree(child.gameObject));
            }
            return tree;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            go._components.ForEach(c => c._destroyed = true);
            go._components.ForEach(StopAllCoroutines);
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!IsActive(owner._gameObject) && owner._gameObject._inWorld)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine._done = true;
            }
        }

        internal static void StopAllCoroutines(Component owner)
        {
            _coroutines.Where(c => c._owner == (object)owner).ToList().ForEach(StopCoroutine);
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested in its place.
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine._done)
            {
                GameObject go = coroutine._owner._gameObject;
                if (coroutine._owner._destroyed || (go._inWorld && !IsActive(go)))
                {
                    coroutine._done = true;
                    return;
                }
                IEnumerator top = coroutine._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine._done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine._stack.Pop();
                    coroutine._done = coroutine._stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    coroutine._stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other && other._done)
                {
                    continue;
                }
                coroutine._wait = yielded;
                coroutine._resumeFrame = Time.frameCount + 1;
                coroutine._resumeTime = yielded is WaitForSeconds seconds ? Time.time + seconds._seconds : 0f;
                return;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._done || (coroutine._wait is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                bool ready = endOfFrame || (Time.frameCount >= coroutine._resumeFrame && coroutine._wait switch
                {
                    WaitForSeconds _ => Time.time >= coroutine._resumeTime,
                    Coroutine other => other._done,
                    AsyncOperation operation => operation.isDone,
                    _ => true
                });
                if (ready)
                {
                    Step(coroutine);
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        #endregion
    }
}
