// Stand-in for Unity's Object.Instantiate: copies a prefab asset or a scene object, with its
// children and components, into the scene. Like Unity's serialisation, a component's serialised
// fields are copied (every field of the engine's own components), and references to objects
// inside the copied hierarchy are pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// The copy keeps its local position and rotation, now under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        private static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            // An original that is neither a GameObject nor a Component, null included, fails here
            // with a NullReferenceException, while Unity throws an ArgumentException for null and
            // also copies other objects, such as a ScriptableObject.
            var source = original as GameObject ?? (original as Component).gameObject;

            // The copy is built inactive, so that Awake and OnEnable come once it is whole.
            var map = new Dictionary<Object, Object>();
            var root = CopyObject(source.transform, null, source.name + "(Clone)", map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map, !IsEngineType(from.GetType()), 0);
                }
            }

            root.transform.SetParent(parent, false);
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            root.SetActive(source.activeSelf);
            foreach (var ps in root.GetComponentsInChildren<ParticleSystem>())
            {
                // Unity's particle systems play on awake by default; none here is set otherwise.
                ps.Play();
            }
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        private static GameObject CopyObject(Transform from, Transform parent, string name, Dictionary<Object, Object> map)
        {
            var go = new GameObject(name, from.GetType());
            go.SetActive(false);
            map[from.gameObject] = go;
            map[from] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = from.localPosition;
            go.transform.localRotation = from.localRotation;
            go.transform.localScale = from.localScale;
            foreach (var c in from.gameObject.components.Where(x => !x.destroyed && !(x is Transform)).ToArray())
            {
                var copy = go.AddComponent(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
            }
            foreach (var child in from.children.ToArray())
            {
                CopyObject(child, go.transform, child.gameObject.name, map);
            }
            if (parent != null)
            {
                go.SetActive(from.gameObject.activeSelf);
            }
            return go;
        }

        /// <summary>
        /// The engine's own components (stand-ins) keep all their state; the game's keep their
        /// serialised fields only, the others holding what their initialisers give.
        /// </summary>
        private static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool serialisedOnly, int depth)
        {
            var core = new[] { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
            for (var t = from.GetType(); t != null && !core.Contains(t); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (serialisedOnly && !IsSerialised(field))
                    {
                        continue;
                    }
                    field.SetValue(to, CopyValue(field.GetValue(from), map, serialisedOnly, depth));
                }
            }
        }

        private static bool IsSerialised(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly
                   && IsSerialisable(field.FieldType);
        }

        private static bool IsSerialisable(Type type)
        {
            // Multidimensional arrays and arrays or lists of arrays or lists count as serialisable
            // here, while Unity's serialiser skips fields of those types.
            if (type.IsArray)
            {
                return IsSerialisable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerialisable(type.GetGenericArguments()[0]);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                   || (type.IsValueType && IsEngineType(type))
                   || (!type.IsGenericType && !type.IsInterface && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type));
        }

        /// <summary>
        /// Objects inside the copied hierarchy map to their copies, lists and serialisable
        /// classes are copied by value, anything else is shared.
        /// </summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map, bool serialisedOnly, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case string _:
                    return value;
                case Array array:
                {
                    var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        result.SetValue(CopyValue(array.GetValue(i), map, serialisedOnly, depth + 1), i);
                    }
                    return result;
                }
            }
            var type = value.GetType();
            if (type.IsValueType || depth > 10 || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return value;
            }
            if (value is IDictionary dictionary)
            {
                var result = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dictionary)
                {
                    result[CopyValue(e.Key, map, serialisedOnly, depth + 1)] = CopyValue(e.Value, map, serialisedOnly, depth + 1);
                }
                return result;
            }
            if (value is IList list && type.IsGenericType)
            {
                var result = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    result.Add(CopyValue(item, map, serialisedOnly, depth + 1));
                }
                return result;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                var result = Activator.CreateInstance(type);
                CopyFields(value, result, map, serialisedOnly, depth + 1);
                return result;
            }
            return value;
        }
    }
}
