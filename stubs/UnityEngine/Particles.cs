// Stand-in for the engine's particle system: it emits nothing; it plays for its duration (1 s unless set) in
// scaled time and then stops, unless it loops. Like the engine's, it plays on awake unless told not to.
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    public struct MinMaxCurve
    {
        public ParticleSystemCurveMode mode;
        public float constant, constantMin, constantMax, curveMultiplier;
        public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constantMin = constantMax = constant; curveMultiplier = 1; }
        public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = constantMax = max; constantMin = min; curveMultiplier = 1; }
        public float Evaluate(float time) => constant;
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    public struct MinMaxGradient
    {
        public ParticleSystemGradientMode mode;
        public Color color, colorMin, colorMax;
        public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; this.color = colorMin = colorMax = color; }
        public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; color = colorMax = max; }
        public Color Evaluate(float time) => color;
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>Play state: made per system (not copied by Instantiate), started at the system's creation if it plays on awake.</summary>
        sealed class Run { public bool playing, paused; public float start, pausedAt; }
        static readonly ConditionalWeakTable<ParticleSystem, StrongBox<float>> created = new ConditionalWeakTable<ParticleSystem, StrongBox<float>>();

        Owned<Run> run;
        float durationValue = 1, simulationSpeedValue = 1, startLifetimeValue = 1, startDelayValue;
        bool loopValue, playOnAwakeValue = true, emissionEnabled = true;
        MinMaxCurve startSizeValue = 1, startSpeedValue = 5, startRotationValue = 0, rateValue = 10, gravityValue = 0;
        MinMaxGradient startColorValue = Color.white;
        int maxParticlesValue = 1000;
        ParticleSystemSimulationSpace space;
        ParticleSystemScalingMode scaling = ParticleSystemScalingMode.Local;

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
        public bool isPaused => State.paused;
        public bool isStopped { get { var r = State; return !r.paused && !Running(r); } }
        public bool isEmitting => isPlaying && emissionEnabled;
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
        public int particleCount => isPlaying && emissionEnabled ? 1 : 0;
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => Tree(withChildren).Any(p => p.isPlaying || p.isPaused);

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
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        /// <summary>Moves the system to t seconds (from its start if restart) and leaves it paused, as the engine does.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var p in Tree(withChildren))
            {
                var r = p.State;
                float from = restart || (!r.playing && !r.paused) ? 0 : p.Elapsed(r);
                r.playing = true; r.paused = true; r.pausedAt = Time.time;
                r.start = Time.time - (from + t * p.simulationSpeedValue) / p.simulationSpeedValue;
            }
        }

        // The older flat settings, kept beside the modules.
        public float duration => durationValue;
        public bool loop { get => loopValue; set => loopValue = value; }
        public bool playOnAwake { get => playOnAwakeValue; set => playOnAwakeValue = value; }
        public float playbackSpeed { get => simulationSpeedValue; set => SetSpeed(value); }
        public Color startColor { get => startColorValue.color; set => startColorValue = value; }
        public float startSize { get => startSizeValue.constant; set => startSizeValue = value; }
        public float startSpeed { get => startSpeedValue.constant; set => startSpeedValue = value; }
        public float startLifetime { get => startLifetimeValue; set => startLifetimeValue = value; }
        public float startDelay { get => startDelayValue; set => startDelayValue = value; }
        public float startRotation { get => startRotationValue.constant; set => startRotationValue = value; }
        public float gravityModifier { get => gravityValue.constant; set => gravityValue = value; }
        public int maxParticles { get => maxParticlesValue; set => maxParticlesValue = value; }
        public bool enableEmission { get => emissionEnabled; set => emissionEnabled = value; }
        public float emissionRate { get => rateValue.constant; set => rateValue = value; }
        public ParticleSystemSimulationSpace simulationSpace { get => space; set => space = value; }
        public ParticleSystemScalingMode scalingMode { get => scaling; set => scaling = value; }

        void SetSpeed(float s)
        {
            var r = State;
            float e = Elapsed(r);
            simulationSpeedValue = s;
            if (s != 0) r.start = (r.paused ? r.pausedAt : Time.time) - e / s;
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule();

        /// <summary>The main settings: setters write through to the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.durationValue; set => ps.durationValue = value; }
            public bool loop { get => ps.loopValue; set => ps.loopValue = value; }
            public bool prewarm { get; set; }
            public bool playOnAwake { get => ps.playOnAwakeValue; set => ps.playOnAwakeValue = value; }
            public MinMaxCurve startDelay { get => ps.startDelayValue; set => ps.startDelayValue = value.constant; }
            public MinMaxCurve startLifetime { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value.constant; }
            public float startLifetimeMultiplier { get => ps.startLifetimeValue; set => ps.startLifetimeValue = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeedValue; set => ps.startSpeedValue = value; }
            public float startSpeedMultiplier { get => ps.startSpeedValue.constant; set => ps.startSpeedValue = value; }
            public MinMaxCurve startSize { get => ps.startSizeValue; set => ps.startSizeValue = value; }
            public float startSizeMultiplier { get => ps.startSizeValue.constant; set => ps.startSizeValue = value; }
            public MinMaxCurve startRotation { get => ps.startRotationValue; set => ps.startRotationValue = value; }
            public MinMaxGradient startColor { get => ps.startColorValue; set => ps.startColorValue = value; }
            public MinMaxCurve gravityModifier { get => ps.gravityValue; set => ps.gravityValue = value; }
            public float simulationSpeed { get => ps.simulationSpeedValue; set => ps.SetSpeed(value); }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.space; set => ps.space = value; }
            public ParticleSystemScalingMode scalingMode { get => ps.scaling; set => ps.scaling = value; }
            public int maxParticles { get => ps.maxParticlesValue; set => ps.maxParticlesValue = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateValue; set => ps.rateValue = value; }
            public float rateOverTimeMultiplier { get => ps.rateValue.constant; set => ps.rateValue = value; }
            public MinMaxCurve rate { get => ps.rateValue; set => ps.rateValue = value; }
            public int burstCount => 0;
        }

        public struct ShapeModule
        {
            public bool enabled { get; set; }
            public float radius { get; set; }
            public float angle { get; set; }
        }
    }
}
