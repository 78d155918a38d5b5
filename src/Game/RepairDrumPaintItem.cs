/*
 * Paint-clearing tool for the drum: while dragged, the tool lowers the alpha of each scratch item
 * under its tip. An item counts as cleared when ReduceAlpha returns 0, which spawns a clear
 * particle, removes its tip marker and plays a sound. The third cleared item finishes the repair
 * and releases the tool after 2 s. Pressing plays a looping spray sound and shows tip markers and
 * hand hints, releasing stops them, and the finish path ends the drag once before the base
 * release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace Game
{
	public class RepairDrumPaintItem : RepairBasicItem {
		public ParticleSystem finishPar;
		/// <summary>
		/// Distinct cleared items; the finish check compares its size to 3.
		/// </summary>
		private List<RepairGuitarScratchItem> finishItem = new List<RepairGuitarScratchItem>();
		public GameObject[] tipObj;
		private bool isFinishDragEnd;
		Coroutine handTipCoroutine;
		protected override void OnCCDragMove(PointerEventData eventData) {
			base.OnCCDragMove(eventData);
			// After finishing, further moves only reposition the tool.
			if(isFinish) {
				return;
			}
			List<RepairGuitarScratchItem> componentList = CCCollider.GetComponents<RepairGuitarScratchItem>(Camera.main, Camera.main.WorldToScreenPoint(targetObj.transform.GetChild(0).position));
			foreach(RepairGuitarScratchItem item in componentList) {
				// Any contact cancels the pending hand hints.
				if(handTipCoroutine != null) {
					StopCoroutine(handTipCoroutine);
				}
				if(showHandTipCoroutine != null) {
					StopCoroutine(showHandTipCoroutine);
				}
				CommonHandTip.hideComHandTipSignal.Dispatch(1);
				float v = item.ReduceAlpha();
				// Only an exact 0 counts; the list check keeps an item that stays at 0 from being
				// counted or celebrated again.
				if(v == 0 && !finishItem.Contains(item)) {
					GameObject go = TallenorLoad.Instantiate("DrumPaintItemClearPar", item.transform, TallenorLoad.TransStayOption.Non);
					go.transform.localPosition = new Vector3(0, 0.003f, 0);
					go.transform.localEulerAngles = new Vector3(-90, 0, 0);
					// item.index selects the matching marker in tipObj.
					Destroy(tipObj[item.index]);
					if(!finishItem.Contains(item)) {
						finishItem.Add(item);
						TallenorAudio.PlaySound("button_click_08_star", false);
					}
					if(finishItem.Count == 3) {
						TallenorAudio.StopOnTarget(gameObject);
						finishPar.Play();
						TallenorAudio.PlaySound("button_click_07_star", false);

						isFinish = true;
						// OnButtonPress(false) then runs the release path with isFinish set, which
						// triggers the finish signal in the base class.
						StartCoroutine(TallenorWait.WaitForTime(2, delegate {
							OnButtonPress(false);
						}));
					}
				}
			}
		}
		
		/// <summary>
		/// Once finished, a new press is ignored entirely.
		/// </summary>
		protected override void OnButtonPress(bool press) {
			if(press) {
				if(isFinish) {
					return;
				}
				TallenorAudio.PlayOnTarget(gameObject, "repair_mist spray", true);
				for(int i = 0; i < tipObj.Length; i++) {
					if(tipObj[i] != null) {
						tipObj[i].SetActive(true);
					}
				}
				showHandTipCoroutine = StartCoroutine(ShowHandTip());
				handTipCoroutine = StartCoroutine(StartHandTip());
			}
			else {
				TallenorAudio.StopOnTarget(gameObject);
				for(int i = 0; i < tipObj.Length; i++) {
					if(tipObj[i] != null) {
						tipObj[i].SetActive(false);
					}
				}
				if(handTipCoroutine != null) {
					StopCoroutine(handTipCoroutine);
				}
				if(showHandTipCoroutine != null) {
					StopCoroutine(showHandTipCoroutine);
				}
				CommonHandTip.hideComHandTipSignal.Dispatch(1);
			}
			
			
			// isFinishDragEnd lets the end-drag-then-release sequence run only once after
			// finishing.
			if (isFinishDragEnd) {
				return;
			}
			if (isFinish) {
				isFinishDragEnd = true;
				OnCCDragEnd(null);
			}
			
			base.OnButtonPress(press);
		}

		int randomHandIndex;
		
		private IEnumerator StartHandTip() {
			yield return new WaitForSeconds(cameraMoveTime);
			if(tipObj.Length == 0) {
				yield break;
			}
			Vector3 uiPos = TallenorRay.ConvertCameraPos(tipObj[randomHandIndex].transform.GetChild(0).position,
			                                         Camera.main, TallenorMainController.UICamera);
			CommonHandTip.showComHandTipSignal.Dispatch(1, false, new Vector3[] { new Vector3(uiPos.x - 1, uiPos.y - 1, uiPos.z), new Vector3(uiPos.x - 1, uiPos.y - 1, uiPos.z),
				new Vector3(uiPos.x + 1, uiPos.y + 1, uiPos.z), new Vector3(uiPos.x - 1, uiPos.y - 1, uiPos.z), new Vector3(uiPos.x - 1, uiPos.y - 1, uiPos.z), });
		}
		
		Coroutine showHandTipCoroutine;
		public Transform tipTrans;
		
		/// <summary>
		/// Picks a random remaining tip and saves its index for StartHandTip, then twice points a
		/// hint from the tool to it, 0.8 s apart.
		/// </summary>
		private IEnumerator ShowHandTip() {
			yield return new WaitForSeconds(cameraMoveTime);
			GameObject[] liveTipObj = System.Array.FindAll(tipObj, tip => tip != null);
			if(liveTipObj.Length == 0) {
				yield break;
			}
			randomHandIndex = System.Array.IndexOf(tipObj, liveTipObj[UnityEngine.Random.Range(0, liveTipObj.Length)]);
			Vector3 uiPos = TallenorRay.ConvertCameraPos(tipObj[randomHandIndex].transform.GetChild(0).position,
			                                         Camera.main, TallenorMainController.UICamera);
			for(int i = 0; i < 2; i++) {
				CommonHandTip.showComHandTipSignal.Dispatch(2, false, new Vector3[] { TallenorRay.ConvertCameraPos(targetObj.transform.position,
				                                                                                               Camera.main, TallenorMainController.UICamera), uiPos });
				yield return new WaitForSeconds(0.8f);
			}
		}
	}
}
