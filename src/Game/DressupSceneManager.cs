/*
 * Drives the bear dress-up scene. initCharacter prepares every role, positions the camera and
 * subscribes to the CommonData signals and finger gestures, and RemoveListeners unsubscribes them
 * later. Selecting a bear button runs the SetCurRole coroutine, which swaps the active bear and
 * its Animator. Selecting a dressup category rebuilds the item button list and moves the camera
 * toward that body part. When an item is applied, PlayAnimByCategory marks the current bear
 * complete and plays a matching animation only while the Animator is in Idle. Update, taps, drags
 * and pinches add idle animations, rotation and camera movement, and coroutines show hand tips
 * after periods without touches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using System;
using System.Linq;
using strange.extensions.mediation.impl;
using TabTale;
using SplashTheme;
using ZenmeNia;
using TabTale.Services;

namespace Game
{
    public class DressupSceneManager : GameGenericSceneBase
    {
        /// <summary>
        /// Controller given to every role except the one named "Grumpy", which gets
        /// animControllerGrumpy. PlayEnd clears both.
        /// </summary>
        public RuntimeAnimatorController animController;
        public RuntimeAnimatorController animControllerGrumpy;

        private Camera mainCamera;
        public GameObject bagFocus;

        /// <summary>
        /// Animator of the currently selected bear. It stays null until the first SetCurRole run,
        /// and SetCurRole uses that to tell the first selection from a switch.
        /// </summary>
        private Animator curAnimator;

        public GameObject bgUIParnet;
        public GameObject bearBtnsParent;

        /// <summary>
        /// Time.time before which Update makes no random-animation draw. SetCurRole pushes it 6
        /// seconds ahead and each draw pushes it 2 seconds ahead.
        /// </summary>
        private float currentTime = 0;
        /// <summary>
        /// Counts bear switches, not the initial selection. PlayEnd reports it during guide step 1.
        /// </summary>
        private int totalSelectedNum = 0;
        private Coroutine bearTipCoro;

        public GameObject categoryBtnsParent;
        public GameObject itemBtnsParent;

        /// <summary>
        /// Maps each bear button name to the completion badge created under that button. An active
        /// badge means that bear counts as completed.
        /// </summary>
        private Dictionary<string, GameObject> roleCompleteImageDic;
        private Coroutine itemTipCoro;

        [Header("点击判断的碰撞")]
        public Transform tapColliderTrans;

        /// <summary>
        /// False while SetCurRole is switching bears. It gates taps, drags and the turning done in
        /// PlayAnimByCategory.
        /// </summary>
        private bool enableDrag = false;
        /// <summary>
        /// Set when a drag starts on roleColliderTrans and cleared when it ends, so Updated phases
        /// act only on drags that began on the bear.
        /// </summary>
        private bool isOperateCharacter;
        /// <summary>
        /// Drag mode chosen once at drag start: true rotates the bear, false pans the camera
        /// vertically.
        /// </summary>
        private bool isDragRotating;

        [Header("拖拽判断的碰撞")]
        public Transform roleColliderTrans;

        [Header("角色脚下的圆环")]
        public GameObject roateRoleTip;

        /// <summary>
        /// Closest and farthest local camera positions. The pinch code keeps z strictly between
        /// 0.09942 and 0.1523.
        /// </summary>
        private Vector3 nearCamePos = new Vector3(-0.0118f, 0.03667f, 0.09942f);
        private Vector3 farCamePos = new Vector3(-0.0184f, 0.0413f, 0.1523f);

        /// <summary>
        /// Pool of draws for Update. It is refilled with four false entries and one true, and one
        /// entry is removed per draw, so each five draws contain exactly one random animation
        /// attempt.
        /// </summary>
        private List<bool> randomPosList = new List<bool>();

        /// <summary>
        /// Largest allowed view extent for SetCameDragPos. It stays float.MaxValue, which disables
        /// that check, until initCharacter computes it.
        /// </summary>
        private float maxTanDis = float.MaxValue;

        [Inject]
        public DressupDatas duDatas { get; set; }

        [Inject]
        public CommonData comData { get; set; }

        protected override void initCharacter()
        {
            base.initCharacter();

            GlobalData.curRvWatchNum = 2;
            // Every role is activated with its controller and the "in_0" state. BearBlend receives
            // the role's index, so the first role gets 0, the second 1, and so on.
            for (int i = 0; i < m_Roles.Length; i++)
            {
                m_Roles[i].gameObject.SetActive(true);

                m_Roles[i].Animation.animator.runtimeAnimatorController = m_Roles[i].name == "Grumpy" ? animControllerGrumpy : animController;
                m_Roles[i].Animation.animator.Play("in_0");
                m_Roles[i].Animation.animator.SetFloat("BearBlend", (float)i);

                m_Roles[i].Shadow.EnableFollowFreezeY(0);

                // Grumpy also gets BearIdle 1, which no other role sets here.
                if (m_Roles[i].name == "Grumpy")
                    m_Roles[i].Animation.animator.SetFloat("BearIdle", 1);
            }

            mainCamera = Camera.main;
            mainCamera.transform.localPosition = farCamePos;
            mainCamera.transform.localEulerAngles = new Vector3(5f, 180f, 0f);
            // Distance times tan(half field of view) gives half the visible height at that
            // distance, since Unity's fieldOfView is vertical. For example, 60 degrees at distance
            // 1 gives about 0.577.
            maxTanDis = Mathf.Abs(Vector3.Distance(farCamePos, bgUIParnet.transform.position) * Mathf.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad));

            // Listeners are added before the dispatches below, because those dispatches rely on
            // OnCategoryBtnSelect already being subscribed.
            comData.playAnimByCategorySignal.AddListener(PlayAnimByCategory);
            comData.comBtnSelectSignal.AddListener(OnCategoryBtnSelect);
            fingerGestureControl.AddDownListener (ProcessDownGesture);
            fingerGestureControl.AddUpListener(this.ProcessUpGesture);
            fingerGestureControl.AddTapListener(ProcessTapGesture);
            fingerGestureControl.AddDragListener(ProcessDragGesture);
            fingerGestureControl.AddPinchListener(this.ProcessPinchGesture);

            gameGlobalData.enableGrumpyMorphSignal.Dispatch(true);
            // Selects the button whose name matches the stored curRoleId. OnCategoryBtnSelect then
            // starts SetCurRole, which on this first call sets curAnimator before its first yield,
            // so CreateCategoryUIs can use it right after.
            for (int i = 0; i < comData.allBearBtnDataList.Count; i++)
            {
                if (comData.allBearBtnDataList[i].buttonName == gameGlobalData.curRoleId)
                {
                    comData.comBtnSelectSignal.Dispatch(comData.allBearBtnDataList[i]);
                    break;
                }
            }
            // Category buttons are built after the bear is chosen, and the completion badges come
            // last; SetRoleComplete and PlayEnd read roleCompleteImageDic.
            CreateCategoryUIs();
            InitRoleCompleteUis();
        }


        protected override void AddListeners()
        {
            base.AddListeners();

        }

        protected override void RemoveListeners()
        {
            // Switches the Grumpy morph back off, then unsubscribes the same handlers
            // initCharacter added.
            gameGlobalData.enableGrumpyMorphSignal.Dispatch(false);
            fingerGestureControl.RemovePinchListener(this.ProcessPinchGesture);
            fingerGestureControl.RemoveDragListener(ProcessDragGesture);
            fingerGestureControl.RemoveTapListener(ProcessTapGesture);
            fingerGestureControl.RemoveUpListener(this.ProcessUpGesture);
            fingerGestureControl.RemoveDownListener(this.ProcessDownGesture);
            comData.playAnimByCategorySignal.RemoveListener(PlayAnimByCategory);
            comData.comBtnSelectSignal.RemoveListener(OnCategoryBtnSelect);
            base.RemoveListeners();
        }

        protected override void PlayEnd()
        {
            // The completed-bear count is the number of badges currently active.
            List<GameObject> pComplteImageList = new List<GameObject> ();
            foreach (GameObject pImage in this.roleCompleteImageDic.Values)
            {
                if(pImage.activeSelf)
                    pComplteImageList.Add (pImage);
            }
            // Guide step 1 logs two extra events: leaving to the map while the next button is
            // still hidden, and how many bear switches happened.
            if (this.recordStateModel.guideIndex == 1)
            {
                if (!this.nextButton.activeSelf) {
                    CocoFlurry.LogEvent ("FirstTimeFlow_3b_DU_ClosedToMap");
                }

                Dictionary<string, object> pDataDic = new Dictionary<string, object> ();
                pDataDic.Add ("Bears_selected", this.totalSelectedNum);
                CocoFlurry.LogEvent ("FirstTimeFlow_3a_DU_Progression", pDataDic);
            }
            Dictionary<string, object> pFlurryDic = new Dictionary<string, object>();
            pFlurryDic.Add(GlobalData.CurSceneID.GetFlurrySceneName(), pComplteImageList.Count);
            CocoFlurry.LogEvent("Bears_Completed_Count", pFlurryDic);
            // Resets the rewarded watch count set to 2 in initCharacter and drops the controller
            // references before the base teardown.
            GlobalData.curRvWatchNum = 0;
            animController = null;
            animControllerGrumpy = null;
            base.PlayEnd();
        }

        protected override void OnLoadingFinished()
        {
            base.OnLoadingFinished();

            if (this.recordStateModel.guideIndex == 1)
                CocoFlurry.LogEvent("FirstTimeFlow_2_DU_Enter");
        }

        void Update()
        {

            // Nothing runs before the first bear has been selected.
            if (curAnimator == null)
                return;
            // A draw happens only in Idle, during the first tenth of a loop (normalizedTime % 1
            // below 0.1), and at most once every 2 seconds. PlayRandomDressAnim checks Idle again
            // itself.
            if (curAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") && currentTime < Time.time)
            {

                if (curAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1.0f < 0.1f)
                {
                    currentTime = Time.time + 2;
                    if (randomPosList.Count < 1)
                        randomPosList = new List<bool>() { false, false, false, true, false };
                    int index = UnityEngine.Random.Range(0, randomPosList.Count);
                    if (randomPosList[index])
                        PlayRandomDressAnim();
                    randomPosList.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Switches the selected bear. Bear buttons stop receiving raycasts and dragging is
        /// disabled until the new bear reaches Idle, so no other switch or drag can start
        /// mid-transition. If a bear is already shown, the code awaits the interstitial ad call and
        /// counts and logs the switch. The camera then pulls back and the old bear turns to face it
        /// before playing "out".
        /// </summary>
        IEnumerator SetCurRole(string pBearName)
        {
            enableDrag = false;
            bearBtnsParent.GetComponent<CanvasGroup>().blocksRaycasts = false;

            if (roateRoleTip != null)
                roateRoleTip.SetActive(false);

            if (bearTipCoro != null)
                StopCoroutine(bearTipCoro);
            CommonHandTip.hideComHandTipSignal.Dispatch(1);

            if (curAnimator != null)
            {
                yield return CocoMainController.AdsControl.showInterstitial(ApplicationLocation.NameToEvent("inScene"), null);
                this.totalSelectedNum++;
                Dictionary<string, object> pFlurryDic = new Dictionary<string, object>();
                pFlurryDic.Add(GlobalData.CurSceneID.GetFlurrySceneName(), pBearName);
                CocoFlurry.LogEvent("Bear_Selection", pFlurryDic);

                LeanTween.cancel(mainCamera.gameObject);
                LeanTween.moveLocal(mainCamera.gameObject, this.farCamePos, 0.4f).setEase(LeanTweenType.easeOutQuad);
                Animator pOldRoleAnim = curAnimator;

                yield return StartCoroutine(MakeTransFaceTarget(pOldRoleAnim.transform, mainCamera.transform, 0.5f));
                pOldRoleAnim.Play("out", 0, 0);
            }

            // The new role is stored and made current before refresItemSignal fires, so listeners
            // see the new bear. The bear turns instantly (duration 0) before "in" starts.
            gameGlobalData.curRoleId = pBearName;
            roleControl.CurRole = roleControl.GetOrCreateMainRole(pBearName, pBearName);
            curAnimator = roleControl.CurRole.Animation.animator;
            comData.refresItemSignal.Dispatch ();
            yield return StartCoroutine(MakeTransFaceTarget(curAnimator.transform, mainCamera.transform, 0f));
            curAnimator.Play("in", 0, 0);

            // Waits one frame so the Play call takes effect, then polls every frame until "in" has
            // finished and Idle is reached.
            yield return new WaitForEndOfFrame();
            while (!curAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                yield return new WaitForEndOfFrame();
            }

            // Grumpy uses the states with the Pre suffix throughout.
            string pStateName = pBearName == "Grumpy" ? "Blend Tree 0Pre" : "Blend Tree 0";
            curAnimator.Play(pStateName, 0, 0);

            if (roateRoleTip != null)
                roateRoleTip.SetActive(true);

            enableDrag = true;

            bearBtnsParent.GetComponent<CanvasGroup>().blocksRaycasts = true;
            // Delays the first random-animation draw in Update by 6 seconds.
            currentTime = Time.time + 6f;
        }

        /// <summary>
        /// Hand tip 1. If every badge is active, it points at the next button and shows that button
        /// at once. Otherwise, after 5 seconds, it points at the button (the badge's parent) of a
        /// randomly chosen incomplete bear.
        /// </summary>
        IEnumerator ShowChangeBearTip()
        {
            List<GameObject> pAllUnComplteImage = new List<GameObject>();
            foreach (GameObject pImage in this.roleCompleteImageDic.Values)
            {
                if (!pImage.activeSelf)
                    pAllUnComplteImage.Add(pImage);
            }

            if (pAllUnComplteImage.Count < 1)
            {
                CommonHandTip.showComHandTipSignal.Dispatch(1, false, new Vector3[] { nextButton.transform.position });
                SetNextButtonStatus(true);
                yield break;
            }

            yield return new WaitForSeconds(5f);
            Vector3 pTipPos = Vector3.zero;
            int pIndex = UnityEngine.Random.Range(0, pAllUnComplteImage.Count);
            pTipPos = pAllUnComplteImage[pIndex].transform.parent.position;
            CommonHandTip.showComHandTipSignal.Dispatch(1, false, new Vector3[] { pTipPos });
        }

        /// <summary>
        /// Instantiates one category button per entry in allDuCategoryDataList and dispatches each
        /// entry on initComBtnDataSignal right after its button is created. It then selects the
        /// first category, which builds that category's item list through OnCategoryBtnSelect.
        /// </summary>
        private void
            CreateCategoryUIs()
        {
            for (int i = 0; i < duDatas.allDuCategoryDataList.Count; i++)
            {
                GameObject pCategoryBtnGO = Resources.Load<GameObject>("CategoryUis/Du_Btn_Category");
                pCategoryBtnGO = GameObject.Instantiate(pCategoryBtnGO);
                pCategoryBtnGO.name = "CategoryBtn_" + duDatas.allDuCategoryDataList[i].buttonName;
                pCategoryBtnGO.transform.SetParent(this.categoryBtnsParent.transform);
                pCategoryBtnGO.transform.localScale = Vector3.one;
                comData.initComBtnDataSignal.Dispatch(duDatas.allDuCategoryDataList[i]);
            }

            if (duDatas.allDuCategoryDataList.Count > 0)
                comData.comBtnSelectSignal.Dispatch(duDatas.allDuCategoryDataList[0]);

            // The item tip waits 3 seconds on the first visit to this scene and 6 seconds on later
            // visits.
            float pTipTime = recordStateModel.GetSceneEnterNum(GlobalData.CurSceneID) < 1 ? 3f : 6f;
            itemTipCoro = StartCoroutine(StartShowItemTip(pTipTime));
        }

        private void OnCategoryBtnSelect(ComBtnData pData)
        {
            // Groups other than "Bear" and "Dressup" are ignored.
            switch (pData.groupName)
            {
                case "Bear":
                StartCoroutine(SetCurRole(pData.buttonName));
                break;
                case "Dressup":
                CreateDuItemBtns(pData);
                break;
            }
        }

        /// <summary>
        /// Rebuilds the item list for one dressup category. The camera moves to the category's
        /// position over 0.4 seconds while the bear turns toward it, old buttons are destroyed, and
        /// one button is created per item.
        /// </summary>
        private void CreateDuItemBtns(ComBtnData pData)
        {
            LeanTween.cancel(mainCamera.gameObject);
            LeanTween.moveLocal(mainCamera.gameObject, this.GetCamePosByCategory(pData.buttonName), 0.4f).setEase(LeanTweenType.easeOutQuad);
            StartCoroutine(MakeTransFaceTarget(this.curAnimator.transform, mainCamera.transform, 0.5f));

            List<Transform> pItemBtnList = new List<Transform>();
            for (int i = 0; i < this.itemBtnsParent.transform.childCount; i++)
                pItemBtnList.Add(this.itemBtnsParent.transform.GetChild(i));

            for (int i = 0; i < pItemBtnList.Count; i++)
            {
                Destroy(pItemBtnList[i].gameObject);
            }

            GameObject pItemBtnGO = Resources.Load<GameObject>("CategoryUis/Du_Btn_Item");

            // Items come from the "Cheer" dress holder's "common" scene, and pData.buttonName must
            // be a key of CategoryItemHolderDic or the indexer throws. Items are sorted by order.
            // Those with no sprite holders get no button, so pBtnCount can be smaller than the
            // list.
            List<CocoRoleDressItemHolder> pItemHolderList = cocoAssetControl.ConfigHolder.GetRoleDressHolder("Cheer").GetSceneHolder("common").CategoryItemHolderDic[pData.buttonName];
            pItemHolderList = pItemHolderList.OrderBy(item => item.order).ToList();
            int pBtnCount = 0;
            for (int i = 0; i < pItemHolderList.Count; i++)
            {
                if (pItemHolderList[i].LinkedDressItemHolder.spriteHolders.Count < 1)
                    continue;
                GameObject pItemGO = GameObject.Instantiate(pItemBtnGO);
                pItemGO.transform.SetParent(this.itemBtnsParent.transform);
                pItemGO.transform.localScale = Vector3.one;
                pItemGO.transform.name = pItemHolderList[i].id;
                comData.intItemBtnSignal.Dispatch(pItemHolderList[i]);
                pBtnCount++;
            }

            Vector3 pLocalPos = this.itemBtnsParent.transform.localPosition;
            GridLayoutGroup pGride = this.itemBtnsParent.GetComponent<GridLayoutGroup> ();
            pGride.cellSize = GetGrideSizeByCategory(pData.buttonName);
            // Positions the list from the button count, e.g. 5 suit buttons (cell height 185) with
            // spacing 10 give -925 - 40 - 150 = -1115.
            pLocalPos.y = -pGride.cellSize.y * pBtnCount - pGride.spacing.y * (pBtnCount - 1) - 150;
            this.itemBtnsParent.transform.localPosition = pLocalPos;

        }

        /// <summary>
        /// Camera local position for each category. Hat and glasses share one position, and suit or
        /// any unknown name return the far position.
        /// </summary>
        private Vector3 GetCamePosByCategory(string pCate)
        {
            switch (pCate)
            {
                case "suit":
                return this.farCamePos;
                case "bag":
                return new Vector3(-0.01522058f, 0.03906959f, 0.1268261f);
                case "hat":
                return new Vector3(-0.01289326f, 0.04934451f, 0.1081794f);
                case "shoes":
                return new Vector3(-0.01360732f, 0.0295f, 0.1196f);
                case "glasses":
                return new Vector3(-0.01289326f, 0.04934451f, 0.1081794f);
            }
            return this.farCamePos;
        }
        /// <summary>
        /// Grid cell size per category: all are 140 wide, with height 185 for suit, 180 for shoes
        /// and 140 for everything else.
        /// </summary>
        private Vector2 GetGrideSizeByCategory(string pCate)
        {
            switch (pCate)
            {
                case "suit":
                return new Vector2(140f, 185f);
                case "bag":
                case "hat":
                case "glasses":
                return new Vector2(140f, 140f);
                case "shoes":
                return new Vector2(140f, 180f);
            }
            return new Vector2(140, 140);
        }

        /// <summary>
        /// Creates one hidden completion badge per bear button, offset by (27, -27). The i-th child
        /// is keyed by the i-th allBearBtnDataList name, so the child order must match that list
        /// and the list needs at least as many entries as there are children. A duplicate name
        /// makes Add throw.
        /// </summary>
        private void InitRoleCompleteUis()
        {
            this.roleCompleteImageDic = new Dictionary<string, GameObject>();
            GameObject pCompleteImagePrefab = Resources.Load<GameObject>("Com_Complete");
            for (int i = 0; i < this.bearBtnsParent.transform.childCount; i++)
            {
                Transform pBtnTrans = this.bearBtnsParent.transform.GetChild(i);

                GameObject pCompleteImageGO = GameObject.Instantiate(pCompleteImagePrefab);
                pCompleteImageGO.transform.SetParent(pBtnTrans);
                pCompleteImageGO.transform.localPosition = new Vector3(27, -27, 0);
                pCompleteImageGO.transform.localScale = Vector3.one;
                pCompleteImageGO.transform.localEulerAngles = Vector3.zero;
                this.roleCompleteImageDic.Add(this.comData.allBearBtnDataList[i].buttonName, pCompleteImageGO);
                pCompleteImageGO.SetActive(false);
            }
        }

        /// <summary>
        /// Unknown ids are ignored. A bear's first completion shows its badge with a particle burst
        /// (destroyed after 2 seconds), a sound and an analytics event; later calls find the badge
        /// already active and skip all that. Either way the bear tip restarts.
        /// </summary>
        private void SetRoleComplete(string pRoleId)
        {
            if (this.roleCompleteImageDic.ContainsKey(pRoleId))
            {
                bool pNeedPlayAnim = this.roleCompleteImageDic[pRoleId].activeSelf;
                this.roleCompleteImageDic[pRoleId].SetActive(true);
                if (!pNeedPlayAnim)
                {
                    GameObject pCompletePaticleGO = Resources.Load<GameObject>("particle_getfree");
                    pCompletePaticleGO = GameObject.Instantiate(pCompletePaticleGO);
                    pCompletePaticleGO.transform.SetParent(this.roleCompleteImageDic[pRoleId].transform);
                    pCompletePaticleGO.transform.localPosition = Vector3.zero;
                    pCompletePaticleGO.transform.localScale = new Vector3(130, 100, 1);
                    CocoAudio.PlaySound("button_click_10_unlock", false);
                    GameObject.Destroy(pCompletePaticleGO, 2f);
                    Dictionary<string, object> pFlurryDic = new Dictionary<string, object>();
                    pFlurryDic.Add(GlobalData.CurSceneID.GetFlurrySceneName(), pRoleId);
                    CocoFlurry.LogEvent("Bear_Completed", pFlurryDic);
                }
            }

            if (bearTipCoro != null)
                StopCoroutine(bearTipCoro);
            CommonHandTip.hideComHandTipSignal.Dispatch(1);
            bearTipCoro = StartCoroutine(ShowChangeBearTip());
        }

        /// <summary>
        /// After pTime seconds, points hand tip 0 at the item button whose world y is nearest a
        /// point 250 units above the list parent's origin. On equal distances the later child wins
        /// because the test uses &lt;=.
        /// </summary>
        IEnumerator StartShowItemTip(float pTime = 6f)
        {
            yield return new WaitForSeconds(pTime);
            int pIndex = 0;
            float pMinDis = float.MaxValue;
            Vector3 pPos = this.itemBtnsParent.transform.parent.TransformPoint(Vector3.up * 250f);
            for (int i = 0; i < this.itemBtnsParent.transform.childCount; i++)
            {
                float pDis = Mathf.Abs((this.itemBtnsParent.transform.GetChild(i).position - pPos).y);
                if (pDis <= pMinDis)
                {
                    pIndex = i;
                    pMinDis = pDis;
                }
            }
            pPos = this.itemBtnsParent.transform.GetChild(pIndex).position;
            CommonHandTip.showComHandTipSignal.Dispatch(0, false, new Vector3[] { pPos, pPos });
        }

        #region  手势处理
        /// <summary>
        /// Any touch down cancels the pending item tip and hides it.
        /// </summary>
        void ProcessDownGesture(FingerDownEvent pGesture)
        {
            if (itemTipCoro != null)
                StopCoroutine(itemTipCoro);
            CommonHandTip.hideComHandTipSignal.Dispatch(0);
        }
        /// <summary>
        /// On release the tip timer restarts at 6 seconds, but only when no finger is still
        /// touching.
        /// </summary>
        void ProcessUpGesture(FingerUpEvent pGesture)
        {
            if (itemTipCoro != null)
                StopCoroutine(itemTipCoro);
            if (Input.touchCount < 1)
                itemTipCoro = StartCoroutine(StartShowItemTip(6f));
        }
        void ProcessTapGesture(TapGesture pGesture)
        {
            // Taps count only after a bear has finished entering and while it idles. The ray
            // reaches 10 units, tests layer "Water" and must hit tapColliderTrans.
            if (!enableDrag || !curAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                return;

            Ray pRay = Camera.main.ScreenPointToRay((Vector3)pGesture.Position);
            RaycastHit pSceneHit;
            if (Physics.Raycast(pRay, out pSceneHit, 10, 1 << LayerMask.NameToLayer("Water")))
            {
                if (pSceneHit.transform == this.tapColliderTrans)
                {
                    CocoAudio.PlaySound("button_click_21", false);
                    PlayRandomDressAnim();
                }
            }
        }
        void ProcessDragGesture(DragGesture pGesture)
        {
            if (!enableDrag)
                return;
            switch (pGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                Ray pRay = Camera.main.ScreenPointToRay((Vector3)pGesture.Position);
                RaycastHit pSceneHit;
                if (Physics.Raycast(pRay, out pSceneHit, 10f, 1 << LayerMask.NameToLayer("Default")))
                {
                    if (pSceneHit.transform == this.roleColliderTrans)
                    {
                        isOperateCharacter = true;
                        // The first movement decides the mode. A mainly horizontal delta such as
                        // (12, 5) rotates the bear; otherwise the camera pans.
                        isDragRotating = Mathf.Abs(pGesture.DeltaMove.x) > Mathf.Abs(pGesture.DeltaMove.y);
                        if (isDragRotating)
                        {
                            // Starting a rotation hides and destroys the ring under the bear.
                            // SetCurRole's null checks then skip it for the rest of the scene.
                            if (this.roateRoleTip != null)
                                this.roateRoleTip.SetActive(false);
                            if (this.roateRoleTip != null)
                                GameObject.Destroy(this.roateRoleTip);
                        }
                        else
                        {
                            SetCameDragPos(pGesture.DeltaMove);
                        }
                    }
                }
                break;
                case ContinuousGesturePhase.Updated:
                if (isOperateCharacter)
                {
                    if (isDragRotating)
                    {
                        // Rotates about y by minus half the horizontal delta, so a delta of 20
                        // turns the bear by -10 degrees.
                        curAnimator.transform.Rotate(0, -pGesture.DeltaMove.x * 0.5f, 0);
                    }
                    else
                    {
                        SetCameDragPos(pGesture.DeltaMove);
                    }
                }

                break;
                case ContinuousGesturePhase.Ended:
                    // isDragRotating is left as it is; the next Started phase sets it again only
                    // if that drag begins on the bear.
                    isOperateCharacter = false;
                    break;
            }
        }
        /// <summary>
        /// A positive Delta steps the camera toward nearCamePos by Time.deltaTime along the
        /// far-to-near direction, lerped at deltaTime*10. The move applies only while z stays
        /// strictly between near and far. A negative Delta lerps back toward farCamePos.
        /// </summary>
        void ProcessPinchGesture(PinchGesture pGesture)
        {
            switch (pGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                break;
                case ContinuousGesturePhase.Updated:
                Vector3 pCamePos = this.mainCamera.transform.localPosition;
                float pDir = pGesture.Delta > 0 ? 1 : -1;
                if (pDir > 0)
                {
                    Vector3 pDestTopPos = pCamePos + (this.nearCamePos - farCamePos).normalized * pDir * Time.deltaTime * 1;
                    pCamePos = Vector3.Lerp(pCamePos, pDestTopPos, Time.deltaTime * 10);
                    if (pCamePos.z < this.farCamePos.z && pCamePos.z > this.nearCamePos.z)
                        this.mainCamera.transform.localPosition = pCamePos;
                }
                else
                {
                    pCamePos = Vector3.Lerp(pCamePos, this.farCamePos, Time.deltaTime * 10);
                    this.mainCamera.transform.localPosition = pCamePos;
                }
                break;
                case ContinuousGesturePhase.Ended:
                break;
            }
        }
        #endregion

        /// <summary>
        /// Moves the camera along world y opposite to the drag's y, scaled by deltaTime and 0.01.
        /// The move is kept only if a forward ray from the new position hits the Background layer
        /// within 100 units, and the half view height there plus the distance from bgUIParnet to
        /// the hit point stays within maxTanDis. Otherwise the camera stays where it is.
        /// </summary>
        private void SetCameDragPos(Vector3 pDragDetla)
        {
            Vector3 pNewPos = mainCamera.transform.position - Vector3.up * pDragDetla.y * Time.deltaTime * 0.01f;
            Ray pRay = new Ray(pNewPos, mainCamera.transform.forward);
            RaycastHit pSceneHit;
            if (Physics.Raycast(pRay, out pSceneHit, 100, 1 << LayerMask.NameToLayer("Background")))
            {
                float pRight = Mathf.Abs(Vector3.Distance(pNewPos, pSceneHit.point) * Mathf.Tan(mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad));
                float pTop = Vector3.Distance(bgUIParnet.transform.position, pSceneHit.point);

                if (pRight + pTop > this.maxTanDis)
                    return;

                mainCamera.transform.position = pNewPos;
            }
        }

        /// <summary>
        /// Receives the applied item id. It first marks the current bear complete, then strips
        /// every trailing "_" segment to get the category: "bags_007" becomes "bags" and "a_b_c"
        /// becomes "a". Unmatched categories play nothing.
        /// </summary>
        private void PlayAnimByCategory(string pId)
        {
            SetRoleComplete(GlobalData.curRoleId);

            string pCategoryName = pId;

            while (pCategoryName.Contains("_"))
                pCategoryName = pCategoryName.Substring(0, pCategoryName.LastIndexOf('_'));
            string pStateName = String.Empty;
            switch (pCategoryName)
            {
                case "hats":
                case "glass":
                pStateName = GlobalData.curRoleId == "Grumpy" ? "topPre" : "top";
                PlayDressAnimByState(pStateName);
                break;
                case "suit":
                pStateName = GlobalData.curRoleId == "Grumpy" ? "suitPre" : "suit";
                PlayDressAnimByState(pStateName);
                break;
                case "bags":
                // Bags 007 to 010 play the belt animation with the bear facing the camera; other
                // bags play the package animation facing bagFocus. Turning is skipped while a bear
                // switch is running.
                if (pId.Contains("bags_007") || pId.Contains("bags_008") || pId.Contains("bags_009") || pId.Contains("bags_010"))
                {
                    if (enableDrag)
                        StartCoroutine(MakeTransFaceTarget(curAnimator.transform, mainCamera.transform, 0.5f));
                    pStateName = GlobalData.curRoleId == "Grumpy" ? "du_beltPre" : "du_belt";
                    PlayDressAnimByState(pStateName);
                }
                else
                {
                    if (enableDrag)
                        StartCoroutine(MakeTransFaceTarget(curAnimator.transform, bagFocus.transform, 0.5f));
                    pStateName = GlobalData.curRoleId == "Grumpy" ? "du_packagePre" : "du_package";
                    PlayDressAnimByState(pStateName);
                }
                break;
                case "shoes":
                pStateName = GlobalData.curRoleId == "Grumpy" ? "bottomPre" : "bottom";
                PlayDressAnimByState(pStateName);
                break;
            }
        }

        /// <summary>
        /// Dress animations never interrupt a non-Idle state such as "in" or another dress
        /// animation.
        /// </summary>
        void PlayDressAnimByState(string pState)
        {
            if (!curAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                return;

            curAnimator.Play(pState, 0, 0);
        }

        void PlayRandomDressAnim()
        {
            if (!curAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                return;

            // About 30% of calls play "Blend Tree 0". The rest set Blend to 0, 1 or 2 (integer
            // Range excludes 3) and play "Blend Tree".
            if (UnityEngine.Random.value > 0.7f)
            {
                string pStateName = GlobalData.curRoleId == "Grumpy" ? "Blend Tree 0Pre" : "Blend Tree 0";
                curAnimator.Play(pStateName, 0, 0);
            }
            else
            {
                string pStateName = GlobalData.curRoleId == "Grumpy" ? "Blend TreePre" : "Blend Tree";
                curAnimator.SetFloat("Blend", (float)UnityEngine.Random.Range(0, 3));
                curAnimator.Play(pStateName, 0, 0);
            }
        }
    }
}
