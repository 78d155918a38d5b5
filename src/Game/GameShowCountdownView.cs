/*
 * Plays a four-step countdown every time the object is enabled, then calls AnimOverAction and
 * deactivates itself. Each step swaps the sprite, in the order 2, 1, 0, then 3, plays a tick sound
 * and pulses the scale up to 2 and back to 1. changeSprites therefore needs at least four entries.
 * The whole run lasts animTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;
using System;

namespace Game
{
	public class GameShowCountDownView : GameView
	{

		private Image mainImage;

		[SerializeField]
		private Sprite[] changeSprites;

		/// <summary>
		/// Kept so that re-enabling restarts the countdown instead of running two at once, and so
		/// that disabling stops it.
		/// </summary>
		private Coroutine countDomwAnimCoroutine;

		public Action AnimOverAction;

		public float animTime = 3f;

		[Inject]
		public SoundManager soundManager{ get; set; }

		protected override void Awake ()
		{
			base.Awake ();
			if (mainImage == null)
			{
				// mainImage is private and not serialized, so it always comes from the Image on
				// this object.
				mainImage = GetComponent<Image> ();
			}
			mainImage.sprite = changeSprites [2];
			mainImage.SetNativeSize ();
		}

		void OnEnable ()
		{
			if (countDomwAnimCoroutine != null)
			{
				StopCoroutine (countDomwAnimCoroutine);
			}
			countDomwAnimCoroutine = StartCoroutine (countDownAnim ());
		}

		IEnumerator countDownAnim ()
		{
			// Four steps of two tweens each make eight equal slices. The default 3 seconds gives
			// 0.375 seconds per tween and 0.75 seconds per step.
			float time = animTime / 8;
			this.transform.localScale = Vector3.one;
			mainImage.sprite = changeSprites [2];
			mainImage.SetNativeSize ();
			soundManager.PlaySound (new List<string> (){ "button_click_20" }, SoundLayer.Main, false);
			LeanTween.scale (this.gameObject, Vector3.one * 2f, time);
			yield return new WaitForSeconds (time);
			LeanTween.scale (this.gameObject, Vector3.one * 1f, time);
			yield return new WaitForSeconds (time);
			mainImage.sprite = changeSprites [1];
			mainImage.SetNativeSize ();
			soundManager.PlaySound (new List<string> (){ "button_click_20" }, SoundLayer.Main, false);
			LeanTween.scale (this.gameObject, Vector3.one * 2f, time);
			yield return new WaitForSeconds (time);
			LeanTween.scale (this.gameObject, Vector3.one * 1f, time);
			yield return new WaitForSeconds (time);
			mainImage.sprite = changeSprites [0];
			mainImage.SetNativeSize ();
			soundManager.PlaySound (new List<string> (){ "button_click_20" }, SoundLayer.Main, false);
			LeanTween.scale (this.gameObject, Vector3.one * 2f, time);
			yield return new WaitForSeconds (time);
			LeanTween.scale (this.gameObject, Vector3.one * 1f, time);
			yield return new WaitForSeconds (time);
			mainImage.sprite = changeSprites [3];
			mainImage.SetNativeSize ();
			soundManager.PlaySound (new List<string> (){ "button_click_20" }, SoundLayer.Main, false);
			LeanTween.scale (this.gameObject, Vector3.one * 2f, time);
			yield return new WaitForSeconds (time);
			LeanTween.scale (this.gameObject, Vector3.one * 1f, time);
			yield return new WaitForSeconds (time);
			if (AnimOverAction != null)
			{
				AnimOverAction.Invoke ();
			}
			// Cleared before SetActive(false) so that OnDisable, which that call triggers, does
			// not try to stop this coroutine while it is running.
			countDomwAnimCoroutine = null;
			this.gameObject.SetActive (false);
		}

		void OnDisable ()
		{
			if (countDomwAnimCoroutine != null)
			{
				StopCoroutine (countDomwAnimCoroutine);
				countDomwAnimCoroutine = null;
			}
		}
	}
}
