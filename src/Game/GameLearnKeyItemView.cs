/*
 * One piano key. On register it adds an AudioSource for each of its key's sound entries, stores
 * them by file name plus a default alias, and subscribes to video-operation and location
 * show/close signals. A press plays the sound of the oldest active note on this key (or the
 * default), dispatches the click, ends the guide if it is showing, swaps the sprite, broadcasts a
 * focus highlight, and records the press and its release while a recording is active. During
 * playback, operations for this key drive the same sprite and sound path without recording.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

using ZenmeNia;
using System.Collections.Generic;

namespace Game
{
    public class GameLearnKeyItemView : GameView
    {

        #region mono
        public NoteKey key;

        public Sprite m_PressSprite;

        Image m_MainImage;

        Sprite m_OriginalSprite;

        /// <summary>
        /// When false, replayed KeyClick operations are ignored for this key; KeyAuto operations
        /// always apply.
        /// </summary>
        public bool isUseVideoKeyClick;

        /// <summary>
        /// Alias used as a key in audioDict, so no sound file may share this name.
        /// </summary>
        readonly string DEFAULT_SOUND_KEY = "default_sound";

        Dictionary<string, AudioSource> audioDict;

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameLearnKeyClickSignal keyClickSignal { get; set; }

        [Inject]
        public GameLearnBgFoucsSignal bgFoucsSignal { get; set; }

        [Inject]
        public GameLearnData learnData { get; set; }

        [Inject]
        public GameLearnVideoOperateSignal operateSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameLearnGuideSignal guideSignal { get; set; }

        [Inject]
        public LocationClosedSignal locationClosedSignal { get; set; }

        [Inject]
        public LocationShownSignal locationShownSignal { get; set; }

        [Inject]
        public GameGlobalData globalData { get; set; }

        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();

            m_MainImage = this.GetComponent<Image>();
            m_OriginalSprite = m_MainImage.sprite;

            operateSignal.AddListener(OnVideoOperateHandler);
            locationShownSignal.AddListener(LocationShownEvent);
            locationClosedSignal.AddListener(LocationClosedEvent);

            //init sound
            audioDict = new Dictionary<string, AudioSource>();
            // Throws if the key has no sound list, for example NoteKey.None.
            List<KeySound> soundList = learnData.getKeySoundByKey(key);
            foreach (KeySound sound in soundList)
            {
                AudioSource ads = this.gameObject.AddComponent<AudioSource>();
                ads.clip = Resources.Load<AudioClip>("Sounds/" + sound.soundFile);
                // Add throws on a repeated name. The default sound is stored under both its file
                // name and the alias, which point to the same AudioSource.
                audioDict.Add(sound.soundFile, ads);
                if (sound.isDefault)
                {
                    audioDict.Add(DEFAULT_SOUND_KEY, ads);
                }

                // New sources start muted if the main sound layer is muted.
                if (soundManager.IsLayerMuted(SoundLayer.Main))
                {
                    ads.mute = true;
                }
            }
        }

        protected override void OnUnRegister()
        {
            operateSignal.RemoveListener(OnVideoOperateHandler);
            locationShownSignal.RemoveListener(LocationShownEvent);
            locationClosedSignal.RemoveListener(LocationClosedEvent);
            // Only the lookup is dropped; the AudioSource components stay on the GameObject.
            audioDict.Clear();
            audioDict = null;
            base.OnUnRegister();
        }

        private void LocationShownEvent(TabTale.Publishing.LocationResult pLocationResult)
        {
            audioDict.Values.ForEach(a => a.mute = true);
            // Also mutes the first AudioSource found on this object.
            this.gameObject.GetComponent<AudioSource>().mute = true;
        }
        private void LocationClosedEvent(TabTale.Publishing.LocationResult pLocationResult)
        {
            // Unmutes only when effect audio is not muted in the global data; otherwise the
            // sources stay muted.
            if (globalData.effectAudioMuted == false)
            {
                audioDict.Values.ForEach(a => a.mute = false);
            }
        }

        /// <summary>
        /// A release only updates the sprite, the highlight and the recording; the sound, the click
        /// signal and guide handling happen only on press.
        /// </summary>
        public void OnPressHandler(bool isPress)
        {
            if (isPress)
            {
                PlaySound();
                keyClickSignal.Dispatch(key);

                if (learnData.isGuideing)
                {
                    learnData.isGuideing = false;
                    // The first press during the guide saves its completion flag and hides the
                    // guide.
                    this.recordStateModel.SetData(learnData.KEY_LEARN_GUIDE, true);
                    guideSignal.Dispatch(false);
                }
            }
            OnChangeDownUpUI(isPress);
            addVideoData(isPress);
        }

        private void OnChangeDownUpUI(bool isDown)
        {
            if (isDown)
            {
                m_MainImage.sprite = m_PressSprite;
                bgFoucsSignal.Dispatch(key, true);
            }
            else
            {
                m_MainImage.sprite = m_OriginalSprite;
                bgFoucsSignal.Dispatch(key, false);
            }
        }

        private void PlaySound()
        {
            //play clip
            GameObject tmpEnterObj = learnData.GetCurNotebyKey(key);

            if (tmpEnterObj != null)
            {
                GameLearnNoteItemView tmpdata = tmpEnterObj.GetComponent<GameLearnNoteItemView>();
                // Looks up the note's name, for example "076_long". A missing name logs an error
                // and plays nothing.
                if (audioDict.ContainsKey(tmpdata.data.soundFile))
                {
                    audioDict[tmpdata.data.soundFile].Play();
                }
                else
                {
                    Debug.LogError("Error !" + key + "  :  " + tmpdata.data.soundFile);
                }
            }
            else
            {
                // With no note waiting on this key, the default sound plays.
                audioDict[DEFAULT_SOUND_KEY].Play();
            }
        }

        #region video

        private void addVideoData(bool isDown)
        {
            // Recording happens only while a song is set and recorded (a replay records nothing).
            if (learnData.curSong == null || learnData.videoData == null) return;
            LearnVideoOperateData tmpData = new LearnVideoOperateData();
            tmpData.isDown = isDown;
            tmpData.type = LearnVideoOperateType.KeyClick;
            tmpData.key = key;
            // Stored relative to the recording start: a press at Time.time 12.3 with beginTime 10
            // is saved as 2.3.
            tmpData.time = Time.time - learnData.beginTime;

            learnData.videoData.operateRecordList.Add(tmpData);
        }

        private void OnVideoOperateHandler(LearnVideoOperateData data)
        {
            if (data.key == key)
            {
                if ((data.type == LearnVideoOperateType.KeyClick && isUseVideoKeyClick) || (data.type == LearnVideoOperateType.KeyAuto))
                {
                    // Playback goes through the sprite and highlight update but not addVideoData,
                    // so replaying never adds records.
                    OnChangeDownUpUI(data.isDown);
                    //press key
                    if (data.isDown)
                    {
                        PlaySound();
                        // Only KeyAuto presses dispatch the click signal; a replayed KeyClick only
                        // shows the press and plays the sound.
                        if (data.type == LearnVideoOperateType.KeyAuto)
                        {
                            keyClickSignal.Dispatch(key);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
