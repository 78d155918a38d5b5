// Stand-in for the engine's asset loading: TextAssets read resources/<path>.json (or .txt); prefabs the
// game registers are built by their builder; any other missing asset is a blank placeholder named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress => 1f;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static string root;

        /// <summary>The project's resources/ folder: found upward from the working directory or the program.</summary>
        public static string Root
        {
            get
            {
                if (root != null) return root;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                            return root = Path.Combine(d.FullName, "resources");
                return root = Path.Combine(Directory.GetCurrentDirectory(), "resources");
            }
            set => root = value;
        }

        /// <summary>The game's code registers a prefab at a path as a builder that adds the components a job needs.</summary>
        public static void RegisterPrefab(string path, Action<GameObject> builder) { prefabBuilders[path] = builder; loaded.Remove((path, typeof(GameObject))); }

        public static Object Load(string path) => Load(path, RuntimeAnimatorController.Listed(Path.GetFileName(path)) ? typeof(RuntimeAnimatorController) : typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object)) type = typeof(GameObject);
            if (loaded.TryGetValue((path, type), out var cached) && Object.Alive(cached)) return cached;
            Object result;
            if (type == typeof(TextAsset))
            {
                string file = new[] { ".json", ".txt", ".bytes", "" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
                if (file == null) return null;
                result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            else if (type == typeof(GameObject))
            {
                var go = Engine.CreatePlaceholder(Path.GetFileName(path), true);
                if (prefabBuilders.TryGetValue(path, out var build)) build(go);
                result = go;
            }
            else result = Blank(type, Path.GetFileName(path));
            loaded[(path, type)] = result;
            return result;
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        public static void UnloadAsset(Object asset) { }

        /// <summary>A blank asset of the given type (an AudioClip lasts 1 s), named after the path.</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)Load(name, typeof(GameObject))).GetComponent(type);
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        internal static void Clear() => loaded.Clear();
    }
}
