// Stand-ins for small outside libraries the game uses: OneLine's inspector attributes, UniRx's
// Unity.Linq (DescendantsAndSelf, OfComponent) and Facebook's Utilities.TotalSeconds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OneLine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class OneLineAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideLabelAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SeparatorAttribute : PropertyAttribute
    {
        public SeparatorAttribute(string text = "")
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class WidthAttribute : PropertyAttribute
    {
        public WidthAttribute(float width)
        {
        }
    }
}

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Each object followed by all of its descendants, depth first.
        /// </summary>
        public static IEnumerable<GameObject> DescendantsAndSelf(this IEnumerable<GameObject> source)
        {
            return source.SelectMany(x => x.GetComponentsInChildren<Transform>(true)).Select(x => x.gameObject);
        }

        public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component
        {
            return source.Select(x => x.GetComponent<T>()).Where(x => x != null);
        }
    }
}

namespace Facebook.Unity
{
    public static class Utilities
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static double TotalSeconds(this DateTime dateTime)
        {
            return (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
