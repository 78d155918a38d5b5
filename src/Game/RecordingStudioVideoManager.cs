/*
 * Replays a recorded studio performance from the JSON in globalData.curVideoJson. It shows it
 * full-screen behind a loading transition, or inside a popup whose RenderTexture both cameras draw
 * into. OnRegister installs a fresh RecordingStudioData as the static current one, keeps the
 * previous one and hides the scene. Start runs StartInitVideo, which builds the audio, UI, role
 * and instrument models and then launches PlayRecordVideo. That coroutine fires each recorded
 * operation once its time is reached, and CloseVideoPopup tears everything down and restores the
 * previous data and Time.timeScale.
 */
using UnityEngine;
using TabTale;
using TabTale.Publishing;
using strange.extensions.command.impl;
using ZenmeNia;
using UnityEngine.UI;
using Game;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using RepairShopUtil;
using RecordingStudioUtil;

namespace Game
{
    public class RecordingStudioVideoManager : GameView, IBackButtonListener
    {
        /// <summary>
        /// Studio data driven by this replay. It is the static curRsData while the manager lives
        /// and is nulled on exit.
        /// </summary>
        private RecordingStudioData rsData;

        /// <summary>
        /// Studio data that was current before this manager. Its instruments stay muted during the
        /// replay, and it becomes current again in CloseVideoPopup.
        /// </summary>
        private RecordingStudioData oldRsData;

        public GameObject canvasMusicParent;

        private Animator playerAnimator;

        private Animator singingAnimator;

        private CocoRoleEntity curRoleEntity;

        private RSVideoData rsVideoData;

        public GameObject environmentParent;

        public GameObject[] hideParents;

        private CocoSceneTransitionBase sceneTransition;

        private GameObject loadingUi;

        public Image pauseButton;

        public Sprite normalSprite;

        public Sprite pauseSprite;

        private bool gamePaused;

        private Image recordingImage;

        public Camera videoCamera;

        public Camera uiCamera;

        public GameObject shieldImage;

        /// <summary>
        /// True when globalData.curVideoRawImage is set at registration. Popup mode skips the
        /// loading transition and the back-button subscription, and hides the pause button.
        /// </summary>
        private bool isPopupVideo;

        /// <summary>
        /// True only while PlayRecordVideo's timed loop runs, so the back button toggles pause only
        /// during actual playback.
        /// </summary>
        private bool recordIsPlaying;

        /// <summary>
        /// Makes CloseVideoPopup run once. The end of playback, the VideoBack button and
        /// signalVideoPopupClose can all call it.
        /// </summary>
        private bool isExiting;

        private string musicUiPrefab = "RecordingStudioUiParent";

        private string audiosPrefab = "RecordingStudioAudioParent";

        private string loadingPrefab = "GameCommonTransition";

        [Inject]
        public GameGlobalData globalData { get; set; }

        [Inject]
        public IBackButtonService backButtonService { get; set; }

        [Inject]
        public CocoRoleControl roleControl { get; set; }

        [Inject]
        public CocoUIButtonClickSignal buttonClickSignal { get; set; }

        [Inject]
        public CommonVideoStateModel videoStateModel { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public LocationClosedSignal locationClosedSignal { get; set; }

        [Inject]
        public LocationShownSignal locationShownSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            oldRsData = RecordingStudioData.curRsData;
            // The swap happens before any setup, so code that reads the static current data during
            // the replay sees this instance.
            rsData = new RecordingStudioData();
            RecordingStudioData.curRsData = rsData;

            isPopupVideo = globalData.curVideoRawImage != null;

            if (!isPopupVideo)
            {
                SubscribeToBackButtonEvent();

                loadingUi = Resources.Load<GameObject>(loadingPrefab);
                if (loadingUi != null)
                {
                    loadingUi = Instantiate(loadingUi);
                    sceneTransition = loadingUi.GetComponentInChildren<CocoSceneTransitionBase>();
                }
            }

            // Scaling environmentParent to zero keeps the role and instruments invisible until
            // ShowTargets runs.
            HideTargets();
        }

        protected override void OnUnRegister()
        {
            locationShownSignal.RemoveListener(LocationShownEvent);
            locationClosedSignal.RemoveListener(LocationClosedEvent);
            globalData.signalVideoPopupClose.RemoveListener(CloseVideoPopup);
            buttonClickSignal.RemoveListener(OnButtonClick);

            base.OnUnRegister();
        }

        protected override void Start()
        {
            base.Start();

            if (oldRsData != null)
            {
                // Silences the previous studio's instruments so only the replay is heard.
                oldRsData.MuteAllIns(true);
            }

            locationShownSignal.AddListener(LocationShownEvent);
            locationClosedSignal.AddListener(LocationClosedEvent);

            StartCoroutine(StartInitVideo());
        }

