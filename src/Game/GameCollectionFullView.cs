/*
 * Popup that closes itself two seconds after showing finishes, using a LeanTween delayed call; its
 * button clicks do nothing.
 */
using UnityEngine;
using TallenorPlay;
using DG.Tweening;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Game
{
	public class GameCollectionFullView : TallenorGenericPopupBase
	{
		
		protected override void OnShowFinished()
		{
			base.OnShowFinished();
			Debug.LogError("OnShowFinished");
			LeanTween.delayedCall(2, () =>
			{
				Debug.LogError("CloseBtnClick");
				CloseBtnClick();
			});
		}
		
		protected override void OnButtonClickWithButtonName(string buttonName)
		{
        
		}
		
	}
}
