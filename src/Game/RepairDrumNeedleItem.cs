/*
 * Needle-repair tool for the drum: touching the tool to collider items steps two needle animations
 * forward in short bursts. Contacts on items with Index below 4 drive the first needle and the
 * rest drive the second. Each needle walks its numbered clips and is done once the clip index
 * passes its clip count. When both are done a particle plays, isFinish is set and a delayed
 * release hands completion to the base class, while Update plays a bubble sound at listed clip
 * times.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace Game
{
	public class RepairDrumNeedleItem : RepairBasicItem {
		public Animation needleAnim_01;
		public Animation needleAnim_02;

		private int needleAnimIndex_01 = 1;
		private int needleAnimIndex_02 = 1;
		private bool isPlaying;

		private bool needle01Finish;
		private bool needle02Finish;

		int audioIndex01;
		int audioIndex02;

		string prefX = "needle_0";

		/// <summary>
		/// Clip times in seconds: Update plays one bubble sound as the playing clip passes each
		/// entry, then moves on to the next entry.
		/// </summary>
		float[] needle01AutioTime = new float[] {0.47f, 1.34f, 2.4f, 3.5f, 4.43f, 5.4f, 6.43f, 7.37f, 8.4f,9.4f,10.43f, 11.4f};
		float[] needle02AutioTime = new float[] {0.47f, 1.34f, 2.5f, 3.4f, 4.43f, 5.36f, 6.5f, 7.34f, 8.43f};
		public ParticleSystem needle01FinishPar;
		public ParticleSystem needle02FinishPar;
		public ParticleSystem needleFinishPar;

		protected override void AddListeners() {
			base.AddListeners();
			// Clips start at needle_01 and stay frozen on their first frame until a contact plays
			// them.
			SetClip(needleAnim_01, prefX + needleAnimIndex_01);
			SetClip(needleAnim_02, prefX + needleAnimIndex_02);
		}

		void Update() {
			if(needleAnim_01.isPlaying && audioIndex01 < needle01AutioTime.Length 
				&& needleAnim_01[prefX + needleAnimIndex_01].time > needle01AutioTime[audioIndex01]) {
				audioIndex01++;
				ZenmeNia.CocoAudio.PlaySound("repair_bubble", false);
			}

			if(needleAnim_02.isPlaying && audioIndex02 < needle02AutioTime.Length
				&& needleAnim_02[prefX + needleAnimIndex_02].time > needle02AutioTime[audioIndex02]) {
				audioIndex02++;
				ZenmeNia.CocoAudio.PlaySound("repair_bubble", false);
			}
		}

		protected override void OnCCDragMove(PointerEventData eventData) {
			base.OnCCDragMove(eventData);
			// Ignores contacts while a 0.15 s burst is running, so only one burst plays at a time.
			if(isPlaying) {
				return;
			}
			// Hit test at the screen point of the tool's first child, after the base call has
			// moved the tool.
			List<RepairDrumNeedleColliderItem> componentList = CCCollider.GetComponents<RepairDrumNeedleColliderItem>(Camera.main, Camera.main.WorldToScreenPoint(targetObj.transform.GetChild(0).position));
			if(componentList.Count > 0) {
				if(handTipCoroutine != null) {
					StopCoroutine(handTipCoroutine);
				}
				if(showHandTipCoroutine != null) {
					StopCoroutine(showHandTipCoroutine);
				}
			}
			CommonHandTip.hideComHandTipSignal.Dispatch(1);

			foreach(RepairDrumNeedleColliderItem item in componentList) {
				if(item.Index < 4) {
					if(needle01Finish) {
						// A finished needle ends the whole move handling, skipping any further
						// hits in this list.
						return;
					}
					// A new clip is chosen only when the previous one has stopped playing. With
					// three clips the index goes 1, 2, 3, and the step to 4 marks the needle
					// finished instead of loading a clip.
					if (!needleAnim_01.isPlaying) {
						needleAnimIndex_01++;
						if (needleAnimIndex_01 > needleAnim_01.GetClipCount()) {
							Destroy(tipObj[0]);
							needle01Finish = true;
							needle01FinishPar.Play();
							TallenorAudio.PlaySound("button_click_07_star", false);
							if(needle02Finish) {
								Finish();
							}
							return;
						}
						SetClip(needleAnim_01, prefX + needleAnimIndex_01);
					}
					isPlaying = true;
					// Burst: speed 2 for 0.15 s, then speed 0 freezes the clip at its new time.
					needleAnim_01[prefX + needleAnimIndex_01].speed = 2;
					StartCoroutine(TallenorWait.WaitForTime(0.15f, delegate {
						needleAnim_01[prefX + needleAnimIndex_01].speed = 0;
						isPlaying = false;
					}));
				}
				if(item.Index >= 4) {
					if(needle02Finish) {
						return;
					}
					if (!needleAnim_02.isPlaying) {
						needleAnimIndex_02++;
						if (needleAnimIndex_02 > needleAnim_02.GetClipCount()) {
							needle02Finish = true;
							needle02FinishPar.Play();
							TallenorAudio.PlaySound("button_click_07_star", false);
							Destroy(tipObj[1]);
							if(needle01Finish) {
								Finish();
							}
							return;
						}
						SetClip(needleAnim_02, prefX + needleAnimIndex_02);
					}
					isPlaying = true;
					needleAnim_02[prefX + needleAnimIndex_02].speed = 2;
					StartCoroutine(TallenorWait.WaitForTime(0.15f, delegate {
						needleAnim_02[prefX + needleAnimIndex_02].speed = 0;
						isPlaying = false;
					}));
				}
			}
		}

		/// <summary>
		/// Plays the final effect and releases the tool after 1.5 s, which runs the release path
		/// with isFinish set.
		/// </summary>
		void Finish() {
			needleFinishPar.Play();
			isFinish = true;
			StartCoroutine(TallenorWait.WaitForTime(1.5f, delegate {
				OnButtonPress(false);
			}));
		}

		/// <summary>
		/// Playing and then setting speed 0 leaves the clip held at its start.
		/// </summary>
		void SetClip(Animation animtion, string clipName) {
			animtion.clip = animtion.GetClip(clipName);
			animtion.Play();
			animtion[clipName].speed = 0;
		}

		public GameObject[] tipObj;
		private bool isFinishDragEnd;
		Coroutine handTipCoroutine;
		
		/// <summary>
		/// Once finished, a new press is ignored completely, including the base camera move.
		/// </summary>
		protected override void OnButtonPress(bool press) {
			if(press) {
				if(isFinish) {
					return;
				}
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
			
			
			// On the first call after finishing, the drag is ended once before the base release;
			// isFinishDragEnd keeps later calls from reaching the base at all.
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
		
		/// <summary>
		/// Waits for the camera tween, then wiggles the hand hint around the tip chosen by
		/// ShowHandTip (randomHandIndex, 0 until set), offsetting it by -1 and +1 on x and y.
		/// </summary>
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
		/// After the camera tween, picks a random tip that still exists, stores its index for
		/// StartHandTip, and twice shows a hint from the tool to that tip, 0.8 s apart.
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
