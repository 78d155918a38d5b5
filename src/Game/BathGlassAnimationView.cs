/*
 * On finger down, unless the bath scene is locked, looks up the glass views under the touch point.
 * It dispatches playGlassAnimationSignal with this object when one of them is targetTrans.
 */
using UnityEngine;
using ZenmeNia;
using System.Collections.Generic;
using TabTale;

namespace Game {
	public class BathGlassAnimationView : GameView {
		public Transform targetTrans;
		
		[Inject]
		public GameFingerGestureControl fingerGestureControl {
			get;
			set;
		}

		[Inject]
		public GameBathData bathData {
			get;
			set;
		}

		[Inject]
		public GameGlobalData gameGlobalData {
			get;
			set;
		}

		protected override void AddListeners ()
		{
			base.AddListeners ();
			fingerGestureControl.AddDownListener (OnFingerDown);
		}

		protected override void RemoveListeners ()
		{
			fingerGestureControl.RemoveDownListener (OnFingerDown);
			base.RemoveListeners ();
		}

		public void OnFingerDown (FingerDownEvent pGesture)
		{
			if (gameGlobalData.IsSceneLock (CocoSceneID.Bath)) {
				return;
			}
			Ray ray = Camera.main.ScreenPointToRay ((Vector3)pGesture.Position);
			List<BathGlassAnimationView> viewList = CCCollider.GetComponents<BathGlassAnimationView> (Camera.main,(Vector3)pGesture.Position);
			// Every view receives every finger event, so the check against targetTrans decides
			// which instance reacts. The break keeps it to one dispatch per touch.
			foreach (BathGlassAnimationView item in viewList) {
				if (item.transform == targetTrans) {
					bathData.playGlassAnimationSignal.Dispatch (this.gameObject);
					break;
				}
			}

		}
	}
}
