/*
 * A bubble on the bear's body that the soap opens and the shower closes. Opening scales it up from
 * zero over 0.3 s, counts it in bathData.SoapCount and plays its animation. Closing scales it
 * down, uncounts it and hides the mesh. resetBubbleStateSignal returns it to hidden and reattaches
 * its parent under targetParentTrans after a delay.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;
using TabTale;

namespace Game {
	public class BathBubbleItem : GameView {
		public Vector3 offset;
		public Transform targetParentTrans;
		private Transform originParentTrans;
		private Transform headBone;
		public bool playAnimation = false;
		public bool isOpen = false;
		public bool isClose = false;

		private Vector3 tempPos = Vector3.zero;
		private Vector3 tempRotation = Vector3.zero;

		private Coroutine autoDestoryCoroutine;
		private bool isAutoClose = false;
		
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
			// The parent is the piece that is moved and scaled, and the grandparent is kept as the
			// home to return to on reset. Each bubble gets a random size between 0.8 and 1.2.
			originParentTrans = transform.parent.parent;
			transform.parent.localScale = Vector3.one * Random.Range (0.8f, 1.2f);
			bathData.resetBubbleStateSignal.AddListener(RestBubbleState);
		}

		protected override void RemoveListeners ()
		{
			bathData.resetBubbleStateSignal.RemoveListener(RestBubbleState);
			base.RemoveListeners ();
		}

		public void OpenBubble ()
		{
			// While the open tween runs, the call is ignored. SoapCount rises only on the first
			// opening, and an already open bubble just replays its animation.
			if(playAnimation){
				return;
			}
			if (!isOpen) {
				bathData.SoapCount++;
				CocoAudio.PlaySound("button_bubble_03");
				playAnimation = true;
				transform.localScale = Vector3.zero;
				GetComponent<MeshRenderer> ().enabled = true;
				LeanTween.scale (gameObject, Vector3.one, 0.3f).setOnComplete(delegate() {
					playAnimation = false;
					isOpen = true;
					isClose = false;
					isAutoClose = false;
					GetComponent<Animation> ().Play();
				});
			} else if (!GetComponent<Animation> ().isPlaying) {
				GetComponent<Animation> ().Play();
			}
		}

		public void CloseBubble ()
		{
			// isClose keeps SoapCount from being decremented twice for one opening.
			if (isClose) {
				return;
			}
			if (autoDestoryCoroutine != null) {
				StopCoroutine (autoDestoryCoroutine);
			}
			isClose = true;
			bathData.SoapCount--;
			float time = 0.3f;
			// A close triggered by the auto timer shrinks over 0.5 s instead of 0.3 s.
			if (isAutoClose) {
				time = 0.5f;
			}
			LeanTween.scale (gameObject, Vector3.zero, time).setOnComplete (delegate() {
				GetComponent<MeshRenderer> ().enabled = false;
				transform.localScale = Vector3.one;
				playAnimation = false;
				isOpen = false;
			});
		}

		public void RestBubbleState(){
			playAnimation = false;
			isOpen = false;
			isClose = false;
			isAutoClose = false;
			GetComponent<MeshRenderer> ().enabled = false;
			transform.localScale = Vector3.one;
			StartCoroutine (SetBubbleParent ());
			if (autoDestoryCoroutine != null) {
				StopCoroutine (autoDestoryCoroutine);
			}
		}

		IEnumerator SetBubbleParent(){
			transform.parent.SetParent (originParentTrans);
			// Only the first reset captures the parent's local pose, and every reset restores that
			// pose after reparenting under targetParentTrans 1.13 s later.
			if (tempPos == Vector3.zero) {
				tempPos = transform.parent.localPosition;
				tempRotation = transform.parent.localEulerAngles;
			}
			yield return new WaitForSeconds(1.13f);
			transform.parent.SetParent (targetParentTrans);
			transform.parent.localPosition = tempPos;
			transform.parent.localEulerAngles = tempRotation;
		}

		public void SetAutoDestory(){
			autoDestoryCoroutine = StartCoroutine (DestorySelf ());
		}
		IEnumerator DestorySelf ()
		{
			// Random.Range with ints excludes the upper bound, so the wait is 5 to 8 whole
			// seconds.
			int time = Random.Range (5, 9);
			yield return new WaitForSeconds (time);
			isAutoClose = true;
			CloseBubble ();
		}
		IEnumerator SetBubbleAnimation ()
		{
			int random = 0;
			while (isOpen) {
				random = Random.Range (5, 9);
				yield return new WaitForSeconds (random);
				OpenBubble ();

			}
		}
	}
}
