using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Analytics. Nothing is sent: each event prints one line, `[event] Name` or
    /// `[event] Name {key: value, key2: value2}` with the parameters in the order they were added.
    /// A timed event prints when it starts, and again with its Duration (game seconds) when it ends.
    /// </summary>
    public static class CocoFlurry
    {
        private static readonly Dictionary<string, float> s_TimedEvents = new Dictionary<string, float>();

        public static void LogEvent(string eventName)
        {
            Engine.Print("[event] " + eventName);
        }

        public static void LogEvent(string eventName, string key, object value)
        {
            LogEvent(eventName, new Dictionary<string, object> { { key, value } });
        }

        public static void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                LogEvent(eventName);
                return;
            }
            var line = new StringBuilder("[event] ").Append(eventName).Append(" {");
            bool first = true;
            foreach (var pair in parameters)
            {
                if (!first)
                {
                    line.Append(", ");
                }
                first = false;
                line.Append(pair.Key).Append(": ").Append(FormatValue(pair.Value));
            }
            Engine.Print(line.Append('}').ToString());
        }

        /// <summary>Starts a timed event (a second start restarts its clock).</summary>
        public static void TimeStart(string eventName)
        {
            s_TimedEvents[eventName] = Time.time;
            LogEvent(eventName);
        }

        /// <summary>Ends a timed event; an event that was not started is ignored.</summary>
        public static void TimeEnd(string eventName)
        {
            if (!s_TimedEvents.TryGetValue(eventName, out float start))
            {
                return;
            }
            s_TimedEvents.Remove(eventName);
            LogEvent(eventName, "Duration", System.Math.Round(Time.time - start, 1));
        }

        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return "";
            }
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
