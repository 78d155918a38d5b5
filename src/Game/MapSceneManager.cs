/*
 * Runs the map hub scene. initCharacter places the role models and takes the current role's
 * animator. It loads an instrument model whose animator is played in step with the player's, then
 * starts the entry coroutine. The coroutine waits for scene switching to finish, plays the enter
 * animation and sound, and dispatches mapShowBuildingSignal. After 3 s it branches on
 * recordStateModel.guideIndex: steps 0 to 2 highlight one button behind a gray mask with a hand
 * tip, and any other value advances the later guide steps, removes the input shield and starts an
 * idle hand tip timer that finger gestures restart. Button clicks and mapSwitchSceneSignal end in
 * OnSceneSwitchEvent, and clicks count only while playStatus is Play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenmeNia;
using Game;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;

namespace Game
{
    public class MapSceneManager : GameGenericSceneBase
    {
        /// <summary>
        /// Play only from 0.3 s into the entry sequence until a scene switch; clicks and idle
        /// variations are ignored otherwise.
        /// </summary>
        private PlayStatus playStatus = PlayStatus.None;

        public RuntimeAnimatorController playerAnimController;
        private Animator playerAnimator;
        public RuntimeAnimatorController insAnimController = null;
        Animator singingAnimator = null;

        public GameObject shieldImage;

        public GameObject duMapButton;
        public GameObject insMapButton;
        public GameObject showMapButton;
        public GameObject collectionButton;
        public GameObject videoButton;
        public GameObject grayMask;

        float currentTime;

        /// <summary>
        /// Shared by the current role and the trumpet parent so the instrument sits at the role's
        /// spot.
        /// </summary>
        private Vector3 roleLocalPos = new Vector3(-0.057f, 0f, -0.18f);

        /// <summary>
        /// Bag of three flags with one true, drawn without replacement and refilled when empty, so
        /// each run of three idle draws plays exactly one variation.
        /// </summary>
        private List<bool> randomPosList = new List<bool>();

        public GameObject environmentParent;
        public GameObject uiParent;

        private Coroutine itemTipCoro = null;

        [Inject]
        public MapSceneData mapData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }


        /// <summary>
        /// Cleared whenever a guide hand tip is shown so the idle button tip does not appear
        /// alongside it.
        /// </summary>
        private bool needShowBtnTip = true;

        protected override void initCharacter()
        {
            base.initCharacter();

            grayMask.SetActive(false);
            for (int i = 0; i < m_Roles.Length; i++)
            {
                m_Roles[i].gameObject.SetActive(true);
                m_Roles[i].transform.localPosition = Vector3.left * 0.25f;
                // Every role is shown at the same offset, and the one named after curRoleId is
                // moved to roleLocalPos with its animator transform reset.
                if (m_Roles[i].name == gameGlobalData.curRoleId)
                {
                    m_Roles[i].Shadow.EnableFollowFreezeY(0.0001f);
                    playerAnimator = m_Roles[i].Animation.animator;
                    m_Roles[i].transform.localPosition = roleLocalPos;
                    playerAnimator.transform.localPosition = Vector3.zero;
                    playerAnimator.transform.localEulerAngles = Vector3.zero;
                }
            }
            playerAnimator.runtimeAnimatorController = playerAnimController;

            InitInsModel();

            // Removed again in RemoveListeners.
            mapData.mapSwitchSceneSignal.AddListener(OnSceneSwitchEvent);

            StartCoroutine(StartMapEnter());
        }

        protected override void RemoveListeners()
        {
            mapData.mapSwitchSceneSignal.RemoveListener(OnSceneSwitchEvent);
            fingerGestureControl.RemoveUpListener(ProcessUpGesture);
            fingerGestureControl.RemoveDownListener(ProcessDownGesture);
            base.RemoveListeners();
        }

        protected override void PlayEnd()
        {
            playerAnimator.runtimeAnimatorController = null;
            playerAnimController = null;
            singingAnimator.runtimeAnimatorController = null;
            insAnimController = null;
            grayMask.SetActive(false);
            grayMask = null;

            base.PlayEnd();
        }

        protected override void OnLoadingFinished()
        {
            base.OnLoadingFinished();
        }



        private IEnumerator StartMapEnter()
        {

            // Waits frame by frame until scene switching has finished.
            while (CocoMainController.sceneSwitchControl != null)
            {
                yield return new WaitForEndOfFrame();
            }

            playStatus = PlayStatus.None;
            PlayAnimByState("sceneenter");
            // Blocks input during the intro; only the default guide branch hides it again.
            shieldImage.SetActive(true);

            //initial play audio
            CocoAudio.PlaySound("player@trumpet_play01");

            yield return new WaitForSeconds(0.3f);
            mapData.mapShowBuildingSignal.Dispatch();

            playStatus = PlayStatus.Play;
            //wait for show tip
            yield return new WaitForSeconds(3f);

            switch (recordStateModel.guideIndex)
            {
                case 0:
                    {
                        needShowBtnTip = false;
                        grayMask.transform.localPosition = new Vector3(-146f, -243f, 0f);
                        grayMask.transform.localScale = Vector3.one * 1.7f;
                        grayMask.SetActive(true);
                        CommonHandTip.showComHandTipSignal.Dispatch(0, false, duMapButton.transform.position);
                        // Moving the button to the last sibling draws it above the gray mask so it
                        // stays visible and clickable.
                        duMapButton.transform.SetAsLastSibling();

                        CocoFlurry.LogEvent("FirstTimeFlow_1_DU_Invite");
                    }
                    break;
                case 1:
                    {
                        needShowBtnTip = false;
                        grayMask.transform.localPosition = new Vector3(365f, 150f, 0f);
                        grayMask.transform.localScale = Vector3.one * 1.7f;
                        grayMask.SetActive(true);
                        CommonHandTip.showComHandTipSignal.Dispatch(0, false, insMapButton.transform.position);
                        insMapButton.transform.SetAsLastSibling();

                        CocoFlurry.LogEvent("FirstTimeFlow_4a_InstrumentShop_Invite");
                    }
                    break;
                case 2:
                    {
                        needShowBtnTip = false;
                        grayMask.transform.localPosition = new Vector3(-82f, 31f, 0f);
                        grayMask.transform.localScale = Vector3.one * 2.4f;
                        grayMask.SetActive(true);
                        CommonHandTip.showComHandTipSignal.Dispatch(0, false, showMapButton.transform.position);
                        showMapButton.transform.SetAsLastSibling();
                    }
                    break;
                default:
                    {
                        // Captured before the flag is cleared so the step 3 hand tip can still
                        // choose the video button.
                        bool showCompleted = GlobalData.showCompleted;
                        if (GlobalData.showCompleted)
                        {
                            GlobalData.showCompleted = false;
                            if (GlobalData.ShowRateUs())
                            {
                                // When the rate prompt is shown, waits until no popup is showing,
                                // plus one more frame.
                                while (CocoMainController.isPopupShowing)
                                {
                                    yield return new WaitForEndOfFrame();
                                }
                                yield return new WaitForEndOfFrame();
                            }
                        }
                        if (recordStateModel.guideIndex == 3)
                        {//第一次流程结束
                            // Step 3 marks the first-time flow as finished and points at the video
                            // button if a show just completed, or else at the collection button.
                            CocoRoot.GetInstance<CocoGlobalRecordModel>().FirstTimeFlowOver = true;
                            needShowBtnTip = false;
                            Vector3 handTargetPos = (showCompleted) ? videoButton.transform.position : collectionButton.transform.position;
                            CommonHandTip.showComHandTipSignal.Dispatch(2, false, handTargetPos);
                            recordStateModel.guideIndex = 4;
                        }
                        else if (recordStateModel.guideIndex == 4 && GlobalData.FrontSceneID == CocoSceneID.Collection)
                        {//点击收藏后引导视频按钮
                            // Step 4 points at the video button only when the player has just come
                            // back from the Collection scene.
                            needShowBtnTip = false;
                            CommonHandTip.showComHandTipSignal.Dispatch(2, false, videoButton.transform.position);
                            recordStateModel.guideIndex = 5;
                        }

                        shieldImage.SetActive(false);
                        itemTipCoro = StartCoroutine(StartShowItemTip());
                        fingerGestureControl.AddDownListener(ProcessDownGesture);
                        fingerGestureControl.AddUpListener(ProcessUpGesture);
                    }
                    break;
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                GameObject luckbag = Resources.Load<GameObject>("Prefabs/LuckBag");
                luckbag = GameObject.Instantiate<GameObject>(luckbag);
            }

            if (playerAnimator == null || playStatus != PlayStatus.Play)
                return;
            AnimatorStateInfo animatorInfo = playerAnimator.GetCurrentAnimatorStateInfo(0);
            if (animatorInfo.IsName("standby"))
            {
                // A variation is tried at most once every 2 s, and only when the standby loop is
                // near its start, e.g. normalizedTime 3.05 gives 0.05, which passes the 0.1 check.
                if (currentTime < Time.time)
                {
                    AnimatorStateInfo info = playerAnimator.GetCurrentAnimatorStateInfo(0);
                    if (info.normalizedTime % 1f < 0.1f)//first
                    {
                        currentTime = Time.time + 2f;

                        if (randomPosList.Count < 1)
                        {
                            randomPosList = new List<bool>() { false, true, false };
                        }
                        int pIndex = UnityEngine.Random.Range(0, randomPosList.Count);

                        if (randomPosList[pIndex])
                        {
                            // Integer Range excludes the upper bound, so the blend value is 0 to
                            // 4.
                            int randIndex = UnityEngine.Random.Range(0, 5);
                            PlayAnimByState("Blend Tree", "Blend", randIndex);
                        }
                        randomPosList.RemoveAt(pIndex);
                    }
                }
            }
        }

        private void InitInsModel()
        {
            string inskey = gameGlobalData.getRoleData(gameGlobalData.curRoleId).instrumentId;
            string trumpetName = "trumpet_001_001";
            // A role instrument whose ID contains "trumpet" is used directly; otherwise a random
            // ID is built, e.g. Range(1, 4) and Range(1, 6) can give "trumpet_002_004".
            if (!inskey.Contains("trumpet"))
            {
                trumpetName = "trumpet_00" + UnityEngine.Random.Range(1, 4) + "_00" + UnityEngine.Random.Range(1, 6);
            }
            else
            {
                trumpetName = inskey;
            }

            var trumpetGo = new GameObject("TrumpetParent_" + gameGlobalData.curRoleId);
            var trumpetLoader = trumpetGo.AddComponent<ZenmeNia.CocoDressItemLoader>();
            trumpetLoader.LoadItemDict(new List<string> { trumpetName }, item =>
            { // game object dictionary
                foreach (var goList in item.Values)
                {
                    goList.ForEach(t =>
                    {
                        // get trumpet animator
                        singingAnimator = t.GetComponent<Animator>();
                        if (singingAnimator == null)
                        {
                            singingAnimator = t.AddComponent<Animator>();
                        }
                        singingAnimator.runtimeAnimatorController = insAnimController;
                    } );
                }
            });

            trumpetGo.transform.SetParent(environmentParent.transform);
            trumpetGo.transform.localPosition = roleLocalPos;
        }

        protected override void OnButtonClickWithButtonName(CocoUINormalButton button, string pButtonName)
        {
            if (playStatus != PlayStatus.Play)
                return;

            switch (pButtonName)
            {
                case "MapStore":
                    {   // bring up main store popup at clicked button
                        // Opens the store popup at the clicked button's position.
                        CocoMainController.Instance.ShowMainStorePopup(button.transform.position, CocoStoreID.FullVersion);
                    }
                    break;
                case "MapTV":
                    {
                        // Hides the guide hand tip type 2 that may be pointing at this button
                        // before the video popup opens.
                        CommonHandTip.hideComHandTipSignal.Dispatch(2);
                        CocoMainController.ShowPopup("CommonVideoUiPopup", IModalMaskType.NonMasked);
                    }
                    break;
                case "MapCollection"://点击直接切换
                    {
                        CocoFlurry.LogEvent("Collection_Button_Clicked");
                        OnSceneSwitchEvent(CocoSceneID.Collection);
                    }
                    break;
                case "InvitationOk":
                    {
                        removePopupSignal.Dispatch();
                        OnSceneSwitchEvent(CocoSceneID.Show);
                    }
                    break;
                case "ShowLimitOk":
                    {
                        CocoFlurry.LogEvent("Instrument_Invite_PopUp_V_Button");
                        // Flag set before the popup is removed and the instrument shop scene is
                        // entered.
                        GlobalData.inviteInsPopupOkClicked = true;
                        removePopupSignal.Dispatch();
                        OnSceneSwitchEvent(CocoSceneID.InstrumentShop);
                    }
                    break;

                default:
                    base.OnButtonClickWithButtonName(button, pButtonName);
                    break;
            }
        }

        private void OnSceneSwitchEvent(CocoSceneID pSceneId)
        {
            grayMask.SetActive(false);
            CommonHandTip.hideComHandTipSignal.Dispatch(0);
            // Setting None stops further clicks and idle variations while the scene change runs.
            playStatus = PlayStatus.None;
            CocoMainController.EnterScene(pSceneId);
        }


        /// <summary>
        /// Drives the player and instrument animators with the same state and parameter so they
        /// stay in step; an empty parameter name skips SetFloat, and each state starts from time 0
        /// on layer 0.
        /// </summary>
        private void PlayAnimByState(string pState, string pParaNam = "", float pParaValue = 0)
        {
            if (!string.IsNullOrEmpty(pParaNam))
            {
                playerAnimator.SetFloat(pParaNam, pParaValue);
                singingAnimator.SetFloat(pParaNam, pParaValue);
            }
            playerAnimator.Play(pState, 0, 0);
            singingAnimator.Play(pState, 0, 0);
        }

        #region//item tip
        /// <summary>
        /// After pTime seconds it collects the map buttons whose scenes are unlocked, leaving out
        /// Show until the instrument scene has been entered. It picks one at random for a type 1
        /// hand tip, which appears only if no guide tip has claimed the screen.
        /// </summary>
        private IEnumerator StartShowItemTip(float pTime = 10f)
        {
            yield return new WaitForSeconds(pTime);

            //check all map scene buttons
            var pAllMapBtns = uiParent.GetComponentsInChildren<MapSceneSwitchButton>();
            List<Transform> pAllFreeBtns = new List<Transform>();
            for (int i = 0; i < pAllMapBtns.Length; i++)
            {
                if (GlobalData.IsSceneLock(pAllMapBtns[i].sceneId))
                    continue;
                if (pAllMapBtns[i].sceneId == CocoSceneID.Show && !GlobalData.insSceneEntered)
                    continue;
                pAllFreeBtns.Add(pAllMapBtns[i].transform);
            }

            Vector3 pPos = pAllFreeBtns[UnityEngine.Random.Range(0, pAllFreeBtns.Count)].position;
            if (needShowBtnTip)
            {
                CommonHandTip.showComHandTipSignal.Dispatch(1, false, pPos, pPos);
            }
        }

        private void ProcessDownGesture(FingerDownEvent pGesture)
        {
            // A touch cancels the pending tip timer and hides any shown idle tip.
            if (itemTipCoro != null)
            {
                StopCoroutine(itemTipCoro);
            }
            CommonHandTip.hideComHandTipSignal.Dispatch(1);
        }

        private void ProcessUpGesture(FingerUpEvent pGesture)
        {
            if (itemTipCoro != null)
            {
                StopCoroutine(itemTipCoro);
            }
            // Releasing restarts the 10 s countdown, so the tip appears only after 10 s without a
            // touch.
            itemTipCoro = StartCoroutine(StartShowItemTip());
        }

        #endregion

        enum PlayStatus
        {
            None,
            Play,
        }
    }
}
