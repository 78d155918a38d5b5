/*
 * Dryer tool. While dragged over a collider with its own item id, it dispatches
 * reduceWaterAlphaSignal on each move. It loops a sound while over the body and stops it once the
 * drag leaves the body.
 */
using UnityEngine;
using ZenmeNia;

namespace Game {
	/// <summary>
	/// 吹风机
	/// </summary>
	public class BathDryButton : BathBasicItemButton {
		private bool isCanPlayAudio = false;
		private bool isPlayingAudio = false;
		protected override void OnCCDragMove (UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (!isCanDragItem) {
				return;
			}
			base.OnCCDragMove (eventData);
			var colliderList = CCCollider.GetComponents<BathItemColliderObj> (Camera.main, CCTool.GetUIToScreenPos (m_DragTrans.position + offset));
			foreach (BathItemColliderObj tempColliderObj in colliderList) {
				if (tempColliderObj.itemId == itemId) {
					bathData.reduceWaterAlphaSignal.Dispatch ();
					break;
				}
			}

			// isPlayingAudio keeps the loop from restarting every move, and isCanPlayAudio records
			// whether this move touched the body.
			isCanPlayAudio = false;
			//播放音效
			foreach (BathItemColliderObj tempColliderObj in colliderList) {
				if (tempColliderObj.itemId == BathItemId.Body) {
					isCanPlayAudio = true;
					if (!isPlayingAudio) {
						isPlayingAudio = true;
						CocoAudio.PlayOnTarget(this.gameObject,"button_bubble_02",true);
					}
				}
			}
			if (!isCanPlayAudio && isPlayingAudio) {
				isPlayingAudio = false;
				CocoAudio.StopOnTarget(this.gameObject);
			}
		}
	}
}
