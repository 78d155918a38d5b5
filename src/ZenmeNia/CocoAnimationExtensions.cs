using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Legacy Animation helpers: a clip played forwards or backwards, and a clip held at a time.</summary>
    public static class CocoAnimationExtensions
    {
        /// <summary>Plays the clip from its start forwards, or from its end backwards (e.g. a panel's open clip closes it).</summary>
        public static void Play(this Animation animation, string clipName, bool forward)
        {
            AnimationState state = animation[clipName];
            state.speed = forward ? 1f : -1f;
            state.time = forward ? 0f : state.length;
            animation.Play(clipName);
        }

        /// <summary>Stops the clip (the animation's own clip unless named) and holds it at time.</summary>
        public static void Sample(this Animation animation, float time, string clipName = null)
        {
            animation.Stop();
            animation[clipName ?? animation.clip.name].time = time;
            animation.Sample();
        }
    }
}
