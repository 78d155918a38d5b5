/*
 * Moves the main camera between two camera rigs when the camera signal fires. Index 1 parents it
 * under cameraParent, aims it at cameraTarget and plays "play01". Index 2 stops that animator,
 * moves the camera to the end rig, aims it at cameraEndTarget and plays "end". Any other index is
 * ignored.
 */
using UnityEngine;
using ZenmeNia;
using TabTale;
using UnityEngine.Experimental.Director;

namespace Game{
	public class GameShowCameraView : GameView {

		[Inject]
		public GameShowCameraSignal changeStateSignal{ get; set; }

		[SerializeField]
		private GameObject cameraParent;
		[SerializeField]
		private GameObject cameraTarget;
		[SerializeField]
		private GameObject cameraEndParent;
		[SerializeField]
		private GameObject cameraEndTarget;
		public Animator animator;
		public Animator animatorEnd;

		protected override void Start ()
		{
			base.Start ();

		}

		protected override void AddListeners ()
		{
			base.AddListeners ();
			changeStateSignal.AddListener (OnChangeStateHandler);
		}

		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();
			changeStateSignal.RemoveListener (OnChangeStateHandler);
		}

		void OnChangeStateHandler (int index)
		{
			if (index == 2)
			{
				animator.Stop ();
				// The camera is reparented before LookAt, so the aim is applied in its new rig.
				CocoLoad.SetParent (Camera.main.gameObject, cameraEndParent.transform,CocoLoad.TransStayOption.Non);
				Camera.main.transform.LookAt (cameraEndTarget.transform.position);
				animatorEnd.Play ("end");
			}
			else
			if (index == 1)
			{
				CocoLoad.SetParent (Camera.main.gameObject, cameraParent.transform,CocoLoad.TransStayOption.Non);
				Camera.main.transform.LookAt (cameraTarget.transform.position);
				animator.Play ("play01");
			}
		}
	}
}
