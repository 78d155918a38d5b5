/*
 * Map button that flies into place and switches to its scene when clicked. On register it hides
 * its animated child at scale zero, stops it taking input, tints its images by lock state and
 * waits for the map's show-building signal; store updates re-run the tint. That signal starts a
 * state machine in Update that waits delayTime, grows the child while moving it along
 * allPathPoints, then enables input and starts a looping pulse. Press and release give scale
 * feedback, and a click either opens a limit popup for the Show scene or dispatches the scene
 * switch with a bounce.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TabTale;
using ZenmeNia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Game
{
    public class MapSceneSwitchButton : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Inject]
        public MapSceneData mapData { get; set; }

        [Inject]
        public CocoStoreUpdateStateSignal storeUpdateStateSingal { get; set; }

        [Inject]
        public GameGlobalData globalData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        public CocoSceneID sceneId;

        /// <summary>
        /// World-space control points for the appear path; moveParent.position is set from them,
        /// not localPosition.
        /// </summary>
        public Vector3[] allPathPoints;

        /// <summary>
        /// OnRegister replaces this with the child that holds SpriteChangeAnimation, so the
        /// inspector value is not kept.
        /// </summary>
        public Transform moveParent;

        public Text timeLockText;

        /// <summary>
        /// Duration of both the appear path and the grow tween in the Update state machine.
        /// </summary>
        private float timeDuration = 1.25f;

        public float delayTime = 1f;

        public float animTime = 0.4f;

        public float waitTime = 0.2f;

        public float lastAnimTime = 1.0f;

        public float lastWaitTime = 0.5f;

        public LeanTweenType animType = LeanTweenType.easeOutElastic;

        /// <summary>
        /// Update state: 0 idle, 1 reset, 2 waiting for delayTime, 3 moving along the path, 4
        /// finished. States 0 and 4 do nothing.
        /// </summary>
        private int btnStatus;

        private Coroutine timeCheckCoro;
        private Coroutine showClickCoro;

        private float timeCount = 0f;

        private float pathPercent = 0f;

        protected override void OnRegister()
        {
            base.OnRegister();
            moveParent = gameObject.GetComponentInChildren<SpriteChangeAnimation>().transform;
            moveParent.transform.localScale = Vector3.zero;
            // Raycasts stay off until the path animation ends, so the pointer handlers cannot fire
            // while the button is still flying in.
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

            // Registered here and removed in ShowButtonAnim, so only the first show-building
            // signal starts the animation.
            mapData.mapShowBuildingSignal.AddListener(ShowButtonAnim);
            InitStatus();
            storeUpdateStateSingal.AddListener(InitStatus);
        }

        protected override void OnUnRegister()
        {
            if (timeCheckCoro != null) {
                StopCoroutine(timeCheckCoro);
            }
            mapData.mapShowBuildingSignal.RemoveListener(ShowButtonAnim);
            storeUpdateStateSingal.RemoveListener(InitStatus);
            base.OnUnRegister();
        }

        private void InitStatus()
        {
            // remove old time check coro
            if (timeCheckCoro != null) {
                StopCoroutine(timeCheckCoro);
            }

            bool isLocked = globalData.IsSceneLock(sceneId);

            // Only active child Images are tinted. Locked gives 167/255 ≈ 0.655 grey on each
            // colour channel and unlocked gives white, with alpha kept either way.
            Image[] pChildImage = transform.GetComponentsInChildren<Image>(false);
            for (int i = 0; i < pChildImage.Length; i++) {
                Color pColor = pChildImage[i].color;
                pColor = isLocked ? new Color(167f / 255, 167 / 255f, 167 / 255f, pColor.a) : new Color(1, 1f, 1f, pColor.a);
                pChildImage[i].color = pColor;
            }
        }

        private IEnumerator StartTimeLockCheck(CocoSceneID pSceneId)
        {
            while (globalData.dailyRemaining.TotalSeconds > 0) {
                yield return new WaitForSeconds(1f); 
                timeLockText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", globalData.dailyRemaining.Hours, globalData.dailyRemaining.Minutes, globalData.dailyRemaining.Seconds);
            }

            // invitation pop up requires invitationNum >= 1, so here if invitationNum = 0, add it to be 1
            if (recordStateModel.invitationNum < 1) {
                recordStateModel.invitationNum = 1;
            }

            yield return new WaitForEndOfFrame();
            // re-check if it is still locked
            bool pIsLocked = globalData.IsSceneLock(sceneId); 
            timeLockText.transform.parent.gameObject.SetActive(pIsLocked);

            Image[] pChildImage = transform.GetComponentsInChildren<Image>(false);
            for (int i = 0; i < pChildImage.Length; i++) {
                Color pColor = pChildImage[i].color;
                pColor = pIsLocked ? new Color(167f / 255, 167 / 255f, 167 / 255f, pColor.a) : new Color(1, 1f, 1f, pColor.a);
                pChildImage[i].color = pColor;
            }

            yield return new WaitForEndOfFrame();

            while (CocoMainController.isPopupShowing) {
                yield return new WaitForEndOfFrame();
            }
            CocoMainController.ShowPopup("InvitationPopup", IModalMaskType.NonMasked);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Cancelling tweens on both objects stops the idle pulse while the button is pressed.
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.15f);
            LeanTween.cancel(moveParent.gameObject);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            LeanTween.scale(gameObject, Vector3.one, 0.15f);
            // Resets the child's scale before restarting the pulse, because the cancel on press
            // can leave it anywhere between 1 and 1.05.
            moveParent.localScale = Vector3.one;
            LeanTween.scale(moveParent.gameObject, Vector3.one * 1.05f, 1.5f).setLoopPingPong();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            CocoAudio.PlaySound(CocoAudioID.Button_Normal);

            // The Show scene is held behind a popup until insSceneEntered is set, except while
            // guideIndex is 2. Every other scene switches at once.
            if (sceneId == CocoSceneID.Show && !globalData.insSceneEntered && recordStateModel.guideIndex != 2) {
                CocoFlurry.LogEvent("Instrument_Invite_PopUp_Impression");
                CocoMainController.ShowPopup("Map_ShowLImitPopup", IModalMaskType.NonMasked);
            } else {
                LeanTween.cancel(moveParent.gameObject);
                mapData.mapSwitchSceneSignal.Dispatch(sceneId);
                ShowClickEffect();
            }
        }

        public void ShowClickEffect()
        {
            // A new click restarts the bounce rather than running two at once.
            if (showClickCoro != null) {
                StopCoroutine(showClickCoro);
            }
            showClickCoro = StartCoroutine(ShowClickEffectCoro());
        }

        private IEnumerator ShowClickEffectCoro()
        {
            float pEffectTime = 0.6f;
            float pTimeCount = Time.time + pEffectTime;
            float pCurValue = 0f;
            // x runs from 0 to 0.7 while y overshoots to 1.2, dips to 0.866 and settles at 1. The
            // scale uses the y of the interpolated point for the current progress.
            Vector3[] pAllPoints = new Vector3[]{
                new Vector3(0, 1, 0),
                new Vector3(0.1f, 1.2f, 0),
                new Vector3(0.2f, 0.866f, 0),
                new Vector3(0.3f, 1.134f, 0),
                new Vector3(0.4f, 0.934f, 0),
                new Vector3(0.5f, 1.066f, 0),
                new Vector3(0.6f, 0.98f, 0),
                new Vector3(0.7f, 1, 0)
            };
            Vector3 pCurPoint = CocoBezierPath.InterpPoint(pAllPoints, pCurValue);

            while (pTimeCount > Time.time) {
                this.transform.localScale = Vector3.one * pCurPoint.y;
                yield return new WaitForEndOfFrame();
                // Progress grows by deltaTime/0.6 each frame, so it reaches 1 when the 0.6 s run
                // ends.
                pCurValue += Time.deltaTime * 1f / pEffectTime;
                pCurPoint = CocoBezierPath.InterpPoint(pAllPoints, pCurValue);
            }
        }

        private void Update()
        {
            switch (btnStatus) {
                case 1:
                    // State 1 hides the child and schedules the start delayTime seconds ahead.
                    moveParent.transform.localScale = Vector3.zero;
                    timeCount = Time.time + delayTime;
                    btnStatus = 2;
                    break;
                case 2:
                    if (timeCount < Time.time) {
                        btnStatus = 3;
                        pathPercent = 0;
                        timeCount = Time.time + 1.25f;
                        LeanTween.scale(moveParent.gameObject, Vector3.one * 1f, timeDuration).setEase(LeanTweenType.easeOutBack);
                    }
                    break;
                case 3:
                    if (pathPercent < 1f) {
                        // Progress advances by deltaTime/timeDuration and is clamped to 1; at 60
                        // fps that is about 0.0133 per frame, or roughly 75 frames. On the frame
                        // after it reaches 1, the else branch places the child at the end point,
                        // unblocks input and starts the pulse.
                        pathPercent = Mathf.Clamp(pathPercent + Time.deltaTime * 1f / timeDuration, 0, 1f);
                        moveParent.position = CocoBezierPath.InterpPoint(allPathPoints, pathPercent);
                    } else {
                        pathPercent = 1f;
                        moveParent.position = CocoBezierPath.InterpPoint(allPathPoints, pathPercent);
                        btnStatus = 4;
                        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        LeanTween.scale(moveParent.gameObject, Vector3.one * 1.05f, 1.5f).setLoopPingPong();
                    }
                    break;
            }
        }

        private IEnumerator StartAppearProgress()
        {
            moveParent.transform.localScale = Vector3.zero;
            yield return new WaitForSeconds(delayTime);

            float pPercent = 0f;
            float pTimeDuration = 1.25f;
            float pTimeCount = Time.time + pTimeDuration;

            LeanTween.scale(moveParent.gameObject, Vector3.one * 1f, pTimeDuration).setEase(LeanTweenType.easeOutBack);

            while (pTimeCount >= Time.time) {
                moveParent.position = CocoBezierPath.InterpPoint(allPathPoints, pPercent);
                pPercent = Mathf.Clamp(pPercent + Time.deltaTime * 1f / pTimeDuration, 0, 1f);
                yield return new WaitForEndOfFrame();
            }

            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
            LeanTween.scale(moveParent.gameObject, Vector3.one * 1.05f, 1.5f).setLoopPingPong();
        }

        public void ShowButtonAnim()
        {
            mapData.mapShowBuildingSignal.RemoveListener(ShowButtonAnim);
            // Setting the state to 1 hands control to Update on the next frame.
            btnStatus = 1;
        }
    }
}