        private IEnumerator StartInitVideo()
        {
            if (isPopupVideo)
            {
                // In popup mode both cameras draw into the popup image's texture, and the cast
                // requires that texture to be a RenderTexture.
                videoCamera.targetTexture = (RenderTexture)globalData.curVideoRawImage.texture;
                uiCamera.targetTexture = (RenderTexture)globalData.curVideoRawImage.texture;
            }
            else if (sceneTransition != null)
            {
                yield return StartCoroutine(sceneTransition.TransitionInAsync());
            }

            ShowTargets();

            if (isPopupVideo)
            {
                pauseButton.transform.parent.gameObject.SetActive(false);
            }

            // Without JSON there is nothing to replay. The transition is removed and the coroutine
            // ends, leaving the manager in place.
            if (string.IsNullOrEmpty(globalData.curVideoJson))
            {
                Debug.LogError("globalData.curVideoJson empty ");
                if (sceneTransition != null)
                {
                    sceneTransition.TransitionOut(() => Destroy(loadingUi));
                }
                yield break;
            }

            rsVideoData = JsonMapper.ToObject<RSVideoData>(globalData.curVideoJson);
            // The isNew flag follows popup mode and is written back to the first saved video with
            // the same videoName. If no name matches, the saved list stays unchanged.
            rsVideoData.isNew = isPopupVideo;

            for (int i = 0; i < videoStateModel.recordVideoList.Count; i++)
            {
                string videoName = JsonMapper.ToObject<CommonVideoData>(videoStateModel.recordVideoList[i]).videoName;
                if (rsVideoData.videoName == videoName)
                {
                    videoStateModel.SetVideoByIndex(i, JsonMapper.ToJson(rsVideoData));
                    break;
                }
            }

            GameObject audioObject = Resources.Load<GameObject>(audiosPrefab);
            if (audioObject == null)
            {
                Debug.LogError("AudioPrefab is exist ! " + audiosPrefab);
                yield break;
            }

            audioObject = Instantiate(audioObject);
            audioObject.transform.SetParent(environmentParent.transform);
            audioObject.transform.localScale = Vector3.one;
            audioObject.transform.localPosition = Vector3.zero;

            GameObject musicUiObject = Resources.Load<GameObject>(musicUiPrefab);
            if (musicUiObject == null)
            {
                Debug.LogError("MusicUiPrefab is exist ! " + musicUiPrefab);
                yield break;
            }

            musicUiObject = Instantiate(musicUiObject);
            musicUiObject.transform.SetParent(canvasMusicParent.transform);
            musicUiObject.transform.localScale = Vector3.one;
            musicUiObject.transform.localPosition = Vector3.zero;
            // Touches on the music UI are blocked; during the replay its controls are driven by
            // the recorded operations instead.
            musicUiObject.GetComponentInChildren<CanvasGroup>().blocksRaycasts = false;

            RectTransform musicUiRect = musicUiObject.GetComponent<RectTransform>();
            // Zero offsets make the rect match its anchors exactly inside canvasMusicParent.
            musicUiRect.offsetMin = Vector2.zero;
            musicUiRect.offsetMax = Vector2.zero;

            // The canvas renders in world space for the popup texture and through a camera
            // otherwise.
            transform.GetComponentInChildren<CanvasScaler>().GetComponent<Canvas>().renderMode =
                isPopupVideo ? RenderMode.WorldSpace : RenderMode.ScreenSpaceCamera;

            rsData.InitMusicUis(gameObject);

            curRoleEntity = roleControl.CreateTempRole(rsVideoData.roleId, "Temp" + rsVideoData.roleId, null, false);
            rsVideoData.allDressIdsList.ForEach(dressId => curRoleEntity.Dress.AddDressItem(dressId, null));
            curRoleEntity.transform.SetParent(environmentParent.transform);
            curRoleEntity.transform.localPosition = Vector3.zero;

            playerAnimator = curRoleEntity.GetComponentInChildren<Animator>();
            // The player animator gets the studio controller, so PlayAnimByState can play the
            // recorded state names on it.
            playerAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(rsData.playerAnimPath);
            curRoleEntity.Shadow.ShadowSize = Vector3.zero;

            InitSingingModel();

            // gamePaused is still false at this point. The button signal is not subscribed yet,
            // and the back button toggles only while recordIsPlaying. So this sets Time.timeScale
            // to 1 and shows the normal sprite.
            PauseGame(gamePaused);

            rsData.EnableRecordingBtnUi(true);

            // The first child image of the recordStart UI serves as the progress bar. It is
            // emptied here and filled in PlayRecordVideo.
            recordingImage = rsData.allMusicUiDic[RSInsType.recordStart].transform.GetChild(0).GetComponent<Image>();
            recordingImage.fillAmount = 0f;

            if (isPopupVideo)
            {
                shieldImage.SetActive(false);
                globalData.EnableVideoPopupLoading(false);
            }
            else if (sceneTransition != null)
            {
                sceneTransition.TransitionOut(() => Destroy(loadingUi));
            }

            // These listeners are added only after setup, so neither close nor button handling can
            // fire on a half-built scene.
            globalData.signalVideoPopupClose.AddListener(CloseVideoPopup);
            buttonClickSignal.AddListener(OnButtonClick);
            StartCoroutine(PlayRecordVideo());
        }

