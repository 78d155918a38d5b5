// Stand-in for the engine's audio: AudioSource plays nothing but is "playing" for its clip's length in scaled time
// (times pitch) unless it loops; AudioListener; and UnityEngine.Audio's mixer, groups and snapshots, which keep values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    public class AudioSource : Behaviour
    {
        /// <summary>Play state (not copied by Instantiate): the clip time at the anchor and the one-shots still sounding.</summary>
        sealed class Run { public bool playing, paused, seeked; public float timeAtAnchor, anchor; public List<float> oneShotsEnd = new List<float>(); }
        Owned<Run> run;
        AudioClip clipValue;
        bool loopValue;
        float pitchValue = 1;

        Run State => run.Get(this, () => new Run());
        float ClipLength => clipValue != null ? clipValue.length : 0;
        float Now(Run r) => r.timeAtAnchor + (r.playing && !r.paused ? (Time.time - r.anchor) * pitchValue : 0);
        void Reanchor(Run r) { r.timeAtAnchor = CurrentTime(r); r.anchor = Time.time; }
        float CurrentTime(Run r)
        {
            float t = Now(r);
            return loopValue && ClipLength > 0 ? t % ClipLength : t;
        }
        bool MainPlaying(Run r)
        {
            if (!r.playing || clipValue == null) return false;
            if (!loopValue && Now(r) >= ClipLength) { r.playing = r.seeked = false; r.timeAtAnchor = 0; r.anchor = Time.time; }
            return r.playing;
        }

        public AudioClip clip { get => clipValue; set { var r = State; if (value != clipValue) { r.playing = false; r.timeAtAnchor = 0; } clipValue = value; } }
        /// <summary>True while the clip plays (not paused, not at its end) or a one-shot still sounds.</summary>
        public bool isPlaying
        {
            get
            {
                var r = State;
                if (r.paused) return false;
                r.oneShotsEnd.RemoveAll(end => end <= Time.time);
                return MainPlaying(r) || r.oneShotsEnd.Count > 0;
            }
        }
        public float time
        {
            get { var r = State; MainPlaying(r); return CurrentTime(r); }
            set { var r = State; r.timeAtAnchor = Math.Max(0, value); r.anchor = Time.time; r.seeked = true; }
        }
        public int timeSamples { get => (int)(time * (clipValue?.frequency ?? 44100)); set => time = (float)value / (clipValue?.frequency ?? 44100); }
        public bool loop { get => loopValue; set { var r = State; MainPlaying(r); Reanchor(r); loopValue = value; } }
        public float pitch { get => pitchValue; set { var r = State; MainPlaying(r); Reanchor(r); pitchValue = value; } }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        /// <summary>Plays the clip from the start, or from the time set since it last played or stopped.</summary>
        public void Play()
        {
            var r = State;
            float from = r.seeked ? CurrentTime(r) : 0;
            r.playing = true; r.paused = r.seeked = false;
            r.timeAtAnchor = from; r.anchor = Time.time;
        }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay)
        {
            Play();
            var r = State;
            r.anchor = Time.time + delay / Math.Max(pitchValue, 1e-6f);
        }
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) State.oneShotsEnd.Add(Time.time + clip.length / Math.Max(pitchValue, 1e-6f));
        }
        public void Stop()
        {
            var r = State;
            r.playing = r.paused = r.seeked = false; r.timeAtAnchor = 0; r.anchor = Time.time;
            r.oneShotsEnd.Clear();
        }
        public void Pause()
        {
            var r = State;
            if (!MainPlaying(r) || r.paused) return;
            Reanchor(r);
            r.paused = true;
        }
        public void UnPause()
        {
            var r = State;
            if (!r.paused) return;
            r.paused = false; r.anchor = Time.time;
        }

        /// <summary>Plays a clip at a point: a temporary object that is destroyed after the clip's length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var src = go.AddComponent<AudioSource>();
            src.clip = clip; src.volume = volume;
            src.Play();
            Object.Destroy(go, clip.length);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
        public static void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);
    }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
}

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    /// <summary>A mixer: keeps the exposed parameters set on it; groups and snapshots are made on first look-up.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();

        internal AudioMixer() { }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        /// <summary>False (and 0) for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
        public bool ClearFloat(string name) => parameters.Remove(name);

        /// <summary>The groups whose path contains subPath ("Master" for an empty one); a path no group has gets a blank group.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string path = string.IsNullOrEmpty(subPath) ? "Master" : subPath;
            var found = groups.Where(g => g.name.Contains(path)).ToArray();
            if (found.Length > 0) return found;
            var group = new AudioMixerGroup(this, path.Split('/').Last());
            groups.Add(group);
            return new[] { group };
        }
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.TryGetValue(name, out var s)) snapshots[name] = s = new AudioMixerSnapshot(this, name);
            return s;
        }
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixerGroup() : this(null, "Master") { }
        internal AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer ?? new AudioMixer { name = name };
            this.name = name;
        }
        /// <summary>The mixer this group belongs to (a blank group has a blank mixer of its own).</summary>
        public AudioMixer audioMixer { get; }
    }

    public class AudioMixerSnapshot : Object
    {
        AudioMixerSnapshot() : this(new AudioMixer(), "Snapshot") { }
        internal AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; }
        public void TransitionTo(float timeToReach) { }
    }
}
