/*
 * Runs the bear-arranging stage of the show. On Start it shows the OK button, the slot markers and
 * the bear tip objects. When a bear is dropped, the screen-position signal gives its screen point.
 * The point is compared with each BearUIPos marker in the markers' shared parent space, and the
 * first marker closer than MAX_DIS re-dispatches the arrange signal with the bear and slot
 * indexes. Each arrange signal then waits until the end of the frame and reads
 * showData.ArrangeBearPosDict. When all five bears have a slot, the OK button becomes clickable
 * with a pop-in tween, sound, hand tip and particle; otherwise it is reset.
 */
using System.Collections;
using UnityEngine;
using ZenmeNia;
using TabTale;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
namespace Game{
	public class GameShowArrangeView : GameView
	{
		[Inject]
		public GameShowData showData{ get; set; }
		[Inject]
		public GameShowArrangeBearSignal arrangeBearSiganl{ get; set; }
		[Inject]
		public GameShowArrangeBearScreenPosSignal arrangeBearPosSiganl{ get; set; }
		[Inject]
		public GameHandTipShowSignal handTipShowSignal{ get; set; }
		[Inject]
		public GameHandTipHideSignal handTipHideSignal{ get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
	
		[SerializeField]
		GameObject btnOK;
		[SerializeField]
		GameObject btnOKHandTip;
		[SerializeField]
		GameObject particleEffect;
		[SerializeField]
		GameObject bearUIPosParent;
		[SerializeField]
		Transform[] Bear3DTip;
		[SerializeField]
		Transform[] BearUIPos;
		CocoRoleEntity[] m_Roles;
		private GameObject pEffect;

		/// <summary>
		/// Distance limit in the local space of the BearUIPos markers' parent. A drop counts for a
		/// slot only if it is strictly closer than this.
		/// </summary>
		int MAX_DIS = 100;

		protected override void Start()
		{
			base.Start ();
			btnOK.SetActive (true);
			bearUIPosParent.SetActive (true);
			btnOKHandTip.SetActive (true);
			foreach(var t in Bear3DTip)
			{
				t.gameObject.SetActive (true);
				var localScale = t.localScale;
				// Each tip starts at zero scale and grows back to its serialized scale over 0.25
				// seconds.
				t.localScale = Vector3.zero;
		
                LeanTween.scale(t.gameObject, localScale, 0.25f);
			}
			handTipShowSignal.Dispatch (4, true, new Vector3[]{new Vector3 (-220, 60, 0), new Vector3 (0, 250, 0)});
		}
		public void SetData(CocoRoleEntity[] roles)
		{
			m_Roles = roles;
		}
		protected override void AddListeners()
		{
			base.AddListeners ();
			arrangeBearSiganl.AddListener (OnArrangeBearHandler);
			arrangeBearPosSiganl.AddListener (OnArrangeBearPosHandler);
		}
		protected override void RemoveListeners()
		{
			base.RemoveListeners ();
			arrangeBearSiganl.RemoveListener (OnArrangeBearHandler);
			arrangeBearPosSiganl.RemoveListener (OnArrangeBearPosHandler);
		}

		void OnArrangeBearPosHandler(Vector3 screenPos, int bearIndex)
		{
			Vector3 uiPos = CCTool.GetScreenToUIWorldPos(screenPos);
			// Converts the UI world point into the local space of BearUIPos[0]'s parent, so it can
			// be compared with each marker's localPosition. This assumes every marker shares that
			// parent.
			uiPos = BearUIPos [0].transform.parent.InverseTransformPoint (uiPos);
			// Markers are checked in array order and the first one within MAX_DIS wins. For
			// example, a drop 60 units from marker 2 and 40 from marker 3 picks marker 2. If no
			// marker is close enough, nothing is dispatched.
			for(int i = 0; i < BearUIPos.Length;i++)
			{
				var posTrans = BearUIPos [i];
				float dis = Vector3.Distance(posTrans.localPosition, uiPos);
				if(dis < MAX_DIS)
				{
					// This view also listens to this signal, so the re-dispatch reaches
					// OnArrangeBearHandler and starts CheckOK.
					arrangeBearSiganl.Dispatch(bearIndex, i);
					break;
				}
			}
		}

		void OnArrangeBearHandler (int bearIndex, int posIndx)
		{
			// The bear and slot indexes are ignored; readiness is always recomputed from the
			// shared dictionary.
			StartCoroutine (CheckOK());
		}

		IEnumerator CheckOK()
		{
			// The dictionary is read only after the end of the frame, not inside the signal
			// dispatch, so it reflects changes made during this frame.
			yield return new WaitForEndOfFrame ();
			var dictStates = showData.ArrangeBearPosDict.Values;
			// Ready only when exactly five bears have entries and none holds -1 (unplaced). Four
			// entries, or five entries with one -1, both take the reset branch.
			if (dictStates.Count == 5 && !dictStates.Contains(-1))
			{
				ProcessDesignStageOverEvent (true);
			}
			else
			{
				ProcessDesignStageOverEvent (false);
			}
		}

		void ProcessDesignStageOverEvent(bool isShow)
		{
			if (isShow)
			{
				// An active first child marks the not-ready state. Testing it makes each branch
				// act only on a change of state, so repeated checks don't restart the tween or
				// spawn extra particles.
				if (btnOK.transform.GetChild (0).gameObject.activeSelf)
				{
					btnOK.transform.GetChild (0).gameObject.SetActive (false);
					btnOK.GetComponent<CocoUINormalButton> ().pressScale.Used = true;
					btnOK.GetComponent<CocoUINormalButton> ().handleClick = true;

					soundManager.PlaySound (new List<string> (){ "button_click_12_popupshow" }, SoundLayer.Main, false);
					handTipShowSignal.Dispatch (5, true, new Vector3[]{btnOK.transform.localPosition, btnOK.transform.localPosition});
					btnOK.SetActive(true);
					// Scale starts at zero so the elastic tween grows the button from nothing up
					// to 0.9.
					btnOK.transform.localScale = Vector3.zero;
					pEffect = (GameObject)Object.Instantiate(particleEffect);
					pEffect.layer = btnOK.layer;
					pEffect.transform.localScale = Vector3.one;
					pEffect.transform.position = btnOK.transform.position;
					LeanTween.cancel(btnOK);
					// When the pop-in completes, PingpongAnim removes the particle and loops the
					// scale between 0.9 and 1.
					LeanTween.scale(btnOK, Vector3.one * 0.9f, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
				}
			}
			else
			{
				if (!btnOK.transform.GetChild (0).gameObject.activeSelf)
				{
					LeanTween.cancel(btnOK);
					// The cancelled pop-in never completes, so its particle is removed here.
					if (this.pEffect != null) {
						Destroy (this.pEffect);
					}
					handTipHideSignal.Dispatch(5);
					// The cancelled tween may have left any scale, so full scale is restored
					// explicitly.
					btnOK.transform.localScale = Vector3.one;
					btnOK.transform.GetChild (0).gameObject.SetActive (true);

					btnOK.GetComponent<CocoUINormalButton> ().pressScale.Used = false;
                    btnOK.GetComponent<CocoUINormalButton>().handleClick = false;
                }
			}
		}

		void PingpongAnim()
		{
			if (this.pEffect != null) {
				Destroy (this.pEffect);
			}
			LeanTween.scale(btnOK, Vector3.one * 1f, 1f).setLoopPingPong();
		}

		protected override void OnDisable ()
		{
			// Hides everything Start showed, so re-enabling the view runs the reveal again.
			base.OnDisable ();
			btnOK.SetActive (false);
			btnOKHandTip.SetActive (false);
			bearUIPosParent.SetActive (false);
			foreach(var t in Bear3DTip)
			{
				t.gameObject.SetActive (false);
			}
		}

		
	}
}
