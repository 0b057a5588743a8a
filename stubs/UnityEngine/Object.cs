// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour,
// with Unity's rules for null checks, messages, activation and deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = (object)a == null || a.destroyed;
            var bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override string ToString()
        {
            // Gives only the name, unlike Unity, whose ToString also adds the object's type in
            // parentheses after the name.
            return name;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                // A child object's root is kept across loads here, unlike Unity, which only keeps
                // root GameObjects (or components on them) and logs a warning for any other
                // object.
                go.transform.root.gameObject.sceneData = SceneManager.dontDestroyScene;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var live = Engine.objects.Where(x => x.activeInHierarchy);
            // For the type Object itself only GameObjects are returned, unlike Unity, whose result
            // for Object also holds the components.
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                return live.Where(type.IsInstanceOfType).ToArray();
            }
            return live.SelectMany(x => x.components).Where(x => !x.destroyed && type.IsInstanceOfType(x)).ToArray();
        }
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool isAsset;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// Of the component types only a Transform type is used: the object's transform is of that
        /// type (RectTransform for UI), else a Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = SceneManager.activeScene;
            Engine.objects.Add(this);
            // The other listed types are not added, unlike Unity, which adds a component of each
            // type given.
            transform = (Transform)Attach(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
        }

        public Transform transform { get; }

        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            var before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy)
            {
                Engine.ActivationChanged(this, activeInHierarchy);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // RequireComponent attributes on the type are not read, unlike Unity, which also adds
            // the components a type requires.
            var component = Attach(componentType);
            if (component is MonoBehaviour b)
            {
                Engine.Wake(b);
            }
            return component;
        }

        private Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.name = name;
            Serialization.FillEmpty(component);
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.Where(x => !x.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants()
                            .Where(x => includeInactive || x.gameObject.activeInHierarchy)
                            .SelectMany(x => x.gameObject.GetComponents<T>())
                            .ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                // Inactive GameObjects are searched too, unlike Unity, whose GetComponentInParent
                // skips inactive GameObjects unless told to include them.
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var b in components.ToArray().OfType<MonoBehaviour>())
            {
                if (value == null)
                {
                    Engine.Send(b, methodName);
                }
                else
                {
                    Engine.Send(b, methodName, value);
                }
            }
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy && b.awoken)
                {
                    Engine.Send(b, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Nothing checks that the GameObject is active, unlike Unity, which refuses to start a
            // coroutine on an inactive GameObject and logs an error.
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Finish();
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvokes(this, methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running coroutine: yield null waits a frame, WaitForSeconds its seconds.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _routine;
        private float _waitUntil;
        private bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        internal void Finish()
        {
            _done = true;
            Engine.coroutines.Remove(this);
        }

        internal void Step()
        {
            if (_done || Time.time + 1e-5f < _waitUntil)
            {
                return;
            }
            // Any other yielded value, a Coroutine included, only waits until the next step,
            // unlike Unity, which waits for a yielded Coroutine to finish.
            if (!_routine.MoveNext())
            {
                Finish();
            }
            else if (_routine.Current is WaitForSeconds wait)
            {
                _waitUntil = Time.time + wait.seconds;
            }
        }
    }

    /// <summary>
    /// Like Unity's deserialisation, null serialised fields of serialisable types get empty values.
    /// </summary>
    internal static class Serialization
    {
        internal static void FillEmpty(object target, int depth = 0)
        {
            // Stops after five nested levels, where Unity's serializer goes down to a depth of
            // ten.
            if (depth > 5)
            {
                return;
            }
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var serialised = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly;
                    if (!serialised || field.GetValue(target) != null)
                    {
                        continue;
                    }
                    var value = EmptyValue(field.FieldType);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                        if (!(value is string) && !(value is IEnumerable))
                        {
                            FillEmpty(value, depth + 1);
                        }
                    }
                }
            }
        }

        private static object EmptyValue(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            var serialisable = type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
                               && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                               && type.GetConstructor(Type.EmptyTypes) != null;
            return serialisable ? Activator.CreateInstance(type) : null;
        }
    }
}
