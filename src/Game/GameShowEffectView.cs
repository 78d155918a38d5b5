/*
 * A view subscribed to the show state signal whose state handler does nothing. Its coroutine waits
 * two seconds, then spawns a random particle from effect pack 3 under this object every 3.5
 * seconds for as long as the show state stays Game.
 */
using UnityEngine;
using ZenmeNia;
using TabTale;
using System;
using System.Collections;
using DG.Tweening;

namespace Game
{
	public class GameShowEffectView : GameView
	{
		[Inject]
		public GameShowData showData{ get; set; }
		[Inject]
		public GameShowChangeStateSignal stateSignal{ get; set; }

		protected override void AddListeners ()
		{
			base.AddListeners ();
			stateSignal.AddListener (OnChangeStateHandler);
		}

		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();
			stateSignal.RemoveListener (OnChangeStateHandler);
		}

		void OnChangeStateHandler (ShowState state)
		{
		}

		IEnumerator StartPlayEffect()
		{
			yield return new WaitForSeconds (2f);
			// The state is rechecked only after each 3.5-second wait, so leaving Game can still
			// let one more particle spawn.
			while (showData.state == ShowState.Game)
			{
				var effectNames = showData.effectPackInfo [3];
				// The int overload of Random.Range excludes its upper bound, so any index from 0
				// to Length-1 can be chosen.
				var effectName =	effectNames[UnityEngine.Random.Range(0, effectNames.Length)];
				showData.playStageParticle (effectName, this.gameObject);
				yield return new WaitForSeconds (3.5f);
			}
		}
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
	}
}
