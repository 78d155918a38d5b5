using System;
using System.Collections;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Coroutines that wait, then run an action: start them with StartCoroutine or yield them.</summary>
    public static class CocoWait
    {
        /// <summary>Waits the given seconds of scaled time, then runs the action.</summary>
        public static IEnumerator WaitForTime(float seconds, Action action = null)
        {
            if (seconds > 0f)
            {
                yield return new WaitForSeconds(seconds);
            }
            if (action != null)
            {
                action();
            }
        }

        /// <summary>Waits the given number of frames (one when null or less than one), then runs the action.</summary>
        public static IEnumerator WaitForFrame(int? frames = null, Action action = null)
        {
            int count = frames.HasValue && frames.Value > 0 ? frames.Value : 1;
            for (int i = 0; i < count; i++)
            {
                yield return null;
            }
            if (action != null)
            {
                action();
            }
        }

        public static IEnumerator WaitForFrame(Action action)
        {
            return WaitForFrame(1, action);
        }
    }
}
