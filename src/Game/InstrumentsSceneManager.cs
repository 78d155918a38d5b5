/*
 * Runs a Unity scene where the player picks a bear and an instrument for it, shows both on a stage
 * that can be rotated, and marks which bears have been given an instrument. initCharacter builds
 * the category buttons, one instrument model per role and a completion badge per bear button, then
 * dispatches the selection of the stored current bear. OnCategoryBtnSelect sends "Bear" selections
 * to the SetCurRole coroutine and "Instruments" selections to the item-button rebuild. A chosen
 * item arrives in OnAddInstruments, which swaps the role's instrument model and animator
 * controllers, marks the bear complete and spawns particles. Most animation, offset and rotation
 * calls act on the role (curAnimator), its instrument (curInsModel) and the stage together.
 * Gestures drag-rotate the character and pinch-zoom the camera, hand tips run as restartable
 * coroutines, and listeners added in initCharacter are removed in RemoveListeners and PlayEnd.
 */
using UnityEngine;
using TabTale;
using TallenorPlay;
using Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;

namespace Game
{
	public class InstrumentsSceneManager : GameGenericSceneBase
	{
		/// <summary>
		/// Cached in initCharacter; the pinch handler and MoveCameByCateName change its
		/// localPosition.
		/// </summary>
		private Camera mainCamera;
		/// <summary>
		/// Null until the first bear is set, so Update does nothing before then and SetCurRole uses
		/// the null check to tell the first entry from a switch.
		/// </summary>
		private Animator curAnimator;
		public GameObject bearBtnsParent;
		public ParticleSystem musicParticle;
		public ParticleSystem smallMusicParticle;
		/// <summary>
		/// Earliest Time.time at which Update may run another random pose check; it is pushed 2
		/// seconds ahead after each check.
		/// </summary>
		private float currentTime;

		[Inject]
		public CommonData comData { get; set; }

		[Inject]
		public InstrumentsData insData { get; set; }

		#region Init
		/// <summary>
		/// Order matters: listeners must be in place before CreateCategoryUIs dispatches the first
		/// category. InitInstruments and CreateCategoryUIs must both run before the bear dispatch,
		/// because on first entry SetCurRole runs synchronously up to its curComBtnData and
		/// GetInsModelByRoleId reads. InitRoleCompleteUis builds the badges that later completion
		/// and tip code reads.
		/// </summary>
		protected override void initCharacter ()
		{
			base.initCharacter ();
			mainCamera = Camera.main;
			mainCamera.transform.localPosition = farCamePos;
			mainCamera.transform.localEulerAngles = new Vector3 (5f, -180f, 0f);
			for (int i = 0; i < m_Roles.Length; i++) {
				m_Roles [i].gameObject.SetActive (true);
				// Each role starts at local x = -0.25, the same parked offset InitInstruments
				// gives the instrument roots.
				m_Roles [i].transform.localPosition = Vector3.left * 0.25f;
				m_Roles [i].Shadow.EnableFollowFreezeY (0.0001f);
			}

			comData.comBtnSelectSignal.AddListener (OnCategoryBtnSelect);
			insData.addInstrumentSignal.AddListener (OnAddInstruments);
			insData.itemClickedSignal.AddListener (ItemClickedEvent);

			CreateCategoryUIs ();
			InitInstruments ();
			InitRoleCompleteUis ();

			// Selects the bear button whose name equals the stored curRoleId; the dispatch reaches
			// OnCategoryBtnSelect and starts SetCurRole. If no name matches, no bear is selected
			// here.
			for (int i = 0; i < comData.allBearBtnDataList.Count; i++) {
				if (comData.allBearBtnDataList [i].buttonName == gameGlobalData.curRoleId) {
					comData.comBtnSelectSignal.Dispatch (comData.allBearBtnDataList [i]);
					break;
				}
			}
			fingerGestureControl.AddDownListener (ProcessDownGesture);
			fingerGestureControl.AddUpListener (ProcessUpGesture);
			fingerGestureControl.AddDragListener (ProcessDragGesture);
			fingerGestureControl.AddPinchListener (ProcessPinchGesture);
		}

		/// <summary>
		/// Removes only the three data-signal listeners; the gesture listeners are removed in
		/// PlayEnd.
		/// </summary>
		protected override void RemoveListeners ()
		{
			insData.itemClickedSignal.RemoveListener (ItemClickedEvent);
			insData.addInstrumentSignal.RemoveListener (OnAddInstruments);
			comData.comBtnSelectSignal.RemoveListener (OnCategoryBtnSelect);
			base.RemoveListeners ();
		}

		/// <summary>
		/// Counts the active completion badges as completed bears and logs that count for the
		/// scene. During guide step 2 it also logs how many bear switches happened. It then drops
		/// the particle references and unhooks all four gesture listeners before the base teardown.
		/// </summary>
		protected override void PlayEnd ()
		{
			var list = new List<GameObject> ();
			foreach (var obj in roleCompleteImageDic.Values) {
				if (obj.activeSelf)
					list.Add (obj);
			}

			if (recordStateModel.guideIndex == 2) {
				var flurryDic = new Dictionary<string, object> ();
				flurryDic.Add ("Bears_selected", totalSelectedNum);
				TallenorFlurry.LogEvent ("FirstTimeFlow_4f_InstrumentShop_Progression", flurryDic);
			}
			var compDic = new Dictionary<string, object> ();
			compDic.Add (GlobalData.CurSceneID.GetFlurrySceneName (), list.Count);
			TallenorFlurry.LogEvent ("Bears_Completed_Count", compDic);

			musicParticle = null;
			smallMusicParticle = null;
			fingerGestureControl.RemoveDragListener (ProcessDragGesture);
			fingerGestureControl.RemovePinchListener (ProcessPinchGesture);
			fingerGestureControl.RemoveUpListener (ProcessUpGesture);
			fingerGestureControl.RemoveDownListener (ProcessDownGesture);
			base.PlayEnd ();
		}

