// Stand-in for the engine's WWW (reads local files at once) and WWWForm; and namespaces the game only imports.
using System;
using System.Collections.Generic;
using System.IO;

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
        public float progress => 1;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data);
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
        public void Dispose() { data = null; }
    }

    public sealed class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

// Namespaces the game only imports.
namespace UnityEngine.Experimental.Director { internal static class NamespaceMarker { } }
namespace UnityEngine.Purchasing { internal static class NamespaceMarker { } }
