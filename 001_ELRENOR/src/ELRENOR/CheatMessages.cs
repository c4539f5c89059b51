using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Short messages of the cheats, logged and drawn on screen by the cheat manager for some
    /// seconds of real time.
    /// </summary>
    public static class CheatMessages
    {
        const float DefaultDuration = 5f;

        class Message
        {
            public string text;
            public float endTime;
        }

        static readonly List<Message> messages = new List<Message>();

        /// <summary>
        /// Shows message for duration seconds; 0 or less shows it for the default time.
        /// </summary>
        public static void Display(string message, float duration = DefaultDuration)
        {
            if (duration <= 0f)
            {
                duration = DefaultDuration;
            }
            messages.Add(new Message { text = message, endTime = Time.unscaledTime + duration });
            Debug.Log(message);
        }

        /// <summary>
        /// Adds message on a new line of the last message still shown, or shows it on its own.
        /// </summary>
        public static void Append(string message)
        {
            messages.RemoveAll(m => m.endTime < Time.unscaledTime);
            if (messages.Count == 0)
            {
                Display(message);
                return;
            }
            Message last = messages[messages.Count - 1];
            last.text += "\n" + message;
            Debug.Log(message);
        }

        internal static void Draw()
        {
            messages.RemoveAll(m => m.endTime < Time.unscaledTime);
            foreach (Message message in messages)
            {
                GUILayout.Label(message.text);
            }
        }
    }
}
