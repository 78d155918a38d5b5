/*
 * Lets the player pick an image from the device album and reports it through
 * ResultPickImageByAlbumSignal as a PhotoAssetsData of type Album. The command retains itself and
 * runs a coroutine. On Android it requests read permission, subscribes to the album chooser's
 * success and cancel events, opens the chooser, polls each frame until a handler changes
 * mProcessResult, then unsubscribes. The success handler copies the picked image into persistent
 * data under a numbered name. On other platforms it waits one second and uses a texture file under
 * the project's data path.
 */
namespace Game
{
    #region using

    using System.Collections;
    using System.IO;
    using UnityEngine;

    using ZenmeNia;

    #endregion

    public class RequestPickImageByAlbumCommand : strange.extensions.command.impl.Command
    {
        #region Private

        /// <summary>
        /// Path that ends up in the dispatched data; it stays empty when permission is refused, the
        /// pick is cancelled or the file cannot be loaded.
        /// </summary>
        private string targetImagePath = string.Empty;

        #endregion

        #region Public

        /// <summary>
        /// Replaced with a new instance on every run, so each dispatch carries its own object.
        /// </summary>
        public PhotoAssetsData cocoAssetData;

        [Inject]
        public ResultPickImageByAlbumSignal resultPickImageSignal { get; set; }

        [Inject]
        public GameGlobalData globalData { get; set; }

        private enum ProcessResult
        {
            None = 0,

            ProcessSucceed = 1,

            ProcessFailed = 2,

            ProcessCancelled = 3
        }

        /// <summary>
        /// Only the chooser event handlers move this away from None; the Android polling loop waits
        /// on that change.
        /// </summary>
        private ProcessResult mProcessResult = ProcessResult.None;

        public override void Execute ()
        {
            // Retain keeps the command alive across the coroutine until OnPickImageFinished calls
            // Release.
            Retain ();
            CocoMainController.Instance.StartCoroutine (ProcessPickImageByAlbum ());
        }

        private IEnumerator ProcessPickImageByAlbum ()
        {
            cocoAssetData = new PhotoAssetsData ();
            mProcessResult = ProcessResult.None;
			if (Application.platform == RuntimePlatform.Android) {
                bool granted = false;
                CocoPluginManager pluginManager = CocoMainController.PluginManager;
                yield return pluginManager.StartCoroutine(pluginManager.RequestPermission("android.permission.READ_EXTERNAL_STORAGE", GameLocalization.Get("txt_permission_rationale_pick_from_gallery"), (bool passed) => { granted = passed; }));
                if (granted)
                {
                    // Handlers are attached before the chooser opens so no result event is missed,
                    // and detached after the wait so a later pick does not reach this command.
                    EtceteraAndroidManager.albumChooserSucceededEvent += PhotoAlbumImagePicked;
                    EtceteraAndroidManager.albumChooserCancelledEvent += PhotoAlbumImagePickCancelled;
                    string pictureName = "xxx.jpg";
                    EtceteraAndroid.promptForPictureFromAlbum(pictureName);
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        // Without a chooser event this loop keeps waiting, so the result is
                        // dispatched only after the user picks or cancels.
                        while (mProcessResult == ProcessResult.None)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(1f);
                        string path = Application.dataPath+"/CocoCommon/CommonTools/Textures/texture_loading_indicator.png";
                        PhotoAlbumImagePicked(path);
                    }

                    EtceteraAndroidManager.albumChooserSucceededEvent -= PhotoAlbumImagePicked;
                    EtceteraAndroidManager.albumChooserCancelledEvent -= PhotoAlbumImagePickCancelled;
                }
			} else{
                yield return new WaitForSeconds(1f);
                targetImagePath = Application.dataPath+"/CocoCommon/CommonTools/Textures/texture_loading_indicator.png";
            }

            // The result is always dispatched: a copied path on success, and an empty path on
            // cancel or when the picked file cannot be read.
            cocoAssetData.type = PhotoAssetsType.Album;
            cocoAssetData.imgPath = targetImagePath;
            OnPickImageFinished();
            yield break;
        }

        private void OnPickImageFinished ()
        {
            resultPickImageSignal.Dispatch (cocoAssetData);
            Release ();
        }

        #endregion

        #region Contact Plugin Interface

        //PhotoAlbum
        private void PhotoAlbumImagePicked(string pPath)
        {
            targetImagePath = pPath;
            mProcessResult = ProcessResult.ProcessSucceed;

            // If the picked file cannot be loaded as a texture, the path is cleared and the run
            // counts as failed.
            Texture2D _tex2d =EtceteraAndroid.textureFromFileAtPath(targetImagePath);
            if (_tex2d == null)
            {
                targetImagePath = string.Empty;
                mProcessResult = ProcessResult.ProcessFailed;
                return;
            }

            // Each successful pick gets a new file: with curAlbumImageIndex 3 the copy is
            // albumtexture_3.png and the index becomes 4.
            targetImagePath = Application.persistentDataPath + "/albumtexture_" + globalData.curAlbumImageIndex + ".png";
            globalData.curAlbumImageIndex++;
            byte[] _timg = _tex2d.EncodeToPNG();
            // The texture is destroyed once its PNG bytes are in hand; only the written copy is
            // used afterwards.
            Object.Destroy(_tex2d);
            System.IO.File.WriteAllBytes(targetImagePath,_timg);

        }

        private void PhotoAlbumImagePickCancelled()
        {		
            targetImagePath = string.Empty;
            mProcessResult = ProcessResult.ProcessCancelled;
        }
        #endregion
    }
}
