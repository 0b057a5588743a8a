using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PropHunt.UI.Messaging
{
    public enum MessageType
    {
        Default,
        success,
        warning,
        error
    }

    /// <summary>
    /// The on-screen messages: one constant message, and system messages shown for a time.
    /// </summary>
    public static class MessageSystem
    {
        public const float DefaultTime = 5f;

        internal static string constantMessage;
        internal static readonly List<SystemMessage> messages = new List<SystemMessage>();

        /// <summary>
        /// The system messages still on screen.
        /// </summary>
        internal static IEnumerable<SystemMessage> Shown => messages.Where(x => x.until > Time.time);

        public static void SetConstantMessage(string text)
        {
            constantMessage = text;
            Debug.Log("[message] " + text);
        }

        public static void HideConstantMessage()
        {
            constantMessage = null;
        }

        /// <summary>
        /// Shows a message for the given seconds; NaN means the default time.
        /// </summary>
        public static void AddSystemMessage(string text, float seconds, MessageType type)
        {
            messages.RemoveAll(x => x.until <= Time.time);
            messages.Add(new SystemMessage { text = text, type = type, until = Time.time + (float.IsNaN(seconds) ? DefaultTime : seconds) });
            Debug.Log("[" + type + "] " + text);
        }

        internal class SystemMessage
        {
            public string text;
            public MessageType type;
            public float until;
        }
    }
}