		/// <summary>
		/// Handle for the item hand-tip coroutine; every restart stops the previous one first, so
		/// only one tip started through this field is pending at a time.
		/// </summary>
		private Coroutine itemTipCoro;

		/// <summary>
		/// After loading, any pending item tip is cancelled, tip 0 is hidden and a new tip starts
		/// with no delay.
		/// </summary>
		protected override void OnLoadingFinished ()
		{
			base.OnLoadingFinished ();
			if (itemTipCoro != null)
				StopCoroutine (itemTipCoro);
			CommonHandTip.hideComHandTipSignal.Dispatch (0);
			itemTipCoro = StartCoroutine (StartShowItemTip (0f));
			if (recordStateModel.guideIndex == 2) {
				TallenorFlurry.LogEvent ("FirstTimeFlow_4e_InstrumentShop_Enter");
			}
		}

		/// <summary>
		/// While the role is in "standby", and at most once every 2 seconds, one entry is drawn
		/// without replacement from randomPosList near the start of an animation loop. The list
		/// refills with {false, true, false} when empty, so each three checks yield exactly one
		/// "pose" or "show". Example: draws false, true, false play one extra animation on the
		/// second check.
		/// </summary>
		void Update ()
		{
			if (curAnimator == null)
				return;
			int index;
			string animName;
			var info = curAnimator.GetCurrentAnimatorStateInfo (0);
			if (info.IsName ("standby") && currentTime < Time.time) {
				var animInfo = curAnimator.GetCurrentAnimatorStateInfo (0);
				// normalizedTime counts completed loops, so taking it modulo 1 gives the progress
				// within the current loop; 3.05 gives 0.05 and passes, 3.4 does not.
				if (animInfo.normalizedTime % 1f < 0.1f) {
					currentTime = Time.time + 2f;

					if (randomPosList.Count < 1) {
						randomPosList = new List<bool> { false,true,false };					
					}
					index = UnityEngine.Random.Range (0, randomPosList.Count);
					if (randomPosList [index]) {
						animName = UnityEngine.Random.value > 0.5f ? "pose" : "show";
						PlayAnimByState (animName);
					}
					randomPosList.RemoveAt (index);
				}
			}
		}

		/// <summary>
		/// Incremented for every bear switch after the first one in SetCurRole and reported in
		/// PlayEnd during guide step 2.
		/// </summary>
		private int totalSelectedNum;
		#endregion

		#region SetCurRole
		private Coroutine bearTipCoro;

		/// <summary>
		/// Locks input for the whole switch. On the first entry it skips the interstitial,
		/// analytics and slide-out. On a later switch it waits for the interstitial, slides the
		/// stage, old role and old instrument to x 0.25 over 0.4 s, and sets the old role to
		/// standby. It then loads the new role and instrument, slides them from -0.25 to 0 (or
		/// places them at 0 on first entry), plays "show" and unlocks input.
		/// </summary>
		private IEnumerator SetCurRole (string pBearName)
		{
			EnableTouchGroups (false);
			StopRotateProgress ();
			musicParticle.Stop ();
			smallMusicParticle.Stop ();
			if (bearTipCoro != null)
				StopCoroutine (bearTipCoro);
			CommonHandTip.hideComHandTipSignal.Dispatch (1);
			bool pFirstEnter = curAnimator == null;
			if (curAnimator != null) {
				yield return TallenorMainController.AdsControl.showInterstitial (ApplicationLocation.NameToEvent ("inScene"), null);
				totalSelectedNum++;
				var pFlurryDic = new Dictionary<string, object> ();
				pFlurryDic.Add (GlobalData.CurSceneID.GetFlurrySceneName (), pBearName);
				TallenorFlurry.LogEvent ("Bear_Selection", pFlurryDic);

				var pOldRoleAnim = curAnimator;
				LeanTween.moveLocalX (stageParent, 0.25f, 0.4f);
				LeanTween.moveLocalX (curAnimator.transform.parent.gameObject, 0.25f, 0.4f);
				LeanTween.moveLocalX (curInsModel.transform.parent.gameObject, 0.25f, 0.4f);
				yield return new WaitForSeconds (0.4f);
				// curAnimator still refers to the outgoing bear here, so the outgoing bear returns
				// to standby before the swap.
				PlayAnimByState ("standby");
			}
			gameGlobalData.curRoleId = pBearName;
			roleControl.CurRole = roleControl.GetOrCreateMainRole (pBearName, pBearName);
			curAnimator = roleControl.CurRole.Animation.animator;
			curInsModel = GetInsModelByRoleId (pBearName);
			// The instrument category is found by substring match on the role's instrument id. A
			// different category is dispatched so CreateInstrumentsItemBtns rebuilds the buttons
			// and moves the camera. The same category only moves the camera and refreshes the
			// items.
			var pBtnData = GetComBtnDataByInsId (gameGlobalData.curRoleData.instrumentId);
			if (curComBtnData.buttonName != pBtnData.buttonName)
				comData.comBtnSelectSignal.Dispatch (pBtnData);
			else {
				MoveCameByCateName (curComBtnData.buttonName);
				comData.refresItemSignal.Dispatch ();
			}
			// On a switch the new role, instrument and stage start at -0.25 so the tweens below
			// slide them in to 0; on first entry they are placed at 0 directly.
			stageParent.transform.localPosition = pFirstEnter ? Vector3.zero : (Vector3.left * 0.25f);
			curAnimator.transform.parent.localPosition = pFirstEnter ? Vector3.zero : (Vector3.left * 0.25f);
			curInsModel.transform.parent.localPosition = pFirstEnter ? Vector3.zero : (Vector3.left * 0.25f);

			// Clears any drag rotation left from the previous bear; SetRoleAndInsOffset may then
			// apply the piano's yaw.
			curAnimator.transform.parent.localEulerAngles = Vector3.zero;
			curInsModel.transform.localEulerAngles = Vector3.zero;
			stageParent.transform.localEulerAngles = Vector3.zero;

			SetRoleAndInsOffset (gameGlobalData.curRoleData.instrumentId);

			// The role's animator controller depends on the instrument id, so the bear plays
			// motions that match its instrument.
			string pAnimControllerPath = GameShowData.Instance.GetPlayerAnimControllerByInsId (gameGlobalData.curRoleData.instrumentId);
			curAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> (pAnimControllerPath);

			LeanTween.moveLocalX (stageParent, 0f, 0.4f).setEase (LeanTweenType.easeOutQuad);
			LeanTween.moveLocalX (curAnimator.transform.parent.gameObject, 0f, 0.4f).setEase (LeanTweenType.easeOutQuad);
			LeanTween.moveLocalX (curInsModel.transform.parent.gameObject, 0f, 0.4f).setEase (LeanTweenType.easeOutQuad);
			yield return new WaitForSeconds (0.4f);
			PlayAnimByState ("show");

			EnableTouchGroups (true);
		}

