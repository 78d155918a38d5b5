// Stand-in for the publisher SDK's sound manager (TabTale.SoundManager): layers that mute or pause; a played sound prints one line.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public enum SoundLayer
    {
        Main,
        Music,
    }

    /// <summary>
    /// Plays nothing: a sound on a layer that is neither muted nor paused prints
    /// <c>[sound] name</c>. The framework binds one shared instance.
    /// </summary>
    public class SoundManager
    {
        private readonly HashSet<SoundLayer> muted = new HashSet<SoundLayer>();
        private readonly HashSet<SoundLayer> paused = new HashSet<SoundLayer>();

        public void MuteSoundLayer(SoundLayer layer)
        {
            muted.Add(layer);
        }

        public void UnMuteSoundLayer(SoundLayer layer)
        {
            muted.Remove(layer);
        }

        public bool IsLayerMuted(SoundLayer layer)
        {
            return muted.Contains(layer);
        }

        public void PauseSoundLayer(SoundLayer layer)
        {
            paused.Add(layer);
        }

        public void UnPauseSoundLayer(SoundLayer layer)
        {
            paused.Remove(layer);
        }

        public bool IsLayerPaused(SoundLayer layer)
        {
            return paused.Contains(layer);
        }

        /// <summary>Plays one of the named clips (the stand-in always takes the first).</summary>
        public void PlaySound(List<string> clipNames, SoundLayer layer, bool loop = false)
        {
            if (clipNames == null || clipNames.Count == 0)
            {
                return;
            }
            PlaySound(clipNames[0], layer, loop);
        }

        public void PlaySound(string clipName, SoundLayer layer = SoundLayer.Main, bool loop = false)
        {
            if (string.IsNullOrEmpty(clipName) || IsLayerMuted(layer) || IsLayerPaused(layer))
            {
                return;
            }
            Engine.Print("[sound] " + clipName);
        }
    }
}
