// Stand-in for the engine's smaller services: WWW (reads local files at once), PlayerPrefs (a JSON file under
// Application.persistentDataPath), SystemInfo, Handheld, Gizmos; and namespaces the game only imports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A request that is done at once: a file:// URL or a path is read; any other URL fails, as there is no network.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] data;
        Texture2D tex;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url.Contains("://") ? null : url;
            if (path == null) error = "Cannot connect to destination host";
            else if (!File.Exists(path)) error = "Couldn't open file " + path;
            else data = File.ReadAllBytes(path);
        }

        public override bool keepWaiting => false;
        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public float progress => 1;
        public float uploadProgress => 1;
        public int bytesDownloaded => data?.Length ?? 0;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data);
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        /// <summary>A new texture of the downloaded image (8x8 blank if it is not one).</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                if (data != null) t.LoadImage(data);
                return t;
            }
        }
        public Texture2D textureNonReadable => texture;
        public AudioClip GetAudioClip(bool threeD = false, bool stream = false) => AudioClip.Create(Path.GetFileNameWithoutExtension(url), 44100, 1, 44100, stream);
        public AudioClip audioClip => GetAudioClip();
        public void LoadImageIntoTexture(Texture2D texture) { if (data != null) texture.LoadImage(data); }
        public void Dispose() { data = null; }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
    }

    public sealed class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) => AddField(fieldName, Convert.ToBase64String(contents));
        public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields));
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }

    /// <summary>Keeps ints, floats and strings by key in PlayerPrefs.json under Application.persistentDataPath, written at each change.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store Data
        {
            get
            {
                string path = FilePath;
                if (store != null && loadedFrom == path) return store;
                loadedFrom = path;
                try { store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store(); }
                catch (JsonException) { store = new Store(); }
                return store;
            }
        }
        static void Put<T>(Dictionary<string, T> target, string key, T value)
        {
            var d = Data;
            d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key);
            target[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Put(Data.ints, key, value);
        public static void SetFloat(string key, float value) => Put(Data.floats, key, value);
        public static void SetString(string key, string value) => Put(Data.strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) { var d = Data; d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string deviceName => "stand-in";
        public static string deviceModel => "stand-in";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "none";
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "stand-in";
        public static bool supportsVibration => false;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsRenderTextures => true;
        public static int maxTextureSize => 8192;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
        public static bool SupportsTextureFormat(TextureFormat format) => true;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static bool PlayFullScreenMovie(string path) => true;
        public static bool use32BitDisplayBuffer { get; set; } = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}

// Namespaces the game only imports.
namespace UnityEngine.Experimental.Director { internal static class NamespaceMarker { } }
namespace UnityEngine.Purchasing { internal static class NamespaceMarker { } }
