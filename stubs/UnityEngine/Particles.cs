// Stand-in for the engine's particle system: it emits nothing; it plays for its duration (1 s unless set) in
// scaled time and then stops, unless it loops. Like the engine's, it plays on awake unless told not to.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public sealed class ParticleSystem : Component
    {
        /// <summary>Play state: made per system (not copied by Instantiate), started at the system's creation if it plays on awake.</summary>
        sealed class Run { public bool playing, paused; public float start, pausedAt; }
        static readonly ConditionalWeakTable<ParticleSystem, StrongBox<float>> created = new ConditionalWeakTable<ParticleSystem, StrongBox<float>>();

        Owned<Run> run;
        float durationValue = 1, simulationSpeedValue = 1, startDelayValue;
        bool loopValue, playOnAwakeValue = true;

        public ParticleSystem() { created.AddOrUpdate(this, new StrongBox<float>(Time.time)); }

        Run State => run.Get(this, () =>
        {
            var r = new Run();
            if (playOnAwakeValue && gameObject != null && !gameObject.IsAsset && gameObject.activeInHierarchy)
            {
                r.playing = true;
                r.start = created.TryGetValue(this, out var t) ? t.Value : Time.time;
            }
            return r;
        });
        float Elapsed(Run r) => ((r.paused ? r.pausedAt : Time.time) - r.start) * simulationSpeedValue;
        bool Running(Run r) => r.playing && (loopValue || Elapsed(r) < durationValue + startDelayValue);
        ParticleSystem[] Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public bool isPlaying { get { var r = State; return !r.paused && Running(r); } }
        public bool isStopped { get { var r = State; return !r.paused && !Running(r); } }
        public float time
        {
            get
            {
                var r = State;
                if (!r.playing && !r.paused) return 0;
                float t = Math.Max(0, Elapsed(r) - startDelayValue);
                return loopValue ? t % durationValue : Math.Min(t, durationValue);
            }
            set { var r = State; r.start = (r.paused ? r.pausedAt : Time.time) - value / simulationSpeedValue; }
        }

        public void Play() => Play(true);
        /// <summary>Starts from the beginning if stopped, resumes if paused, goes on if playing.</summary>
        public void Play(bool withChildren)
        {
            foreach (var p in Tree(withChildren))
            {
                var r = p.State;
                if (r.paused) { r.start += Time.time - r.pausedAt; r.paused = false; r.playing = true; }
                else if (!p.Running(r)) { r.playing = true; r.start = Time.time; }
            }
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Tree(withChildren)) { var r = p.State; r.playing = r.paused = false; }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var p in Tree(withChildren))
            {
                var r = p.State;
                if (p.Running(r) && !r.paused) { r.paused = true; r.pausedAt = Time.time; }
            }
        }

        // The older flat settings, kept beside the modules.
        public float duration => durationValue;
        public bool loop { get => loopValue; set => loopValue = value; }
        public bool playOnAwake { get => playOnAwakeValue; set => playOnAwakeValue = value; }

        public MainModule main => new MainModule(this);

        /// <summary>The main settings: setters write through to the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.durationValue; set => ps.durationValue = value; }
            public bool loop { get => ps.loopValue; set => ps.loopValue = value; }
            public bool playOnAwake { get => ps.playOnAwakeValue; set => ps.playOnAwakeValue = value; }
        }
    }
}
