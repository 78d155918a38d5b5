/*
 * Runs a lucky-bag reveal screen. One second after start, a swipe or the back button opens the
 * bag. Opening plays the open animations, creates a random collectible bear and stages lights,
 * fireworks and sounds around it. Once the reveal reaches its fly stage, a tap, the back button or
 * the end of the timed sequence sends the bear to the collection button, dispatches ShowState.Over
 * and destroys the view. Stage is shared through two flags: isCanOpenBag is set by ShowHandTip and
 * cleared on opening, and isCanFlyBear is set late in ShowBear.
 */
using System.Collections;
using UnityEngine;
using ZenmeNia;
using strange.extensions.mediation.impl;
using TabTale;
using System.Collections.Generic;

namespace Game
{
    public class GameShowLuckBagView : GameView, IBackButtonListener
    {       
        [SerializeField]
        private RuntimeAnimatorController bearPoseAnimator;

        [SerializeField]
        private GameObject btnCollection;

        [SerializeField]
        private GameObject btnMap;

        [SerializeField]
        private GameObject particleParent;

        [SerializeField]
        private GameObject bearParent;

        [SerializeField]
        private GameObject Head;

        [SerializeField]
        private GameObject tipLine;

        [SerializeField]
        private GameObject light01;

        [SerializeField]
        private GameObject light02;

        public Animator targetAnimator;
        public Animator bearAnimator;

        private Camera UICamera;
        private GameObject bear;

        /// <summary>
        /// Gates opening by swipe or back button; it is true from one second after Start until
        /// OnOpenBag runs.
        /// </summary>
        private bool isCanOpenBag;
        /// <summary>
        /// True only in the late part of ShowBear; the tap and back-button paths clear it before
        /// starting BearToBtn, so each of them starts the flight at most once.
        /// </summary>
        private bool isCanFlyBear;
        private bool isStopHandTip;
        /// <summary>
        /// Handle kept so BearToBtn can stop the reveal sequence, which would otherwise reach its
        /// own BearToBtn call after a skip.
        /// </summary>
        private Coroutine showBearCoroutine;

