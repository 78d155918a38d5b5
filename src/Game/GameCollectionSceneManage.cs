/*
 * Builds a collection wall from collectionData.collectItems and lets the player bring single bears
 * off it. initScene creates a wall model, a count label and a wall view for each item and shows
 * progress. A tap on an owned wall bear runs ShowBear, which activates the matching role from
 * m_Roles, poses it and moves it forward. A tap on BearPlane or on that role runs HideBear, which
 * sends the bear back and frees it. collectionData.bearStatus acts as a lock: while it is Moving,
 * taps, drags and buttons are ignored. cur_index and m_CurRole name the bear on show, and are -1
 * and null when none is shown. Completing every type shows a one-time finish sequence.
 */
using UnityEngine.Events;
using ZenmeNia;
using UnityEngine;
using TabTale;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
    public class GameCollectionSceneManage : GameGenericSceneBase
    {
        [Inject]
        public GameCollectionData collectionData { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GameFingerGestureControl fingerControl { get; set; }

        [SerializeField]
        private GameObject bearsParent;
        [SerializeField]
        private GameObject Head;
        [SerializeField]
        private GameObject BearPlane;
        [SerializeField]
        private GameObject countUIParent;
        [SerializeField]
        private GameObject arrowRotate;
        [SerializeField]
        private GameObject[] Shadows;

        [SerializeField]
        private RuntimeAnimatorController targetAnimator;

        [SerializeField]
        private CocoUIProgressView progress;
        [SerializeField]
        private UnityEngine.UI.Text txtProgress;
        private Camera mMainCamera;
        private int total;
        /// <summary>
        /// Count label for each item index, rewritten when a bear's count changes in
        /// OnGetADBearHandler.
        /// </summary>
        private Dictionary<int, UnityEngine.UI.Text> allTextDict = new Dictionary<int, UnityEngine.UI.Text>();
        /// <summary>
        /// Index of the bear currently brought out, or -1. ShowBear skips a repeat of the same
        /// index, and HideBear does nothing at -1.
        /// </summary>
        private int cur_index = -1;

        /// <summary>
        /// Multi-touch state on entry, restored in PlayEnd.
        /// </summary>
        private bool recordMulTouch;

        private GameObject bearOtherGO;

        #region 特效
                /// <summary>
                /// Played by CollectionFinish and destroyed in cleanScene.
                /// </summary>
                public ParticleSystem fullParticle;
        #endregion

        protected override void initScene()
        {
            base.initScene();

            mMainCamera = Camera.main;

            // Multi-touch is turned off for the scene, and the previous value is kept for PlayEnd.
            recordMulTouch = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;

            collectionData.bearStatus = BearStatus.Hide;

            // Both parents are emptied before the wall is rebuilt.
            bearsParent.transform.RemoveAllChildren();
            countUIParent.transform.RemoveAllChildren();

            foreach (var item in collectionData.collectItems)
            {
                GameObject itemModel = CocoLoad.InstantiateOrCreate(item.modelPath, bearsParent.transform, CocoLoad.TransStayOption.Non);
                itemModel.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                itemModel.transform.localPosition = item.modelPos;

                // Maps each wall model's transform to its item index; tap raycasts and
                // OnChangeWallBearMat look bears up through this map.
                collectionData.allBears[itemModel.transform] = item.index;

                GameObject countUIGO = CocoLoad.InstantiateOrCreate("Prefabs/CollectionCountItemPrefab", countUIParent.transform, CocoLoad.TransStayOption.Non);

                GameCollectionWallBearView wallView =  itemModel.AddComponent<GameCollectionWallBearView>();

                countUIGO.transform.localPosition = item.countUIPos;
                countUIGO.GetComponentInChildren<UnityEngine.UI.Text>().text = "x" + item.count;

                wallView.SetData(item);

                // Dictionary.Add throws if two items share an index.
                allTextDict.Add(item.index, countUIGO.GetComponentInChildren<UnityEngine.UI.Text>());
            }
            // Progress counts collected types, not copies. With 6 of 20 types owned, the label
            // reads "6/20" and the bar gets 0.3.
            total = collectionData.GetCollectionTypeCount();
            txtProgress.text = total + "/" + collectionData.MAX_BEAR_COUNT;
            progress.SetValue((float)total / (float)collectionData.MAX_BEAR_COUNT,false);
            // A recorded addIndex names a newly gained bear. It is shown without the slide
            // animation, then cleared and saved so it is shown only once.
            if (collectionData.recordData.addIndex != -1)
            {
                StartCoroutine(ShowBear(collectionData.recordData.addIndex,false));
                //清空数据
                collectionData.recordData.addIndex = -1;
                collectionData.recordData.Save();
            }
            else if (total >= collectionData.MAX_BEAR_COUNT && !collectionData.recordData.isShowedFull)
            {
                // The finish sequence starts here only when no new bear is being shown; otherwise
                // HideBear checks again once that bear goes back.
                StartCoroutine(CollectionFinish());
            }

            StartCoroutine(SetInit());
        }

        IEnumerator SetInit()
        {
            // Waiting for the end of the frame lets the wall views added in initScene run Start,
            // which fetches the renderer and copies the normal material that ChangeSkin uses.
            yield return new WaitForEndOfFrame();
            foreach (var item in collectionData.collectItems)
            {
                // Items with no copies are shown grey on the wall.
                bool isGrey = item.count <= 0;

                OnChangeWallBearMat(item.index, isGrey);
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            fingerControl.AddTapListener(OnTapHandler);
            fingerControl.AddDragListener(OnDragHandler);

            collectionData.SignalGetADBear.AddListener(OnGetADBearHandler);
            collectionData.hideBearSignal.AddListener(HideBearEvent);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            fingerControl.RemoveTapListener(OnTapHandler);
            fingerControl.RemoveDragListener(OnDragHandler);
            collectionData.SignalGetADBear.RemoveListener(OnGetADBearHandler);
            collectionData.hideBearSignal.RemoveListener(HideBearEvent);
        }

        protected override void PlayEnd()
        {
            Input.multiTouchEnabled = recordMulTouch;
            base.PlayEnd();
        }

        protected override void OnButtonClickWithButtonId(CocoUINormalButton button, CocoUIButtonID buttonID)
        {
            // Buttons do nothing while a bear is moving, and any other button first stops the
            // spin.
            if (collectionData.bearStatus == BearStatus.Moving)
            {
                return;
            }
            RotateBear(false);
            switch (buttonID)
            {
                case CocoUIButtonID.Photo_ScreenShot:
                    {
                        Dictionary<string, object> diccc = new Dictionary<string, object>();
                        diccc.Add("Clicks", "Camera");
                        CocoFlurry.LogEvent("Collection_Clicks", diccc);
                        soundManager.PlaySound(new List<string>() { "button_click_04_photo" }, SoundLayer.Main, false);
                        CocoMainController.ShowPopup("UIPrefabs/PhotoStudio_Photo_Prefab", IModalMaskType.Masked, CocoAudioID.None);
                    }
                    break;
                default:
                    base.OnButtonClickWithButtonId(button, buttonID);
                    break;
            }
        }

        /// <summary>
        /// 点击消息
        /// </summary>
        /// <param name="pGesture"></param>
        private void OnTapHandler(TapGesture pGesture)
        {
            if (collectionData.bearStatus == BearStatus.Moving || CocoMainController.isPopupShowing)
            {
                return;
            }
            // The raycast reaches 300 units and tests only the layers the camera renders.
            Ray ray = mMainCamera.ScreenPointToRay(pGesture.Position);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 300, mMainCamera.cullingMask))
            {
                if (collectionData.allBears.ContainsKey(hit.transform))
                {
                    int index = collectionData.allBears[hit.transform];
                    
                    // Wall bears with a count of zero ignore taps.
                    if (collectionData.GetCollectionCount(index) > 0)
                    {
                        Dictionary<string, object> diccc = new Dictionary<string, object>();
                        diccc.Add("Clicks", "Bear");
                        CocoFlurry.LogEvent("Collection_Clicks", diccc);
                        StartCoroutine(ShowBear(index));
                    }
                }
                else if(hit.transform == BearPlane.transform || (m_CurRole != null && hit.transform == m_CurRole.transform))
                {
                    // Tapping the plane behind the shown bear, or the bear itself, sends it back
                    // and hides the hand tip.
                    RotateBear(false);
                    StartCoroutine(HideBear());
                    CommonHandTip.hideComHandTipSignal.Dispatch(0);
                }
            }
        }

        private void OnDragHandler(DragGesture pGesture)
        {
            // Dragging needs a bear on show.
            if (collectionData.bearStatus == BearStatus.Moving || CocoMainController.isPopupShowing || m_CurRole == null)
            {
                return;
            }
            switch (pGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    RotateBear(false);
                    break;
                case ContinuousGesturePhase.Updated:
                    if (arrowRotate.activeSelf)
                    {
                        // The first update stops the automatic spin while the arrow is still
                        // visible.
                        RotateBear(false);
                    }
                    // Turns the bear about its Y axis by half a degree per unit of horizontal
                    // movement, against the drag: a DeltaMove.x of 40 gives -20 degrees.
                    m_CurRole.transform.Rotate(0, -pGesture.DeltaMove.x * 0.5f, 0);
                    break;
                case ContinuousGesturePhase.Ended:
                    break;
            }
        }
        /// <summary>
        /// 解锁之后，转换成普通小熊
        /// </summary>
        /// <param name="index"></param>
        private void OnGetADBearHandler(int index)
        {
            // Selects the role whose name matches the item. If several roles match, the last one
            // wins, since the loop does not stop.
            CollectItemData item = collectionData.GetCollectionItem(index);
            for (int i = 0; i < m_Roles.Length; i++)
            {
                if (m_Roles[i].name == item.bearName)
                {
                    m_CurRole = m_Roles[i];

                    roleControl.CurRole = m_CurRole;
                }
            }
            // Setting cur_index before HideBear makes HideBear send this bear to its end position
            // instead of returning early.
            cur_index = index;
            StartCoroutine(HideBear());


            // Refreshes the item's count label and the progress display from the updated data.
            allTextDict[index].text = "x" + collectionData.GetCollectionCount(index);

            total = collectionData.GetCollectionTypeCount();
            txtProgress.text = total + "/" + collectionData.MAX_BEAR_COUNT;
            progress.SetValue((float)total / (float)collectionData.MAX_BEAR_COUNT,false);
        }

        private void HideBearEvent()
        {
        }

        private IEnumerator ShowBear(int index, bool isAnimation = true)
        {
            // Tapping the bear already on show does nothing.
            if (cur_index == index)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
            // Marks the state as Moving, so input is blocked until the bear reaches the front.
            collectionData.bearStatus = BearStatus.Moving;
            
            cur_index = index;
            CollectItemData item = collectionData.GetCollectionItem(index);

            for (int i = 0; i < m_Roles.Length; i++)
            {
                if (m_Roles[i].name == item.bearName)
                {
                    m_CurRole = m_Roles[i];

                    roleControl.CurRole = m_CurRole;
                }
                else
                {
                    // Every other role is hidden, so only the chosen bear is visible.
                    m_Roles[i].gameObject.SetActive(false);
                }
            }

            collectionData.CreateBear(item, m_CurRole);
            yield return new WaitForEndOfFrame();
            m_CurRole.gameObject.SetActive(true);
            Animator ta = m_CurRole.Animation.animator;


            // Pose states are named by zero-based number: poseIndex 3 plays the state named "2".
            int i0 = item.poseIndex - 1;
            // Starts the state at half its normalized time; Update(0) applies the pose at once
            // rather than on the next animator tick.
            ta.Play(i0.ToString(), 0, 0.5f);
            m_CurRole.Animation.animator.Update(0);

            // Greys the wall model while its bear is out; HideBear restores it.
            OnChangeWallBearMat(cur_index, true);
            // Without animation the move takes 0.01 seconds, as for the bear shown when the scene
            // opens.
            float time = isAnimation ? 0.5f : 0.01f;
            Vector3 targetPos = item.modelPos;
            // The bear starts 0.03 below its wall model's position and slides to the fixed front
            // point (0, 0.04, 0.4), the same point where initCharacter places roles.
            targetPos.y -= 0.03f;
            m_CurRole.transform.localPosition = targetPos;
            m_CurRole.transform.localEulerAngles = Vector3.zero;
            LeanTween.moveLocal(m_CurRole.gameObject, new Vector3(0, 0.04f, 0.4f), time);
            soundManager.PlaySound(new List<string>() { "bear_popup" }, SoundLayer.Main, false);
            // Waits out the move before spinning the bear, showing the plane and unlocking input.
            yield return new WaitForSeconds(time);
            RotateBear(true);
            BearPlane.SetActive(true);
            collectionData.bearStatus = BearStatus.Show;

            // The hand tip appears only the first time, guarded by a stored key.
            if (!recordStateModel.HasKey("FirstTimeGetNewBear"))
            {
                recordStateModel.SetData("FirstTimeGetNewBear", 0);
                CommonHandTip.showComHandTipSignal.Dispatch(0, true, new Vector3[] { new Vector3(50, -55, 0) });
            }
        }

        private void RotateBear(bool isRotate)
        {
            // The arrow is visible only while the bear spins.
            arrowRotate.SetActive(isRotate);
            if (isRotate)
            {
                // Both spin forever at one full turn per 6 seconds: the arrow about its local Z,
                // the bear about its local Y. This branch uses m_CurRole without a null check.
                LeanTween.rotateAroundLocal(arrowRotate, Vector3.forward, 360, 6).setRepeat(-1);
                LeanTween.rotateAroundLocal(m_CurRole.gameObject, Vector3.up, 360, 6).setRepeat(-1);
            }
            else
            {
                // Cancelling removes every tween on the object, including a move still in
                // progress.
                LeanTween.cancel(arrowRotate);
                if (m_CurRole != null && m_CurRole.gameObject != null)
                {
                    LeanTween.cancel(m_CurRole.gameObject);
                }
            }
        }

        private IEnumerator HideBear()
        {
            // With no bear on show there is nothing to send back.
            if (cur_index == -1)
            {
                yield break;
            }

            collectionData.bearStatus = BearStatus.Moving;
            BearPlane.SetActive(false);
            yield return new WaitForEndOfFrame();
            CollectItemData item = collectionData.GetCollectionItem(cur_index);

            // Snaps the bear to the front point, then tweens its position and rotation to the
            // item's end state over 0.5 seconds.
            m_CurRole.transform.localPosition = new Vector3(0, 0.04f, 0.4f);
            Vector3 targetPos = item.bearEndPos;
            LeanTween.moveLocal(m_CurRole.gameObject, targetPos, 0.5f);
            LeanTween.rotateLocal(m_CurRole.gameObject, Vector3.zero, 0.5f);
            soundManager.PlaySound(new List<string>() { "bear_return" }, SoundLayer.Main, false);
            yield return new WaitForSeconds(0.5f);
            // After the move, the wall model regains its normal material and the role is hidden.
            OnChangeWallBearMat(cur_index, false);
            m_CurRole.gameObject.SetActive(false);
            // An item's extra piece is removed from the role: as a dress item when
            // bearOtherItemIsDressID is set, otherwise by destroying a child named "otherItem".
            if (!string.IsNullOrEmpty(item.bearOtherItem))
            {
                if (item.bearOtherItemIsDressID)
                {
                    m_CurRole.Dress.RemoveDressItem(item.bearOtherItem);
                }
                else
                {
                    Transform tempItem = m_CurRole.transform.FindChild("otherItem");
                    if (tempItem != null)
                    {
                        GameObject.Destroy(tempItem.gameObject);
                    }
                }
            }
            // Clearing these unlocks input and lets ShowBear accept any index again.
            m_CurRole = null;
            cur_index = -1;
            collectionData.bearStatus = BearStatus.Hide;

            total = collectionData.GetCollectionTypeCount();
            // Completion is checked each time a bear goes back, so the finish sequence follows the
            // return of the last new type.
            if (total >= collectionData.MAX_BEAR_COUNT && !collectionData.recordData.isShowedFull)
            {
                StartCoroutine(CollectionFinish());
            }
        }

        private IEnumerator CollectionFinish()
        {
            // Logs the completion together with recordStateModel.showCompletedTimes.
            Dictionary<string, object> pDic = new Dictionary<string, object>();
            pDic.Add("Main_Scene_Completed", recordStateModel.showCompletedTimes);
            CocoFlurry.LogEvent("Collection_Completed", pDic);

            // Input stays locked for the whole sequence, which waits about 3.5 seconds in total.
            collectionData.bearStatus = BearStatus.Moving;
            CocoMainController.ShowPopup("Prefabs/Panel_CollectionFull", IModalMaskType.NonMasked, CocoAudioID.None);

            // Marked as shown and saved before the waits, so it cannot start again from initScene
            // or HideBear.
            collectionData.recordData.isShowedFull = true;
            collectionData.recordData.Save();

            yield return new WaitForSeconds(0.5f);
            soundManager.PlaySound(new List<string>() { "button_click_09_firework" }, SoundLayer.Main, false);
            fullParticle.Play(true);

            yield return new WaitForSeconds(3f); 

            soundManager.PlaySound(new List<string>() { "button_click_04_photo" }, SoundLayer.Main, false);
            CocoMainController.ShowPopup("UIPrefabs/PhotoStudio_Photo_Prefab", IModalMaskType.Masked, CocoAudioID.None);
            // Unlocks input after the photo popup opens.
            collectionData.bearStatus = BearStatus.Hide;
        }


        private void OnChangeWallBearMat(int index,bool isGrey)
        {
            GameObject bearWallGO = null;
            // Finds the first wall model mapped to the index; the loop stops after it.
            foreach (KeyValuePair<Transform,int> dicItem in collectionData.allBears)
            {
                if (dicItem.Value == index)
                {
                    bearWallGO = dicItem.Key.gameObject;
                    GameCollectionWallBearView wallView = bearWallGO.GetComponent<GameCollectionWallBearView>();
                    wallView.ChangeSkin(isGrey);
                    break;
                }
            }
            // Shadows is indexed by item index, so it needs an entry for every index. A shadow
            // shows only for a non-grey bear.
            Shadows[index].SetActive(!isGrey);
        }

        private void Update()
        {
            //for test
            if (Input.GetKeyDown(KeyCode.A))
            {
                // Runs the finish sequence regardless of progress or isShowedFull.
                StartCoroutine(CollectionFinish());
            }
        }

        protected override void initCharacter()
        {
            // Creates one role per entry in gameGlobalData.getAllRoleDataDic; the array is shared
            // through collectionData.bearRoles.
            m_Roles = new CocoRoleEntity[gameGlobalData.getAllRoleDataDic.Values.Count];

            collectionData.bearRoles = m_Roles;
            int i = 0;
            foreach (var item in gameGlobalData.getAllRoleDataDic.Values)
            {
                m_Roles[i] = roleControl.CreateTempRole(item.roleId, item.roleName, null, false);
                
                m_Roles[i].gameObject.SetActive(false);

                CocoLoad.SetParent(m_Roles[i].gameObject, bearsParent.transform, CocoLoad.TransStayOption.Non);
                // Every role waits, hidden, at the front point used by ShowBear.
                m_Roles[i].transform.localPosition = new Vector3(0, 0.04f, 0.4f);
                m_Roles[i].transform.localEulerAngles = Vector3.zero;

                // All roles use the scene's animator controller, whose states ShowBear plays by
                // number.
                m_Roles[i].Animation.animator.runtimeAnimatorController = targetAnimator;

                m_Roles[i].Shadow.ShadowSize = Vector3.zero;

                // For the role named "Grumpy", the basic dress sets covering head skin or hair and
                // the eyelash are hidden. A copy of the Head prefab is added as dress object
                // "tmphead", and the hidden eyelash's material is copied onto the new head's
                // eyelash.
                if (item.roleName == "Grumpy")
                {
                    List<CocoDressItemModelSet> modelSets = m_Roles[i].Dress.GetDressItemsByCategory("basic");
                    CocoDressCoverLayer layer = CocoDressCoverLayer.Head_Skin | CocoDressCoverLayer.Head_Hair;

                    modelSets.ForEach((modelSet) =>
                    {
                        if ((modelSet.ItemHolder.CoverLayer & layer) != 0)
                        {
                            modelSet.IsActive = false;
                        }
                    });

                    Transform eyelash = m_Roles[i].transform.FindChild("player_0").FindChild("eyelash");
                    if (eyelash != null)
                    {
                        eyelash.gameObject.SetActive(false);
                    }
                    // From here on, the Head field refers to the copy.
                    Head = GameObject.Instantiate<GameObject>(Head);
                    m_Roles[i].Dress.AddDressObject("tmphead", Head);
                    SkinnedMeshRenderer meshRenderer = Head.transform.FindChild("eyelash").GetComponent<SkinnedMeshRenderer>();
                    if (meshRenderer != null && eyelash != null)
                    {
                        meshRenderer.material = eyelash.GetComponent<SkinnedMeshRenderer>().material;
                    }
                }
                // A capsule along the Y axis (direction 1) gives each role a collider, so the tap
                // raycast can hit the shown bear.
                CapsuleCollider box = m_Roles[i].gameObject.AddComponent<CapsuleCollider>();
                box.center = new Vector3(0, 0.025f, 0);
                box.radius = 0.026f;
                box.height = 0.06f;
                box.direction = 1;
                i++;
            }
        }

        protected override void cleanCharacter()
        {
            if (m_Roles != null)
            {
                for (int i = 0; i < m_Roles.Length; i++)
                {
                    // Each role is hidden, stopped, stripped of its tweens and destroyed.
                    m_Roles[i].gameObject.SetActive(false);
                    m_Roles[i].Animation.animator.Stop();
                    LeanTween.cancel(m_Roles[i].gameObject);
                    GameObject.Destroy(m_Roles[i].gameObject);
                    m_Roles[i] = null;
                }
                m_Roles = null;
            }

            // Also drops the shared reference.
            collectionData.bearRoles = null;
        }

        /// <summary>
        /// 销毁场景
        /// </summary>
        protected override void cleanScene()
        {
            base.cleanScene();
            // Stops the spin tweens before the wall models and roles are destroyed.
            RotateBear(false);

            // Wall models are destroyed through the allBears keys, then both maps are emptied.
            foreach (Transform item in collectionData.allBears.Keys)
            {
                GameObject.Destroy(item.gameObject);
            }
            if (allTextDict != null)
            {
                allTextDict.Clear();
            }
            collectionData.allBears.Clear();

            if(fullParticle != null)
            {
                fullParticle.Stop();
                GameObject.Destroy(fullParticle.gameObject);
                fullParticle = null;
            }

        }



    }
}
