// Stand-in for the engine's assets other than textures: Material, Shader, AudioClip, animation clips and
// controllers. Each keeps the values set on it; a blank one (Resources.Load of missing
// content) is made by its parameterless constructor.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader() { }
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>Keeps the properties set on it by name; a property never set reads as its default.</summary>
    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        HashSet<string> keywords = new HashSet<string>();

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        T Get<T>(string key, T fallback) => props.TryGetValue(key, out var v) && v is T t ? t : fallback;
        static string Id(int nameID) => "#" + nameID;

        public void SetColor(string name, Color value) => props[name] = value;
        public void SetColor(int nameID, Color value) => props[Id(nameID)] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST.offset"] = value;
        public void CopyPropertiesFromMaterial(Material source)
        {
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
        }
        public void Lerp(Material start, Material end, float t) => color = Color.Lerp(start.color, end.color, t);

        internal override Object CloneAsset()
        {
            var m = (Material)base.CloneAsset();
            m.CopyPropertiesFromMaterial(this);
            return m;
        }
    }

    /// <summary>A sound: it plays nothing; a blank clip lasts 1 s.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; } = 1f;
        public bool SetData(float[] data, int offsetSamples) => true;
    }

    /// <summary>How a clip goes on at its end. Default means the clip's own mode (which plays once).</summary>
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    /// <summary>An animation clip: it moves nothing; a blank one lasts 1 s.</summary>
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        /// <summary>The length in seconds (1 for a blank clip); settable here so a host or a test can give one.</summary>
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool empty => true;
    }

    /// <summary>An animator's state machine asset: for each state, the state it goes on to when it ends, read
    /// from resources/animator_controllers.json under the controller's name when first asked. A state with
    /// no entry, with null or with its own name stays (holds or loops); the entry "default" names the state that
    /// the controller enters when it is set or rebound. An asset loaded without a type is a controller when the data names it.</summary>
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
        Dictionary<string, (string next, float length)> states;

        /// <summary>Each state of this controller in resources/animator_controllers.json: the state it goes on to
        /// (a name or null), or {"next": name, "length": seconds} for a state longer than 1 s.</summary>
        (string next, float length) State(string state)
        {
            if (states == null)
            {
                states = new Dictionary<string, (string, float)>();
                var file = Resources.Load<TextAsset>("animator_controllers");
                var all = file == null ? null : System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, System.Text.Json.JsonElement>>>(file.text);
                if (all != null && all.TryGetValue(name, out var data))
                    foreach (var kv in data)
                        states[kv.Key] = kv.Value.ValueKind == System.Text.Json.JsonValueKind.Object
                            ? (kv.Value.TryGetProperty("next", out var n) ? n.GetString() : null, kv.Value.TryGetProperty("length", out var l) ? l.GetSingle() : 1f)
                            : (kv.Value.GetString(), 1f);
            }
            return states.TryGetValue(state, out var s) ? s : (null, 1f);
        }

        /// <summary>Whether resources/animator_controllers.json names a controller of this name.</summary>
        internal static bool Listed(string name)
        {
            var file = Resources.Load<TextAsset>("animator_controllers");
            return file != null && System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, System.Text.Json.JsonElement>>(file.text).ContainsKey(name);
        }
        internal string NextState(string state) => State(state).next;
        internal float Length(string state) => State(state).length;
    }
}
