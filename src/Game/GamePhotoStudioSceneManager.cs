namespace Game
{
    using System.Collections.Generic;
    using LitJson;
    using UnityEngine;
    using UnityEngine.UI;
    using ZenmeNia;

    /// <summary>
    /// Photo booth: the background panels show the background list (from a data file) and follow
    /// the drag; the bear toggles show and hide the bears; a picture from the album joins the list;
    /// the screenshot button opens the photo popup.
    /// </summary>
    public class GamePhotoStudioSceneManager : GameGenericSceneBase
    {
        /// <summary>The canvas that holds the background panels and the bear toggles.</summary>
        public CanvasScaler uiCanvas;

        [Inject]
        public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }

        [Inject]
        public PhotoStudioBgImageMoveSignal bgImageMoveSignal { get; set; }

        [Inject]
        public GamePhotoShowHideBearSignal showHideBearSignal { get; set; }

        [Inject]
        public RequestPickImageByAlbumSignal requestPickImageSignal { get; set; }

        [Inject]
        public ResultPickImageByAlbumSignal resultPickImageSignal { get; set; }

        protected override void initScene()
        {
            base.initScene();
            List<string> paths = JsonMapper.ToObject<List<string>>(Resources.Load<TextAsset>("config/photo_bg_config").text);
            GamePhotoStudioData.Instance.listPhotoImageData = paths.ConvertAll(path => new PhotoAssetsData { imgPath = path, type = PhotoAssetsType.UI });
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            showHideBearSignal.AddListener(OnShowHideBear);
            resultPickImageSignal.AddListener(OnResultPickImage);
            fingerGestureControl.AddDragListener(OnDragGesture);
        }

        protected override void RemoveListeners()
        {
            showHideBearSignal.RemoveListener(OnShowHideBear);
            resultPickImageSignal.RemoveListener(OnResultPickImage);
            fingerGestureControl.RemoveDragListener(OnDragGesture);
            base.RemoveListeners();
        }

        protected override void OnLoadingFinished()
        {
            base.OnLoadingFinished();
            // The panels keep the indices they were made with; the one at x 0 sets the centre.
            initBgImageSignal.Dispatch(PhotoBgType.UI, false);
        }

        private void OnDragGesture(DragGesture gesture)
        {
            if (gesture.Phase == ContinuousGesturePhase.Ended)
                bgImageMoveSignal.Dispatch(gesture.TotalMove, true);
            else
                bgImageMoveSignal.Dispatch(gesture.DeltaMove, false);
        }

        private void OnShowHideBear(int index, bool isShow)
        {
            m_Roles[index].gameObject.SetActive(isShow);
        }

        /// <summary>A picked picture goes in at the centre and the panels show it; a cancel (no path) adds nothing.</summary>
        private void OnResultPickImage(PhotoAssetsData assetData)
        {
            if (string.IsNullOrEmpty(assetData.imgPath))
                return;
            GamePhotoStudioData.Instance.listPhotoImageData.Insert(GamePhotoStudioData.Instance.PhotoStudioCenterImageIndex, assetData);
            initBgImageSignal.Dispatch(PhotoBgType.UI, true);
        }

        protected override void OnButtonClickWithButtonName(CocoUINormalButton button, string pButtonName)
        {
            if (pButtonName == "Photo_Album")
                requestPickImageSignal.Dispatch();
            else
                base.OnButtonClickWithButtonName(button, pButtonName);
        }

        protected override void OnButtonClickWithButtonId(CocoUINormalButton button, CocoUIButtonID buttonID)
        {
            if (buttonID != CocoUIButtonID.Photo_ScreenShot)
            {
                base.OnButtonClickWithButtonId(button, buttonID);
                return;
            }
            CocoAudio.PlaySound("button_click_04_photo");
            CocoMainController.ShowPopup("UIPrefabs/PhotoStudio_Photo_Prefab", IModalMaskType.Masked, CocoAudioID.None);
        }
    }
}
