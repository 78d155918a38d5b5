// Stand-in for the engine's assets other than textures: Material, Shader, Mesh, AudioClip, animation clips and
// controllers, Font, AnimationCurve. Each keeps the values set on it; a blank one (Resources.Load of missing
// content) is made by its parameterless constructor.
using System;
using System.Collections.Generic;
using System.Linq;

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
        public static int PropertyToID(string name) => Animator.StringToHash(name);
        public bool isSupported => true;
        public int renderQueue => 2000;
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
        public string[] shaderKeywords { get => keywords.ToArray(); set => keywords = new HashSet<string>(value ?? new string[0]); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        T Get<T>(string key, T fallback) => props.TryGetValue(key, out var v) && v is T t ? t : fallback;
        static string Id(int nameID) => "#" + nameID;

        public bool HasProperty(string name) => true;
        public bool HasProperty(int nameID) => true;
        public void SetColor(string name, Color value) => props[name] = value;
        public void SetColor(int nameID, Color value) => props[Id(nameID)] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public Color GetColor(int nameID) => Get(Id(nameID), Color.white);
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetFloat(int nameID, float value) => props[Id(nameID)] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public float GetFloat(int nameID) => Get(Id(nameID), 0f);
        public void SetInt(string name, int value) => props[name] = (float)value;
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public Vector4 GetVector(string name) => Get(name, new Vector4());
        public void SetTexture(string name, Texture value) => props[name] = value;
        public void SetTexture(int nameID, Texture value) => props[Id(nameID)] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int nameID) => Get<Texture>(Id(nameID), null);
        public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST.offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST.offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 value) => props[name + "_ST.scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST.scale", Vector2.one);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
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

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => props[name] = value;
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void Clear() => props.Clear();
        public bool isEmpty => props.Count == 0;
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount => vertices.Length;
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }
        public bool isReadable => true;
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = uv2 = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
        public void Clear(bool keepVertexLayout) => Clear();
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public int[] GetTriangles(int submesh) => triangles;
        public void SetTriangles(int[] tris, int submesh) => triangles = tris;
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else uv2 = uvs.ToArray(); }
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();
    }

    /// <summary>A sound: it plays nothing; a blank clip lasts 1 s.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; } = 1f;
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int samples => (int)(length * frequency);
        public bool loadInBackground => false;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
        public bool SetData(float[] data, int offsetSamples) => true;
        /// <summary>Gives a clip its length in seconds (for the host or a test; the engine reads it from the sound file).</summary>
        public static AudioClip WithLength(string name, float length) => new AudioClip { name = name, length = length };
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    /// <summary>How a clip goes on at its end. Default means the clip's own mode (which plays once).</summary>
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    /// <summary>An animation clip: it moves nothing; a blank one lasts 1 s.</summary>
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        /// <summary>The length in seconds (1 for a blank clip); settable here so a host or a test can give one.</summary>
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
        public bool empty => true;
        public Bounds localBounds { get; set; }
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        public AnimationEvent[] events { get => eventList.ToArray(); set { eventList.Clear(); eventList.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
        public void SampleAnimation(GameObject go, float time) { }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
        public void ClearCurves() { }
        public void EnsureQuaternionContinuity() { }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    /// <summary>An animator's state machine asset; the stand-in knows no states, only its name.</summary>
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get => overrides.TryGetValue(name, out var c) ? c : null; set => overrides[name] = value; }
        public AnimationClip this[AnimationClip clip] { get => this[clip.name]; set => this[clip.name] = value; }
        public int overridesCount => overrides.Count;
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize => 16;
        public bool dynamic => true;
        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
        public static string[] GetOSInstalledFontNames() => new string[0];
        public bool HasCharacter(char c) => true;
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>A curve of keys, evaluated by straight lines between them (the engine uses Hermite splines).</summary>
    [Serializable]
    public sealed class AnimationCurve
    {
        List<Keyframe> list;
        public AnimationCurve(params Keyframe[] keys) { list = new List<Keyframe>(keys ?? new Keyframe[0]); Sort(); }
        public AnimationCurve() : this(new Keyframe[0]) { }
        public Keyframe[] keys { get => list.ToArray(); set { list = new List<Keyframe>(value); Sort(); } }
        public int length => list.Count;
        public Keyframe this[int index] => list[index];
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        void Sort() => list.Sort((a, b) => a.time.CompareTo(b.time));
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key) { list.Add(key); Sort(); return list.IndexOf(key); }
        public void RemoveKey(int index) => list.RemoveAt(index);
        public int MoveKey(int index, Keyframe key) { list.RemoveAt(index); return AddKey(key); }
        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0;
            if (time <= list[0].time) return list[0].value;
            for (int i = 1; i < list.Count; i++)
                if (time <= list[i].time)
                {
                    Keyframe a = list[i - 1], b = list[i];
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
                }
            return list[list.Count - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => Linear(timeStart, valueStart, timeEnd, valueEnd);
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
    }
}
