/*
 * Base behaviour for a repair-shop tool that the player drags from a UI button onto a 3D model.
 * Pressing the button tweens the main camera to a close-up, hides the button image, shows the 3D
 * tool and keeps it under the pointer while the camera moves. Dragging then places the tool from
 * the button's screen position. Releasing tweens the camera back and restores the button, and once
 * a subclass has set isFinish the release also reports completion and disables the component.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;
using UnityEngine.UI;
namespace Game
{
	public class RepairBasicItem : TallenorUIDragButton {
		/// <summary>
		/// 工具物体对应store内id
		/// </summary>
		public RepairShopItemId itemId;
		/// <summary>
		/// 维修完成后显示物
		/// </summary>
		public GameObject finishObj;

		/// <summary>
		/// Set by subclasses when the repair is done; read on release to fire the finish signal.
		/// </summary>
		protected bool isFinish;

		/// <summary>
		/// 物体模型修正偏移
		/// </summary>
		public Vector3 offsetPos;

		[SerializeField]
		protected Vector3 TargetCameraPos;
		[SerializeField]
		protected Vector3 TargetCameraRotation;
		
		public Vector3 initCameraPos = Vector3.zero;
		public Vector3 initCameraRotation = Vector3.zero;
		public float cameraMoveTime = 0.5f;

		/// <summary>
		/// 是否是y轴，否则是z
		/// </summary>
		public bool isScreenVerticalY = true;

		protected Camera mainCamera;

		public GameObject targetObj;
		public float screenValue;
		[Inject]
		public GameRepairShopData repairShopData {get; set; }

		protected override void AddListeners() {
			base.AddListeners();
			mainCamera = Camera.main;
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();
		}

		protected override void OnButtonPress(bool press) {
			base.OnButtonPress(press);
			if(press) {
				OnPointDown();
				repairShopData.hideItemTipSignal.Dispatch();
			} else {
				OnPointUp();
			}
		}
		
		protected override void OnCCDragStart(PointerEventData eventData) {
			if (m_InDrag)
				return;
			m_InDrag = true;
		}

		protected override void OnCCDragMove(PointerEventData eventData) {
			// Drag positioning takes over from the follow that the camera tween started on press.
			m_IsFollowCamera = false;
			Vector3 screenPos = TallenorMainController.UICamera.WorldToScreenPoint(transform.position);
			if(isScreenVerticalY) {
				targetObj.transform.position = TallenorRay.GetWorldPosByY(mainCamera, screenPos, screenValue);
			} else {
				targetObj.transform.position = TallenorRay.GetWorldPosByZ(mainCamera, screenPos, screenValue);
			}
			// The offset is applied in targetObj's own axes after the move: an unrotated, unscaled
			// object at (1,0,0) with offset (0,0.1,0) ends at (1,0.1,0).
			targetObj.transform.position = targetObj.transform.TransformPoint(offsetPos);

			base.OnCCDragMove(eventData);
		}

		bool m_IsFollowCamera;

		void OnPointDown(){
			TallenorAudio.PlaySound("button_click_02", false);
			// Cancels any running release tween so it does not fight the new close-up tween.
			LeanTween.cancel(mainCamera.gameObject);
			// Each tween update re-projects the mouse position, keeping the tool under the pointer
			// while the view shifts, until the first drag move or the release clears
			// m_IsFollowCamera.
			LeanTween.move(mainCamera.gameObject, TargetCameraPos, cameraMoveTime).setOnUpdateVector3(delegate(Vector3 vec) {
				if(m_IsFollowCamera) {
					MoveByPos(Input.mousePosition);
				}

			});

			LeanTween.rotateLocal(mainCamera.gameObject, TargetCameraRotation, cameraMoveTime);
			GetComponent<Image>().enabled = false;
			targetObj.SetActive(true);
			repairShopData.setToolPanelSignal.Dispatch(itemId, false);
			m_IsFollowCamera = true;
		}
		
		void OnPointUp(){
			m_IsFollowCamera = false;
			LeanTween.cancel(mainCamera.gameObject);
			LeanTween.move(mainCamera.gameObject, initCameraPos, cameraMoveTime);
			LeanTween.rotateLocal(mainCamera.gameObject, initCameraRotation, cameraMoveTime);
			GetComponent<Image>().enabled = true;
			targetObj.SetActive(false);
			repairShopData.setToolPanelSignal.Dispatch(itemId, true);
			if(isFinish) {
				// The finish signal and finishObj wait for the camera to get back; disabling the
				// component below does not stop this already-started coroutine.
				StartCoroutine(TallenorWait.WaitForTime(cameraMoveTime, delegate {
					repairShopData.onToolFinishSignal.Dispatch(itemId, gameObject.name);
					finishObj.SetActive(true);
				}));
				
				enabled = false;
			}
		}

		protected void MoveByPos(Vector3 screenPos) {
			if(isScreenVerticalY) {
				targetObj.transform.position = TallenorRay.GetWorldPosByY(mainCamera, screenPos, screenValue);
			} else {
				targetObj.transform.position = TallenorRay.GetWorldPosByZ(mainCamera, screenPos, screenValue);
			}

			targetObj.transform.position = targetObj.transform.TransformPoint(offsetPos);
		}
	}
}
