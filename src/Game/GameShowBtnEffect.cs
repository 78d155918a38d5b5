/*
 * A show-screen button that, when clicked, spawns its effect pack of particles, plays a sound and
 * logs the click for the video record. index selects both the pack in showData.effectPackInfo and
 * the sound clip. Further clicks are ignored until the longest spawned particle duration has
 * passed, with a minimum of one second. When showData.videoData exists, each accepted click
 * appends the pack index and the time since playBeginTime to its operation list.
 */
using UnityEngine;
using ZenmeNia;
using TabTale;

namespace Game
{
	public class GameShowBtnEffect : CocoUINormalButton
	{
		public int index;
		[SerializeField]
		Transform effectParent;
		[SerializeField]
		GameObject mTrallingPrefabs;

		private AudioSource audioSource;
		private AudioSource btnClickAudio;
		private AudioClip clickClip;
		private bool isTouch = true;

		[Inject]
		public GameShowData showData{ get; set; }
		[Inject]
		public SoundManager soundManager{ get; set; }
		[Inject]
		public GameHandTipHideSignal handTipHideSignal{ get; set; }

		protected override void Start ()
		{
			base.Start ();
			string effectFilename = string.Empty;
			// Indexes 0 to 3 get their own clip, for example index 2 loads "Sounds/particle_03";
			// every higher index shares "button_click_15".
			if (index <= 3)
			{
				effectFilename = "particle_0" + (index + 1);
			}
			else
			{
				effectFilename = "button_click_15";
			}
			audioSource = gameObject.AddComponent<AudioSource> ();
			audioSource.clip = Resources.Load<AudioClip> ("Sounds/" + effectFilename);
			// Mute is read only once here, so later changes to the Main layer's mute state don't
			// reach audioSource. The press click below checks mute on every press instead.
			if (soundManager.IsLayerMuted (SoundLayer.Main))
			{
				audioSource.mute = true;
			}
			btnClickAudio = gameObject.AddComponent<AudioSource> ();
			btnClickAudio.playOnAwake = false;
			clickClip = Resources.Load<AudioClip> ("Sounds/button_click_01");

		}


		protected override void OnButtonPress (bool press)
		{
			if (!soundManager.IsLayerMuted (SoundLayer.Main))
			{
				if (press)
				{
					btnClickAudio.PlayOneShot (clickClip);
				}
			}
			base.OnButtonPress (press);
		}

		protected override void OnClick ()
		{
			if (!isTouch)
				return;
			handTipHideSignal.Dispatch (6);
			isTouch = false;
			var time = PlayParticle();
			// Clicks are unlocked again only after the longest particle in the pack has had time
			// to play.
			LeanTween.delayedCall(time, () => {
				isTouch = true;
			});

			// A sound that is still playing is not restarted by a quick second click.
			if (!audioSource.isPlaying)
			{
				audioSource.Play ();
			}


			if (showData.videoData != null)
			{
				ShowVideoOpreateInfo opreateInfo = new ShowVideoOpreateInfo ();
				opreateInfo.effectPackIndx = index;
				opreateInfo.time = Time.time - showData.playBeginTime;
				showData.videoData.recordOperateList.Add (opreateInfo);
			}
		}

		float PlayParticle()
		{
			// One second is the floor. For example, particles of 0.5 and 2.3 seconds give 2.3, and
			// a pack of only 0.4-second particles gives 1.
			float maxTime = 1f;
			var curTab = showData.effectPackInfo[index];
			foreach (var effectName in curTab)
			{
				var itemP = showData.playStageParticle (effectName, effectParent.gameObject);
				if (itemP.duration > maxTime)
				{
					maxTime = itemP.duration;
				}
			}
			return maxTime;
		}
	}
}
