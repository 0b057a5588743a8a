// Stand-in for the Unity engine's player loop: not Unity API. The host and the tests drive
// frames with RunFrame and start each test from a clean engine with Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

        internal static event Action onUpdate;
        internal static event Action onReset;

        /// <summary>
        /// One frame: Start, FixedUpdate, onUpdate, Update, coroutines, invokes, LateUpdate and the
        /// end-of-frame destroys.
        /// </summary>
        public static void RunFrame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            foreach (var b in Behaviours().Where(x => !x.started))
            {
                if (b.isActiveAndEnabled && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, whatever deltaTime is, while Unity
            // runs it zero or more times in a frame, as many as its fixed timestep fits into the
            // time passed.
            Broadcast("FixedUpdate");
            onUpdate?.Invoke();
            Broadcast("Update");
            foreach (var c in coroutines.ToArray())
            {
                c.Step();
            }
            foreach (var i in invokes.ToArray())
            {
                i.Step();
            }
            Broadcast("LateUpdate");
            foreach (var d in destroyQueue.ToArray())
            {
                if (Time.time >= d.Value)
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        /// <summary>
        /// Runs frames of deltaTime until the given engine seconds have passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            var end = Time.time + seconds - deltaTime / 2;
            while (Time.time < end)
            {
                RunFrame(deltaTime);
            }
        }

        /// <summary>
        /// Forgets every object, coroutine and setting, then lets the other stand-ins reset.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                go.destroyed = true;
                go.components.ForEach(x => x.destroyed = true);
            }
            objects.Clear();
            assets.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            PlayerPrefs.DeleteAll();
            Application.isMobilePlatform = false;
            SceneManagement.SceneManager.ResetScenes();
            onReset?.Invoke();
        }

        /// <summary>
        /// Makes a new GameObject a prefab asset, outside the scene: it and its children get no
        /// messages and FindObjectsOfType skips them. Give it its components afterwards.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants())
            {
                objects.Remove(t.gameObject);
                assets.Add(t.gameObject);
                t.gameObject.isAsset = true;
                t.gameObject.sceneData = null;
            }
            return go;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToArray()
                          .Where(x => x.activeInHierarchy)
                          .SelectMany(x => x.components.ToArray())
                          .OfType<MonoBehaviour>();
        }

        private static void Broadcast(string message)
        {
            foreach (var b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>
        /// Finds a message method by name through the class hierarchy, private ones included.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = Tuple.Create(type, name, argCount);
            if (!methods.TryGetValue(key, out var found))
            {
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                             .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                    if (found != null)
                    {
                        break;
                    }
                }
                methods[key] = found;
            }
            return found;
        }

        /// <summary>
        /// Calls a message on a component, if it has it; with one argument, a method without
        /// parameters of that name takes it too.
        /// </summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            var method = FindMethod(target.GetType(), message, args.Length);
            if (method == null)
            {
                if (args.Length == 1)
                {
                    method = FindMethod(target.GetType(), message, 0);
                    args = new object[0];
                }
                if (method == null)
                {
                    return;
                }
            }
            method.Invoke(target, args);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                var active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray())
                {
                    DestroyComponent(c, active);
                }
                go.transform.SetParent(null, false);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                // A Transform never reaches this branch: destroying one on its own does nothing in
                // this stub and gives no message, while Unity also keeps the Transform but logs an
                // error.
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour b)
            {
                if (active && b.enabled && b.awoken)
                {
                    Send(b, "OnDisable");
                }
                StopCoroutines(b);
                CancelInvokes(b, null);
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Sends Awake / OnEnable or OnDisable to every behaviour of a hierarchy whose activity changed.
        /// </summary>
        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            foreach (var go in root.transform.SelfAndDescendants().Select(x => x.gameObject).ToArray())
            {
                if (go != root && !go.activeSelf)
                {
                    continue;
                }
                foreach (var b in go.components.ToArray().OfType<MonoBehaviour>())
                {
                    if (nowActive)
                    {
                        Wake(b);
                    }
                    else if (b.enabled && b.awoken)
                    {
                        Send(b, "OnDisable");
                        StopCoroutines(b);
                    }
                }
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                Send(b, "OnEnable");
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(x => x.owner == owner).ToArray())
            {
                c.Finish();
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(x => x.owner == owner && (method == null || x.method == method));
        }

        private class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;

            public void Step()
            {
                if (Time.time + 1e-5f < time)
                {
                    return;
                }
                time += rate;
                Send(owner, method);
            }
        }
    }
}
