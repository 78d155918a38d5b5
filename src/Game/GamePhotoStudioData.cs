namespace Game
{
    #region Using Directive

    using System;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;

    #endregion

    public class GamePhotoStudioData
    {
        /// <summary>
        /// Single shared instance, created on the first read of Instance and kept from then on.
        /// </summary>
        private static GamePhotoStudioData _this = null;
        
        public static GamePhotoStudioData Instance
        {
            get
            {
                if (_this == null)
                {
                    _this = new GamePhotoStudioData();
                }
                return _this;
            }
        }

        public List<PhotoAssetsData> listPhotoImageData;
        
        public int PhotoStudioCenterImageIndex { get; set; }

        /// <summary>
        /// PhotoAlbumSaveImageCommand sets this to true when a gallery save starts and back to
        /// false once the result is known.
        /// </summary>
        public bool processSaveImage { get; set; }

        #region Public

        /// <summary>
        /// Encodes the texture as PNG and writes it to the path from GetTexturePersistentDataPath,
        /// replacing any file already there; the texture must be readable for EncodeToPNG to work.
        /// </summary>
        public void SaveTextureToPersistentDataPath(Texture2D pTargetTexture, string pTextureName)
        {
            byte[] _timg = pTargetTexture.EncodeToPNG();
            System.IO.File.WriteAllBytes(GetTexturePersistentDataPath(pTextureName), _timg);
        }

        public string GetTexturePersistentDataPath(string pTextureName)
        {
            // For example, the name "photo1" gives <persistentDataPath>/photo1.png; the extension
            // is added here, so the name should come without it.
            string temPath = Application.persistentDataPath + "/" + pTextureName + ".png";
            return temPath;
        }

        public void SaveTextureToTemporaryCachePath(Texture2D pTargetTexture, string pTextureName)
        {
            byte[] _timg = pTargetTexture.EncodeToPNG();
            System.IO.File.WriteAllBytes(GetTextureTemporaryCachePath(pTextureName), _timg);
        }

        public string GetTextureTemporaryCachePath(string pTextureName)
        {
            string temPath = Application.temporaryCachePath + "/" + pTextureName + ".png";
            return temPath;
        }

        /// <summary>
        /// Loads a local file as a texture and invokes the callback exactly once, after the WWW
        /// request is disposed. It passes null when the request reports an error, so callers must
        /// handle null; run it as a coroutine.
        /// </summary>
        public IEnumerator ProcessDownloadImage(string pImagePath, Action<Texture2D> pImageCallBack)
        {
            string pHeaderPath = Application.platform == RuntimePlatform.Android ? "file://" : "file://";

            pImagePath = pHeaderPath + pImagePath;
            Texture2D pPreViewTexture = null;
            using (WWW www = new WWW(pImagePath))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError(www.error);
                    pPreViewTexture = null;
                }
                else
                {
                    pPreViewTexture = www.texture;
                }
            }

            pImageCallBack(pPreViewTexture);
        }

        #endregion
    }

    public class PhotoAssetsData
    {
        public string imgPath;
        public PhotoAssetsType type;
    }

    public class PhotoBearAnmationData
    {
        public int index;
        public bool isShow;
        public float time;
        public List<bool> randomPosList;
    }

    public class PhotoStudioBgImageMoveSignal : strange.extensions.signal.impl.Signal<Vector3, bool>
    {
    }

    public class PhotoInitBgImageByTypeSignal : strange.extensions.signal.impl.Signal<PhotoBgType, bool>
    {

    }

    public class PhotoAlbumSaveImageSignal : strange.extensions.signal.impl.Signal<string>
    {

    }

    public class RequestPickImageByAlbumSignal : strange.extensions.signal.impl.Signal
    {

    }

    public class GamePhotoShowHideBearSignal : strange.extensions.signal.impl.Signal<int, bool>
    {

    }

    public class ResultPickImageByAlbumSignal : strange.extensions.signal.impl.Signal<PhotoAssetsData>
    {

    }
}