        /// <summary>
        /// Loads the recorded instrument item under a new parent and gives each loaded object an
        /// Animator running the singing controller. singingAnimator stays null until the loader
        /// callback runs, and then points at the last object handled.
        /// </summary>
        private void InitSingingModel()
        {
            GameObject singingParent = new GameObject("SingingParent_" + rsVideoData.roleId);
            CocoDressItemLoader itemLoader = singingParent.AddComponent<CocoDressItemLoader>();

            itemLoader.LoadItemDict(new List<string> { rsVideoData.instrumentId },
                (Dictionary<CocoDressItemHolder, List<GameObject>> itemDict) =>
                {
                    foreach (List<GameObject> itemList in itemDict.Values)
                    {
                        itemList.ForEach(item =>
                        {
                            singingAnimator = item.GetComponent<Animator>();
                            if (singingAnimator == null)
                            {
                                singingAnimator = item.AddComponent<Animator>();
                            }

                            singingAnimator.runtimeAnimatorController =
                                Resources.Load<RuntimeAnimatorController>(rsData.singingAnimPath);
                        });
                    }
                }, string.Empty);

            singingParent.transform.SetParent(environmentParent.transform);
            singingParent.transform.localPosition = Vector3.zero;
        }

        private void HideTargets()
        {
            for (int i = 0; i < hideParents.Length; i++)
            {
                hideParents[i].SetActive(false);
            }

            environmentParent.transform.localScale = Vector3.zero;
        }

