/*
 * Drives a drag tool whose drag over a RepairDrumCymbalItem collider triggers a timed hit. The hit
 * plays the hammer clip and sound, then a particle and one cymbal step, then checks whether the
 * cymbal clip has ended. isPlaying keeps hits at least 0.567 s apart. Once the cymbal reports
 * finished, the item marks itself done and releases itself 1.5 s later. Pressing shows a repeating
 * hand tip.
 */
namespace Game
{
	using System.Collections;
	using ZenmeNia;
	using TabTale;
	using UnityEngine;
	using UnityEngine.EventSystems;

	public class RepairDrumHammerItem : RepairBasicItem
	{
		public GameObject tipObj;

		private bool isPlaying;
		public ParticleSystem particle;
		public ParticleSystem finishParticle;
		private Animation targetAni;
		private bool isFinishDragEnd;
		private Coroutine handTipCoroutine;
		public Transform tipTrans;
		protected override void OnCCDragMove(PointerEventData eventData)
		{
			base.OnCCDragMove(eventData);
			if (isPlaying)
			{
				return;
			}

			if (isFinish)
			{
				return;
			}

			// Only the first cymbal found is hit per drag event, because the loop ends with break.
			var list = CCCollider.GetComponents<RepairDrumCymbalItem>(Camera.main, Camera.main.WorldToScreenPoint(targetObj.transform.GetChild(0).position));

			foreach (var item in list)
			{
				var tItem = item;
				isPlaying = true;
				if (handTipCoroutine != null)
				{
					StopCoroutine(handTipCoroutine);
				}

				if (targetAni != null)
				{
					targetAni.Play("Take 001");
					ZenmeNia.CocoAudio.PlaySound("repair_hammer_01", false);
				}
				StartCoroutine(CocoWait.WaitForTime(0.33f, () =>
				{
					particle.transform.position = targetObj.transform.Find("particlePos").position;
					particle.Play();
					tItem.PlayAnimation();
				}));
				StartCoroutine(CocoWait.WaitForTime(0.567f, () =>
				{
					isPlaying = false;
					if (tItem.CheckAnimationFinish())
					{
						finishParticle.Play();
						ZenmeNia.CocoAudio.PlaySound("button_click_07_star", false);
						isFinish = true;
						StartCoroutine(CocoWait.WaitForTime(1.5f, () => { OnButtonPress(false); }));
					}
				}));
				break;
			}
		}

		protected override void OnButtonPress(bool press)
		{
			if (press)
			{
				if (isFinish)
				{
					return;
				}

				handTipCoroutine = StartCoroutine(ShowHandTip());
				tipObj.SetActive(true);
			}
			else
			{
				tipObj.SetActive(false);
				if (handTipCoroutine != null)
				{
					StopCoroutine(handTipCoroutine);
				}
			}

			// After finishing, the first OnButtonPress call ends the drag once. Later calls return
			// here, after the tip is hidden.
			if (isFinishDragEnd)
			{
				return;
			}

			if (isFinish)
			{
				isFinishDragEnd = true;
				OnCCDragEnd(null);
				if (press)
				{
					return;
				}
			}

			if (targetAni == null)
			{
				targetAni = targetObj.GetComponentInParent<Animation>();
			}
			// Sampling time 0 resets the hammer to its first frame on every press and release.
			targetAni.Sample(0, "Take 001");
			base.OnButtonPress(press);
		}

		private IEnumerator ShowHandTip()
		{
			yield return new WaitForSeconds(cameraMoveTime);
			// Shows two hand tips, 0.8 s apart, from the target toward tipTrans, with both points
			// converted into UI camera space.
			for (int i = 0; i < 2; i++)
			{
				CommonHandTip.showComHandTipSignal.Dispatch(2, false,
					new Vector3[2]
					{
						CocoRay.ConvertCameraPos(targetObj.transform.position, Camera.main,
							CocoMainController.UICamera),
						CocoRay.ConvertCameraPos(tipTrans.position, Camera.main, CocoMainController.UICamera)
					});
				yield return new WaitForSeconds(0.8f);	
			}
		}
	}
}
