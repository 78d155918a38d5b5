// Stand-in for the engine's animation components: Animator (current state per layer and a normalizedTime
// that grows 1 per state length (1 s unless the controller's data says otherwise) of scaled time since Play; the controller's data names the state that follows,
// and the default state that a controller enters when it is set or rebound) and the legacy Animation with its AnimationStates
// (clips of 1 s unless the clip says otherwise). Times are worked out from Time.time when asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop => false;
        /// <summary>True for the state's name or its path in the layer ("Base Layer.name").</summary>
        public bool IsName(string name) => name == stateName || (stateName != null && name.EndsWith("." + stateName) && name.Length > stateName.Length + 1);
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    /// <summary>Plays named states: a state lasts until the next Play, or, once it has run (a state is 1 s
    /// long unless the controller's data gives its length), until the controller sends it on; its normalizedTime grows by speed per second of scaled time. A controller that
    /// is set or rebound enters its default state.</summary>
    public class Animator : Behaviour
    {
        sealed class Layer
        {
            public string state = "";
            public float normalizedAtAnchor, anchor = Time.time;
        }
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        Owned<Layer[]> layers;
        Owned<Dictionary<int, object>> parameters;
        Owned<Dictionary<string, AnimationClip>> clips;
        float speedValue = 1;
        bool stopped;
        RuntimeAnimatorController controller;

        // A clone made by Instantiate starts afresh (no state, no parameters), as the engine's does.
        Layer[] Layers => layers.Get(this, () => new[] { new Layer() });
        Dictionary<int, object> Params => parameters.Get(this, () => new Dictionary<int, object>());
        Layer LayerAt(int index)
        {
            var ls = Layers;
            if (index < 0) index = 0;
            if (index >= ls.Length)
            {
                var n = ls.Concat(Enumerable.Range(0, index + 1 - ls.Length).Select(_ => new Layer())).ToArray();
                layers.Set(this, n);
                ls = n;
            }
            return ls[index];
        }
        /// <summary>A state that has run its length goes on to the state the controller names, if any.</summary>
        void Advance(Layer l)
        {
            string next;
            while (controller != null && (next = controller.NextState(l.state)) != null && next != l.state && Normalized(l) >= 1)
            {
                float rest = (Normalized(l) - 1) * Length(l.state);
                l.state = next;
                l.normalizedAtAnchor = rest / Length(next);
                l.anchor = Time.time;
            }
        }
        float Length(string state) => controller != null ? controller.Length(state) : 1f;
        float Normalized(Layer l) => l.normalizedAtAnchor + (stopped ? 0 : (Time.time - l.anchor) * speedValue / Length(l.state));
        void Reanchor() { foreach (var l in Layers) { l.normalizedAtAnchor = Normalized(l); l.anchor = Time.time; } }

        public static int StringToHash(string name)
        {
            var bytes = Encoding.UTF8.GetBytes(name);
            int h = (int)Png.Crc32(bytes, 0, bytes.Length);
            lock (hashNames) hashNames[h] = name;
            return h;
        }
        static string NameOf(int hash) { lock (hashNames) return hashNames.TryGetValue(hash, out var n) ? n : hash.ToString(); }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; Rebind(); }
        }
        public float speed { get => speedValue; set { Reanchor(); speedValue = value; } }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        /// <summary>Makes the state current from normalizedTime; without one, a state already current goes on and another starts at 0.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stopped) { stopped = false; foreach (var x in Layers) x.anchor = Time.time; }
            var l = LayerAt(layer);
            if (float.IsNegativeInfinity(normalizedTime) && l.state == stateName) return;
            l.state = stateName;
            l.normalizedAtAnchor = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            l.anchor = Time.time;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(NameOf(stateNameHash), layer, normalizedTime);
        /// <summary>Moves every layer on by deltaTime seconds (times speed).</summary>
        public void Update(float deltaTime) { foreach (var l in Layers) l.normalizedAtAnchor += deltaTime * speedValue / Length(l.state); }
        /// <summary>Back to the controller's default state (no state without one) at time 0, parameters cleared.</summary>
        public void Rebind()
        {
            layers.Set(this, new[] { new Layer { state = controller?.NextState("default") ?? "" } });
            parameters.Set(this, new Dictionary<int, object>());
        }
        /// <summary>Holds every layer at its time until the next Play (the older engine call).</summary>
        public void Stop() { Reanchor(); stopped = true; }
        public void StartRecording(int frameCount) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = LayerAt(layerIndex);
            Advance(l);
            int hash = StringToHash(l.state);
            return new AnimatorStateInfo
            {
                stateName = l.state, shortNameHash = hash, fullPathHash = StringToHash(GetLayerName(layerIndex) + "." + l.state),
                normalizedTime = Normalized(l), length = Length(l.state), speed = speedValue,
            };
        }
        /// <summary>One clip named after the current state (of 1 s).</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            string state = LayerAt(layerIndex).state;
            var map = clips.Get(this, () => new Dictionary<string, AnimationClip>());
            if (!map.TryGetValue(state, out var clip)) map[state] = clip = new AnimationClip { name = state };
            return new[] { new AnimatorClipInfo { clip = clip, weight = 1 } };
        }
        public string GetLayerName(int layerIndex) => layerIndex <= 0 ? "Base Layer" : "Layer " + layerIndex;

        T Get<T>(int id) => Params.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => Params[StringToHash(name)] = value;
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>A clip's playing state in an Animation: its time moves by speed per second of scaled time while enabled.
    /// Played once (or clamped), it stops at its end (or at 0 going backwards) and rewinds to 0; looping it goes on.</summary>
    public sealed class AnimationState
    {
        readonly Animation owner;
        float timeAtAnchor, anchor, speedValue = 1;
        bool enabledValue;
        WrapMode wrap;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner; this.clip = clip; this.name = name;
        }

        public AnimationClip clip { get; }
        public string name { get; set; }
        public int layer { get; set; }
        public float length => clip.length;
        WrapMode EffectiveWrap => wrap != WrapMode.Default ? wrap : owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip.wrapMode;
        bool Loops => EffectiveWrap == WrapMode.Loop || EffectiveWrap == WrapMode.PingPong;

        float Now() => timeAtAnchor + (enabledValue ? (Time.time - anchor) * speedValue : 0);
        void Reanchor() { timeAtAnchor = Now(); anchor = Time.time; }
        /// <summary>Stops and rewinds a state that has run out once time has moved on since the last change (as the engine
        /// checks at its next update); clamped forever it stays at its end, still playing.</summary>
        void Settle()
        {
            if (!enabledValue || Loops || Clamped) return;
            float t = Now();
            bool ended = Time.time > anchor && (speedValue > 0 ? t >= length : speedValue < 0 && t <= 0);
            if (!ended) return;
            enabledValue = false;
            timeAtAnchor = 0; anchor = Time.time;
        }
        bool Clamped => EffectiveWrap == WrapMode.ClampForever;

        public float time
        {
            get { Settle(); float t = Now(); return Clamped ? Mathf.Clamp(t, 0, length) : t; }
            set { Settle(); timeAtAnchor = value; anchor = Time.time; }
        }
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
        public float speed { get => speedValue; set { Settle(); Reanchor(); speedValue = value; } }
        public bool enabled
        {
            get { Settle(); return enabledValue; }
            set { Settle(); Reanchor(); enabledValue = value; }
        }
        internal void Rewind() { timeAtAnchor = 0; anchor = Time.time; }
    }

    /// <summary>The legacy animation component: named states, each playing a clip. A name it does not know
    /// gets a blank clip of 1 s, so missing content still plays.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        Owned<List<AnimationState>> states;
        AnimationClip clipValue;

        // A clone made by Instantiate has the same clips, none playing.
        List<AnimationState> States => states.Get(this, () => new List<AnimationState>(), l => l.Select(s => new AnimationState(this, s.clip, s.name)).ToList());

        /// <summary>The default clip; a blank placeholder object's Animation has a blank one named after the object.</summary>
        public AnimationClip clip
        {
            get
            {
                if (clipValue == null && gameObject != null && gameObject.IsPlaceholder) clipValue = new AnimationClip { name = gameObject.name };
                return clipValue;
            }
            set => clipValue = value;
        }
        public WrapMode wrapMode { get; set; }

        /// <summary>The state of that name (made with a blank 1 s clip if there is none).</summary>
        public AnimationState this[string name] => State(name);
        AnimationState Find(string name) => States.FirstOrDefault(s => s.name == name);
        AnimationState State(string name)
        {
            var s = Find(name);
            if (s != null) return s;
            var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
            s = new AnimationState(this, c, name);
            States.Add(s);
            return s;
        }

        public bool isPlaying => States.Any(s => s.enabled);
        public bool IsPlaying(string name) => Find(name)?.enabled ?? false;

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => clip != null && Play(clip.name, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        /// <summary>Stops the other states and plays this one from its current time (a stopped state is at 0).</summary>
        public bool Play(string animation, PlayMode mode)
        {
            var s = State(animation);
            foreach (var o in States) if (o != s && o.enabled) { o.enabled = false; o.Rewind(); }
            s.enabled = true;
            return true;
        }
        public void Blend(string animation, float targetWeight = 1, float fadeLength = 0.3f) => State(animation).enabled = true;

        /// <summary>Stops and rewinds every state.</summary>
        public void Stop() { foreach (var s in States) { s.enabled = false; s.Rewind(); } }
        public void Sample() { }

        public AnimationClip GetClip(string name) => Find(name)?.clip;
        public int GetClipCount() => States.Count;
        public IEnumerator GetEnumerator() => States.ToList().GetEnumerator();
    }
}
