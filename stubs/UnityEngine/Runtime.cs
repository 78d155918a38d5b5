// Stand-in for the engine's clock, input, log, application paths and screen.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void ResetClock() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>Input that the host feeds: each queued event shows in the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static readonly Queue<(TouchPhase phase, Vector2 pos)> queuedPointer = new Queue<(TouchPhase, Vector2)>();
        static Touch? touch;
        static bool mouseHeld, mouseDown, mouseUp;
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only button 0 is tracked here, so any other button gives false. Unity also reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        /// <summary>
        /// At most one touch exists here, unlike Unity, which reports each finger on the screen.
        /// </summary>
        public static int touchCount => touch.HasValue ? 1 : 0;
        public static Touch GetTouch(int index) => index == 0 && touch.HasValue ? touch.Value : throw new ArgumentException("Index out of bounds.");

        /// <summary>The host presses a key: GetKeyDown is true during the next frame.</summary>
        public static void QueueKey(KeyCode key) => queuedKeys.Add(key);
        /// <summary>The host moves touch 0 / mouse button 0: Began (down), Moved (move) or Ended (up) at a screen point.</summary>
        public static void QueuePointer(TouchPhase phase, Vector2 screenPoint) => queuedPointer.Enqueue((phase, screenPoint));

        internal static void BeginFrame()
        {
            keysDown.Clear(); keysDown.UnionWith(queuedKeys); queuedKeys.Clear();
            mouseDown = mouseUp = false;
            if (touch.HasValue && touch.Value.phase == TouchPhase.Ended) touch = null;
            else if (touch.HasValue) { var t = touch.Value; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touch = t; }
            if (queuedPointer.Count == 0) return;
            var (phase, pos) = queuedPointer.Dequeue();
            Vector2 last = touch?.position ?? pos;
            touch = new Touch { fingerId = 0, position = pos, deltaPosition = pos - last, phase = phase, tapCount = 1 };
            mousePosition = pos;
            if (phase == TouchPhase.Began) { mouseDown = true; mouseHeld = true; }
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) { mouseUp = true; mouseHeld = false; }
        }
        internal static void EndFrame() { }
        internal static void Clear()
        {
            queuedKeys.Clear(); keysDown.Clear(); queuedPointer.Clear(); touch = null;
            mouseHeld = mouseDown = mouseUp = false; multiTouchEnabled = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("[log] " + message);
        public static void LogWarning(object message) => Engine.Print("[warning] " + message);
        /// <summary>
        /// The context object is dropped here; in Unity it links the message to that object in the
        /// Console.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Print("[error] " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Engine.Print("[exception] " + e);
        /// <summary>
        /// Draws nothing in this stub; in Unity it shows a line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public static class Application
    {
        static string DataRoot()
        {
            string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
            return dir;
        }
        static string Folder(string name) { string p = Path.Combine(DataRoot(), name); Directory.CreateDirectory(p); return p; }
        public static string persistentDataPath => Folder("persistent");
        public static string temporaryCachePath => Folder("cache");
        public static string dataPath => Folder("data");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        /// <summary>
        /// isPlaying is fixed at true here, unlike Unity, where it is false in edit mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here; in Unity they are read-only.
        /// </summary>
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
}