		/// <summary>
		/// Toggles raycast blocking on the bear, item and category button groups together with the
		/// drag flag; SetCurRole turns all of them off during its tweens.
		/// </summary>
		private void EnableTouchGroups (bool pEnable)
		{
			bearBtnsParent.GetComponent <CanvasGroup> ().blocksRaycasts = pEnable;
			itemBtnsParent.GetComponent <CanvasGroup> ().blocksRaycasts = pEnable;
			categoryBtnsParent.GetComponent <CanvasGroup> ().blocksRaycasts = pEnable;
			enableDrag = pEnable;
		}

		/// <summary>
		/// When every badge is active, points the hand tip at the next button at once. Otherwise,
		/// after 5 seconds, it points at the bear button that holds a randomly chosen inactive
		/// badge.
		/// </summary>
		private IEnumerator ShowChangeBearTip ()
		{
			var pAllUnComplteImage = new List <GameObject> ();
			foreach (var pImage in roleCompleteImageDic.Values) {
				if (!pImage.activeSelf)
					pAllUnComplteImage.Add (pImage);
			}
			if (pAllUnComplteImage.Count < 1) {
				CommonHandTip.showComHandTipSignal.Dispatch (1, false, nextButton.transform.position);
				yield break;
			}
			yield return new WaitForSeconds (5f);
			Vector3 pTipPos = Vector3.zero;
			var pIndex = UnityEngine.Random.Range (0, pAllUnComplteImage.Count);
			pTipPos = pAllUnComplteImage [pIndex].transform.parent.position;
			CommonHandTip.showComHandTipSignal.Dispatch (1, false, pTipPos, pTipPos);
		}
		#endregion

		#region SetCategory && ItemBtn
		/// <summary>
		/// Creates one category button per instrument data entry and passes each entry to listeners
		/// of initComBtnDataSignal. It then selects the first category, so the item buttons exist
		/// before the item tip coroutine looks for them.
		/// </summary>
		private void CreateCategoryUIs ()
		{
			for (int i = 0; i < insData.allInstrumentDataList.Count; i++) {
				GameObject pPrefab = Resources.Load <GameObject> ("CategoryUis/Instruments_Btn_Category");
				pPrefab = GameObject.Instantiate (pPrefab);
				pPrefab.name = "CategoryBtn_" + insData.allInstrumentDataList [i].buttonName;
				pPrefab.transform.SetParent (categoryBtnsParent.transform);
				pPrefab.transform.localScale = Vector3.one;
				comData.initComBtnDataSignal.Dispatch (insData.allInstrumentDataList [i]);
			}
			if (insData.allInstrumentDataList.Count > 0) {
				comData.comBtnSelectSignal.Dispatch (insData.allInstrumentDataList [0]);
			}
			var pWaitTime = recordStateModel.GetSceneEnterNum (GlobalData.CurSceneID) < 1 ? 0.6f : 0.6f;
			itemTipCoro = StartCoroutine (StartShowItemTip (pWaitTime));
		}

		/// <summary>
		/// Groups other than "Bear" and "Instruments" are ignored.
		/// </summary>
		private void OnCategoryBtnSelect (ComBtnData pData)
		{
			switch (pData.groupName) {
			case "Bear":
				StartCoroutine (SetCurRole (pData.buttonName));
				break;
			case "Instruments":
				CreateInstrumentsItemBtns (pData);
				break;
			}
		}

