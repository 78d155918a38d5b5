/*
 * Toy duck. On a finger press that is not over the UI, it casts a ray up to 10 units from the main
 * camera, and if the ray hits duckTrans it plays a sound and restarts its animation.
 */
using UnityEngine;
using TabTale;
using ZenmeNia;

namespace Game {
	public class BathDuckItem : GameView {
		public Transform duckTrans;
		
		[Inject]
		public GameFingerGestureControl fingerGestureControl {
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
			if (CocoMainController.Instance.IsUITouched) {
				return;
			}
			Ray ray = Camera.main.ScreenPointToRay ((Vector3)pGesture.Position);
			RaycastHit hit;
			if ( Physics.Raycast ( ray, out hit, 10 ) && hit.transform == duckTrans){
				CocoAudio.PlaySound("button_click_duck",false);
                // Stopping first makes the animation restart from the beginning on every tap.
                GetComponent<Animation>().Stop();
                GetComponent<Animation>().Play();
			}
		}
	}
}
