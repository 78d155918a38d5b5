/*
 * Guitar string repair in two phases. At start a random set of strings is shown broken, and in the
 * drag phase the tool is swept over them, each hit turning a broken string into a bent one. After
 * the last hit, dragging is switched off, the tool is hidden, the camera moves to a fixed spot and
 * the first tip is shown. In the gesture phase, finger down and drag events tighten the bent
 * strings one at a time by playing nut and string animations. After the last one the class ends
 * the drag, releases through the base class and removes its gesture listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using ZenmeNia;
using System.Collections;

namespace Game
{
	public class RepairGuitarLineItem : RepairBasicItem {
		public GameObject[] linesObj;
		public GameObject[] brokenLinesObj;
		public GameObject[] bentLinesObj;
		public Animation[] nutAnims;
		public GameObject[] tipObj;
		public GameObject tipStringObj;
		public ParticleSystem finishPar;

		/// <summary>
		/// Indices of strings shown broken; unchanged during the drag phase and consumed from the
		/// front in the gesture phase.
		/// </summary>
		private List<int> brokenLinesIndex;

		private int count;
		private bool isDown;
		private bool isPlaying;

		private bool isCanDrag = true;

		[Inject]
		public GameFingerGestureControl fingerGestureControl {get;set;}

		protected override void AddListeners() {
			base.AddListeners();
			InitData();
			fingerGestureControl.AddDragListener(ProcessDragGesture);
			fingerGestureControl.AddDownListener(ProcessDownGesture);
			fingerGestureControl.AddUpListener(ProcessUpGesture);
		}

		/// <summary>
		/// Set when the finish path has already removed the gesture listeners, so RemoveListeners
		/// does not remove them again.
		/// </summary>
		bool isRemoveListener;
		protected override void RemoveListeners()
		{
			if(!isRemoveListener) {
				fingerGestureControl.RemoveDragListener(ProcessDragGesture);
				fingerGestureControl.RemoveDownListener(ProcessDownGesture);
				fingerGestureControl.RemoveUpListener(ProcessUpGesture);
			}
			base.RemoveListeners();
		}

		private void InitData() {
			brokenLinesIndex = new List<int>();
			int randCount = 0;
			// Alternates between rounds: 0 (no previous round) picks 2 or 3, since Range's int max
			// is exclusive, then 2 leads to 3 and 3 leads to 2. Any other stored value leaves
			// randCount at 0, so no string breaks.
			if(repairShopData.lastRandomLineCount == 0) {
				randCount = UnityEngine.Random.Range(2, 4);
			} else if(repairShopData.lastRandomLineCount == 2) {
				randCount = 3;
			} else if(repairShopData.lastRandomLineCount == 3) {
				randCount = 2;
			}
			repairShopData.lastRandomLineCount = randCount;

			for(; randCount > 0; randCount--) {
				// Redraws until it finds an unused index, so brokenLinesObj needs at least
				// randCount entries for this loop to end.
				int randValue = UnityEngine.Random.Range(0, brokenLinesObj.Length);
				while(brokenLinesIndex.Contains(randValue)) {
					randValue = UnityEngine.Random.Range(0, brokenLinesObj.Length);
				}
				brokenLinesIndex.Add(randValue);
			}

			for(int i = 0; i < brokenLinesIndex.Count; i++) {
				linesObj[brokenLinesIndex[i]].SetActive(false);
				brokenLinesObj[brokenLinesIndex[i]].SetActive(true);
			}
		}

		protected override void OnCCDragMove(PointerEventData eventData) {
			if(!isCanDrag) {
				return;
			}
			List<RepairGuitarBrokenLineItem> componentList = CCCollider.GetComponents<RepairGuitarBrokenLineItem>(Camera.main, Camera.main.WorldToScreenPoint(targetObj.transform.GetChild(0).position));
			foreach(RepairGuitarBrokenLineItem item in componentList) {
				if(tipStringObj.activeSelf) {
					tipStringObj.SetActive(false);
				}
				if(handTipCoroutine != null) {
					StopCoroutine(handTipCoroutine);
				}
				// Disabling the collider keeps one string from being counted again on later moves.
				item.GetComponent<Collider>().enabled = false;
				bentLinesObj[item.brokenIndex].SetActive(true);
				brokenLinesObj[item.brokenIndex].SetActive(false);
				count++;
				TallenorAudio.PlaySound("repair_string_01", false);
				GameObject go = TallenorLoad.Instantiate("lineItemPar", targetObj.transform.parent, TallenorLoad.TransStayOption.Non);
				go.transform.position = targetObj.transform.GetChild(0).position;
				// count rises only once per string, so equality means every broken string has been
				// bent.
				if(count == brokenLinesIndex.Count) {
					isCanDrag = false;
					targetObj.SetActive(false);
					tipObj[brokenLinesIndex[0]].SetActive(true);
					LeanTween.move(mainCamera.gameObject, new Vector3(-0.014f, 0.0284f, -0.0533f), cameraMoveTime);
				}
			}

			base.OnCCDragMove(eventData);
		}

		protected override void OnButtonPress(bool press) {
			// After the drag phase, presses and releases are ignored, so the finish path calls
			// base.OnButtonPress directly.
			if(!isCanDrag) {
				return;
			}
			if(press) {
				handTipCoroutine = StartCoroutine(ShowHandTip());
				tipStringObj.SetActive(true);
			}
			else {
				tipStringObj.SetActive(false);
				if(handTipCoroutine != null) {
					StopCoroutine(handTipCoroutine);
				}
			}

			base.OnButtonPress(press);
		}

		private void ProcessDownGesture(FingerDownEvent pGesture)
		{
			// Finger state is tracked only in the gesture phase.
			if(isCanDrag) {
				return;
			}
			isDown = true;
		}
		
		private void ProcessDragGesture(DragGesture pGesture) 
		{
			if(!isDown) {
				return;
			}
			// One string at a time: isPlaying stays true through the 1 s animation wait.
			if(isPlaying) {
				return;
			}
			if(brokenLinesIndex.Count > 0) {
				tipObj[brokenLinesIndex[0]].SetActive(false);
				isPlaying = true;
				nutAnims[brokenLinesIndex[0]].Play();
				bentLinesObj[brokenLinesIndex[0]].GetComponent<Animation>().Play();
				TallenorAudio.PlaySound("repair_screw_02", false);
				StartCoroutine(TallenorWait.WaitForTime(1, delegate {
					GameObject go = TallenorLoad.Instantiate("lineRotatePar", bentLinesObj[brokenLinesIndex[0]].GetComponentInChildren<SkinnedMeshRenderer>().transform, TallenorLoad.TransStayOption.Non);
					go.transform.localPosition = new Vector3(0, 0, 0);
					go.transform.localEulerAngles = new Vector3(0, 90, 0);
					TallenorAudio.PlaySound("button_click_07_star", false);

					// Removes the head; indices are distinct, so removing by value drops exactly
					// that entry.
					brokenLinesIndex.Remove(brokenLinesIndex[0]);
					if(brokenLinesIndex.Count == 0) {
						TallenorAudio.PlaySound("button_click_10_unlock", false);
						finishPar.Play();
						isFinish = true;
						StartCoroutine(TallenorWait.WaitForTime(2, delegate {
							// Calls the base versions because this class's own OnButtonPress
							// returns early once dragging is off.
							base.OnCCDragEnd(null);
							base.OnButtonPress(false);
							isRemoveListener = true;
							fingerGestureControl.RemoveDragListener(ProcessDragGesture);
							fingerGestureControl.RemoveDownListener(ProcessDownGesture);
							fingerGestureControl.RemoveUpListener(ProcessUpGesture);
						}));
					} else {
						tipObj[brokenLinesIndex[0]].SetActive(true);
						isPlaying = false;
					}
				}));
			}
		}
		private void ProcessUpGesture(FingerUpEvent pGesture)
		{
			if(isCanDrag) {
				return;
			}
			isDown = false;
		}

		public Transform tipTrans;
		Coroutine handTipCoroutine;


		private IEnumerator ShowHandTip() {
			yield return new WaitForSeconds(cameraMoveTime);
			for(int i = 0; i < 2; i++) {
				CommonHandTip.showComHandTipSignal.Dispatch(2, false, new Vector3[] { TallenorRay.ConvertCameraPos(targetObj.transform.position,
				                                                                                               Camera.main, TallenorMainController.UICamera), TallenorRay.ConvertCameraPos(tipTrans.position,
				                                                                                                                                                                  Camera.main, TallenorMainController.UICamera) });
				yield return new WaitForSeconds(0.8f);
			}
		}
	}
}