		/// <summary>
		/// Last selected instrument category; SetCurRole compares against it to decide whether item
		/// buttons must be rebuilt.
		/// </summary>
		private ComBtnData curComBtnData;

		/// <summary>
		/// Moves the camera for the category and destroys the old item buttons. It then creates one
		/// button per dress item of that category, sorted by order, and places the grid below its
		/// parent by the grid's full height. Destroy takes effect at the end of the frame, so the
		/// old buttons are still children during this frame.
		/// </summary>
		private void CreateInstrumentsItemBtns (ComBtnData pData)
		{
			curComBtnData = pData;
			MoveCameByCateName (pData.buttonName);

			var oldList = new List<Transform> ();
			for (int i = 0; i < itemBtnsParent.transform.childCount; i++) {
				oldList.Add (itemBtnsParent.transform.GetChild (i));
			}
			for (int i = 0; i < oldList.Count; i++) {
				Destroy (oldList [i].gameObject);
			}

			GameObject pPrefab = Resources.Load <GameObject> ("CategoryUis/Instruments_Btn_Item");

			var itemHolderDic = cocoAssetControl.ConfigHolder.GetRoleDressHolder ("Cheer").GetSceneHolder ("common").CategoryItemHolderDic;
			// Dictionary indexing throws KeyNotFoundException if the category name has no item
			// list.
			List <TallenorRoleDressItemHolder> itemHolderList = itemHolderDic [pData.buttonName];
			itemHolderList = itemHolderList.OrderBy (item => item.order).ToList ();
			for (int i = 0; i < itemHolderList.Count; i++) {
				GameObject pItemBtn = GameObject.Instantiate (pPrefab);
				pItemBtn.transform.SetParent (itemBtnsParent.transform);
				pItemBtn.transform.localScale = Vector3.one;
				pItemBtn.transform.name = itemHolderList [i].id;
				comData.intItemBtnSignal.Dispatch (itemHolderList [i]);
			}
			var pos = itemBtnsParent.transform.localPosition;
			GridLayoutGroup pGridLayout = itemBtnsParent.GetComponent <GridLayoutGroup> ();
			// Grid y = -(cell height × count) - spacing × (count - 1) - 150. Example: cell height
			// 100, spacing 10 and 5 items give -500 - 40 - 150 = -690.
			pos.y = -pGridLayout.cellSize.y * itemHolderList.Count - pGridLayout.spacing.y * (itemHolderList.Count - 1) - 150;
			itemBtnsParent.transform.localPosition = pos;
		}

		/// <summary>
		/// Returns the first category whose buttonName occurs inside the instrument id, for example
		/// "piano" inside a piano id. With no match it returns a new empty ComBtnData.
		/// </summary>
		private ComBtnData GetComBtnDataByInsId (string pInsId)
		{
			ComBtnData pData = new ComBtnData ();
			for (int i = 0; i < insData.allInstrumentDataList.Count; i++) {
				if (pInsId.Contains (insData.allInstrumentDataList [i].buttonName)) {
					pData = insData.allInstrumentDataList [i];
					break;
				}
			}
			return pData;
		}
		#endregion

		#region RoleSelectUi
		/// <summary>
		/// Bear button name → completion badge. An active badge marks that bear as complete;
		/// PlayEnd counts the active badges and ShowChangeBearTip targets the inactive ones.
		/// </summary>
		private Dictionary<string, GameObject> roleCompleteImageDic;

		/// <summary>
		/// Pairs the i-th child of bearBtnsParent with the i-th entry of allBearBtnDataList, so
		/// both must be in the same order and the list must be at least as long as the child count.
		/// Duplicate button names make Add throw.
		/// </summary>
		private void InitRoleCompleteUis ()
		{
			roleCompleteImageDic = new Dictionary<string, GameObject> ();
			GameObject pPrefab = Resources.Load <GameObject> ("Com_Complete");
			for (int i = 0; i < bearBtnsParent.transform.childCount; i++) {
				var pBearBtn = bearBtnsParent.transform.GetChild (i);
				GameObject pImage = GameObject.Instantiate (pPrefab);
				pImage.transform.SetParent (pBearBtn);
				pImage.transform.localPosition = new Vector3 (27f, -27f, 0f);
				pImage.transform.localScale = Vector3.one;
				pImage.transform.localEulerAngles = Vector3.zero;
				roleCompleteImageDic.Add (comData.allBearBtnDataList [i].buttonName, pImage);
				pImage.SetActive (false);
			}
		}

		/// <summary>
		/// Only the first activation of a bear's badge plays the particle and sound and logs the
		/// completion; later calls leave the badge on. Every call, even for an unknown id, restarts
		/// the change-bear tip.
		/// </summary>
		private void SetRoleComplete (string pRoleId)
		{
			if (roleCompleteImageDic.ContainsKey (pRoleId)) {
				bool pIsEnbled = roleCompleteImageDic [pRoleId].activeSelf;
				roleCompleteImageDic [pRoleId].SetActive (true);

				if (!pIsEnbled) {
					GameObject pPrefab = Resources.Load <GameObject> ("particle_getfree"); 
					pPrefab = GameObject.Instantiate (pPrefab);
					pPrefab.transform.SetParent (roleCompleteImageDic [pRoleId].transform);
					pPrefab.transform.localPosition = Vector3.zero;
					pPrefab.transform.localScale = new Vector3 (130f, 100f, 1f);
					TallenorAudio.PlaySound ("button_click_10_unlock", false);
					// The unlock particle removes itself after 2 seconds.
					GameObject.Destroy (pPrefab, 2f);
					var pFlurryDic = new Dictionary<string, object> ();
					pFlurryDic.Add (GlobalData.CurSceneID.GetFlurrySceneName (), pRoleId);
					TallenorFlurry.LogEvent ("Bear_Completed", pFlurryDic);
				}
			}
			if (bearTipCoro != null)
				StopCoroutine (bearTipCoro);
			CommonHandTip.hideComHandTipSignal.Dispatch (1);
			bearTipCoro = StartCoroutine (ShowChangeBearTip ());
		}
		#endregion

