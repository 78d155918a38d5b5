/*
 * Drives the show scene as a run of states: stage design, bear arrangement, a mini game timed to
 * music, video capture, a reward sequence, and exit to the collection scene. Transitions run as
 * coroutines that set showData.state and tween the camera and UI panels with LeanTween. While they
 * play, UI input is blocked through showData.isCanTouchUI. Each placed bear gets an instrument
 * model whose Animator plays the same clips as the bear's own animator, both keyed by the bear's
 * index in m_Roles. Update watches the elapsed music time to take one screenshot and to end the
 * game, after which the design and dress record is serialized to JSON and saved with that
 * screenshot. Analytics timing events are opened and closed per step, and cleanScene undoes
 * scene-wide changes such as multi-touch, parenting and loaded models.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;
using System.Collections.Generic;
using LitJson;
using UI;
using Game;
using strange.extensions.mediation.impl;
using System;
using TabTale;

namespace Game
{
    /// <summary>
    /// Inherits m_Roles, popup and button routing, and the scene lifecycle hooks from
    /// GameGenericSceneBase; the overrides below plug the show flow into those hooks.
    /// </summary>
    public class GameShowSceneManage : GameGenericSceneBase
    {
        /// <summary>
        /// Carries ShowState changes; this class both dispatches it and listens to it, and its own
        /// handler acts only on Game and Over.
        /// </summary>
        [Inject]
        public GameShowChangeStateSignal changeStateSignal {get;set;}

        [Inject]
        public GameShowCameraSignal changeCameraSignal { get; set; }

        [Inject]
        public GameHandTipHideSignal handTipHideSignal { get; set; }
        
        [Inject]
        public GameHandTipShowSignal handTipShowSignal { get; set; }
        
        [Inject]
        public TabTale.SoundManager soundManager { get; set; }

        [Inject]
        public GameShowData showData { get; set; }

        /// <summary>
        /// Raised with a bear index and a stage position index when a bear is placed; handled by
        /// OnArrangeBearHandler.
        /// </summary>
        [Inject]
        public GameShowArrangeBearSignal arrangeBearSiganl {get;set;}

         [Inject]
		public CommonVideoStateModel videoStateModel{ get; set;} 
        /// <summary>
        /// Raised with a bear index and a flag; handled by scaling that bear and its instrument to
        /// one or to zero.
        /// </summary>
        [Inject]
        public GameShowArrangeBearVisibleSignal arrangeBearVisibleSiganl {get;set;}

        /// <summary>
        /// Dispatched with false when initScene begins and with true when it ends.
        /// </summary>
        [Inject]
        public ZenmeNia.CocoSceneInitFinishSignal m_SceneInitFinishSignal { get; set; }

        [SerializeField]
        private GameObject designParent;
        [SerializeField]
        private GameObject progressParent;
        [SerializeField]
        private GameObject arrangeParent;
        [SerializeField]
        private GameObject effectUIParent;
        [SerializeField]
        private GameObject btnMap;
        [SerializeField]
        private GameObject btnPause;
        [SerializeField]
        private GameObject countDown;
        /// <summary>
        /// Looked up under progressParent only when the mini game starts, so it stays null in
        /// earlier states; the back-button analytics checks for that.
        /// </summary>
        private CocoUIProgressView progress;

        /// <summary>
        /// Stage anchors indexed by position index; bears and instrument models are parented to
        /// them.
        /// </summary>
        [SerializeField]
        private Transform[] bearsPos;

        [SerializeField]
        private GameObject luckBagParent;
        [SerializeField]
        private GameObject effectParent;
        /// <summary>
        /// Instrument Animators keyed by bear index, the same index used for m_Roles; filled by the
        /// loader callback in OnCreateBear and played alongside each bear's animator.
        /// </summary>
        private Dictionary<int, Animator> animators = new Dictionary<int, Animator>();
        /// <summary>
        /// Instrument parent objects keyed by bear index, created on a bear's first placement and
        /// reused whenever that bear is moved.
        /// </summary>
        private Dictionary<int, GameObject> insModels = new Dictionary<int, GameObject>();
        /// <summary>
        /// Multi-touch setting on scene entry, restored in cleanScene.
        /// </summary>
        private bool recordMultiTouch;

        private List<AudioClip> allAudioClips;
        /// <summary>
        /// Step names are also the prefix of the analytics entry and duration events.
        /// currentStepName tracks which duration is still open, so cleanScene and SendAppClosed can
        /// use it.
        /// </summary>
        private string designStepName = "Show_StageDesign";
        private string bearPlacementStepName = "Show_BearPlacement";
        private string miniGameStepName = "Show_MiniGame";
        private string endStepName = "Show_End";
        private string currentStepName = string.Empty;

        /// <summary>
        /// Seconds after playBeginTime at which Update takes the single screenshot of the run.
        /// </summary>
        private float captrueTime;
        /// <summary>
        /// needBgMusic turns true once the mini game countdown is over. bgMusicIsPlayed latches
        /// once the show track has been started while effect audio is on, so a location close does
        /// not start it a second time.
        /// </summary>
        private bool bgMusicIsPlayed = false;
        private bool needBgMusic = false;

         /// <summary>
         /// Parent a bear had before its first placement; overwritten by each OnCreateBear, and
         /// every role is returned to it in cleanScene.
         /// </summary>
         private GameObject oldBearParent = null;

        /// <summary>
        /// Whether the pause popup is currently considered open, so repeated pause requests do not
        /// open it again.
        /// </summary>
        private bool mCurrentPause = false;
        /// <summary>
        /// Handle of the running ChangeToGame, so cleanScene can stop it partway through.
        /// </summary>
        private Coroutine changeToGameCoroutine;

        /// <summary>
        /// Rainbow objects played after the heart in ChangeToLuckBag.
        /// </summary>
        public GameObject[] rainbows;
        public GameObject heart;

        protected override void initScene()
        {
            base.initScene();
            // The music index among the design choices picks the MusicData entry; PlayStart, the
            // mini game and the progress length all read curSelectMusic.
            showData.curSelectMusic = showData.musicInfos[showData.curSelectModels[StageDesignType.Music]];
            m_SceneInitFinishSignal.Dispatch(false);

            // Fixed front view used for stage design; ChangeToArrange and ChangeToGame tween away
            // from it.
            Transform cameraTrans = Camera.main.transform;
            cameraTrans.localPosition = new Vector3(0,0.235f,0.72f);
            cameraTrans.localEulerAngles = new Vector3(10,180,0);
            cameraTrans.localScale = Vector3.one;

            recordMultiTouch = Input.multiTouchEnabled;
            Input.multiTouchEnabled = true;

            // Placements from an earlier visit are dropped, so OnArrangeBearHandler treats every
            // bear as not yet created.
            showData.ArrangeBearPosDict.Clear();

            // The state is set before the dispatch. OnChangeStateHandler only reacts to a change,
            // so it starts no transition here, while other listeners still receive Design.
            showData.state = ShowState.Design;
            changeStateSignal.Dispatch(showData.state);

            allAudioClips = new List<AudioClip>();
            // One clip per MusicData, in musicInfos order, loaded from the Sounds resource folder
            // by music name.
            foreach (MusicData data in showData.musicInfos)
            {
                AudioClip clip = Resources.Load<AudioClip>("Sounds/" + data.musicName);
                allAudioClips.Add(clip);
            }

            m_SceneInitFinishSignal.Dispatch(true);
        }

        protected override void PlayStart()
        {
            base.PlayStart ();
            // Opens the design step's timed analytics event, then loops the selected track on the
            // camera's parent, the same target that every later stop or pause uses.
            StartFlurry(designStepName);
            currentStepName = designStepName;
            CocoAudio.PlayOnTarget(Camera.main.transform.parent.gameObject,showData.curSelectMusic.musicName,true);
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            // Each listener added here is removed in RemoveListeners with the same handler
            // reference.
            changeStateSignal.AddListener(OnChangeStateHandler);
            arrangeBearSiganl.AddListener(OnArrangeBearHandler);
            arrangeBearVisibleSiganl.AddListener(OnChangeBearVisibleHandler);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            changeStateSignal.RemoveListener(OnChangeStateHandler);
            arrangeBearSiganl.RemoveListener(OnArrangeBearHandler);
            arrangeBearVisibleSiganl.RemoveListener(OnChangeBearVisibleHandler);
        }

        /// <summary>
        /// Starts a transition only when the dispatched state differs from the stored one, and only
        /// for Game and Over; any other state is stored with no further action. ChangeToGame
        /// started here sets the state to Game again itself after a short delay.
        /// </summary>
        private void OnChangeStateHandler(ShowState state)
        {
            if (showData.state != state)
            {
                showData.state = state;
                
                if (showData.state == ShowState.Game)
                {
                    changeToGameCoroutine = StartCoroutine(ChangeToGame());
                }
                else if (showData.state == ShowState.Over)
                {
                    StartCoroutine(ChangeToOver());
                }
            }
        }

        protected override void OnPopupClose(string key)
        {
            base.OnPopupClose(key);

			// Closing the video-saved popup, which ChangeToVideo opens, marks the show as
			// completed, sets the next daily time and starts the reward sequence.
			if(key.Equals("CommonVideoSavedPopup"))
			{
                GlobalData.showCompleted = true;
                GlobalData.SetNextDailyTime();
				StartCoroutine(ChangeToLuckBag());
			}
        }

        /// <summary>
        /// Keeps at most one bear per stage position. Example: with {0:2} and bear 1 sent to
        /// position 2, bear 0 and its instrument are hidden and stored as -1; bear 1 is not yet in
        /// the map, so it is added as {1:2} and created. A bear already in the map is moved
        /// instead, and its old position is freed just by overwriting its value.
        /// </summary>
        private void OnArrangeBearHandler(int bearIndex,int posIndx)
        {
            foreach (KeyValuePair<int, int> pair in showData.ArrangeBearPosDict)
            {
                if (pair.Value == posIndx)
                {
                    m_Roles[pair.Key].gameObject.SetActive(false);
                    insModels[pair.Key].gameObject.SetActive(false);
                    showData.ArrangeBearPosDict[pair.Key] = -1;
                    // Leaving right after the write keeps the enumeration from continuing over a
                    // changed dictionary.
                    break;
                }
            }

            // A key here means OnCreateBear already ran for this bear, so the role and its
            // insModels entry exist and only need to be shown and reparented.
            if (showData.ArrangeBearPosDict.ContainsKey(bearIndex))
            {
                showData.ArrangeBearPosDict[bearIndex] = posIndx;

                m_Roles[bearIndex].gameObject.SetActive(true);
                insModels[bearIndex].gameObject.SetActive(true);
                
                CocoLoad.SetParent(m_Roles[bearIndex].transform, bearsPos[posIndx]);
                CocoLoad.SetParent(insModels[bearIndex].transform, bearsPos[posIndx]);
                // Both animators restart from standby, so the bear and its instrument stay in
                // step.
                m_Roles[bearIndex].Animation.animator.Play("standby");
                animators[bearIndex].Play("standby");

                // Same small lift above the anchor that OnCreateBear applies.
                m_Roles[bearIndex].transform.SetLocal_Y(0.002f);
                insModels[bearIndex].transform.SetLocal_Y(0.002f);
            }
            else
            {
                showData.ArrangeBearPosDict.Add(bearIndex,posIndx);

                OnCreateBear(bearIndex,posIndx);

            }
        }

        /// <summary>
        /// Hides by scaling to zero rather than by deactivating, so the objects stay active and
        /// keep their parent and position. The bear must already have an insModels entry, which
        /// means it was placed at least once.
        /// </summary>
        private void OnChangeBearVisibleHandler(int bearIndex,bool isShow)
        {
            Vector3 scale = isShow ? Vector3.one : Vector3.zero;
            m_Roles[bearIndex].transform.localScale =scale;
            insModels[bearIndex].transform.localScale = scale;

        }

        /// <summary>
        /// Starting layout for the design step: the map button and the design panel are shown,
        /// while the pause button and the progress, effect and arrange panels stay hidden until
        /// their steps.
        /// </summary>
        protected override void initUI()
        {
            base.initUI();
            btnMap.SetActive(true);
            btnPause.SetActive(false);

            designParent.SetActive(true);
            progressParent.SetActive(false);
            effectUIParent.SetActive(false);
            arrangeParent.SetActive(false);
        }

        protected override void OnButtonClickWithButtonId(CocoUINormalButton button, CocoUIButtonID buttonID)
        {
            // isCanTouchUI is false while a transition coroutine runs, so clicks made during the
            // tweens are ignored.
            if (!showData.isCanTouchUI) return;

            switch (buttonID)
            {
                case CocoUIButtonID.Common_Ok:

                    // OK only advances from Design. The button and the hand tip are hidden before
                    // ChangeToArrange blocks input.
                    if(showData.state == ShowState.Design)
                    {
                        button.gameObject.SetActive(false);
                        handTipHideSignal.Dispatch(0);

                        if(recordStateModel.guideIndex == 3)
                        {
                            CocoFlurry.LogEvent("FirstTimeFlow_6a_Show_ShowDesign_Completed");
                        }
                        StartCoroutine(ChangeToArrange());
                    }
                    break;

                case CocoUIButtonID.Pause_Popup_Close:
                // Closing the pause popup and pressing play both resume through the same path.
                case CocoUIButtonID.Pause_Play:
                    setIsPause(false);
                    break;

                // Leaving to the map resumes first, so the main controller and sound layer are not
                // left paused. It then stops the show track and logs an exit event that depends on
                // guideIndex and the current state.
                case CocoUIButtonID.Common_Back:
                    
                    setIsPause(false);

                    if (showData.curSelectMusic != null)
                        CocoAudio.StopOnTarget(Camera.main.transform.parent.gameObject);
                    // Counts bears still on stage, since displaced bears hold -1. Example: {0:-1,
                    // 1:2, 2:0} gives 2.
                    int pCompleteCount = 0;
                    showData.ArrangeBearPosDict.Values.ForEach((f) =>
                    {
                        if(f >= 0)
                        {
                            pCompleteCount++;
                        }
                    });

                    if (recordStateModel.guideIndex == 3)
                    {
                        if (showData.state == ShowState.Design)
                        {
                            CocoFlurry.LogEvent("FirstTimeFlow_6b_Show_ShowDesign_ClosedToMap");
                        }
                        else if (showData.state == ShowState.Arrange)
                        {
                            var key = new Dictionary<string, object>();
                            key.Add("Bears_Placed", pCompleteCount);
                            CocoFlurry.LogEvent("FirstTimeFlow_7b_Show_BearPlacing_Exit",key);
                        }
                    }
                    else
                    {
                        if (showData.state == ShowState.Arrange)
                        {
                            var key = new Dictionary<string, object>();
                            key.Add("Bears_Placed", pCompleteCount);
                            CocoFlurry.LogEvent("Show_BearPlacing_Exit",key);
                        }
                        else if (showData.state == ShowState.Game)
                        {
                            if (progress != null)
                            {
                                var key = new Dictionary<string, object>();
                                // Progress runs from 0 to 1, so 0.456 is logged as "46%".
                                key.Add("ProgressStatus", Mathf.RoundToInt(progress.GetValue() * 100 ).ToString() + "%");
                                CocoFlurry.LogEvent("Show_ShowMiniGame_ExitToMap",key);
                            }
                        }
                    }
                    CocoMainController.EnterScene(BackSceneID);
                    break;

                default:
                    break;
            }
        }

        protected override void OnButtonClickWithButtonName(CocoUINormalButton button, string pButtonName)
        {
            if (!showData.isCanTouchUI) return;
            switch(pButtonName)
            {
                case "btnShowPause":

                    CocoAudio.PlayOnTarget(gameObject, CocoAudioID.Button_Normal, false);

                    // Pause is honoured only during the mini game.
                    if(showData.state == ShowState.Game)
                    {
                        setIsPause(true);
                    }
                    break;

                case "btnArrangeOK":

                    if(showData.state == ShowState.Arrange)
                    {
                        if(recordStateModel.guideIndex == 3)
                        {
                            CocoFlurry.LogEvent("FirstTimeFlow_7a_Show_BearPlacing_Completed");
                        }
                        else
                        {
                            CocoFlurry.LogEvent("Show_BearPlacing_Completed");
                        }

                        // Stored so cleanScene can stop this coroutine.
                        changeToGameCoroutine = StartCoroutine(ChangeToGame());
                    }
                    break;

                default:
                    // Names not handled here go to the base scene.
                    base.OnButtonClickWithButtonName (button, pButtonName);
                break;
            }
        }

        /// <summary>
        /// Moves from design to arrangement without going through changeStateSignal. It closes the
        /// design timing event, opens the placement one, tweens the camera closer over 0.5 s and
        /// slides the design panel 400 units along x. After 0.25 s it swaps that panel for the
        /// arrange panel, which rises from -60 to 60. Input comes back as soon as that slide
        /// starts.
        /// </summary>
        IEnumerator ChangeToArrange()
        {
            showData.isCanTouchUI = false;

            showData.state = ShowState.Arrange;
            EndShowSceneDuration(designStepName);
            CocoFlurry.LogEvent("Show_BearPlacing_Started");
            StartFlurry(bearPlacementStepName);
            currentStepName = bearPlacementStepName;

            LeanTween.moveLocal(Camera.main.gameObject, new Vector3(0,0.202f,0.376f), 0.5f);
            LeanTween.rotateLocal(Camera.main.gameObject, new Vector3(25,180,0),0.5f);
            btnMap.SetActive(true);
            btnPause.SetActive(false);

            LeanTween.moveLocalX(designParent, 400, 0.25f);
            yield return new WaitForSeconds(0.25f);
            designParent.SetActive(false);

            arrangeParent.SetActive(true);
            arrangeParent.transform.SetLocal_Y(-60);
            LeanTween.moveLocalY(arrangeParent, 60, 0.25f);
            showData.isCanTouchUI = true;
        }

        /// <summary>
        /// Timeline: 0.1 s delay, then 0.25 s for the arrange panel and camera move, 0.25 s after
        /// the handclap, and 3 s with the countdown shown before the game UI, track and progress
        /// start. The state is set to Game here too, which covers the btnArrangeOK path, where no
        /// signal is dispatched.
        /// </summary>
        IEnumerator ChangeToGame()
        {
            showData.isCanTouchUI = false;
            yield return new WaitForSeconds(0.1f);
            showData.state = ShowState.Game;
            EndShowSceneDuration(bearPlacementStepName);
            StartFlurry(miniGameStepName);
            currentStepName = miniGameStepName;
            // Both the background music and the looping design track are stopped, so the show
            // track starts alone after the countdown.
            CocoAudio.PlayBgMusic(CocoAudioID.None);
            CocoAudio.StopOnTarget(Camera.main.transform.parent.gameObject);

            LeanTween.moveLocalY(arrangeParent, -60, 0.25f);
            LeanTween.moveLocal(Camera.main.gameObject, new Vector3(0.4067f,0.1985f,0.7531f), 0.5f);
            LeanTween.rotateLocal(Camera.main.gameObject, new Vector3(5.482354f,-150.7197f,0),0.5f);
            yield return new WaitForSeconds(0.25f);
            arrangeParent.SetActive(false);
            CocoFlurry.LogEvent("Show_ShowMiniGame_Started");
            CocoAudio.PlaySound("button_click_handclap",false);
            yield return new WaitForSeconds(0.25f);
            showData.isCanTouchUI = true;
            countDown.SetActive(true);
            yield return new WaitForSeconds(3);
            // From here on, ProcessLocationCloseEvent may restart the show track.
            needBgMusic = true;

            btnMap.SetActive(false);
            btnPause.SetActive(true);

            progressParent.SetActive(true);
            // The progress and effect panels slide in from off-screen. The hand tip appears only
            // when the effect panel's delayed 0.25 s slide completes.
            progress = progressParent.GetComponentInChildren<CocoUIProgressView>();
            progressParent.transform.SetLocal_Y(70);
            LeanTween.moveLocalY(progressParent, -70, 0.25f);

            effectUIParent.SetActive(true);
            effectUIParent.transform.SetLocal_X(100);
            LeanTween.moveLocalX(effectUIParent, -100, 0.25f).setDelay(0.25f).setOnComplete(()=>{
                handTipShowSignal.Dispatch(6, true, new Vector3[]{new Vector3(0,300,0),new Vector3(0,300,0)});
            });


            
            changeCameraSignal.Dispatch(1);
            // With effect audio off the flag stays false, which lets ProcessLocationCloseEvent
            // start the track again later.
            if(GlobalData.effectAudioOn)
            {
                bgMusicIsPlayed = true;
            }
            // Played once, not looped; Update compares the time elapsed since playBeginTime with
            // the track duration.
            CocoAudio.PlayOnTarget(Camera.main.transform.parent.gameObject, showData.curSelectMusic.musicName,false);
            showData.playBeginTime = Time.time;
            // The screenshot moment falls between 3 s and one second before the track ends; for a
            // 30 s track, between 3 and 29. Clearing curVideoScreenShot lets Update take a fresh
            // one.
            captrueTime = UnityEngine.Random.Range(3,showData.curSelectMusic.duration - 1);
            gameGlobalData.curVideoScreenShot = null;

            // The bar fills from 0 to 1 over the track duration, so it follows the music;
            // cleanScene cancels this tween through progressParent.
            LeanTween.value(progressParent,(float val)=>{
                progress.SetValue(val);
            },0f,1f,showData.curSelectMusic.duration);
            // The video record holds the design choices plus each role's dress ids and instrument
            // id, keyed by the role's transform name; OnSaveVideo serializes it.
            showData.videoData = new GameShowVideoData();
            showData.videoData.designBgIndex = showData.curSelectModels[StageDesignType.Background];
            showData.videoData.designFloorIndex = showData.curSelectModels[StageDesignType.Floor];
            showData.videoData.designLightIndex = showData.curSelectModels[StageDesignType.Light];
            showData.videoData.designMusicIndex = showData.curSelectModels[StageDesignType.Music];
            showData.videoData.designSoundIndex = showData.curSelectModels[StageDesignType.Sound];
            for(int loopCount = 0;loopCount < m_Roles.Length;loopCount++)
			{
				string pRoleId = m_Roles[loopCount].transform.name;
				showData.videoData.allDressIdsList.Add(pRoleId,m_Roles[loopCount].Dress.GetAllDressIds());
                CocoRoleData pRoleData = gameGlobalData.getRoleData(pRoleId);
                string pInsId = pRoleData.instrumentId;
                showData.videoData.instrumentIds.Add(pRoleId,pInsId);
			}
            
            for(int loopCount = 0;loopCount < m_Roles.Length;loopCount++)
            {
                // Each bear and its instrument get the same randomly picked clip, started at
                // normalized time 0 on layer 0.
                string[] aniNames = new string[]{"play","play02","play03"};
                string aniName = aniNames[UnityEngine.Random.Range(0,aniNames.Length)];

                m_Roles[loopCount].Animation.animator.Play(aniName, 0,0);
                animators[loopCount].Play(aniName,0,0);
                // Waiting 3 to 14 frames between bears staggers their start, so they do not move
                // in unison.
                int len = UnityEngine.Random.Range(3,15);

                yield return CocoWait.WaitForFrame(len);
            }
        }

        /// <summary>
        /// Handles a bear's first placement. It reparents the role to the anchor and gives it the
        /// animator controller that matches its instrument, whose id comes from gameGlobalData by
        /// the role's transform name. It then builds an InstrumentParent object, registered in
        /// insModels before loading. Each loaded instrument item gets an Animator with the
        /// instrument's controller, added to animators inside the loader callback.
        /// </summary>
        private void OnCreateBear(int bearIdx,int posIndx)
        {
            // Captured before reparenting, so cleanScene can move the role back.
            oldBearParent = m_Roles[bearIdx].transform.parent.gameObject;
            m_Roles[bearIdx].gameObject.SetActive(true);
            CocoLoad.SetParent(m_Roles[bearIdx], bearsPos[posIndx]);
            
            m_Roles[bearIdx].transform.SetLocal_Y(0.002f);


            string roleID = m_Roles[bearIdx].transform.name;
            CocoRoleData pRoleData = gameGlobalData.getRoleData(roleID);
            string pInsId = pRoleData.instrumentId;

            string pInstrumentControllerName = showData.GetPlayerAnimControllerByInsId(pInsId);
            m_Roles[bearIdx].Animation.animator.runtimeAnimatorController = Resources.Load(pInstrumentControllerName) as RuntimeAnimatorController;
            m_Roles[bearIdx].Shadow.EnableFollowFreezeY(0.0001f);

            GameObject insModel = new GameObject("InstrumentParent_" + roleID);
            insModels.Add(bearIdx,insModel);
            ZenmeNia.CocoDressItemLoader insItemLoader = insModel.AddComponent<ZenmeNia.CocoDressItemLoader>();

			insItemLoader.LoadItemDict(new List<string>(){pInsId},(Dictionary<CocoDressItemHolder, List<GameObject>> datas)=>
			{
                foreach(var holder in datas.Values)
                {
                    holder.ForEach((GameObject go)=>{
                        // Loaded items without an Animator get one, so they can play the same clip
                        // names as the bear.
                        Animator insAni = go.GetComponent<Animator>();
                        if(insAni == null)
                        {
                            insAni = go.AddComponent<Animator>();
                        }
                        string pModelControllerName = showData.GetInsAnimControllerByInsId(pInsId);
                        insAni.runtimeAnimatorController = Resources.Load(pModelControllerName) as RuntimeAnimatorController;
                        animators.Add(bearIdx,insAni);
                    });
                }
			},string.Empty);

            // The shadow is attached before the parent moves onto the anchor, so it travels with
            // it.
            CreateInsShadow(insModel,pInsId);

            CocoLoad.SetParent(insModel, bearsPos[posIndx]);
            insModel.transform.SetLocal_Y(0.002f);
        }

        /// <summary>
        /// Adds a flat shadow from the Role_Shadow prefab under the instrument, turned -90 degrees
        /// about x to lie on the floor. Drums get one fixed placement, and each of the three piano
        /// ids gets its own position and a flatter scale. Ids containing neither drums nor piano
        /// get no shadow. Drums is checked first, so an id containing both words is treated as
        /// drums.
        /// </summary>
        private void CreateInsShadow(GameObject pInsModel,string pInsId)
        {
            string pImageName = "Role_Shadow";

            if(pInsId.Contains("drums"))
            {

                GameObject pDrumObject = Resources.Load(pImageName) as GameObject;
                pDrumObject = GameObject.Instantiate(pDrumObject) as GameObject;
                pDrumObject.transform.SetParent(pInsModel.transform);
                pDrumObject.transform.localPosition = new Vector3(0.0024f,0.002f,0.0441f);
                pDrumObject.transform.localEulerAngles = Vector3.left * 90;
                pDrumObject.transform.localScale = Vector3.one;

            }else if(pInsId.Contains("piano"))
            {

                GameObject pDrumObject = Resources.Load(pImageName) as GameObject;
                pDrumObject = GameObject.Instantiate(pDrumObject) as GameObject;
                pDrumObject.transform.SetParent(pInsModel.transform);
                pDrumObject.transform.localEulerAngles = Vector3.left * 90;

                if(pInsId.Contains("piano_001"))
                {
                    pDrumObject.transform.localPosition = new Vector3(0f,0.002f,0.0429f);
                    pDrumObject.transform.localScale = Vector3.one;
                }else if(pInsId.Contains("piano_002"))
                {
                    pDrumObject.transform.localPosition = new Vector3(0,0.002f,0.045f);
                    pDrumObject.transform.localScale = new Vector3(0.9f,0.4f,1f);

                }else if(pInsId.Contains("piano_003"))
                {
                    pDrumObject.transform.localPosition = new Vector3(-0.005f,0.002f,0.004f);
                    pDrumObject.transform.localScale = new Vector3(0.8f,0.4f,1f);

                   
                }
                
            }   
        }

        /// <summary>
        /// Pausing opens the pause popup only if not already paused, then pauses the main sound
        /// layer, the track on the camera parent and the main controller. Resuming undoes the same
        /// three in reverse order. mCurrentPause is written last, so the popup check sees the
        /// previous state.
        /// </summary>
        private void setIsPause(bool pause)
        {
            Debug.LogError("XXXXXXXX pause game " + pause);
            if(pause)
            {
                if(!mCurrentPause)
                {
                    CocoMainController.ShowPopup("Panel_PuasePop",IModalMaskType.NonMasked, CocoAudioID.None);
                }

                soundManager.PauseSoundLayer(SoundLayer.Main);
                CocoAudio.PauseOnTarget(Camera.main.transform.parent.gameObject,true);

                m_MainController.PauseGame();
                
            }else{
                m_MainController.ResumeGame();
                soundManager.UnPauseSoundLayer(SoundLayer.Main);
                CocoAudio.PauseOnTarget(Camera.main.transform.parent.gameObject, false);
            }

            mCurrentPause = pause;
        }

        protected override void Pause(bool isPause)
        {
            base.Pause(isPause);

            // When the application returns from a pause during the mini game, once the countdown
            // has shown the pause button, the in-game pause popup opens and the game stays paused
            // behind it.
            if(!isPause && showData != null && showData.state == ShowState.Game && btnPause.activeSelf)
            {
                setIsPause(true);
            }
        }
        

        /// <summary>
        /// Runs once Update finds the track has ended. It dispatches Video, switches to camera 2,
        /// plays the end clip on every bear and instrument and saves the video record; 0.6 s later
        /// it hides the game panels and opens the video-saved popup. Update has already stored
        /// Video, so OnChangeStateHandler sees no change here.
        /// </summary>
        IEnumerator ChangeToVideo()
        {
            btnMap.SetActive(true);
            btnPause.SetActive(false);

            showData.state = ShowState.Video;

            changeStateSignal.Dispatch(showData.state);
            changeCameraSignal.Dispatch(2);
            CocoAudio.PlaySound("button_click_cheering_01",false);

            btnPause.SetActive(false);
            for(int loopCount = 0;loopCount < m_Roles.Length;loopCount++)
            {
                string aniName = "end";
                m_Roles[loopCount].Animation.animator.Play(aniName, 0,0);
                // animators is indexed by role index, so every role in m_Roles must have been
                // placed and have its instrument Animator loaded.
                animators[loopCount].Play(aniName,0,0);
            }

            OnSaveVideo();
            yield return new WaitForSeconds(0.6f);
            progressParent.SetActive(false);
            effectUIParent.SetActive(false);
            CocoMainController.ShowPopup("CommonVideoSavedPopup",IModalMaskType.NonMasked, CocoAudioID.None);
        }

        void OnSaveVideo()
		{
			
			showData.videoData.sceneID = CocoSceneID.Show;
			// The name is the scene enum name plus the count of recorded videos; with four already
			// saved, it becomes "Show_4". The screenshot path reuses the same name.
			showData.videoData.videoName = showData.videoData.sceneID.ToString() + "_" +  videoStateModel.recordVideoList.Count.ToString();
			showData.videoData.screenShotPath = showData.videoData.videoName;
			showData.videoData.dataTime = System.DateTime.Now.ToString();

			// The JSON text is kept in gameGlobalData and added to the video list, and the
			// screenshot that Update took is saved under the video name.
			gameGlobalData.curVideoJson = JsonMapper.ToJson(showData.videoData);

			videoStateModel.AddVideoByString(gameGlobalData.curVideoJson);
			videoStateModel.SaveTextureToPersistence(gameGlobalData.curVideoScreenShot,showData.videoData.videoName);
		}

        /// <summary>
        /// Restores audio after a location closes, by state. LuckBag gets the normal background
        /// music, and Design and Arrange get the selected track on a loop. In Game the track plays
        /// once, only if the countdown has ended and the track has not been latched as played.
        /// Other states play nothing here.
        /// </summary>
        protected override void ProcessLocationCloseEvent ()
        {
            base.ProcessLocationCloseEvent ();

            if(showData.state == ShowState.LuckBag)
            {
                CocoAudio.PlayBgMusic(CocoAudioID.NormalScene);
            }else if(showData.state == ShowState.Game)
            {
                if(needBgMusic && !bgMusicIsPlayed)
                {
                    if(GlobalData.effectAudioOn)
                    {
                        bgMusicIsPlayed = true;
                    }
                    CocoAudio.PlayOnTarget(Camera.main.transform.parent.gameObject, showData.curSelectMusic.musicName,false);
                }
                
            }else if(showData.state == ShowState.Design || showData.state == ShowState.Arrange)
            {
                CocoAudio.PlayOnTarget(Camera.main.transform.parent.gameObject, showData.curSelectMusic.musicName,true);
            }
        }

        /// <summary>
        /// Reward sequence after the video popup closes: a 0.5 s wait, then background music and
        /// the heart for 2.5 s, then every rainbow for 2 s, and after another 2.2 s the luck bag
        /// appears, about 5.2 s in all. It also closes the mini game timing event and opens the end
        /// step.
        /// </summary>
        IEnumerator ChangeToLuckBag()
        {
            if(recordStateModel.guideIndex == 3)
            {
                CocoFlurry.LogEvent("FirstTimeFlow_9a_Show_Collectible_Impression");
            }

            showData.state = ShowState.LuckBag;
            EndShowSceneDuration(miniGameStepName);
            StartFlurry(endStepName);
            currentStepName = endStepName;
            yield return new WaitForSeconds(0.5f);
            CocoAudio.PlayBgMusic(CocoAudioID.NormalScene);
            PlayRainbow(heart, 2.5f,true);
            CocoAudio.PlaySound("particle_02",false);
            yield return new WaitForSeconds(2.5f);
            foreach (GameObject rainbow in rainbows)
            {
                PlayRainbow(rainbow, 2,false);
            }
            CocoAudio.PlaySound("particle_02",false);
            yield return new WaitForSeconds(2.2f);
            luckBagParent.SetActive(true);


        }


        /**显示彩虹**/
        private void PlayRainbow(GameObject rainbow,float time,bool isHeart)
        {
            // Scrolls the main texture offset of every child MeshRenderer from 0 to -0.5 over the
            // given time, after a 0.05 s delay. Reading render.material gives each renderer its
            // own material instance. Any Animation on the root is played, and particle systems
            // that are not already playing are started.
            float toV = 0;
            float fromV = -0.5f;
            float delay = 0.05f;
            rainbow.SetActive(true);
            MeshRenderer[] renders = rainbow.GetComponentsInChildren<MeshRenderer>();
            LeanTween.value(rainbow,(float value)=>{
                foreach (MeshRenderer render in renders)
                {
                    render.material.SetTextureOffset("_MainTex", new Vector2(value, 0));
                }
            },toV,fromV,time).setDelay(delay);

            Animation anim = rainbow.GetComponent<Animation>();
            if(anim != null)
            {
                anim.Play();
            }
            
            ParticleSystem[] pss = rainbow.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in pss)
            {
                if (!ps.isPlaying)
                {
                    ps.Play();
                }
            }    

            // Rainbows also grow their particles from scale 1 to 2 over the first second and from
            // 2 to 6 over the next, matching the 2 s time that ChangeToLuckBag passes. The heart
            // keeps its scale.
            if(!isHeart)
            {
                LeanTween.value(rainbow,(float value)=>{
                    foreach (ParticleSystem ps in pss)
                    {
                        ps.gameObject.transform.localScale  = Vector3.one * value;
                    }
                },1,2,1f);
                LeanTween.value(rainbow,(float value)=>{
                    foreach (ParticleSystem ps in pss)
                    {
                        ps.gameObject.transform.localScale  = Vector3.one * value;
                    }
                },2,6,1f).setDelay(1);
            }
            
            
        }

        /// <summary>
        /// Reached when Over is dispatched: after 0.5 s the state is stored and the collection
        /// scene is entered.
        /// </summary>
        IEnumerator ChangeToOver()
        {
            yield return new WaitForSeconds(0.5f);
            showData.state = ShowState.Over;
            ZenmeNia.CocoMainController.EnterScene(CocoSceneID.Collection);
        }

        void Update()
        {
            // Pressing A dispatches a successful AppLoaded location result on
            // locationClosedSignal.
            if(Input.GetKeyDown(KeyCode.A))
            {
                TabTale.Publishing.LocationResult resumedResult = new TabTale.Publishing.LocationResult();
                resumedResult.location = ApplicationLocation.AppLoaded;
                resumedResult.success = true;
                resumedResult.sourceAssigned = true;
                this.locationClosedSignal.Dispatch(resumedResult);
            }

            // During arrangement, each bear in standby has a 2% chance per frame to play pose or
            // show, picked at random, on both its own animator and its instrument's; at 60 frames
            // per second that is about 1.2 tries a second. Reading animators[loopCount] requires
            // every role to have been placed.
            if(showData.state == ShowState.Arrange)
            {
                for(int loopCount = 0;loopCount < m_Roles.Length;loopCount++)
                {
                    CocoRoleEntity pModel = m_Roles[loopCount];
                    if(UnityEngine.Random.value > 0.98f)
                    {
                        if(pModel.Animation.animator.GetCurrentAnimatorStateInfo(0).IsName("standby"))
                        {
                            if(CCTool.RandomBool)
                            {
                                pModel.Animation.animator.Play("pose");
                                animators[loopCount].Play("pose");
                            }else
                            {
                                pModel.Animation.animator.Play("show");
                                animators[loopCount].Play("show");
                            }
                        }
                    }
                }
            }

            // playBeginTime is above zero only after ChangeToGame starts the track; cleanScene
            // sets it back to 0.
            if(showData.state == ShowState.Game && showData.curSelectMusic != null && showData.playBeginTime > 0)
			{
				float deltaTime = Time.time - showData.playBeginTime;
                if(captrueTime <= deltaTime)
                {
                    // Taken once per run. The pause button is hidden just for the capture, so it
                    // does not appear in the image.
                    if(gameGlobalData.curVideoScreenShot == null)
                    {
                        btnPause.SetActive(false);

                        gameGlobalData.curVideoScreenShot = videoStateModel.GetVideoScreenShot(new Camera[]{Camera.main});

                        btnPause.SetActive(true);
                    }
                }
				// Storing Video before starting the coroutine makes the outer Game check fail on
				// the next frame, so ChangeToVideo starts only once.
				if(showData.curSelectMusic.duration <= deltaTime && showData.state != ShowState.Video)
				{
                    var key = new Dictionary<string, object>();
                    key.Add("ProgressStatus", "100%");
                    CocoFlurry.LogEvent("Show_ShowMiniGame_Completed",key);
                    showData.state = ShowState.Video;
                    StartCoroutine(ChangeToVideo());
				}
			}
        }

        protected override void cleanScene()
        {
            base.cleanScene();

            // Closes whichever step's timing event is still open.
            EndShowSceneDuration(currentStepName);

            StopCoroutine(changeToGameCoroutine);
            showData.playBeginTime = 0;
            showData.ArrangeBearPosDict.Clear();
            allAudioClips.Clear();

            // Design models in use are destroyed and their lists emptied before the selection is
            // reset to defaults.
            Dictionary<StageDesignType, List<GameObject>> tempList = showData.curUseModels;
            if (tempList != null)
            {
                foreach (var item in tempList)
                {
                    List<GameObject> list = item.Value;
                    foreach (GameObject go in list)
                    {
                        UnityEngine.Object.Destroy(go);
                    }
                    list.Clear();
                }
                tempList.Clear();
            }
            showData.setDefaultSelect();

            LeanTween.cancel(progressParent);

            
            // Every role goes back to the parent recorded by the last OnCreateBear; nothing moves
            // if no bear was ever placed.
            for(int loopCount = 0;loopCount < m_Roles.Length;loopCount++)
            {
                if( oldBearParent != null )
                {
                    ZenmeNia.CocoLoad.SetParent(m_Roles[loopCount], oldBearParent.transform);
                }
            }


            if(showData.curSelectMusic != null)
            {
                CocoAudio.StopOnTarget(Camera.main.transform.parent.gameObject);
            }

            Input.multiTouchEnabled = recordMultiTouch;

            gameGlobalData.curVideoScreenShot = null;
            UnityEngine.Resources.UnloadUnusedAssets();
        }

        protected override bool OnBackButtonPress()
        {
            // Returning true consumes the back press. While touch is disabled nothing happens, and
            // in the mini game the pause popup opens instead of leaving.
            if (!m_MainController.TouchEnable)
                return true;

            if (showData.state == ShowState.Game)
            {
                setIsPause(true);
                return true;
            }

            return base.OnBackButtonPress();
        }

        #region flurry
        /// <summary>
        /// Opens the step's timed event, then logs its step entry event and a scene entry event.
        /// </summary>
        void StartFlurry(string stepName)
		{
            StartShowSceneDuration(stepName);
            SceneShowEntryEvent(stepName);
            SendShowSceneEntry(stepName);
		}

        /// <summary>
        /// Keys depend on how the scene was entered and on the progress type. For the design step
        /// entered from the map, the entry value is "Show_StageDesign_unlocked". Values not listed
        /// in the switches add no key.
        /// </summary>
        void SendShowSceneEntry(string stepName)
		{
            var key = new Dictionary<string, object>();
            switch (GameFlurry.m_CurSceneEntryFrom)
			{
				case SceneEntryFrom.From_Map_Click:
					key.Add("From_Map_Click", stepName + "_unlocked");
					break;

				case SceneEntryFrom.From_Other:
					key.Add("From_Other", stepName + "_unlocked");
					break;
			}
			switch(GameFlurry.m_CurProgressType)
			{
                case SceneProgressType.Progress_1:
					key.Add("1_Progress", GlobalRecordModel.FunnelSceneCount);
					break;

				case SceneProgressType.Progress_2:
					key.Add("2_Progress", GlobalRecordModel.FunnelSceneCount);
					break;
            }
            CocoFlurry.LogEvent("Scene_Entry",key);
        }

		/// <summary>
		/// Same keys as SendShowSceneEntry, but built from currentStepName, so the event names the
		/// step the player was in.
		/// </summary>
		protected override void SendAppClosed()
		{
            var key = new Dictionary<string, object>();
            switch (GameFlurry.m_CurSceneEntryFrom)
			{
				case SceneEntryFrom.From_Map_Click:
					key.Add("From_Map_Click",  currentStepName + "_unlocked");
					break;

				case SceneEntryFrom.From_Other:
					key.Add("From_Other", currentStepName + "_unlocked");
					break;
			}
			switch(GameFlurry.m_CurProgressType)
			{
                case SceneProgressType.Progress_1:
					key.Add("1_Progress", GlobalRecordModel.FunnelSceneCount);
					break;

				case SceneProgressType.Progress_2:
					key.Add("2_Progress", GlobalRecordModel.FunnelSceneCount);
					break;
            }
            CocoFlurry.LogEvent("App_Closed",key);
        }

        void StartShowSceneDuration(string stepName)
        {
            CocoFlurry.TimeStart(GetShowSceneDurationEventName(stepName));
        }

        void EndShowSceneDuration(string stepName)
		{
            CocoFlurry.TimeEnd(GetShowSceneDurationEventName(stepName));
        }

        string GetShowSceneDurationEventName(string stepName)
        {
            // Start and end build the same name, such as "Show_BearPlacement_duration_unlocked",
            // so TimeEnd closes the matching TimeStart.
            return stepName + "_duration_unlocked";
        }

        void SceneShowEntryEvent(string stepName)
        {
            // Logged as the step name plus "_entry_unlocked", with the game duration, the session
            // number and the scene entry count from the record model.
            var key = new Dictionary<string, object>();
            key.Add("Game_Duration", GlobalRecordModel.GameDuration);
            key.Add("Session_Number", GlobalRecordModel.SessionNumber);
            GameRecordStateModel recordModel = CocoRoot.GetInstance<GameRecordStateModel>(null);
            key.Add("Scene_Entries_Count", recordModel.sceneEntryCount);

            CocoFlurry.LogEvent(stepName + "_entry_unlocked", key);
        }
#endregion
    }
}
