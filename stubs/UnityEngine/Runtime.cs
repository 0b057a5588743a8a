// Stand-in for Unity's Time, Debug, Application, PlayerPrefs (in memory), AudioListener and
// Resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        /// <summary>
        /// Stand-in only: when false, Log prints nothing (warnings and errors still print).
        /// </summary>
        public static bool printLogs = true;

        public static void Log(object message)
        {
            if (printLogs)
            {
                Console.WriteLine(message);
            }
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0)
        {
        }
    }

    public static class Application
    {
        /// <summary>
        /// Always true, unlike Unity, where it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Set by the host.
        /// </summary>
        public static bool isMobilePlatform { get; set; }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return _values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            _values[key] = value;
        }

        public static void DeleteAll()
        {
            _values.Clear();
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public static class Resources
    {
        /// <summary>
        /// Every object of the type, inactive ones and assets outside the scene included.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var all = Engine.objects.Concat(Engine.assets);
            if (typeof(T) == typeof(GameObject))
            {
                return all.OfType<T>().ToArray();
            }
            return all.SelectMany(x => x.components).Where(x => !x.destroyed).OfType<T>().ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The bounds are dropped, unlike Unity, which keeps them in the attribute's min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