		#region Instruments
		/// <summary>
		/// Role id → instrument parent object ("InstrumentParent_"); that object's parent is the
		/// "InstrumentRoot_" object, which is what the slide tweens move.
		/// </summary>
		private Dictionary<string, GameObject> curInstrumentDic;
		private GameObject curInsModel;

		/// <summary>
		/// Looked up on every access as the first Animator in the instrument hierarchy; it is null
		/// if none has been added yet.
		/// </summary>
		private Animator curInsAnimtor {
			get {
				return curInsModel.GetComponentInChildren <Animator> ();
			}
		}

		/// <summary>
		/// Builds a model for each role's saved instrument and parks its root at x -0.25 until
		/// SetCurRole brings it on stage.
		/// </summary>
		private void InitInstruments ()
		{
			curInstrumentDic = new Dictionary<string, GameObject> ();
			foreach (var pRoleData in gameGlobalData.getAllRoleDataDic.Values) {
				var pInsModel = AddInsModel (pRoleData.roleId, pRoleData.instrumentId);
				pInsModel.transform.parent.localPosition = Vector3.left * 0.25f;
			}
		}

		/// <summary>
		/// Replaces any existing model for the role by destroying its whole root. It builds a root
		/// under insModelParent and an inner parent that loads the item, and the load callback
		/// gives each loaded object an Animator with the instrument's controller. It also writes
		/// the instrument id back into the role data, and returns the inner parent.
		/// </summary>
		private GameObject AddInsModel (string pRoleId, string pInsId)
		{
			if (curInstrumentDic.ContainsKey (pRoleId)) {
				Destroy (curInstrumentDic [pRoleId].transform.parent.gameObject);
				curInstrumentDic.Remove (pRoleId);
			}
			GameObject pParentObj_0 = new GameObject ("InstrumentRoot_" + pRoleId);
			pParentObj_0.transform.SetParent (insModelParent.transform);

			GameObject pParentObj_1	= new GameObject ("InstrumentParent_" + pRoleId);
			TallenorDressItemLoader pDressItemLoader = pParentObj_1.AddComponent <TallenorDressItemLoader> ();
			pDressItemLoader.LoadItemDict (new List<string> (){ pInsId }, 
				delegate(Dictionary<TallenorDressItemHolder, List<GameObject>> itemDict) {
					foreach(var list in itemDict.Values)
					{
						list.ForEach(t => {

							var itemAnimator = t.GetComponent <Animator>();
							if(itemAnimator == null)
							{
								itemAnimator = t.AddComponent <Animator>();
							}
							string pInsAnimController = GameShowData.Instance.GetInsAnimControllerByInsId (pInsId);
							itemAnimator.runtimeAnimatorController = Resources.Load <RuntimeAnimatorController> (pInsAnimController);
						});
					}
				});
			pParentObj_1.transform.SetParent (pParentObj_0.transform);

			CreateInsShadow (pParentObj_1, pInsId);
			curInstrumentDic.Add (pRoleId, pParentObj_1);

			var pRoleData = gameGlobalData.getRoleData (pRoleId);
			pRoleData.instrumentId = pInsId;
			gameGlobalData.UpdateRoleData (pRoleData);

			return pParentObj_1;
		}

		/// <summary>
		/// Returns the role's instrument parent, or a newly created empty object when the role has
		/// none.
		/// </summary>
		private GameObject GetInsModelByRoleId (string pRoldId)
		{
			if (curInstrumentDic.ContainsKey (pRoldId)) {
				return curInstrumentDic [pRoldId];
			}
			return new GameObject ("Intrument Not Exist !");
		}

