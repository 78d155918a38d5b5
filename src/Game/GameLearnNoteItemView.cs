/*
 * Drives one falling note in the piano lesson. SetData places it at its key's x on the top row and
 * tweens it down past the bottom over the song's noteLiveTime. A key click, or a replayed video
 * operation, grades the note by its distance from the beat line, dispatches keyEffectSignal and
 * records the press. FixedUpdate moves the key tip to the next note once this note reaches the
 * line, and can pause it there for the first-time guide. It counts the note as a Miss and destroys
 * it at the bottom. Notes coordinate through GameLearnData's per-key current-note lookup and its
 * shared noteTiplist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

namespace Game
{
    public class GameLearnNoteItemView : GameView
    {
        private const int top_Y = 290;
        private const int btm_Y = -260;
        private const int line_Y = -150;
        private const int limit_dis = 30;
        /// <summary>
        /// Grading bands are inclusive distances from line_Y: up to 30 is Perfect, up to 60 Cool,
        /// up to 115 Good, beyond that Miss.
        /// </summary>
        private const int DIS_PERFECT = 30;
        private const int DIS_COOL = 60;
        private const int DIS_GOOD = 115;     
        public MusicNote data;
        public Sprite whiteKey;
        public Sprite blackKey;
        private Image m_Content;
        /// <summary>
        /// Set only on the note that paused itself for the guide; Update pins that note to the beat
        /// line while the guide runs.
        /// </summary>
        private bool isGuide;
        /// <summary>
        /// Each of these one-shot flags makes its step run once per note, even though FixedUpdate
        /// keeps seeing the same position.
        /// </summary>
        private bool isHadChangeTip;
        private bool isHasReadyDestory;
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public GameLearnKeyClickSignal keyClickSignal { get; set; }
        [Inject]
        public GameLearnNoteTipSignal noteTipSignal { get; set; }
        [Inject]
        public GameLearnKeyEffectSignal keyEffectSignal { get; set; }
        [Inject]
        public GameLearnVideoOperateSignal operateSignal { get; set; }
        [Inject]
        public GameLearnGuideSignal guideSignal { get; set; }
        [Inject]
        public GameLearnData learnData { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        protected override void AddListeners()
        {
            base.AddListeners();
            keyClickSignal.AddListener(onKeyClickHandler);
            operateSignal.AddListener(OnVideoOperateHandler);
            guideSignal.AddListener(OnGuideHandelr);
        }
        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            keyClickSignal.RemoveListener(onKeyClickHandler);
            operateSignal.RemoveListener(OnVideoOperateHandler);
            guideSignal.RemoveListener(OnGuideHandelr);
        }
        /// <summary>
        /// The guide signal reaches every note, but only this object's own tweens are resumed, so a
        /// note pinned by the guide starts falling again from line_Y.
        /// </summary>
        void OnGuideHandelr(bool isShow)
        {
            if(!isShow)
            {
                isGuide = false;
                LeanTween.resume(this.gameObject);
            }
        }
        /// <summary>
        /// Must run before any handler matters, since the handlers ignore the note while data is
        /// null. The tween ends 2 below btm_Y so the bottom check in FixedUpdate is surely crossed.
        /// </summary>
        public void SetData(MusicNote data)
        {
            this.data = data;
            m_Content = this.GetComponent<Image>();
            m_Content.sprite = data.isBlackKey ? blackKey : whiteKey;
            Song song = GameLearnData.Instance.curSong;
            int posX = GameLearnData.Instance.GetPosXbyKey(data.key);
            this.transform.localPosition = new Vector3(posX, top_Y, 0);
            LeanTween.moveLocalY(gameObject, btm_Y - 2, song.noteLiveTime);
        }
            
        void onKeyClickHandler(NoteKey key)
        {
            // Only the note GameLearnData reports as current for this key reacts, so one press
            // grades one note even when several of that key are falling.
            if (data == null || key != data.key) return;
            GameObject nearNote = GameLearnData.Instance.GetCurNotebyKey(key);
            if (nearNote != this.gameObject)
                return;
            float height = this.transform.localPosition.y;
            // Example: y = -100 gives dis = 50, above 30 but within 60, so Cool.
            float dis = Mathf.Abs(height - line_Y);                             //本音符离节拍线的距离
            KeyEffect effect = KeyEffect.None;
            if (dis <= DIS_PERFECT)
                effect = KeyEffect.Perfect;
            else if (dis <= DIS_COOL)
                effect = KeyEffect.Cool;
            else if (dis <= DIS_GOOD)
                effect = KeyEffect.Good;
            else
                effect = KeyEffect.Miss; 
            // A Miss here leaves the note falling; it can still be hit or later reach the bottom.
            if (effect != KeyEffect.Miss)
                StartCoroutine(DestoryThis(true));
            keyEffectSignal.Dispatch(key, effect, height);
            // Stored with time relative to learnData.beginTime so OnVideoOperateHandler can replay
            // it.
            addVideoData(effect,height);
           
        }
        /// <summary>
        /// Advances the tip if that has not happened yet, stops the tween and unregisters the note
        /// so the next one of this key becomes current. For a hit it hides the image, plays the
        /// child particles and waits 0.7 s so they can finish before the object goes.
        /// </summary>
        private IEnumerator DestoryThis(bool isPlaySound)
        {
            yield return new WaitForEndOfFrame();
            if (!isHadChangeTip)
                ChangeNoteTip();
            LeanTween.cancel(this.gameObject);
            GameLearnData.Instance.RemoveNotebyKey(data.key, this.gameObject);
            if(isPlaySound)
            {
                m_Content.enabled = false;//hide
                ParticleSystem[] pss = this.GetComponentsInChildren<ParticleSystem>();
                foreach (var ps in pss)
                {
                    ps.Play();
                }
                yield return new WaitForSeconds(0.7f);
            }
            Destroy(this.gameObject);
        }
        void FixedUpdate()
        {
            // Reaching within 7 units above the beat line counts as arriving.
            if(!isHadChangeTip)
            if(this.transform.localPosition.y <= line_Y + 7)
            {
                ChangeNoteTip();

                // The guide starts only if it is not recorded as seen, none is running and
                // autoplay is off. Setting isGuideing keeps later notes from starting a second
                // one.
                if (!recordStateModel.GetBool(learnData.KEY_LEARN_GUIDE)
                    && !learnData.isGuideing && !learnData.isAutoPlay)
                {
                    isGuide = true;
                    // The note's screen position is saved for the guide UI.
                    learnData.guidePos = ZenmeNia.CocoMainController.UICamera.WorldToScreenPoint(transform.position);
                    LeanTween.pause(this.gameObject);
                    learnData.isGuideing = true;
                    guideSignal.Dispatch(true);
                }
            }

            // A note that falls to btm_Y unhit reports a Miss at btm_Y and is destroyed without
            // particles.
            if(!isHasReadyDestory)
            if(this.transform.localPosition.y <= btm_Y)
            {
                isHasReadyDestory = true;
                StartCoroutine(DestoryThis(false));
                keyEffectSignal.Dispatch(data.key, KeyEffect.Miss,btm_Y);
            }
        }

        private void Update()
        {
            // While the guide runs, the paused note is snapped onto line_Y each frame.
            if(isGuide)
            if(learnData.isGuideing)
            {
                if (transform.localPosition.y != line_Y)
                    transform.SetLocal_Y(line_Y);
            }
        }

        /// <summary>
        /// Acts only while this note is still in the shared tip queue. It removes the note, then
        /// shows the tip over the next queued note's key, or hides the tip when the queue is empty;
        /// the G key only fills the argument when hiding.
        /// </summary>
        private void ChangeNoteTip()
        {
            isHadChangeTip = true;
            List<GameObject> list = GameLearnData.Instance.noteTiplist;
            if(list.Contains(this.gameObject))
            {
                list.Remove(this.gameObject);
                if(list.Count > 0)
                {
                    GameObject nxtNote = list[0];
                    NoteKey key = nxtNote.GetComponent<GameLearnNoteItemView>().data.key;
                    noteTipSignal.Dispatch(key, true);
                }
                else
                {
                    noteTipSignal.Dispatch(NoteKey.G, false);
                }
            }
        }

        void addVideoData(KeyEffect effect, float locY)
        {
            // This local shadows the field, so the note's own key is read through this.data.
            LearnVideoOperateData data = new LearnVideoOperateData();
            data.type = LearnVideoOperateType.Effect;
            data.key = this.data.key;
            data.effect = effect;
            data.locY = locY;
            data.time = Time.time - learnData.beginTime;
            learnData.videoData.operateRecordList.Add(data);
        }
        /// <summary>
        /// Replays a recorded Effect operation with the same key and current-note checks as a live
        /// press, but records nothing again.
        /// </summary>
        void OnVideoOperateHandler(LearnVideoOperateData pData)
        {
            if (data == null || pData.key != data.key || pData.type != LearnVideoOperateType.Effect) return;
            GameObject nearNote = GameLearnData.Instance.GetCurNotebyKey(data.key);
            if (nearNote == this.gameObject)
            {
                if (pData.effect != KeyEffect.Miss)
                    StartCoroutine(DestoryThis(true));
                keyEffectSignal.Dispatch(pData.key, pData.effect, pData.locY);
            }
        }
    }
}