        private void ShowTargets()
        {
            for (int i = 0; i < hideParents.Length; i++)
            {
                hideParents[i].SetActive(true);
            }

            environmentParent.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// VideoPause toggles the pause and VideoBack closes the replay; any other key is ignored.
        /// </summary>
        private void OnButtonClick(CocoUINormalButton button)
        {
            switch (button.ButtonKey)
            {
                case "VideoPause":
                    gamePaused = !gamePaused;
                    PauseGame(gamePaused);
                    break;
                case "VideoBack":
                    CloseVideoPopup();
                    break;
            }
        }

        /// <summary>
        /// Time.timeScale is global, so a paused replay freezes the whole game until
        /// PauseGame(false). It also stops Time.time and zeroes Time.deltaTime, which holds the
        /// playback clock and the progress bar.
        /// </summary>
        private void PauseGame(bool pause)
        {
            rsData.PauseAllIns(pause);
            pauseButton.sprite = pause ? pauseSprite : normalSprite;
            pauseButton.SetNativeSize();
            Time.timeScale = pause ? 0f : 1f;
        }

        private void LocationShownEvent(LocationResult locationResult)
        {
            if (rsData != null)
            {
                rsData.MuteAllIns(true);
            }
        }

        private void LocationClosedEvent(LocationResult locationResult)
        {
            // Sound comes back only if effect audio is not muted globally.
            if (!globalData.effectAudioMuted && rsData != null)
            {
                rsData.MuteAllIns(false);
            }
        }

        private IEnumerator PlayRecordVideo()
        {
            recordIsPlaying = true;

            RSInsType[] loopTypes =
            {
                RSInsType.piano,
                RSInsType.guitar,
                RSInsType.trumpet,
                RSInsType.drums,
                RSInsType.player,
                RSInsType.bgMusic,
                RSInsType.rightDisk
            };

            // Each listed type starts disabled, so the first recorded toggle for a channel turns
            // it on. player is the only type passed false as the second argument.
            foreach (RSInsType insType in loopTypes)
            {
                rsData.insEnableStatus[insType] = false;
                rsData.EnableLoopMusic(insType, false);
                rsData.StartLoopMusic(insType, insType != RSInsType.player, rsVideoData.audioStartTimeByPlayer);
            }

            // At 0.03125 per second the bar fills in 32 seconds. After that the clamp holds it at
            // 1, even if totalTime is longer.
            float fillSpeed = 0.03125f;

            rsData.enableRecordingSignal.Dispatch(true);

            // Elapsed time is measured with Time.time, so a pause delays every pending operation
            // by the length of the pause.
            float startTime = Time.time;
            float elapsedTime = Time.time - startTime;

            while (rsVideoData.totalTime > elapsedTime)
            {
                List<RSInsOperateData> operateList = rsVideoData.insOperateRecordList;
                // Operations are taken from the head of the list, so it must be sorted by
                // operationTime, and all operations already due fire in the same frame. The
                // removals consume rsVideoData's list, so it can be replayed only once.
                while (operateList.Count > 0 && operateList[0].operationTime <= elapsedTime)
                {
                    PlayRecordOperation(operateList[0]);
                    operateList.RemoveAt(0);
                }

                yield return new WaitForEndOfFrame();

                recordingImage.fillAmount = Mathf.Clamp(recordingImage.fillAmount + Time.deltaTime * fillSpeed, 0f, 1f);
                elapsedTime = Time.time - startTime;
            }

            rsData.enableRecordingSignal.Dispatch(false);
            recordIsPlaying = false;
            rsData.StartLoopMusic(RSInsType.player, false, 0f);

            if (isPopupVideo)
            {
                // In popup mode the popup is hidden before the teardown.
                globalData.EnableVideoPopup(false);
            }

            CloseVideoPopup();
        }

        private void PlayRecordOperation(RSInsOperateData operateData)
        {
            switch (operateData.operationType)
            {
                case RSInsType.piano:
                case RSInsType.guitar:
                case RSInsType.trumpet:
                case RSInsType.drums:
                case RSInsType.player:
                case RSInsType.bgMusic:
                    // Each operation flips the channel, so successive operations for one type
                    // alternate on and off. The clip index is stored before EnableLoopMusic
                    // applies the new state.
                    rsData.insEnableStatus[operateData.operationType] = !rsData.insEnableStatus[operateData.operationType];
                    rsData.insClipIndex[operateData.operationType] = operateData.clipIndex;
                    rsData.EnableLoopMusic(operateData.operationType, rsData.insEnableStatus[operateData.operationType]);
                    break;
                case RSInsType.pitchSlider:
                    rsData.SetPitchSliderValue(operateData.pitchValue);
                    break;
                case RSInsType.clap:
                case RSInsType.leftDisk:
                case RSInsType.rightDisk:
                case RSInsType.clapCheer:
                    // These types are replayed by whatever listens on operateUiByRecordSignal, not
                    // here.
                    rsData.operateUiByRecordSignal.Dispatch(operateData);
                    break;
                case RSInsType.animState:
                    PlayAnimByState(operateData.animState, operateData.animParaName, operateData.animParaValue, operateData.animTime);
                    break;
            }
        }

        /// <summary>
        /// Sets the optional float parameter, then plays the state on layer 0 from normalized time
        /// `time` on both animators, keeping player and instrument in step. Both animators must
        /// already be assigned.
        /// </summary>
        private void PlayAnimByState(string state, string paraName = "", float paraValue = 0f, float time = 0f)
        {
            if (!string.IsNullOrEmpty(paraName))
            {
                playerAnimator.SetFloat(paraName, paraValue);
                singingAnimator.SetFloat(paraName, paraValue);
            }

            playerAnimator.Play(state, 0, time);
            singingAnimator.Play(state, 0, time);
        }

        private void CloseVideoPopup()
        {
            if (isExiting)
            {
                return;
            }

            isExiting = true;

            // Unpausing first brings Time.timeScale back to 1. Otherwise the game would stay
            // frozen after this object is gone.
            if (gamePaused)
            {
                PauseGame(false);
            }

            environmentParent = null;
            globalData.curVideoJson = string.Empty;

            UnSubscribeFromBackButtonEvent();

            // The previous studio is unmuted only if the main sound layer is not muted.
            if (oldRsData != null && !soundManager.IsLayerMuted(SoundLayer.Main))
            {
                oldRsData.MuteAllIns(false);
            }

            RecordingStudioData.curRsData = oldRsData;

            canvasMusicParent = null;
            // Controllers are detached and references dropped so the replay's assets become
            // unreferenced before UnloadUnusedAssets.
            playerAnimator.runtimeAnimatorController = null;
            playerAnimator = null;
            singingAnimator.runtimeAnimatorController = null;
            singingAnimator = null;

            Destroy(curRoleEntity.gameObject);

            environmentParent = null;
            sceneTransition = null;

            rsData.CleanMusicUis();
            rsData = null;
            rsVideoData = null;
            pauseButton = null;
            normalSprite = null;
            pauseSprite = null;

            buttonClickSignal.RemoveListener(OnButtonClick);

            Destroy(gameObject);
            // Unloads what the replay loaded from Resources and forces a collection right after
            // the teardown.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        public void SubscribeToBackButtonEvent()
        {
            backButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }

        /// <summary>
        /// Always returns true. While the replay runs a back press toggles pause, and otherwise it
        /// does nothing; popup mode never subscribes.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            if (recordIsPlaying)
            {
                gamePaused = !gamePaused;
                PauseGame(gamePaused);
            }

            return true;
        }
    }
}