		/// <summary>
		/// Marks the bear complete and replaces its instrument. AddInsModel has already stored the
		/// new id in the role data, so the controller lookup below uses the new instrument. It then
		/// applies offsets, syncs the "show" animation, enables the next button and spawns a
		/// particle chosen by the first matching keyword: drums, guitar, piano, singing, trumpet.
		/// </summary>
		private void OnAddInstruments (TallenorDressItemHolder pHolder)
		{
			SetRoleComplete (GlobalData.curRoleId);
			curInsModel = AddInsModel (GlobalData.curRoleId, pHolder.id);

			string pAnimControllerPath = GameShowData.Instance.GetPlayerAnimControllerByInsId (gameGlobalData.curRoleData.instrumentId);
			curAnimator.runtimeAnimatorController = Resources.Load <RuntimeAnimatorController> (pAnimControllerPath);

			SetRoleAndInsOffset (pHolder.id);
			PlayAnimByStateByTime ("show");
			SetNextButtonStatus (true);

			Transform pParent = null;
			string pParticlePath = string.Empty;
			var pOffsetPos = Vector3.zero;
			var pConstEulr = Vector3.zero;

			// SetRoleAndInsOffset has just started one looping particle; both are stopped here and
			// the matching branch restarts one. Drums and piano use musicParticle, the others use
			// smallMusicParticle.
			musicParticle.Stop ();
			smallMusicParticle.Stop ();
			if (pHolder.id.Contains ("drums")) {
				pParticlePath = "CreateParticle_Drums";
				pParent = curInsModel.transform;
				pOffsetPos = Vector3.forward * 0.019f;
				pConstEulr = Vector3.left * 90f;
				musicParticle.Play ();
			} else if (pHolder.id.Contains ("guitar")) {
				pParticlePath = "CreateParticle_Guitar";
				// Guitar and trumpet particles attach to the model's child node named "Bone001",
				// with a small x offset.
				pParent = curInsModel.transform.FindNode ("Bone001");
				pOffsetPos = Vector3.left * 0.008f;
				smallMusicParticle.Play ();
			} else if (pHolder.id.Contains ("piano")) {
				pParticlePath = "CreateParticle_Piano";
				pParent = curInsModel.transform;
				pOffsetPos = new Vector3 (0f, 0.0099f, 0f);
				pConstEulr = Vector3.left * 65f;
				musicParticle.Play ();
			} else if (pHolder.id.Contains ("singing")) {
				pParticlePath = "CreateParticle_Singing";
				pParent = curInsModel.transform.GetChild (0);
				smallMusicParticle.Play ();
			} else if (pHolder.id.Contains ("trumpet")) {
				pParticlePath = "CreateParticle_Trumpet";
				pParent = curInsModel.transform.FindNode ("Bone001");
				pOffsetPos = Vector3.left * 0.012f;
				smallMusicParticle.Play ();
			} 
			var pPrefab = Resources.Load <GameObject> (pParticlePath);
			pPrefab = Instantiate (pPrefab);
			pPrefab.transform.SetParent (pParent);
			pPrefab.transform.localPosition = pOffsetPos;
			pPrefab.transform.localEulerAngles = pConstEulr;
			pPrefab.transform.localScale = Vector3.one;
			TallenorAudio.PlaySound ("button_click_10_unlock", false);
		}

		// Set Pos and Eulr With Character
		// Use For Difference from anchor
		private void SetRoleAndInsOffset (string pInsId)
		{
			if (pInsId.Contains ("piano")) {
				curInsAnimtor.transform.localPosition = Vector3.back * 0.02f;
				curInsAnimtor.transform.localEulerAngles = roleEulr;
				curAnimator.transform.localPosition = Vector3.back * 0.02f;
				curAnimator.transform.localEulerAngles = roleEulr;
				curAnimator.transform.parent.localEulerAngles = Vector3.down * 28f;
				curInsModel.transform.localEulerAngles = Vector3.down * 28f;
				stageParent.transform.localEulerAngles = Vector3.down * 28f;
				musicParticle.Play ();
			} else if (pInsId.Contains ("drums")) {
				curInsAnimtor.transform.localPosition = Vector3.back * 0.018f;
				curInsAnimtor.transform.localEulerAngles = roleEulr;
				curAnimator.transform.localPosition = Vector3.back * 0.018f;
				curAnimator.transform.localEulerAngles = roleEulr;
				musicParticle.Play ();
			} else {
				curInsModel.transform.localPosition = Vector3.zero;
				curInsModel.transform.localEulerAngles = roleEulr;
				curAnimator.transform.localPosition = Vector3.zero;
				curAnimator.transform.localEulerAngles = roleEulr;
				smallMusicParticle.Play ();
			}
			curInsModel.transform.localEulerAngles = curAnimator.transform.parent.localEulerAngles;
		}

		/// <summary>
		/// Only drums and piano ids get a shadow. A piano id matching none of the three variants
		/// keeps the position and scale its shadow had after SetParent.
		/// </summary>
		private void CreateInsShadow (GameObject pInsModel, string pInsId)
		{
			string pPrefabPath = "Role_Shadow";
			if (pInsId.Contains ("drums")) {
				var pPrefab = Resources.Load <GameObject> (pPrefabPath);
				pPrefab = GameObject.Instantiate (pPrefab);
				pPrefab.transform.SetParent (pInsModel.transform);
				pPrefab.transform.localPosition = new Vector3 (0.0024f, 0.0001f, 0.0212f);
				pPrefab.transform.localEulerAngles = Vector3.left * 90f;
				pPrefab.transform.localScale = Vector3.one;
			} else if (pInsId.Contains ("piano")) {
				var pPrefab = Resources.Load <GameObject> (pPrefabPath);
				pPrefab = GameObject.Instantiate (pPrefab);
				pPrefab.transform.SetParent (pInsModel.transform);
				pPrefab.transform.localEulerAngles = Vector3.left * 90f;
				if (pInsId.Contains ("piano_001")) {
					pPrefab.transform.localPosition = new Vector3 (0f, 0.0001f, 0.0169f);
					pPrefab.transform.localScale = Vector3.one;
				} else if (pInsId.Contains ("piano_002")) {
					pPrefab.transform.localPosition = new Vector3 (0f, 0.0001f, 0.0045f);
					pPrefab.transform.localScale = new Vector3 (0.9f, 0.4f, 1f);
				} else if (pInsId.Contains ("piano_003")) {
					pPrefab.transform.localPosition = new Vector3 (-0.002f, 0.0001f, 0.004f);
					pPrefab.transform.localScale = new Vector3 (0.8f, 0.4f, 1f);
				}
			}
		}

