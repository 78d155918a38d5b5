/*
 * Popup that shows a snapshot of the main camera and saves it to the gallery. Awake sizes the
 * background and photo to the screen's aspect ratio. Start renders the camera at 80% of screen
 * size, shows the result, writes it as PNG into the temporary cache and starts the grow-in
 * animation. After that animation, the saved path is dispatched through SaveImageSignal, and a
 * failed save on iPhone opens the album-permission popup. prefabViewDisAppear shrinks the popup
 * and then closes its modal view.
 */
namespace Game
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using System.IO;
    using UnityEngine.UI;
    using strange.extensions.command.api;

    using ZenmeNia;
    using TabTale;

    public class PhotoStudioPhotoPrefabView : CocoGenericPopupBase
    {
        [Inject]
        public SaveImageSignal m_SavePhotoSingal { get; set; }

        [Inject]
        public CocoUIButtonClickSignal commonIdButtonSignal { get; set; }

        [Inject]
        public PhotoAlbumSaveImageSignal photoAlbumSaveImageSignal { get; set; }

        [Inject]
        public GameGlobalData GlobalData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        public Image mCloseBtnImage;

        public Image mPhotoImageBG;

        public RawImage mPhotoImage;

        /// <summary>
        /// Path of the PNG written in Start and handed to SaveImageSignal once the popup has
        /// appeared.
        /// </summary>
        string m_SavePath;

        protected override void Awake()
        {
            base.Awake();
            // Gives the background the screen's aspect ratio at its current height: on a 1920x1080
            // screen with a 540-high background, 1920 * (540 / 1080) = 960 wide.
            float _photoViewBgImageW = Screen.width*(mPhotoImageBG.rectTransform.GetHeight()/(Screen.height* 1f));
            mPhotoImageBG.rectTransform.SetWidth(_photoViewBgImageW);

            float _photoViewPhotoImageW = Screen.width*(mPhotoImage.rectTransform.GetHeight()/(Screen.height* 1f));
            // The photo gets the same aspect-based width plus 34 units, scaled by new width over
            // old width: with a computed 960 and a current 900, it becomes 960 + 34 * 960 / 900,
            // about 996.
            mPhotoImage.rectTransform.SetWidth(_photoViewPhotoImageW+34f * (_photoViewPhotoImageW / mPhotoImage.rectTransform.GetWidth()));

            // Places the close button 16 units inside the background's right edge, keeping its
            // height; for example x = 960 / 2 - 16 = 464 for a 960-wide background.
            mCloseBtnImage.rectTransform.localPosition=new Vector3(_photoViewBgImageW/2-16,mCloseBtnImage.rectTransform.localPosition.y,0);
        }

        protected override void Start()
        {
            base.Start();


            Texture2D _tex2d = CaptureScreen(Camera.main, (int)(Screen.width * 0.8f), (int)(Screen.height * 0.8f));
            mPhotoImage.texture = _tex2d;

            byte[] _timg = _tex2d.EncodeToPNG();
            // The file name carries the value of CCTool.GetTime(), so shots taken at different
            // times go to different files.
            m_SavePath = string.Format("{0}/shot_{1}.png", Application.temporaryCachePath, CCTool.GetTime());
            System.IO.File.WriteAllBytes(m_SavePath, _timg);

            commonIdButtonSignal.AddListener(ProcessButtonClicks);

            prefabViewAppear();
        }

        protected override void OnRegister()
        {
            base.OnRegister();
        }

        protected override void OnUnRegister()
        {
            // Removes the click listener added in Start before the base class unregisters.
            commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
            Resources.UnloadUnusedAssets();
            base.OnUnRegister();
        }

        #region Photo Prefab Appear

        void prefabViewAppear()
        {
            StartCoroutine(showAppear());       
        }

        IEnumerator showAppear()
        {
            gameObject.transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, new Vector3(1, 1, 1), 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.5f);

            // Dispatched only after the 0.5-second scale-in, so the save starts once the popup is
            // fully shown; on platforms other than iPhone, a failed save shows nothing here.
            m_SavePhotoSingal.Dispatch(m_SavePath, (savesucceed) =>
            {
                if (!savesucceed)
                {
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        CocoMainController.ShowPopup("UIPrefabs/Request_Album_Permission", IModalMaskType.NonMasked, CocoAudioID.None);
                    }
                }
            });


        }

        public void prefabViewDisAppear()
        {
            StartCoroutine(showDisAppear());
        }

        IEnumerator showDisAppear()
        {
            LeanTween.scale(gameObject, new Vector3(0, 0, 0), 0.5f).setIgnoreTimeScale(true);
            yield return new WaitForSeconds(0.5f);
            // Closes through the AppModalView on the same object once the 0.5-second shrink has
            // run.
            gameObject.GetComponent<AppModalView>().Close();
        }

        #endregion

        Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
        {
            RenderTexture rt = new RenderTexture(pWidth, pHeight, 24);
            rt.isCubemap = false;
            rt.generateMips = false;
            rt.useMipMap = false;
            // ReadPixels reads from RenderTexture.active, so the camera must render into rt and rt
            // must be active before the read. Both are reset afterwards so the camera draws to the
            // screen again and rt can be destroyed.
            pCamera.targetTexture = rt;
            pCamera.Render();
            RenderTexture.active = rt;

            Texture2D screenShot = new Texture2D(pWidth, pHeight, TextureFormat.RGBA32, false);
            screenShot.ReadPixels(new Rect(0, 0, pWidth, pHeight), 0, 0);
            screenShot.Apply();

            pCamera.targetTexture = null;
            RenderTexture.active = null;
            rt.Release();
            GameObject.Destroy(rt);
            return screenShot;
        }

        void ProcessButtonClicks(CocoUINormalButton button)
        {
        }
    }
}
