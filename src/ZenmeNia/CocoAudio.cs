using System.Runtime.CompilerServices;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The game's sound calls. Effects go to the SoundManager's Main layer and background music to
    /// its Music layer, so a muted or paused layer is honoured; each sound that plays prints
    /// `[sound] name`. An id is turned into a clip name by the bound CocoAudioBaseData.
    /// Sounds "on a target" also play on an AudioSource of that object (clip "Sounds/name"), so
    /// they can be paused and stopped there.
    /// </summary>
    public static class CocoAudio
    {
        private const string ClipFolder = "Sounds/";

        private static readonly ConditionalWeakTable<GameObject, AudioSource> s_TargetSources =
            new ConditionalWeakTable<GameObject, AudioSource>();

        /// <summary>The clip name of the background music playing now, or null.</summary>
        public static string CurrentBgMusic { get; private set; }

        private static SoundManager Sound => CocoPlay.CocoRoot.GetInstance<SoundManager>();

        private static CocoAudioBaseData AudioData => CocoPlay.CocoRoot.GetInstance<CocoAudioBaseData>();

        /// <summary>The clip name of an id (a random one if it has several); null for None or an unknown id.</summary>
        public static string GetAudioName(CocoAudioID audioID)
        {
            if (audioID == CocoAudioID.None)
            {
                return null;
            }
            return AudioData.GetAudioName(audioID);
        }

        #region effects

        public static void PlaySound(string audioName, bool loop = false)
        {
            if (string.IsNullOrEmpty(audioName))
            {
                return;
            }
            Sound.PlaySound(audioName, SoundLayer.Main, loop);
        }

        public static void PlaySound(CocoAudioID audioID, bool loop = false)
        {
            PlaySound(GetAudioName(audioID), loop);
        }

        #endregion

        #region background music

        /// <summary>Plays looping music on the Music layer; the same music already playing goes on. None stops it.</summary>
        public static void PlayBgMusic(CocoAudioID audioID)
        {
            PlayBgMusic(GetAudioName(audioID));
        }

        public static void PlayBgMusic(string audioName)
        {
            if (string.IsNullOrEmpty(audioName))
            {
                StopBgMusic();
                return;
            }
            if (audioName == CurrentBgMusic)
            {
                return;
            }
            CurrentBgMusic = audioName;
            Sound.PlaySound(audioName, SoundLayer.Music, true);
        }

        public static void StopBgMusic()
        {
            CurrentBgMusic = null;
        }

        #endregion

        #region sound on a target

        /// <summary>Plays the clip on the target's audio source (replacing what it played).</summary>
        public static AudioSource PlayOnTarget(GameObject target, string audioName, bool loop = false)
        {
            if (target == null || string.IsNullOrEmpty(audioName))
            {
                return null;
            }
            AudioSource source = GetTargetSource(target, true);
            source.Stop();
            source.clip = Resources.Load<AudioClip>(ClipFolder + audioName);
            source.loop = loop;
            SoundManager sound = Sound;
            source.mute = sound.IsLayerMuted(SoundLayer.Main);
            source.Play();
            sound.PlaySound(audioName, SoundLayer.Main, loop);
            return source;
        }

        public static AudioSource PlayOnTarget(GameObject target, CocoAudioID audioID, bool loop = false)
        {
            return PlayOnTarget(target, GetAudioName(audioID), loop);
        }

        public static void StopOnTarget(GameObject target)
        {
            AudioSource source = GetTargetSource(target, false);
            if (source != null)
            {
                source.Stop();
            }
        }

        /// <summary>Pauses (true) or resumes (false) the target's sound.</summary>
        public static void PauseOnTarget(GameObject target, bool pause)
        {
            AudioSource source = GetTargetSource(target, false);
            if (source == null)
            {
                return;
            }
            if (pause)
            {
                source.Pause();
            }
            else
            {
                source.UnPause();
            }
        }

        /// <summary>The audio source this class plays on for the target (added on first use).</summary>
        private static AudioSource GetTargetSource(GameObject target, bool create)
        {
            if (target == null)
            {
                return null;
            }
            if (s_TargetSources.TryGetValue(target, out AudioSource source) && source != null)
            {
                return source;
            }
            if (!create)
            {
                return null;
            }
            source = target.AddComponent<AudioSource>();
            source.playOnAwake = false;
            s_TargetSources.AddOrUpdate(target, source);
            return source;
        }

        #endregion
    }
}