		#region TouchTip
		/// <summary>
		/// After the delay, it picks the item button whose world y is closest to the point 250
		/// units above the grid parent; ties go to the later button because of &lt;=. From there it
		/// scans forward for the first button that is not the current instrument and is either free
		/// or unlocked by the all-items purchase. If none is found, the tip stays on the closest
		/// button.
		/// </summary>
		private IEnumerator StartShowItemTip (float pTime = 6f)
		{
			yield return new WaitForSeconds (pTime);
			var pIndex = 0;
			float pMinDis = float.MaxValue;
			var pPos = itemBtnsParent.transform.parent.TransformPoint (Vector3.up * 250f);
			for (int i = 0; i < itemBtnsParent.transform.childCount; i++) {
				var pDis = Mathf.Abs (itemBtnsParent.transform.GetChild (i).position.y - pPos.y);
				if (pDis <= pMinDis) {
					pIndex = i;
					pMinDis = pDis;
				}
			}
			pPos = itemBtnsParent.transform.GetChild (pIndex).position;
			string pCurInsId = gameGlobalData.curRoleData.instrumentId;
			while (pIndex < itemBtnsParent.transform.childCount) {
				var pId = itemBtnsParent.transform.GetChild (pIndex).name;
				var pItemHolder = roleControl.CurRole.Dress.DressHolder.GetSceneHolder ("common").GetItemHolder (pId);
				if (pId != pCurInsId) {
					if (pItemHolder.lockType == DressLockType.FreeForAll) {
						pPos = itemBtnsParent.transform.GetChild (pIndex).position;
						break;
					} else if (storeControl.IsPurchased (TallenorStoreID.AllItems)) {
						pPos = itemBtnsParent.transform.GetChild (pIndex).position;
						break;
					}
				}
				pIndex++;
			}
			if (pIndex < itemBtnsParent.transform.childCount)
				pPos = itemBtnsParent.transform.GetChild (pIndex).position;
			CommonHandTip.showComHandTipSignal.Dispatch (0, false, pPos, pPos);
		}
		#endregion
		#endregion

		#region Touch
		/// <summary>
		/// Degrees per second about y used by StartRotateProgress.
		/// </summary>
		public float rotateSpeed = 60f;
		private Vector3 roleEulr = Vector3.zero;
		/// <summary>
		/// The pinch range runs between these two points; z goes from 0.1698 (near) to 0.2438
		/// (far).
		/// </summary>
		private Vector3 nearCamePos = new Vector3 (-0.0161f, 0.0539f, 0.1698f);
		private Vector3 farCamePos = new Vector3 (-0.0213f, 0.0604f, 0.2438f);
		private Coroutine rotateCoro;
		private List<bool> randomPosList = new List<bool> ();
		private bool enableDrag;
		/// <summary>
		/// Set when a drag starts on roleColliderTrans; only then can the drag rotate anything.
		/// </summary>
		private bool isOperateCharacter;
		/// <summary>
		/// Decided once per drag from its first movement: true when the horizontal movement is
		/// larger than the vertical.
		/// </summary>
		private bool isDragRotating;

		/// <summary>
		/// Any touch cancels the pending item tip and hides the visible one.
		/// </summary>
		private void ProcessDownGesture (FingerDownEvent pGesture)
		{
			if (itemTipCoro != null)
				StopCoroutine (itemTipCoro);
			CommonHandTip.hideComHandTipSignal.Dispatch (0);
		}

		/// <summary>
		/// The tip restarts with the default 6-second delay only when the last finger lifts.
		/// </summary>
		private void ProcessUpGesture (FingerUpEvent pGesture)
		{
			if (itemTipCoro != null)
				StopCoroutine (itemTipCoro);
			if (Input.touchCount < 1)
				itemTipCoro = StartCoroutine (StartShowItemTip ());
		}

		/// <summary>
		/// The raycast (10 units, Default layer) runs only when a drag starts. While rotating, each
		/// update turns the role parent, instrument model and stage by -0.5° per unit of
		/// DeltaMove.x, so 20 units to the right yields -10° of yaw. The ring tip under the role is
		/// destroyed the first time a rotation starts.
		/// </summary>
		private void ProcessDragGesture (DragGesture pGesture)
		{
			if (!enableDrag)
				return;
			switch (pGesture.Phase) {
			case ContinuousGesturePhase.Started:
				var pRay = Camera.main.ScreenPointToRay (pGesture.Position);
				RaycastHit hit;
				if (Physics.Raycast (pRay, out hit, 10f, 1 << LayerMask.NameToLayer ("Default"))) {
					if (hit.transform == roleColliderTrans) {
						isOperateCharacter = true;
						isDragRotating = Mathf.Abs (pGesture.DeltaMove.x) > Mathf.Abs (pGesture.DeltaMove.y);
						if (isDragRotating) {
							StopRotateProgress ();
							if (roateRoleTip != null)
								roateRoleTip.SetActive (false);
							if (roateRoleTip != null)
								Destroy (roateRoleTip);
						}
					}
				}
				break;
			case ContinuousGesturePhase.Updated:
				if (isOperateCharacter && isDragRotating) {
					curAnimator.transform.parent.Rotate (0, -pGesture.DeltaMove.x * 0.5f, 0);
					curInsModel.transform.Rotate (0, -pGesture.DeltaMove.x * 0.5f, 0);
					stageParent.transform.Rotate (0, -pGesture.DeltaMove.x * 0.5f, 0);
				}
				break;
			case ContinuousGesturePhase.Ended:
				isOperateCharacter = false;
				break;
			}
		}

