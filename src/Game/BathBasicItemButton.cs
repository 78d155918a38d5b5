/*
 * Base behaviour for a draggable bath tool button. Dragging it over a collider tagged Body starts
 * the tool animation once per drag, and soap and shower also work the bubbles through WashBubbles.
 * Completion arrives through itemOnCompleteSignal: the matching button plays effects, removes its
 * id from the current bear's list of pending items and ends the drag. The complete marker appears
 * once the button has moved back. Hand-tip signals drive a countdown that is paused while the
 * button is pressed and resumed on release.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZenmeNia;

namespace Game {
	public class BathBasicItemButton : CocoUIDragButton {
		public BathItemId itemId;
		public GameObject completeObj;
		public Vector3 offset;
		public ParticleSystem finishParticle;
		public Vector3 offsetDragPos;

		protected bool isFinish = false;
		protected bool isPlayingAnimation = false;
		protected bool isCanDragItem = true;
		
		[Inject]
		public CocoAssetControl cocoAssetControl {
			get;
			set;
		}

		[Inject]
		public CocoRoleControl roleControl {
			get;
			set;
		}

		[Inject]
		public GameBathData bathData {
			get;
			set;
		}

		protected override void AddListeners ()
		{
			base.AddListeners ();
			bathData.setCompleteStateSignal.AddListener (SetCompleteState);
			bathData.showHandTipAfterFiveSecondsSignal.AddListener (ShowHandTipToBear);
			bathData.itemOnCompleteSignal.AddListener (ItemOnComplete);
		}

		protected override void RemoveListeners ()
		{
			bathData.setCompleteStateSignal.RemoveListener (SetCompleteState);
			bathData.showHandTipAfterFiveSecondsSignal.RemoveListener (ShowHandTipToBear);
			bathData.itemOnCompleteSignal.RemoveListener (ItemOnComplete);
			base.RemoveListeners ();
		}

		protected override void OnCCDragStart (UnityEngine.EventSystems.PointerEventData eventData)
		{
			// A repeated start during a drag is ignored. Clearing isPlayingAnimation lets this
			// drag fire the tool animation once more.
			if (m_InDrag) {
				return;
			}
			m_InDrag = true;
			isPlayingAnimation = false;
		}

		protected override void OnCCDragMove (UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnCCDragMove (eventData);
			// Shifts the dragged object by offsetDragPos taken in its own local space, then probes
			// for colliders at the shifted point plus the world-space offset.
			m_DragTrans.position = m_DragTrans.TransformPoint (offsetDragPos);
			List<BathItemColliderObj> colliderList = CCCollider.GetComponents<BathItemColliderObj> (Camera.main, CCTool.GetUIToScreenPos (m_DragTrans.position + offset));
			foreach (BathItemColliderObj tempColliderObj in colliderList) {
				// isPlayingAnimation limits the play signal to one dispatch per drag, however many
				// moves the tool stays over the body.
				if (tempColliderObj.itemId == BathItemId.Body && !isPlayingAnimation) {
					isPlayingAnimation = true;
					bathData.playToolAnimationSignal.Dispatch (itemId);
					
				}
			}
			if (itemId == BathItemId.Soap || itemId == BathItemId.Shower) {
				WashBubbles (colliderList);
			}
		}

		/// <summary>
		/// Soap opens the bubbles it passes over and is done once every bubble is open. The shower
		/// wets the body and washes open bubbles away, and is done once the soaped bear has none left.
		/// </summary>
		void WashBubbles (List<BathItemColliderObj> colliderList)
		{
			foreach (BathItemColliderObj tempColliderObj in colliderList) {
				BathBubbleItem bubble = tempColliderObj.GetComponent<BathBubbleItem> ();
				// Only soap and shower reach here. A shower over the body adds water, soap opens
				// any bubble it touches, and the shower closes bubbles that are already open.
				if (itemId == BathItemId.Shower && tempColliderObj.itemId == BathItemId.Body) {
					bathData.addWaterAlphaSignal.Dispatch ();
				} else if (bubble != null && itemId == BathItemId.Soap) {
					bubble.OpenBubble ();
				} else if (bubble != null && bubble.isOpen) {
					bubble.CloseBubble ();
				}
			}
			// SoapCount rises as bubbles open and falls as they close. Soap completes once the
			// count reaches the number of bubble objects in the scene, e.g. 12 of 12, and the
			// shower completes only after soap, once the count is back to zero. The flags make
			// each dispatch happen once.
			if (itemId == BathItemId.Soap && !bathData.isSoap && bathData.SoapCount >= FindObjectsOfType<BathBubbleItem> ().Length) {
				bathData.isSoap = true;
				bathData.itemOnCompleteSignal.Dispatch (itemId);
			} else if (itemId == BathItemId.Shower && bathData.isSoap && !bathData.isShowerComplete && bathData.SoapCount == 0) {
				bathData.isShowerComplete = true;
				bathData.itemOnCompleteSignal.Dispatch (itemId);
			}
		}

		void ItemOnComplete (BathItemId tempItemId)
		{
			// Every button hears every completion, and only the one with the matching id reacts.
			if ( itemId != tempItemId) {
				return;
			}
			finishParticle.Play ();
			CocoAudio.PlaySound("button_click_05", false);
			// If the marker is already shown, only the effects play. Otherwise dragging is
			// blocked, the bear's list is updated and the drag is ended, and isFinish lets
			// OnMoveBackFinish show the marker.
			if (!completeObj.activeSelf) {
				isCanDragItem = false;
				CompleteItem ();
				OnCCDragEnd (null);
				isFinish = true;
			}
		}

		protected override void OnCCDragEnd (UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnCCDragEnd (eventData);
			bathData.stopToolAnimationSignal.Dispatch ();
			CocoAudio.StopOnTarget( this.gameObject );
		}

		protected override void OnButtonPress (bool press)
		{
			base.OnButtonPress (press);
			// Pressing pauses the five-second hand-tip countdown and hides tip 1, and releasing
			// restarts the countdown.
			if (press) {
				//hand tip
				bathData.countDownHandTipAfterFiveSecondsSignal.Dispatch(false);
				CommonHandTip.hideComHandTipSignal.Dispatch (1);
			} else {
				bathData.countDownHandTipAfterFiveSecondsSignal.Dispatch(true);
			}

			// For the brush, the body tip below is skipped; its subclass shows its own tip after
			// calling this.
			if (itemId == BathItemId.Brush) {
				return;
			}
			if (press) {
				if (!isCanDragItem) {
					isCanDragItem = true;
				}

				// The tip points at world point (0, 0.04, 0), converted from the main camera
				// through screen space into the UI camera's space.
				var adjustScreenPos = Camera.main.WorldToScreenPoint (new Vector3 (0, 0.04f, 0));
				var tipPos = CocoMainController.UICamera.ScreenToWorldPoint (adjustScreenPos);
				CommonHandTip.showComHandTipSignal.Dispatch (1, false, transform.position, tipPos);
			} else {
				CommonHandTip.hideComHandTipSignal.Dispatch (1);
			}
		}

		protected override void OnMoveBackFinish ()
		{
			base.OnMoveBackFinish ();
			// The complete marker and its sound appear only once the button has returned home, and
			// only once.
			if (isFinish && !completeObj.activeSelf) {
				
				CocoAudio.PlaySound( "button_click_08_star", false );
				completeObj.SetActive (true);
			}
		}
		protected virtual void CompleteItem(){
			// bearToUseBathItems maps a role name to the item ids still to use. Removing the last
			// one reports the role as complete, and an id already removed changes nothing.
			if ( bathData.bearToUseBathItems[roleControl.CurRole.name].Contains (itemId)) {
				bathData.bearToUseBathItems[roleControl.CurRole.name].Remove (itemId);
				if (bathData.bearToUseBathItems[roleControl.CurRole.name].Count == 0) {
					Debug.LogError ("CompleteItem:" + roleControl.CurRole.name);
					bathData.setRoleCompleteSignal.Dispatch (roleControl.CurRole.name);
				}
			}
		}
		protected virtual void SetCompleteState(){
			// Syncs the marker with the current role, so an item still pending for this bear
			// counts as not finished.
			if ( bathData.bearToUseBathItems[roleControl.CurRole.name].Contains (itemId)) {
				completeObj.SetActive (false);
				isFinish = false;
			} else {
				completeObj.SetActive (true);
				isFinish = true;
			}
		}

		void ShowHandTipToBear ()
		{
			// Only the button for the current bear's first pending item shows the timed hand tip.
			if (bathData.bearToUseBathItems[roleControl.CurRole.name].Count > 0) {
				if (bathData.bearToUseBathItems[roleControl.CurRole.name][0] == itemId) {
					var adjustScreenPos = Camera.main.WorldToScreenPoint (new Vector3 (0, 0.04f, 0));
					var tipPos = CocoMainController.UICamera.ScreenToWorldPoint (adjustScreenPos);
					CommonHandTip.showComHandTipSignal.Dispatch (1, false, transform.position, tipPos);
				}
			}
		}
	}
}