        [Inject]
        public GameFingerGestureControl fingerGestureControl { get; set; }
        [Inject]
        public CocoRoleControl roleControl { get; set; }
        [Inject]
        public GameShowChangeStateSignal changeStateSignal { get; set; }
        [Inject]
        public GameHandTipShowSignal handTipShowSignal { get; set; }
        [Inject]
        public GameHandTipHideSignal handTipHideSignal { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [SerializeField]
        private ParticleSystem bearPs;

        protected override void Start()
        {
            base.Start();
            tipLine.SetActive(false);

            // Found by tag; BearToBtn uses it to project the collection button into screen space.
            UICamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
            StartCoroutine(ShowHandTip());

            soundManager.PlaySound(new List<string> { "button_click_011" }, SoundLayer.Main);
            
            // Both lights are tipped 90 degrees on X and then spin around local up without end
            // (setRepeat(-1)), in opposite directions, at 10 s and 12 s per turn.
            light01.transform.localEulerAngles = new Vector3(90, 0, 0);
            LeanTween.rotateAroundLocal(light01, Vector3.up, 360, 10).setRepeat(-1);
            light02.transform.localEulerAngles = new Vector3(90, 0, 0);
            LeanTween.rotateAroundLocal(light02, Vector3.up, -360, 12).setRepeat(-1);
        }

        /// <summary>
        /// Opening is only allowed one second after start. When showTimes is 1 the hint is shown
        /// once and left up, unless a touch came first. Otherwise it cycles: hide, wait 5 s, show,
        /// wait 5.2 s, until isStopHandTip is set.
        /// </summary>
        IEnumerator ShowHandTip()
        {
            yield return new WaitForSeconds(1.0f);

            isCanOpenBag = true;
            tipLine.SetActive(true);

            if (recordStateModel.showTimes == 1 && !isStopHandTip)
            {
                // Every hint show and hide in this view passes 3, so the hides elsewhere clear
                // this same hint.
                handTipShowSignal.Dispatch(3, true, new Vector3[] { new Vector3(-180, 140, 0), new Vector3(210, 125, 0) });
            }
            else
            {
                // Each pass starts with a hide, so the hint stays hidden 5 s and then shows for
                // 5.2 s; the check before showing stops a touch during the wait from bringing it
                // back.
                while (!isStopHandTip)
                {
                    handTipHideSignal.Dispatch(3);
                    yield return new WaitForSeconds(5f);
                    if (!isStopHandTip)
                        handTipShowSignal.Dispatch(3, true, new Vector3[] { new Vector3(-180, 140, 0), new Vector3(210, 125, 0) });

                    yield return new WaitForSeconds(5.2f);
                }
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            // Registered here and removed in RemoveListeners; the drag listener is also dropped
            // early after a successful swipe.
            fingerGestureControl.AddDownListener(OnPointerDown);
            fingerGestureControl.AddDragListener(ProcessDragGesture);

            SubscribeToBackButtonEvent();
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            fingerGestureControl.RemoveDownListener(OnPointerDown);
            fingerGestureControl.RemoveDragListener(ProcessDragGesture);

            UnSubscribeFromBackButtonEvent();
        }

        /// <summary>
        /// A tap after the reveal skips the remaining wait: the bear flies to the collection button
        /// at once.
        /// </summary>
        public void OnPointerDown(FingerDownEvent eventData)
        {
            if(isCanFlyBear)
            {
                isCanFlyBear = false;
                StartCoroutine(BearToBtn());
            }
        
            // Any touch ends the hint loop for good, including touches made before the bag is
            // opened.
            isStopHandTip = true;
            handTipHideSignal.Dispatch(3);
            StopCoroutine(ShowHandTip());
        }

        private void ProcessDragGesture(DragGesture pGesture)
        {
            if (!isCanOpenBag)
                return;

            // Only the Ended phase is used, so each swipe is judged once, on its total movement.
            ContinuousGesturePhase phase = (pGesture as ContinuousGesture).Phase;
            if (phase != ContinuousGesturePhase.Ended)
                return;

            // Squared length over 6 means a movement longer than about 2.45 units: a total move of
            // (2,2) gives 8 and opens the bag, while (1,2) gives 5 and is ignored.
            if (pGesture.TotalMove.sqrMagnitude > 6)
            {
                // Dropped before opening so later swipes cannot call OnOpenBag again.
                fingerGestureControl.RemoveDragListener(ProcessDragGesture);

                OnOpenBag();
            }
        }

        private void OnOpenBag()
        {
            // The analytics event is sent only when guideIndex is 3.
            if(recordStateModel.guideIndex == 3)
            {
                CocoFlurry.LogEvent("FirstTimeFlow_9b_Show_Collectible_Opened");
            }

            // Cleared first so a following back press sends the bear instead of reopening the bag.
            isCanOpenBag = false;

            handTipHideSignal.Dispatch(3);
            tipLine.SetActive(false);

            Debug.LogError("LuckBag Open ");

            targetAnimator.Play("open");
            bearAnimator.Play("open");

            soundManager.PlaySound(new List<string> { "button_click_013" }, SoundLayer.Main);

            showBearCoroutine = StartCoroutine(ShowBear());
        }

        IEnumerator ShowBear()
        {
            // Kept false through the first second so a tap or back press cannot send the bear
            // before it has been placed.
            isCanFlyBear = false;

            // CreateBear returns at once if a bear exists, so the counters and save data change
            // only once per view.
            CreateBear();

            LeanTween.scale(light01, Vector3.zero, 0.5f);
            LeanTween.scale(light02, Vector3.zero, 0.5f);

            yield return new WaitForEndOfFrame();

            btnCollection.SetActive(true);
            bear.SetActive(true);

            CocoLoad.SetParent(bear, bearParent.transform, CocoLoad.TransStayOption.Non);

            // The bear and every descendant, inactive ones included, are moved to this view's
            // layer.
            bear.layer = gameObject.layer;

            Transform[] childrens = bear.GetComponentsInChildren<Transform>(true);
            foreach (Transform trans in childrens)
            {
                trans.gameObject.layer = gameObject.layer;
            }

            // Scale and Y are set in bearParent's local space, after reparenting.
            bear.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            bear.transform.SetLocal_Y(-0.015f);

            yield return new WaitForSeconds(1f);

            CocoLoad.InstantiateOrCreate("particle_fireworks_01", particleParent.transform, CocoLoad.TransStayOption.Local);
            soundManager.PlaySound(new List<string> { "button_click_09_firework" }, SoundLayer.Main);


            // The lights grow back after a 0.5 s delay, to 0.01 and 0.008 scale.
            LeanTween.scale(light01, Vector3.one * 0.01f, 0.5f).setDelay(0.5f);
            LeanTween.scale(light02, Vector3.one * 0.008f, 0.5f).setDelay(0.5f);

            soundManager.PlaySound(new List<string> { "button_click_10_unlock" }, SoundLayer.Main);

            // From here, a tap or back press skips the remaining 4 s of waiting (1 s plus 3 s).
            isCanFlyBear = true;

            bearPs.Play();

            yield return new WaitForSeconds(1f);

            soundManager.PlaySound(new List<string> { "show_yay" }, SoundLayer.Main);

            yield return new WaitForSeconds(3f);

            // Without a skip, the bear flies about 5 s after opening: 1 s, then 1 s, then 3 s.
            StartCoroutine(BearToBtn());
        }

        IEnumerator BearToBtn()
        {
            light01.SetActive(false);
            light02.SetActive(false);
            bearPs.gameObject.SetActive(false);

            // Stops ShowBear so it cannot start a second flight after a skip.
            StopCoroutine(showBearCoroutine);

            Vector3 screenPos = UICamera.WorldToScreenPoint(btnCollection.transform.position);

            Debug.LogError("screenPos : " + screenPos);

            // A z of 0.5 makes ScreenToWorldPoint on the main camera return a point 0.5 units in
            // front of it, under the button's screen position.
            screenPos.z = 0.5f;
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(screenPos);
            // The move and the shrink to zero both take 0.5 s, matching the wait below.
            LeanTween.move(bear, targetPos, 0.5f);
            LeanTween.scale(bear, Vector3.zero, 0.5f);

            yield return new WaitForSeconds(0.5f);

            changeStateSignal.Dispatch(ShowState.Over);

            btnCollection.SetActive(false);

            // The bear's tweens are cancelled before it is destroyed.
            LeanTween.cancel(bear);

            Destroy(bear);

            btnMap.SetActive(false);
            // Destroying the view also ends its running coroutines, including the hint loop.
            Destroy(gameObject);
        }

        private void CreateBear()
        {
            if (bear != null)
                return;

            // The completed-show count goes up here, when the bear is created, before any flight.
            recordStateModel.showCompletedTimes++;

            GameCollectionData collectionData = GameCollectionData.Instance;

            int createChildIndex = collectionData.CreateRandomIndex();
            CollectItemData itemData = collectionData.GetCollectionItem(createChildIndex);

            // The random index is stored as addIndex, and its count rises by one, so a count of 2
            // becomes 3.
            collectionData.recordData.addIndex = createChildIndex;

            int currentChildNum = collectionData.GetCollectionCount(createChildIndex);
            collectionData.SetCollectionCount(createChildIndex, currentChildNum + 1);

            CocoRoleEntity childRole = collectionData.CreateBear(itemData, false);
            // Created inactive; ShowBear activates it one frame later, after reparenting.
            childRole.gameObject.SetActive(false);

            bear = childRole.gameObject;
        }

        #region IBackButtonListener API
        [Inject]
        public BackButtonService backButtonService { get; set; }

        public void SubscribeToBackButtonEvent()
        {
            backButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }

        public bool HandleBackButtonPress()
        {
            return OnBackButtonPress();
        }
        #endregion

        protected bool OnBackButtonPress()
        {
            // While touch is disabled the press is consumed with no action; every path returns
            // true, so the press always counts as handled.
            if (!CocoMainController.Instance.TouchEnable)
                return true;

            if (isCanOpenBag)
            {
                OnOpenBag();
            }
            else if (isCanFlyBear)
            {
                isCanFlyBear = false;
                StartCoroutine(BearToBtn());                
            }

            return true;
        }
    }
}