		/// <summary>
		/// Zooming in steps along the normalized far-to-near direction by deltaTime and lerps
		/// 10·deltaTime of the way there. At deltaTime 0.016 that is 0.016 × 0.16 ≈ 0.00256 units
		/// per frame, applied only while z stays strictly between the two limits. Zooming out lerps
		/// straight toward farCamePos.
		/// </summary>
		private void ProcessPinchGesture (PinchGesture pGesture)
		{
			switch (pGesture.Phase) {
			case ContinuousGesturePhase.Started:
				break;
			case ContinuousGesturePhase.Updated:
				var pCamePos = mainCamera.transform.localPosition;
				var pDir = pGesture.Delta > 0f ? 1 : -1;
				if (pDir > 0f) {
					var pMovePos = pCamePos + (nearCamePos - farCamePos).normalized * pDir * Time.deltaTime * 1f;
					pCamePos = Vector3.Lerp (pCamePos, pMovePos, Time.deltaTime * 10f);
					if (pCamePos.z < farCamePos.z && pCamePos.z > nearCamePos.z)
						mainCamera.transform.localPosition = pCamePos;
				} else {
					pCamePos = Vector3.Lerp (pCamePos, farCamePos, Time.deltaTime * 10f);
					mainCamera.transform.localPosition = pCamePos;
				}
				break;
			case ContinuousGesturePhase.Ended:
				break;
			}
		}

		/// <summary>
		/// If the role is already in pState, the instrument joins at the role's normalized time so
		/// both stay in sync. Otherwise, with a 25% chance both restart pState. In the other 75% of
		/// cases the instrument follows the role's current state, named "pose" if the role is
		/// posing and "standby" for anything else.
		/// </summary>
		private void PlayAnimByStateByTime (string pState)
		{
			if (curAnimator.GetCurrentAnimatorStateInfo (0).IsName (pState)) {
				float pNormalized = curAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime;
				curInsAnimtor.Play (pState, 0, pNormalized);
			} else {
				if (UnityEngine.Random.value > 0.75f) {
					curAnimator.Play (pState, 0, 0f);
					curInsAnimtor.Play (pState, 0, 0f);
				} else {
					var pCurState = curAnimator.GetCurrentAnimatorStateInfo (0).IsName ("pose") ? "pose" : "standby";
					var pNormalized = curAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime;
					curInsAnimtor.Play (pCurState, 0, pNormalized);
				}
			}
		}

		/// <summary>
		/// Restarts role and instrument together from the beginning of the state.
		/// </summary>
		private void PlayAnimByState (string pState)
		{
			curAnimator.Play (pState, 0, 0f);
			curInsAnimtor.Play (pState, 0, 0f);
		}

		/// <summary>
		/// Singing, guitar and trumpet use the near view; piano, drums and any other name use the
		/// far view.
		/// </summary>
		private Vector3 GetCamPosByCate (string pCate)
		{
			switch (pCate) {
			case "singing":
			case "guitar":
			case "trumpet":
				return nearCamePos;

			case "piano":
			case "drums":
				return farCamePos;

			default:
				return farCamePos;
			}
		}

		/// <summary>
		/// Cancelling the camera's running tweens first keeps a pending move from competing with
		/// the new one.
		/// </summary>
		private void MoveCameByCateName (string pCate)
		{
			LeanTween.cancel (mainCamera.gameObject);
			LeanTween.moveLocal (mainCamera.gameObject, GetCamPosByCate (pCate), 0.5f).setEase (LeanTweenType.easeOutQuad);
		}

		/// <summary>
		/// Each frame it adds rotateSpeed × deltaTime degrees of yaw to the role parent and copies
		/// the result to the instrument and stage; at 60°/s and 0.02 s that is 1.2° per frame.
		/// </summary>
		private IEnumerator StartRotateProgress ()
		{
			while (true) {
				var pEulr = curAnimator.transform.parent.localEulerAngles + Time.deltaTime * rotateSpeed * Vector3.up;
				curAnimator.transform.parent.localEulerAngles = pEulr;
				curInsModel.transform.localEulerAngles = pEulr;
				stageParent.transform.localEulerAngles = pEulr;
				yield return new WaitForEndOfFrame ();
			}
		}

		private void StopRotateProgress ()
		{
			if (rotateCoro != null)
				StopCoroutine (rotateCoro);
		}

		[HeaderAttribute ("所有小熊的乐器的父级")]
		public GameObject insModelParent;
		[HeaderAttribute ("角色脚下的圆环")]
		public GameObject roateRoleTip;
		[HeaderAttribute ("拖拽判断的碰撞")]
		public Transform roleColliderTrans;
		[HeaderAttribute ("圆台模型父级")]
		public GameObject stageParent;
		public GameObject categoryBtnsParent;
		public GameObject itemBtnsParent;
		#endregion

		#region onStartShowTip
		/// <summary>
		/// The clicked item id is not used; any click sets the entered flag and enables the next
		/// button.
		/// </summary>
		void ItemClickedEvent (string pItemId)
		{
			GlobalData.insSceneEntered = true;
			SetNextButtonStatus (true);
		}
		#endregion
	}

}
