/*
 * Shows an end-of-show snapshot. On Start it renders the main camera at half the screen resolution
 * into a texture and shows it in both the photo and fly images. Two seconds later the fly copy
 * moves toward the video button while shrinking. About 0.6 seconds after that, the modal closes
 * and the show state moves to LuckBag. Awake sizes the images to the screen's aspect ratio, and
 * unregistering unloads unused resources.
 */
using UnityEngine;
using ZenmeNia;
using TabTale.Plugins.Ads;
using TabTale;
using System.Collections;
using UnityEngine.UI;

namespace Game
{
	public class GameShowEndVideoPrefabView : GameView {
		public Image mPhotoImageBG;
		public RawImage mPhotoImage;
		public RawImage mFlyImage;
		[Inject]
		public SoundManager soundManager{ get; set; }
		[Inject]
		public GameShowChangeStateSignal changeStateSignal{ get; set; }

		public GameObject btnVideo;

		protected override void Awake ()
		{
			base.Awake ();
			// Width equals screen width times (height / screen height), so the background matches
			// the screen aspect. For example, a 1920×1080 screen with a 540-high background gives
			// 960.
			var width = Screen.width * (mPhotoImageBG.rectTransform.GetHeight () / Screen.height);
			mPhotoImageBG.rectTransform.SetWidth (width);

			var imgwidth = Screen.width * (mPhotoImage.rectTransform.GetHeight () / Screen.height);
			// Adds 34 units scaled by the ratio of the new width to the photo's current width. For
			// example, imgwidth 800 against a current width of 400 adds 68, giving 868. The photo
			// is resized only after this line, so both images get the same value.
			mFlyImage.rectTransform.SetWidth (imgwidth + 34 * (imgwidth / mPhotoImage.rectTransform.GetWidth ()));
			mPhotoImage.rectTransform.SetWidth (imgwidth + 34 * (imgwidth / mPhotoImage.rectTransform.GetWidth ()));

		}
		protected override void Start ()
		{
			base.Start ();
			var t = CaptureScreen (Camera.main, (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f));
			mPhotoImage.texture = t;
			mFlyImage.texture = t;
			StartCoroutine (flyImg ());
		}

		IEnumerator flyImg()
		{
			yield return new WaitForSeconds (2f);
			mFlyImage.gameObject.SetActive (true);
			LeanTween.move (mFlyImage.gameObject, btnVideo.transform.position, 0.5f);
			LeanTween.scale (mFlyImage.gameObject, Vector3.zero, 0.5f);
			// 0.6 seconds outlasts the 0.5-second move and shrink tweens, so the fly animation
			// finishes before the modal closes.
			yield return new WaitForSeconds (0.6f);
			prefabViewDisAppear ();
		}

		protected override void OnRegister()
		{
			base.OnRegister();
		}
		protected override void OnUnRegister()
		{
			Resources.UnloadUnusedAssets();
			base.OnUnRegister();
		}


		public void prefabViewDisAppear()
		{
			this.GetComponent<AppModalView> ().Close ();
			changeStateSignal.Dispatch (ShowState.LuckBag);
		}

		Texture2D CaptureScreen(Camera camera, int width, int height)
		{
			RenderTexture texture = new RenderTexture(width, height, 24);
			texture.isCubemap = false;
			texture.generateMips = false;
			texture.useMipMap = false;

			// The camera renders once into the texture and is then pointed back at the screen by
			// resetting targetTexture to null.
			camera.targetTexture = texture;
			camera.Render();
			RenderTexture.active = texture;

			Texture2D capture = new Texture2D(width, height, TextureFormat.RGB24, false);
			// ReadPixels copies from RenderTexture.active, which is why that is set first; Apply
			// then uploads the pixels to the Texture2D.
			capture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			capture.Apply();
			camera.targetTexture = null;
			RenderTexture.active = null;
			// Only the Texture2D copy is kept, so the render texture is released and destroyed
			// here.
			texture.Release();
			Destroy(texture);
			return capture;
		}
	}
}
