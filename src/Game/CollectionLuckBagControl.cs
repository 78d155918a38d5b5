/*
 * Runs a collection-screen "luck bag" that hands out one random bear, with its state kept in two
 * enums. LockStatus decides what a tap on the bag does: open it, play a rewarded ad, open the mini
 * store, or nothing. BagStatus follows the reveal sequence: bag zoomed in, dragged open to show
 * the bear, then tapped away. InitLuckBagStatus picks the lock from purchases and ad readiness,
 * and runs a countdown coroutine while a 4-hour cooldown is pending. Store and ad-status signals
 * call it again, and the back button walks the same sequence as gestures.
 */
using System.Collections;
using UnityEngine;
using TabTale;
using strange.extensions.mediation.impl;
using ZenmeNia;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game
{
    public class CollectionLuckBagControl : TabTale.GameView, IBackButtonListener
    {
        /// <summary>
        /// Phase of the reveal sequence. StartReward only acts in None, and the back-button handler
        /// uses it to advance or swallow presses; Animing marks transitions where input must not
        /// start another step.
        /// </summary>
        enum BagStatus
        {
            None = 0,
            Animing = 1,// on Animing
            BagShowed = 2, // luckBag showed
            BearShowed = 3, // get bear showed
            Finished = 4,
            WatchingRv = 5
        }
        /// <summary>
        /// Chosen in InitLuckBagStatus and its coroutines and read by StartReward to pick what a
        /// tap on the bag does; the field starts at NotAvailable, so taps are ignored until a
        /// status is computed.
        /// </summary>
        enum LockStatus
        {
            Available = 0,//可点击
            Rv = 1,//视频
            TimeLocked = 2,//时间锁
            NotAvailable = 3 //不可点击
        }


        /// <summary>
        /// Key sent with the ad request and compared in RewardResultEvent, so results for ads shown
        /// elsewhere are ignored.
        /// </summary>
        const string rvKey = "CollectionLuckBag";

        public GameObject luckBag;

        public GameObject grayMask;

        public GameObject shieldMask;

        public GameObject getfreeUi;

        public GameObject timeCountParent;

        public GameObject lightEffect;

        public GameObject lineParent;

        public GameObject pathPart;

        bool luckBagAvaiable;

        LockStatus lockStatus = LockStatus.NotAvailable;

        // bear result
        public GameObject bearParent;

        public GameObject particleParent;

        /// <summary>
        /// Resting local position of the bag. Its x is taken from getfreeUi's world x in Start and
        /// y is fixed; z is switched between 0.09 at rest and -7 while zoomed in front of the
        /// masks.
        /// </summary>
        Vector3 luckBagStarPos;

        public Button bgBtn;

        BagStatus bagStatus = BagStatus.None;

        /// <summary>
        /// Tracks whether ProcessDragGesture is registered, so each removal path unregisters it at
        /// most once and StartShowLuckBag does not add it twice.
        /// </summary>
        bool isAddDragListener;

        Coroutine checkNoAdsCoro;

        Coroutine checkRvCoro;

        /// <summary>
        /// Where the bear stood and under which parent before it was moved under bearParent;
        /// StartHideBear puts it back there.
        /// </summary>
        Vector3 recordBearPos;

        Transform recordBearParent;

        CocoRoleEntity curRole;

        int curRoleIndex;

        [Inject]
        public GameFingerGestureControl fingerGestureControl { get; set; }

        [Inject]
        public CocoRoleControl roleControl { get; set; }

        [Inject]
        public CocoStoreControl storeControl { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public UpdateRvStatusSignal updateRvStatusSignal { get; set; }

        [Inject]
        public CocoStoreUpdateStateSignal updateStateSignal { get; set; }

        [Inject]
        public GameCollectionData collectionData { get; set; }

        [Inject]
        public GameGlobalData globalData { get; set; }

        protected override void Start()
        {
            base.Start();

            // Used by ProcessTapGesture to turn tap screen positions into world points.
            rootCamera = GetComponentInParent<Camera>();

            SubscribeToBackButtonEvent();

            bgBtn.transform.parent.gameObject.SetActive(false);
            lightEffect.SetActive(false);
            lineParent.SetActive(false);
            grayMask.SetActive(false);

            getfreeUi.SetActive(false);
            timeCountParent.SetActive(false);
            luckBagStarPos = new Vector3(getfreeUi.transform.position.x, -4.9f, 0.04f);

            luckBag.SetActive(false);

            // Computes the first lock state. The listeners below rerun it when purchases or ad
            // availability change, but it does nothing unless the bag is idle.
            InitLuckBagStatus();

            updateStateSignal.AddListener(InitLuckBagStatus);
            updateRvStatusSignal.AddListener(InitLuckBagStatus);
            rewardAdResultSignal.AddListener(RewardResultEvent);
        }

        /// <summary>
        /// Undoes every subscription from Start and any gesture listener still registered from an
        /// unfinished reveal.
        /// </summary>
        protected override void RemoveListeners()
        {
            UnSubscribeFromBackButtonEvent();

            rewardAdResultSignal.RemoveListener(RewardResultEvent);

            updateStateSignal.RemoveListener(InitLuckBagStatus);

            updateRvStatusSignal.RemoveListener(InitLuckBagStatus);

            fingerGestureControl.RemoveTapListener(ProcessTapGesture);

            if (isAddDragListener)
            {
                fingerGestureControl.RemoveDragListener(ProcessDragGesture);
                isAddDragListener = false;
            }

            base.RemoveListeners();
        }


        /// <summary>
        /// Stopping the shake animation can leave the bag tilted, so rotation is reset to zero.
        /// </summary>
        void EnableLuckBagShaking(bool pEnable)
        {
            if (pEnable)
                luckBag.GetComponent<Animation>().Play();
            else
            {
                luckBag.GetComponent<Animation>().Stop();
                luckBag.transform.localEulerAngles = Vector3.zero;
            }
        }

        void InitLuckBagStatus()
        {
            // Any status other than None means a sequence or ad is in progress; rebuilding the UI
            // then would break it, so the call is dropped.
            if (bagStatus != BagStatus.None)
                return;

            watchedRv = false;
            bagStatus = BagStatus.None;

            shieldMask.SetActive(false);
            grayMask.SetActive(false);
            getfreeUi.SetActive(false);
            timeCountParent.SetActive(false);

            luckBag.SetActive(false);
            luckBagStarPos.z = 0.09f;
            luckBag.transform.localPosition = luckBagStarPos;
            luckBag.transform.localEulerAngles = Vector3.zero;
            luckBag.transform.localScale = Vector3.one * 55;
            EnableLuckBagShaking(true);

            CommonHandTip.hideComHandTipSignal.Dispatch(20);

            // Both countdowns write lockStatus and the timer text, so the old ones are stopped
            // before one is started.
            if (checkNoAdsCoro != null)
                StopCoroutine(checkNoAdsCoro);
            if (checkRvCoro != null)
                StopCoroutine(checkRvCoro);
            // Full version: always available. NoAds: available after the cooldown. Otherwise a
            // ready rewarded ad is required; without one the bag stays hidden and taps do nothing.
            if (storeControl.IsPurchased(CocoStoreID.FullVersion))
            {
                luckBag.SetActive(true);
                lockStatus = LockStatus.Available;
            }
            else if (storeControl.IsPurchased(CocoStoreID.NoAds))
            {
                checkNoAdsCoro = StartCoroutine(CheckTimeCountByNoAds());
            }
            else
            {
                if (CocoMainController.AdsControl.rewardedAds.IsAdReady())
                {
                    luckBag.SetActive(true);
                    checkRvCoro = StartCoroutine(CheckTimeCountByRv());
                }
                else
                {
                    lockStatus = LockStatus.NotAvailable;
                    RvFlurryEvent(false);
                    CommonHandTip.hideComHandTipSignal.Dispatch(21);
                }
            }
        }

        /// <summary>
        /// Countdown for NoAds owners. With no cooldown left the bag is available at once;
        /// otherwise it stops shaking, shows the timer and becomes Available when the timer reaches
        /// zero, without needing an ad.
        /// </summary>
        IEnumerator CheckTimeCountByNoAds()
        {
            luckBag.SetActive(true);

            if (remainingTime.TotalSeconds <= 0)
            {
                lockStatus = LockStatus.Available;
                yield break;
            }

            CocoFlurry.LogEvent("Bag_timerlocked_impression");

            EnableLuckBagShaking(false);

            lockStatus = LockStatus.TimeLocked;
            timeCountParent.SetActive(true);
            Text pTimeText = timeCountParent.GetComponentInChildren<Text>();
            // Reads remainingTime on each pass, so the text follows the clock, e.g. 1 h 30 min
            // left shows "01:30:00". Hours never exceed 23 here because the cooldown is at most 4
            // hours.
            while (remainingTime.TotalSeconds > 0)
            {
                pTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                yield return new WaitForSeconds(1f);
            }

            EnableLuckBagShaking(true);
            lockStatus = LockStatus.Available;
            timeCountParent.SetActive(false);
        }

        /// <summary>
        /// Countdown for users without purchases. An expired cooldown shows the "get free" prompt
        /// and sets Rv, so the next tap plays an ad. After a countdown it calls InitLuckBagStatus
        /// again, which rechecks purchases and ad readiness.
        /// </summary>
        IEnumerator CheckTimeCountByRv()
        {
            if (remainingTime.TotalSeconds <= 0)
            {
                // An Available lock is left as it is, so the prompt is not shown over a bag that
                // opens without an ad.
                if (lockStatus != LockStatus.Available)
                {
                    getfreeUi.SetActive(true);
                    lockStatus = LockStatus.Rv;
                    RvFlurryEvent(true);
                }

                luckBag.SetActive(true);
                yield break;
            }

            CocoFlurry.LogEvent("Bag_timerlocked_impression");

            EnableLuckBagShaking(false);

            lockStatus = LockStatus.TimeLocked;
            timeCountParent.SetActive(true);
            Text pTimeText = timeCountParent.GetComponentInChildren<Text>();
            while (remainingTime.TotalSeconds > 0)
            {
                pTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                yield return new WaitForSeconds(1f);
            }

            EnableLuckBagShaking(true);
            timeCountParent.SetActive(false);
            getfreeUi.SetActive(true);
            lockStatus = LockStatus.Rv;
            luckBag.SetActive(true);

            InitLuckBagStatus();
        }

        /// <summary>
        /// Time until the cooldown ends; zero or negative means it has passed. StartHideBear sets
        /// luckBagTime to four hours ahead, e.g. a bear closed at 10:00 unlocks at 14:00.
        /// </summary>
        TimeSpan remainingTime
        {
            get
            {
                return recordStateModel.luckBagTime - DateTime.Now;
            }
        }

        public void StartReward()
        {
            // Taps are ignored while a bear is out, the shield mask blocks input, the lock is
            // NotAvailable, or a reveal or ad is in progress.
            if (collectionData.bearStatus != BearStatus.Hide || shieldMask.activeSelf || lockStatus == LockStatus.NotAvailable || bagStatus != BagStatus.None)
                return;

            CocoAudio.PlaySound("button_click_011", false);

            // if rv available
            if (lockStatus == LockStatus.Rv)
            {
                RvClickedFlurryEvent();
                getfreeUi.SetActive(false);
                bagStatus = BagStatus.WatchingRv;
                requestRewardAdsSignal.Dispatch(new GameElementData(GameElementType.State, rvKey, 1));
                // Both audio channels are muted for the ad. RewardResultEvent restores them from
                // the mute preferences.
                globalData.bgMusicOn = false;
                globalData.effectAudioOn = false;
            }
            else if (lockStatus == LockStatus.TimeLocked)
            {
                // A time-locked tap logs how many bear types are collected and opens the
                // full-version mini store popup.
                System.Collections.Generic.Dictionary<string, object> pCKParams = new System.Collections.Generic.Dictionary<string, object>();
                pCKParams.Add("Bears_collected", collectionData.GetToatalCollectionTypeCount());
                CocoFlurry.LogEvent("Bag_timerlocked_Click", pCKParams);

                MiniStoreManager.MiniStoreOpenType = CocoMiniStoreOpenType.ItemClickMiniStore;
                MiniStoreManager.MiniStoreID = CocoStoreID.FullVersion;
                CocoMainController.ShowPopup("Store_Mini_FullVersion", IModalMaskType.NonMasked, CocoAudioID.None);
            }
            else
            {
                // StartCoroutine runs StartShowLuckBag up to its first yield right away, so
                // bagStatus is already Animing when this method returns.
                StartCoroutine(StartShowLuckBag());
                shieldMask.SetActive(true);
                EnableLuckBagShaking(false);
            }
        }

        /// <summary>
        /// Zooms the bag from its resting spot to the centre (scale 55 to 250 over 0.4 s), then
        /// shows the light and the drag guide line, and enables both the drag that opens it and the
        /// background tap that closes it.
        /// </summary>
        IEnumerator StartShowLuckBag()
        {
            bagStatus = BagStatus.Animing;

            yield return new WaitForEndOfFrame();

            shieldMask.SetActive(true);
            grayMask.SetActive(true);

            luckBag.SetActive(true);
            luckBagStarPos.z = -7f;
            luckBag.transform.localPosition = luckBagStarPos;


            LeanTween.moveLocal(luckBag, new Vector3(0, -5.7f, -7f), 0.4f);
            LeanTween.scale(luckBag, Vector3.one * 250, 0.4f);

            yield return new WaitForSeconds(0.4f);

            lightEffect.SetActive(true);
            lineParent.SetActive(true);

            // The hand tip is shown along the guide line, between its children at index 1 and 2,
            // so the line object needs at least three children.
            CommonHandTip.showComHandTipSignal.Dispatch(20, false, new Vector3[] { lineParent.transform.GetChild(1).position, lineParent.transform.GetChild(2).position });
            if (!isAddDragListener)
            {
                fingerGestureControl.AddDragListener(ProcessDragGesture);
                isAddDragListener = true;
            }

            bgBtn.transform.parent.gameObject.SetActive(true);

            // This listener is removed in StartHideLuckBag and StartShowRewardBear; otherwise a
            // later reveal would add it a second time.
            bgBtn.onClick.AddListener(StartHideLuckBag);
            bagStatus = BagStatus.BagShowed;
        }

        /// <summary>
        /// Closes the zoomed bag without opening it. Listeners are removed first, and bagStatus
        /// returns to None only when the scale tween completes, so no new reveal can start during
        /// the 0.4 s shrink.
        /// </summary>
        public void StartHideLuckBag()
        {
            CommonHandTip.hideComHandTipSignal.Dispatch(20);

            bgBtn.onClick.RemoveListener(StartHideLuckBag);

            if (isAddDragListener)
            {
                fingerGestureControl.RemoveDragListener(ProcessDragGesture);
                isAddDragListener = false;
            }

            bgBtn.transform.parent.gameObject.SetActive(false);

            lightEffect.SetActive(false);
            lineParent.SetActive(false);
            grayMask.SetActive(false);

            luckBagStarPos.z = 0.09f;
            LeanTween.moveLocal(luckBag, luckBagStarPos, 0.4f);
            // The tween on scale carries the completion callback; the move tween is set to the
            // same 0.4 s.
            LeanTween.scale(luckBag, Vector3.one * 55, 0.4f).setOnComplete(() =>
            {
                shieldMask.SetActive(false);
                EnableLuckBagShaking(true);
                bagStatus = BagStatus.None;
            });
        }

        /// <summary>
        /// Opens the bag. It picks a random collection entry, adds one to its count (noting whether
        /// an ad paid for it), and enables only the matching bear model. It poses the bear, plays
        /// the open animation and effects, and flies the bear along a Bezier path while turning it
        /// 180°. Tapping is then enabled to close it.
        /// </summary>
        IEnumerator StartShowRewardBear()
        {
            bgBtn.transform.parent.gameObject.SetActive(false);
            // A drag or a back press reveals the bear, so the bag's click and drag listeners go for both.
            bgBtn.onClick.RemoveListener(StartHideLuckBag);
            if (isAddDragListener)
            {
                fingerGestureControl.RemoveDragListener(ProcessDragGesture);
                isAddDragListener = false;
            }
            bagStatus = BagStatus.Animing;
            CommonHandTip.hideComHandTipSignal.Dispatch(20);
            lightEffect.SetActive(false);
            lineParent.SetActive(false);

            // The count goes up before any animation, so the reward is recorded even if the
            // sequence is cut short.
            curRoleIndex = collectionData.CreateRandomIndex();
            int count = collectionData.GetCollectionCount(curRoleIndex);
            collectionData.SetCollectionCount(curRoleIndex, count + 1, watchedRv);

            CollectItemData item = collectionData.GetCollectionItem(curRoleIndex);

            // Models are matched by GameObject name to the item's bearName. If none matches,
            // curRole stays at its previous value or null.
            for (int i = 0; i < collectionData.bearRoles.Length; ++i)
            {
                if (collectionData.bearRoles[i].name == item.bearName)
                {
                    curRole = collectionData.bearRoles[i];
                    roleControl.CurRole = curRole;
                }
                else
                    collectionData.bearRoles[i].gameObject.SetActive(false);
            }

            curRole.gameObject.SetActive(true);

            collectionData.CreateBear(item, curRole);

            recordBearParent = curRole.transform.parent;
            recordBearPos = curRole.transform.position;
            curRole.gameObject.SetActive(true);
            // Animator states are named by zero-based pose index, e.g. poseIndex 3 plays state
            // "2". It starts at half its length, and Update(0f) applies that pose right away.
            curRole.Animation.animator.Play((item.poseIndex - 1).ToString(), 0, 0.5f);
            curRole.Animation.animator.Update(0f);
            curRole.transform.SetParent(bearParent.transform);
            curRole.transform.localPosition = Vector3.zero;
            curRole.transform.localScale = Vector3.one * 0.2f;
            curRole.transform.localEulerAngles = Vector3.zero;

            bearParent.transform.localPosition = new Vector3(0,-2.74f,-2.14f);
            bearParent.transform.localScale = Vector3.one*125;
            bearParent.transform.localEulerAngles = Vector3.zero;

            yield return new WaitForEndOfFrame();

            CocoAudio.PlaySound("button_click_013", false);
            luckBag.GetComponentInChildren<Animator>().Play("open");

            yield return new WaitForSeconds(1f);

            CocoAudio.PlaySound("button_click_10_unlock", false);

            yield return new WaitForEndOfFrame();

            CocoLoad.InstantiateOrCreate("particle_fireworks_01", particleParent.transform, CocoLoad.TransStayOption.Local);

            CocoAudio.PlaySound("button_click_09_firework", false);

            float pAnimTime = 1f;

            LeanTween.rotateY(bearParent, 180, pAnimTime);
            LeanTween.scale(curRole.gameObject, Vector3.one, pAnimTime);
            // Path control points are the world positions of pathPart's children, in order.
            Vector3[] pPathPoints = new Vector3[pathPart.transform.childCount];
            for (int i = 0; i < pathPart.transform.childCount; ++i)
                pPathPoints[i] = pathPart.transform.GetChild(i).position;

            float pTimeCount = Time.time + pAnimTime;
            float pPercent = 0;
            // The loop is timed by Time.time, while pPercent grows by deltaTime / pAnimTime each
            // frame (about 0 to 1 over one second). The last position can fall a little short of
            // the path end.
            while (pTimeCount > Time.time)
            {
                pPercent += Time.deltaTime * 1 / pAnimTime;

                bearParent.transform.position = CocoBezierPath.InterpPoint(pPathPoints, pPercent);

                yield return new WaitForEndOfFrame();
            }

            lightEffect.SetActive(true);

            // just for show bear 
            CocoAudio.PlaySound("show_yay", false);

            // A second hand tip with a fixed position prompts the tap that closes the bear.
            CommonHandTip.showComHandTipSignal.Dispatch(20, true, new Vector3[] { new Vector3(50, -50, -500) });

            fingerGestureControl.AddTapListener(ProcessTapGesture);

            bagStatus = BagStatus.BearShowed;

        }

        /// <summary>
        /// Puts the bear back under its old parent at its old position at scale 1 and announces the
        /// index just collected. After 0.5 s it starts the 4-hour cooldown, resets the bag to None
        /// and rebuilds the lock state.
        /// </summary>
        IEnumerator StartHideBear()
        {
            bagStatus = BagStatus.Animing;
            fingerGestureControl.RemoveTapListener(ProcessTapGesture);

            CommonHandTip.hideComHandTipSignal.Dispatch(20);

            lightEffect.SetActive(false);
            grayMask.SetActive(false);

            curRole.transform.SetParent(recordBearParent);
            curRole.transform.position = recordBearPos;
            curRole.transform.localScale = Vector3.one;
            curRole.transform.localEulerAngles = Vector3.zero;

            collectionData.SignalGetADBear.Dispatch(curRoleIndex);

            yield return new WaitForSeconds(0.5f);

            shieldMask.SetActive(false);

            // Uses local time, the same clock remainingTime reads.
            recordStateModel.luckBagTime = DateTime.Now.AddHours(4);

            // The lock is cleared before InitLuckBagStatus runs, so the new state comes only from
            // purchases, ad readiness and the new cooldown.
            lockStatus = LockStatus.NotAvailable;

            shieldMask.SetActive(false);
            bagStatus = BagStatus.None;


            InitLuckBagStatus();
        }

        Camera rootCamera;
        /// <summary>
        /// Closes the shown bear when the tap line hits any collider on the camera's culling-mask
        /// layers.
        /// </summary>
        void ProcessTapGesture(TapGesture pGesture)
        {
            Vector3 pWorldPosition = rootCamera.ScreenToWorldPoint((Vector3)(pGesture.Position));

            // The line runs 10 units in front of and behind the tapped point along z, so it
            // catches colliders at any depth near that point.
            Vector3 startPos = pWorldPosition - Vector3.forward * 10;
            Vector3 endPos = pWorldPosition + Vector3.forward * 10;
            Debug.DrawLine(startPos, endPos, Color.red);
            RaycastHit pHit = new RaycastHit();
            bool pResult = Physics.Linecast(startPos, endPos, out pHit, rootCamera.cullingMask);
            
            if (pResult)
            {
                fingerGestureControl.RemoveTapListener(ProcessTapGesture);
                StartCoroutine(StartHideBear());
            }
        }

        /// <summary>
        /// Only a finished drag counts. Its total movement must have squared length above 6, i.e.
        /// length over about 2.45, so short drags do nothing.
        /// </summary>
        void ProcessDragGesture(DragGesture pGesture)
        {
            if (pGesture.Phase != ContinuousGesturePhase.Ended)
                return;

            if (pGesture.TotalMove.sqrMagnitude > 6)
            {
                if (isAddDragListener)
                {
                    fingerGestureControl.RemoveDragListener(ProcessDragGesture);
                    isAddDragListener = false;
                }
                StartCoroutine(StartShowRewardBear());
            }
        }


        #region rewarded ad
        [Inject]
        public RequestRewardedAdsSignal requestRewardAdsSignal { get; set; }

        [Inject]
        public RewardedAdResultSignal rewardAdResultSignal { get; set; }

        /// <summary>
        /// pData: key is the place where play ads, value is the type of ad
        /// </summary>
        /// <param name="result"></param>
        /// <param name="pData"></param>
        void RewardResultEvent(bool result, GameElementData pData)
        {
            // Results for other ad placements share this signal, so only results with this key are
            // handled.
            if (pData.key != rvKey)
                return;

            // Audio comes back on for any finished ad, but only where the user has not muted it.
            globalData.bgMusicOn = !globalData.bgMusicMuted;
            globalData.effectAudioOn = !globalData.effectAudioMuted;

            // A failed or skipped ad gives no bear. Clearing bagStatus first lets
            // InitLuckBagStatus run rather than return early.
            if (result == false)
            {
                bagStatus = BagStatus.None;
                shieldMask.SetActive(false);
                lockStatus = LockStatus.NotAvailable;
                InitLuckBagStatus();
                return;
            }
            lockStatus = LockStatus.Available;

            // luck bag red rv ready to luck bag can show and giving one bear ... 
            shieldMask.SetActive(true);
            EnableLuckBagShaking(false);
            StartCoroutine(StartShowLuckBag());
            // The flag is passed to SetCollectionCount when the bear is revealed. The dispatch
            // below reaches InitLuckBagStatus only after StartShowLuckBag has set Animing, so it
            // does not reset this flag or the bag.
            watchedRv = true;
            updateRvStatusSignal.Dispatch();
        }

        #endregion

        #region back button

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

        /// <summary>
        /// Returning true consumes the press. In None, and in WatchingRv or Finished (which reach
        /// the final return), it goes to other listeners. In BagShowed it opens the bag and in
        /// BearShowed it closes the bear.
        /// </summary>
        protected bool OnBackButtonPress()
        {
            switch (bagStatus)
            {
                case BagStatus.None:
                    // send to outside
                    return false;

                case BagStatus.Animing:
                    // 防止打开两个bear
                    return true;

                case BagStatus.BagShowed:
                    StartCoroutine(StartShowRewardBear());
                    return true;

                case BagStatus.BearShowed:
                    StartCoroutine(StartHideBear());
                    return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// True once a rewarded ad has paid for the current bag. InitLuckBagStatus clears it, which
        /// only happens when the bag is idle again.
        /// </summary>
        bool watchedRv;
        /// <summary>
        /// Logs an analytics impression event tagged with the collection scene name, recording
        /// whether a rewarded ad was ready when the bag state was set.
        /// </summary>
        void RvFlurryEvent(bool pRvReady)
        {
            Dictionary<string, object> pParams = new Dictionary<string, object>();
            string pEventName = pRvReady ? "Video_Available_Impression" : "Video_NOT_Available_Impression";
            pParams.Add("Impression", CocoSceneID.Collection.GetFlurrySceneName() + "_BearLuckBag");
            CocoFlurry.LogEvent(pEventName, pParams);
        }

        void RvClickedFlurryEvent()
        {
            Dictionary<string, object> pParams = new Dictionary<string, object>();
            pParams.Add("Clicks", CocoSceneID.Collection.GetFlurrySceneName() + "_BearLuckBag");
            CocoFlurry.LogEvent("Video_Available_Clicked", pParams);
        }
    }
}
