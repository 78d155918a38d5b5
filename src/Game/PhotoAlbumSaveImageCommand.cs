/*
 * Copies a PNG file into the device gallery as a StrangeIoC command that outlives Execute. It
 * retains itself, runs a coroutine on the main controller and asks for storage-write permission,
 * then saves on Android. Afterwards it shows a localized toast, clears the shared processSaveImage
 * flag, reports the outcome to SaveDone and releases itself. On other platforms, once permission
 * is granted, it waits one second and reports success at random with even odds.
 */
namespace Game
{
    #region using

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    using UnityEngine;

    using ZenmeNia;

    #endregion

    /// <summary>
    /// Saves the PNG at the injected ImagePath to the device gallery, then reports the result in a
    /// toast and to SaveDone.
    /// </summary>
    public class PhotoAlbumSaveImageCommand : strange.extensions.command.impl.Command
    {
        /// <summary>
        /// Path of the PNG to save; its file name without extension is passed along with it to the
        /// gallery call.
        /// </summary>
        [Inject]
        public string ImagePath { get; set; }

        /// <summary>Hears whether the image was saved (the second value of SaveImageSignal).</summary>
        [Inject]
        public Action<bool> SaveDone { get; set; }

        #region Private

        private string targetImagePath = string.Empty;

        /// <summary>
        /// Result of the current run; reset to None when PhotoAlbumSaveImage starts, then set from
        /// the save outcome.
        /// </summary>
        private ProcessResult mProcessResult = ProcessResult.None;
        private string mProcessResultInfo = string.Empty;

        private enum ProcessResult
        {
            None = 0,

            ProcessSucceed = 1,

            ProcessFailed = 2,

            ProcessCancelled = 3
        }

        #endregion

        #region Public

        public override void Execute()
        {
            // Retain keeps the command alive while the coroutine runs; the matching Release is the
            // last step of PhotoAlbumSaveImage.
            Retain();
            GamePhotoStudioData.Instance.processSaveImage = true;
            CocoMainController.Instance.StartCoroutine(PhotoAlbumSaveImage());
        }

        public IEnumerator PhotoAlbumSaveImage()
        {
            mProcessResult = ProcessResult.None;
            mProcessResultInfo = string.Empty;
            bool granted = false;
            CocoPluginManager pluginManager = CocoMainController.PluginManager;
            // Waits for the permission coroutine to finish, with its callback storing the answer
            // in granted; a refusal leaves res false, so the run ends with the failure toast.
            yield return pluginManager.StartCoroutine(pluginManager.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE", GameLocalization.Get("txt_permission_rationale_save_to_gallery"), (bool passed) => { granted = passed; }));
            bool res = false;
            if (granted)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    res = EtceteraAndroid.saveImageToGallery(ImagePath, Path.GetFileNameWithoutExtension(ImagePath));
                }
                else
                {
                    yield return new WaitForSeconds(1F);
                    res = UnityEngine.Random.value < 0.5F;
                }
            }
            mProcessResult = res ? ProcessResult.ProcessSucceed : ProcessResult.ProcessFailed;
            string msg = string.Empty;
            if (mProcessResult == ProcessResult.ProcessSucceed)
            {
                msg = GameLocalization.Get("txt_prompt_info_share_photo_album_succeed");
            }
            else
            {
                // mProcessResultInfo was reset to empty at the start and is not set on this path,
                // so the failure text ends with the newline.
                msg = GameLocalization.Get("txt_prompt_info_share_photo_album_failed") + "\n" + mProcessResultInfo;
            }
            ShowPromptMessage(msg, 1.5f);
            GamePhotoStudioData.Instance.processSaveImage = false;
            // SaveDone runs before Release, so a listener hears the outcome while the command is
            // still retained.
            SaveDone(res);
            Release();
        }

        private void PhotoAlbumSaveImageSucceed()
        {
            Debug.Log("GamePluginManager->PhotoAlbumSaveImageSucceed. ");
            mProcessResult = ProcessResult.ProcessSucceed;
        }

        private void PhotoAlbumSaveImageFailed(string pError)
        {
            Debug.Log("GamePluginManager->PhotoAlbumSaveImageFailed: " + pError);
            mProcessResult = ProcessResult.ProcessFailed;
            mProcessResultInfo = pError;
        }
        public void ShowPromptMessage(string pMsg, float pDuration)
        {
            EtceteraAndroid.showToast(pMsg, true);
        }
        #endregion
    }
}
