/*
 * Runs the piano lesson scene and binds what it needs. The select popup's song button starts a
 * song, and Update then creates each note ahead of its time. The rating signal adds to the shared
 * score and moves the progress bar. When the song's time is up, EndSong saves the lesson as a
 * video with a screenshot. All lesson state lives in the GameLearnData singleton, which outlives
 * the scene, so it is reset both when a song starts and when the scene is cleaned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;
using TabTale;

namespace Game
{
    /// <summary>
    /// The piano lesson: the song is chosen in the select popup; its notes fall noteLineTime ahead of
    /// their time, the ratings add up into learnData.curScore, and once the song's duration has passed
    /// the lesson is saved as a video and the end view rates it.
    /// </summary>
    public class GameLearnSceneManager : GameGenericSceneBase
    {
        /// <summary>
        /// Parent of both the falling note items and the rating effect items.
        /// </summary>
        public GameObject noteParent;
        public CocoUIProgressView progress;
        public GameLearnGuideView guideView;

        /// <summary>
        /// The song's notes not yet created, front first; it is a copy, so removing from it leaves
        /// song.noteList intact.
        /// </summary>
        private List<MusicNote> notelist = new List<MusicNote>();

        [Inject]
        public GameLearnData learnData { get; set; }

        [Inject]
        public GameLearnNoteTipSignal noteTipSignal { get; set; }

        [Inject]
        public GameLearnKeyEffectSignal keyEffectSignal { get; set; }

        [Inject]
        public GameLearnGuideSignal guideSignal { get; set; }

        [Inject]
        public CommonVideoStateModel videoStateModel { get; set; }

        protected override void initUI()
        {
            base.initUI();
            // curSong null keeps Update idle until a song is chosen.
            guideView.gameObject.SetActive(false);
            learnData.curSong = null;
            learnData.isGuideing = false;
        }

        protected override void OnLoadingFinished()
        {
            base.OnLoadingFinished();
            // Shown only after the scene switch has finished.
            CocoMainController.ShowPopup("Panel_LearnSelectSong", IModalMaskType.Masked, CocoAudioID.None);
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            keyEffectSignal.AddListener(OnKeyEffectHandler);
            guideSignal.AddListener(OnGuideHandler);
        }

        protected override void RemoveListeners()
        {
            keyEffectSignal.RemoveListener(OnKeyEffectHandler);
            guideSignal.RemoveListener(OnGuideHandler);
            base.RemoveListeners();
        }

        protected override void cleanScene()
        {
            learnData.curSong = null;
            learnData.videoData = null;
            learnData.Clear();
            learnData.noteTiplist.Clear();
            base.cleanScene();
        }

        protected override void OnButtonClickWithButtonName(CocoUINormalButton button, string pButtonName)
        {
            SongType type;
            // Acts only while the select popup is on top and the button's name parses as a
            // SongType, e.g. "Song2" gives SongType.Song2; other names fall through silently.
            if (CocoMainController.TopPopup == null || CocoMainController.TopPopup.popupName != "Panel_LearnSelectSong"
                || !Enum.TryParse(pButtonName, out type))
                return;
            // The popup closes before the song's clock starts, so the song starts as it goes.
            removePopupSignal.Dispatch();
            StartSong(learnData.getSongByType(type));
        }

        private void StartSong(Song song)
        {
            // Clears the notes and tips left from any earlier run before the new song sets its own
            // state.
            learnData.Clear();
            learnData.noteTiplist.Clear();
            learnData.curScore = 0;
            progress.Reset();

            learnData.curSong = song;
            // All note times and the end are measured from this moment.
            learnData.beginTime = Time.time;
            learnData.videoData = new GameLearnVideoData();
            learnData.videoData.type = song.type;
            learnData.videoData.totalTime = song.duration;
            notelist = new List<MusicNote>(song.noteList);
            CocoAudio.PlayOnTarget(gameObject, song.backgroundMusic, false);
        }

        private void Update()
        {
            Song song = learnData.curSong;
            if (song == null)
                return;
            // The song's clock stands still while the guide holds the first note on the line.
            if (learnData.isGuideing)
            {
                // Pushing beginTime forward by each frame's time keeps curTime constant while the
                // guide shows.
                learnData.beginTime += Time.deltaTime;
                return;
            }

            // Only the front is checked, so song.noteList must be in time order. E.g. with
            // noteLineTime 2 at curTime 3.0, every note timed up to 5.0 is created this frame.
            float curTime = Time.time - learnData.beginTime;
            // A note is created noteLineTime before its time, so it reaches the line on time.
            while (notelist.Count > 0 && notelist[0].time <= curTime + song.noteLineTime)
            {
                CreateNote(notelist[0]);
                notelist.RemoveAt(0);
            }
            // EndSong clears curSong, so this runs once per song.
            if (curTime >= song.duration)
            {
                EndSong();
            }
        }

        private void CreateNote(MusicNote note)
        {
            GameObject obj = CocoLoad.Instantiate("NoteItem", noteParent.transform, CocoLoad.TransStayOption.Non);
            obj.GetComponent<GameLearnNoteItemView>().SetData(note);
            // The note is filed under its key, where a key press looks it up.
            learnData.AddNotebyKey(note.key, obj);
            // Only the first queued note gets the tip; the note view moves it on.
            if (learnData.noteTiplist.Count == 0)
            {
                // An empty queue means this note is next, so its key gets the marker at once.
                noteTipSignal.Dispatch(note.key, true);
            }
            learnData.noteTiplist.Add(obj);
        }

        private void OnKeyEffectHandler(NoteKey key, KeyEffect effect, float y)
        {
            Song song = learnData.curSong;
            if (song == null)
                return;
            // Miss and None add nothing, but still show an effect item.
            if (effect == KeyEffect.Perfect)
                learnData.curScore += song.scorePerfect;
            else if (effect == KeyEffect.Cool)
                learnData.curScore += song.scoreCool;
            else if (effect == KeyEffect.Good)
                learnData.curScore += song.scoreGood;
            // The bar is full at a score of 100, e.g. 45 points fill it to 0.45.
            progress.SetValue(learnData.curScore / 100f);

            GameObject obj = CocoLoad.Instantiate("KeyEffectItem", noteParent.transform, CocoLoad.TransStayOption.Non);
            // The effect item starts at the note's height and is given the bar's position.
            obj.GetComponent<GameLearnKeyEffectItemView>().SetData(key, effect, y, progress.transform.position);
        }

        private void OnGuideHandler(bool isShow)
        {
            guideView.gameObject.SetActive(isShow);
            if (isShow)
            {
                // guidePos is a screen point, turned into a UI world position through the UI
                // camera.
                guideView.transform.position = CocoMainController.UICamera.ScreenToWorldPoint(learnData.guidePos);
                // Freezes the tweens of the notes still in the tip queue while the guide shows;
                // hiding only hides the view.
                learnData.noteTiplist.ForEach(note => LeanTween.pause(note));
            }
        }

        /// <summary>Saves the lesson as the Show scene saves its video, then shows the end view.</summary>
        private void EndSong()
        {
            learnData.curSong = null;
            CocoAudio.StopOnTarget(gameObject);

            GameLearnVideoData data = learnData.videoData;
            data.sceneID = CocoSceneID.Learn;
            // The name counts the saved videos, e.g. "Learn_3" with three saved, and also names
            // the screenshot file.
            data.videoName = data.sceneID.ToString() + "_" + videoStateModel.recordVideoList.Count;
            data.screenShotPath = data.videoName;
            data.dataTime = DateTime.Now.ToString();
            // Taken before the end popup is shown.
            learnData.screenShotTexture = videoStateModel.GetVideoScreenShot(Camera.main, CocoMainController.UICamera);

            // The JSON and the screenshot are also kept in gameGlobalData as the current video.
            gameGlobalData.curVideoJson = LitJson.JsonMapper.ToJson(data);
            gameGlobalData.curVideoScreenShot = learnData.screenShotTexture;
            videoStateModel.AddVideoByString(gameGlobalData.curVideoJson);
            videoStateModel.SaveTextureToPersistence(learnData.screenShotTexture, data.videoName);

            CocoMainController.ShowPopup("Panel_LearnEnd", IModalMaskType.Masked, CocoAudioID.None);
        }
    }

    /// <summary>
    /// Binds the lesson's shared data (GameLearnData.Instance: a new instance would reload every song)
    /// and its signals, one shared instance each.
    /// </summary>
    public class GameLearnSceneModule : CocoSceneModuleBase
    {
        /// <summary>
        /// Base signals bind first; on cleaning, these unbind before the base's.
        /// </summary>
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<GameLearnKeyClickSignal>();
            Bind<GameLearnBgFoucsSignal>();
            Bind<GameLearnNoteTipSignal>();
            Bind<GameLearnKeyEffectSignal>();
            Bind<GameLearnVideoOperateSignal>();
            Bind<GameLearnGuideSignal>();
        }

        protected override void InitDatas()
        {
            base.InitDatas();
            // Binds the existing singleton, so every injection gets the same data.
            BindValue(GameLearnData.Instance);
        }

        protected override void CleanSignals()
        {
            Unbind<GameLearnKeyClickSignal>();
            Unbind<GameLearnBgFoucsSignal>();
            Unbind<GameLearnNoteTipSignal>();
            Unbind<GameLearnKeyEffectSignal>();
            Unbind<GameLearnVideoOperateSignal>();
            Unbind<GameLearnGuideSignal>();
            base.CleanSignals();
        }

        protected override void CleanDatas()
        {
            Unbind<GameLearnData>();
            base.CleanDatas();
        }
    }
}
