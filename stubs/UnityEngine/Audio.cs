// Stand-in for the engine's audio: AudioSource plays nothing but is "playing" for its clip's length in scaled time
// (times pitch) unless it loops; and UnityEngine.Audio's mixer and groups, which keep values.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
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
        public bool loop { get => loopValue; set { var r = State; MainPlaying(r); Reanchor(r); loopValue = value; } }
        public float pitch { get => pitchValue; set { var r = State; MainPlaying(r); Reanchor(r); pitchValue = value; } }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Plays the clip from the start, or from the time set since it last played or stopped.</summary>
        public void Play()
        {
            var r = State;
            float from = r.seeked ? CurrentTime(r) : 0;
            r.playing = true; r.paused = r.seeked = false;
            r.timeAtAnchor = from; r.anchor = Time.time;
        }
        public void Play(ulong delay) => Play();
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
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer: keeps the exposed parameters set on it; groups and snapshots are made on first look-up.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal AudioMixer() { }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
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
}
