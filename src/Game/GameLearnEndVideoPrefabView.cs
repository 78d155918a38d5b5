/*
 * Shows the screenshot taken during play, then flies a copy of it into the video button and closes
 * the modal. Awake widens the photo frames to the screen's aspect ratio. Start puts
 * GameLearnData.Instance.screenShotTexture into both images and starts the coroutine, which waits
 * 2 s, moves and shrinks the flying copy over 0.5 s, and closes the modal 0.6 s later.
 * CaptureScreen renders a camera into a temporary render texture and copies the result into a new
 * Texture2D.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;
using TabTale;
using UnityEngine.UI;

namespace Game
{
    public class GameLearnEndVideoPrefabView : GameView
    {    
        public Image mPhotoImageBG;

        public RawImage mPhotoImage;
        public RawImage mFlyImage;

        public GameObject btnVideo;

        [Inject]
        public SoundManager soundManager { get; set; }

        protected override void Awake()
        {
            base.Awake();

            // Scales the screen width by the frame's height ratio so the frame matches the
            // screen's aspect. A 1920×1080 screen and a 540-high frame give a width of 960.
            float width_bg = Screen.width * (mPhotoImageBG.rectTransform.GetHeight() / Screen.height);
            mPhotoImageBG.rectTransform.SetWidth(width_bg);

            float width_img = Screen.width * (mPhotoImage.rectTransform.GetHeight() / Screen.height);
            // Adds a 34-unit margin scaled by the new-to-old width ratio. The fly image is sized
            // first because this still reads the photo's old width; swapping the two lines would
            // change the result for the second image.
            mFlyImage.rectTransform.SetWidth(width_img + 34 * (width_img / mPhotoImage.rectTransform.GetWidth()));
            mPhotoImage.rectTransform.SetWidth(width_img + 34 * (width_img / mPhotoImage.rectTransform.GetWidth()));
        }

        protected override void Start()
        {
            base.Start();

            Texture2D tmpPhoto = GameLearnData.Instance.screenShotTexture;
            mPhotoImage.texture = tmpPhoto;
            mFlyImage.texture = tmpPhoto;

            StartCoroutine(flyImg());
        }

        IEnumerator flyImg()
        {
            yield return new WaitForSeconds(2);

            mFlyImage.gameObject.SetActive(true);

            LeanTween.move(mFlyImage.gameObject, btnVideo.transform.position, 0.5f);
            LeanTween.scale(mFlyImage.gameObject, Vector3.zero, 0.5f);

            // Waits 0.6 s, slightly longer than the 0.5 s tweens, so the close happens after the
            // flight ends.
            yield return new WaitForSeconds(0.6f);

            prefabViewDisAppear();
        }

        protected override void OnRegister()
        {
            base.OnRegister();
        }

        protected override void OnUnRegister()
        {
            // Frees assets no longer referenced, such as textures released when this view closes.
            Resources.UnloadUnusedAssets();
            base.OnUnRegister();
        }

        public void prefabViewDisAppear()
        {
            // Needs an AppModalView on the same object; without one, GetComponent returns null and
            // this call throws.
            this.GetComponent<AppModalView>().Close();
        }

        /// <summary>
        /// Capture screen from a given camera
        /// </summary>
        /// <param name="pCamera"></param>
        /// <param name="pWidth"></param>
        /// <param name="pHeight"></param>
        /// <returns></returns>
        Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
        {
            //Generate the render texture and settings
            RenderTexture rt = new RenderTexture(pWidth, pHeight, 24);
            // Mipmaps are turned off because the texture is read once at full size.
            rt.isCubemap = false;
            rt.generateMips = false;
            rt.useMipMap = false;

            //Render the camera to the texture and save it to the current RenderTexture
            pCamera.targetTexture = rt;
            pCamera.Render();
            // ReadPixels reads from the active render texture, so rt must be made active after
            // rendering and before the read.
            RenderTexture.active = rt;

            //Generate the texture that we're going to output
            Texture2D tmpTex = new Texture2D(pWidth, pHeight, TextureFormat.RGB24, false);

            //Set and save the pixel data to our new texture
            tmpTex.ReadPixels(new Rect(0, 0, pWidth, pHeight), 0, 0);
            tmpTex.Apply();

            // Detaches the camera and clears the active target before releasing rt, so neither
            // keeps pointing at a destroyed texture.
            pCamera.targetTexture = null;
            RenderTexture.active = null;
            rt.Release();
            GameObject.Destroy(rt);

            return tmpTex;
        }



    }
}
