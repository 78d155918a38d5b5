/*
 * Drives one panel of a horizontally scrolling background carousel in the photo studio, showing an
 * entry from GamePhotoStudioData.listPhotoImageData on a RawImage. A type signal either shows the
 * panel at y 0 or parks it at y 1000, and the panel listens for drag events only while it is
 * shown. Drag events move the panel directly; on release, Update eases it to a resting slot that
 * is one image width from the previous one. When a panel drifts past the far edge, it jumps three
 * widths to the other side and its image index moves by three. The new image then loads from
 * Resources or, for album entries, from a local file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine.UI;

namespace Game
{
    public class GamePhotoBgImageView : GameView
    {
        /// <summary>
        /// Index into listPhotoImageData. The inspector value also sets the first resting x to
        /// imageWidth * (selfBgIndex - 1), so values 0, 1 and 2 give -width, 0 and +width.
        /// </summary>
        public int selfBgIndex = 0;

        private PhotoBgType selfBgType;
        /// <summary>
        /// These are defaults only; InitImageScale overwrites imageWidth with the canvas width and
        /// imageHeight with the panel's own height.
        /// </summary>
        private float imageWidth = 1366;
        private float imageHeight = 768;

        /// <summary>
        /// Position that Update eases toward after a release.
        /// </summary>
        private Vector3 targetMovePos;
        /// <summary>
        /// Last resting slot. A short swipe returns the panel here, and a long one moves it by one
        /// image width.
        /// </summary>
        private Vector3 recordPos;

        private RawImage selfImage;

        /// <summary>
        /// True while no drag is in progress. Because it starts true, an end event with no drag
        /// before it is ignored.
        /// </summary>
        private bool isProcessEnd = true;
        /// <summary>
        /// Set once sizing has succeeded, so later shows skip it.
        /// </summary>
        private bool initImageScale;

        private bool isSelfType;
        /// <summary>
        /// True while Update is animating toward targetMovePos after a release.
        /// </summary>
        private bool isAdapting;

        /// <summary>
        /// Multiplier of -1, 0 or 1 for the three-step index change made by CorrectPos. It is reset
        /// to 0 once the new image has been chosen.
        /// </summary>
        private int isChangeTex;

        private bool hasCorrectPos;

        /// <summary>
        /// Sign of the last committed swipe, so Update wraps only in that direction. CorrectPos
        /// clears it, so a wrap happens at most once per settle.
        /// </summary>
        private int moveDir;

        // The last album texture shown, destroyed when a newer one replaces it.
        private Texture2D albumTexture;

        public PhotoAssetsData cocoAssetData { get; set; }

        [Inject]
        public PhotoStudioBgImageMoveSignal PhotoStudioBgImageMoveSignal { get; set; }

        [Inject]
        public PhotoInitBgImageByTypeSignal PhotoInitBgImageByTypeSignal { get; set; }

        protected override void OnRegister ()
        {
            base.OnRegister();

            selfImage = this.GetComponent<RawImage>();
            selfImage.color = Color.white;

            PhotoInitBgImageByTypeSignal.AddListener(InitBgImageEvent);
        }
            
        protected override void OnUnRegister ()
        {
            PhotoStudioBgImageMoveSignal.RemoveListener(OnPosMoveEvent);
            // Unloads the shown texture and nulls selfImage. The album coroutine checks selfImage,
            // so a load that finishes after this discards its texture.
            if (selfImage != null) {
                if (selfImage.texture != null) {
                    Resources.UnloadAsset(selfImage.texture);
                }
                selfImage.texture = null;
                selfImage = null;
            }

            PhotoInitBgImageByTypeSignal.RemoveListener(InitBgImageEvent);
            base.OnUnRegister();
        }

        private void InitBgImageEvent(PhotoBgType pType, bool pNeedOrder)
        {
            isSelfType = pType == selfBgType;

            // set y to 0 for own type, otherwise 1000
            Vector3 ltp = this.transform.localPosition;
            ltp.y = isSelfType ? 0 : 1000;
            this.transform.localPosition = ltp;

            // show image
            if (isSelfType) {
                // Only the visible panel listens for drags, so hidden panels stay put; the else
                // branch removes the listener when the type changes.
                PhotoStudioBgImageMoveSignal.AddListener(OnPosMoveEvent);
                // Sizing runs before the index step because its first success places the panel at
                // its slot x, and the index step reads that x.
                InitImageScale();
                
                if (pNeedOrder) {
                    // index
                    int pLocalDir = Mathf.Clamp((int)(this.transform.localPosition.x), -1, 1);
                    selfBgIndex = GamePhotoStudioData.Instance.PhotoStudioCenterImageIndex + pLocalDir;
                    if (selfBgIndex < 0) {
                        selfBgIndex = GamePhotoStudioData.Instance.listPhotoImageData.Count - 1;
                    } else if (selfBgIndex == GamePhotoStudioData.Instance.listPhotoImageData.Count) {
                        selfBgIndex = 0;
                    }
                }

                ChangeImageBgByIndex();
            } else {
                PhotoStudioBgImageMoveSignal.RemoveListener(OnPosMoveEvent);
            }
        }

        private void InitImageScale()
        {
            if (initImageScale) {
                return;
            }

            // Sizing comes from the parent canvas: imageWidth is the canvas width and the panel
            // spans the canvas height. imageHeight keeps the panel's own rect height for UV
            // fitting.
            CanvasScaler pScaler = this.GetComponentInParent<CanvasScaler>();
            imageWidth = pScaler.GetComponent<RectTransform>().GetWidth();
            float pHeight = pScaler.GetComponent<RectTransform>().GetHeight();
            imageHeight = this.GetComponent<RectTransform>().GetHeight();

            float pAdjustScale = pHeight / imageWidth;
            float pCurScale = ((float)Screen.height) / ((float)Screen.width);
            // If the canvas aspect (height/width) differs from the screen's by more than 0.001,
            // the method returns without setting initImageScale and retries on the next show,
            // though imageWidth and imageHeight are already updated. Example: a 1366x768 canvas on
            // a 2732x1536 screen gives 0.5622 for both and passes.
            if (Mathf.Abs(pAdjustScale - pCurScale) > 0.001f) {
                return;
            }
            initImageScale = true;

            // resize image transform
            this.GetComponent<RectTransform>().offsetMin = new Vector2(-imageWidth / 2f, -pHeight / 2f);
            this.GetComponent<RectTransform>().offsetMax = new Vector2(imageWidth / 2f, pHeight / 2f);

            // reset pos
            Vector3 ltp = new Vector3(imageWidth * (selfBgIndex - 1), this.transform.localPosition.y, 0);
            this.transform.localPosition = ltp;
            ltp = this.transform.localPosition;
            ltp.y = isSelfType ? 0 : 1000;
            this.transform.localPosition = ltp;
            recordPos = this.transform.localPosition;
            targetMovePos = this.transform.localPosition;

            // The panel sitting at x = 0 is the centred one and publishes its index for the other
            // panels' ordering.
            if (this.transform.localPosition.x == 0) {
                GamePhotoStudioData.Instance.PhotoStudioCenterImageIndex = selfBgIndex;
            }
        }
            
        private void InitShowTexUv()
        {
            if (selfImage.texture == null) {
                return;
            }
            // The UV rect crops the texture so it fills the panel without stretching, trimming the
            // relatively longer axis and centring the crop. Example: a 1000x1000 texture on a
            // 1366x768 panel has ratio 1 > 0.562, so the width-fitted height is 1366, rect.height
            // = 768/1366 ≈ 0.562 and rect.y ≈ 0.219.
            bool changeWidth = (((float)selfImage.texture.height) / (float)selfImage.texture.width) > (imageHeight / imageWidth);
            Rect rect = new Rect(0f, 0f, 1f, 1f);
            if (changeWidth) {
                float pOriganWidth = imageWidth / selfImage.texture.width * selfImage.texture.height; 
                rect.height = imageHeight / pOriganWidth;
                rect.y = Mathf.Abs(1 - rect.height) / 2;
            } else {
                // Example: a 2000x500 texture (ratio 0.25) is fitted by height, giving a scaled
                // width of 768/500*2000 = 3072, so rect.width ≈ 0.445 and rect.x ≈ 0.278.
                float pOriganHeight = imageHeight / selfImage.texture.height * selfImage.texture.width;
                rect.width = imageWidth / pOriganHeight;
                rect.x = Mathf.Abs(1 - rect.width) / 2;
            }
            selfImage.uvRect = rect;
        }

        private void ChangeImageBgByIndex()
        {
            // Shifts the index three steps against the sign of isChangeTex, then wraps it once
            // into range. Example: with 5 images, index 3 and isChangeTex -1 give 6, which wraps
            // to 1.
            selfBgIndex -= (isChangeTex * 3);
            if (selfBgIndex < 0) {
                selfBgIndex += GamePhotoStudioData.Instance.listPhotoImageData.Count;
            } else if (selfBgIndex >= GamePhotoStudioData.Instance.listPhotoImageData.Count) {
                selfBgIndex -= GamePhotoStudioData.Instance.listPhotoImageData.Count;
            }

            // cocoAssetData is replaced before loading, and the album coroutine compares against
            // it to drop stale results.
            cocoAssetData = GamePhotoStudioData.Instance.listPhotoImageData[selfBgIndex];

            ChangeBgImage();
        }

        private void Update()
        {
            if (isAdapting) {
                // Arrival compares the magnitudes of x to within one unit. The panel then snaps to
                // the target, which becomes the new resting slot.
                if (Mathf.Abs(Mathf.Abs(this.transform.localPosition.x) - Mathf.Abs(targetMovePos.x)) < 1f) {
                    isAdapting = false;
                    this.transform.localPosition = targetMovePos;
                    recordPos = this.transform.localPosition;
                    if (targetMovePos.x == 0) {
                        GamePhotoStudioData.Instance.PhotoStudioCenterImageIndex = selfBgIndex;
                    }
                } else {
                    // While easing, a panel that overshoots one width plus 30% of the screen on
                    // the swipe side wraps to the other end.
                    if (moveDir > 0) {
                        if (this.transform.localPosition.x > imageWidth + Screen.width * 0.3f) {
                            CorrectPos(false);
                        }
                    } if (moveDir < 0) {
                        if (this.transform.localPosition.x < -imageWidth - Screen.width * 0.3f) {
                            CorrectPos(true);
                        }
                    }

                    // Each frame the panel moves a fraction deltaTime*10 of the remaining
                    // distance, about a sixth at 60 fps, slowing as it nears the target.
                    this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, targetMovePos, Time.deltaTime * 10);
                }
            }
        }

        private void OnPosMoveEvent(Vector3 pDeltaPos, bool isEnd)
        {
            Debug.LogError(this.transform.name + " " + isEnd + " " + imageWidth);
            // An end event commits only if a drag has been seen since the last end.
            if (isEnd) {
                if (isProcessEnd) {
                    return;
                }
                isProcessEnd = true;
                isAdapting = true;

                // A release whose x exceeds 30% of the screen width moves the resting slot one
                // image width that way; otherwise the panel eases back. Example: on a 1080-wide
                // screen the threshold is 324, so x = 400 moves the slot by +imageWidth.
                if (Mathf.Abs(pDeltaPos.x) > Screen.width * 0.3f) {
                    int pDir = pDeltaPos.x > 0 ? 1 : -1;
                    moveDir = pDir;
                    targetMovePos = recordPos;
                    targetMovePos.x += imageWidth * pDir;
                    recordPos = targetMovePos;
                } else {
                    targetMovePos = recordPos;
                }
            } else {
                // During a drag the panel follows the delta directly and any easing stops. The
                // same edge checks as in Update run, so a panel can wrap mid-drag.
                isProcessEnd = false;
                targetMovePos = this.transform.localPosition;
                targetMovePos.x += pDeltaPos.x * 1f;
                this.transform.localPosition = targetMovePos;

                if (pDeltaPos.x > 0) {
                    if (this.transform.localPosition.x > imageWidth + Screen.width * 0.3f) {
                        CorrectPos(false);
                    }
                } else if (pDeltaPos.x < 0) {
                    if (this.transform.localPosition.x < -imageWidth - Screen.width * 0.3f) {
                        CorrectPos(true);
                    }
                }

                isAdapting = false;
            }
        }

        private void CorrectPos(bool pIsMoveLeft)
        {
            int pDir = pIsMoveLeft ? 1 : -1;
            moveDir = 0;
            // Position, target and resting slot all shift by three widths together, so easing
            // continues toward the same relative spot on the far side. Moving left shifts right
            // and sets isChangeTex to -1, which adds three to the index.
            this.transform.localPosition += imageWidth * 3f * Vector3.right * pDir;
            targetMovePos += imageWidth * 3f * Vector3.right * pDir;
            recordPos += imageWidth * 3f * Vector3.right * pDir;

            isChangeTex = -pDir;

            ChangeBgUIImage();
        }

        private void ChangeBgUIImage()
        {
            if (isChangeTex == 0) {
                return;
            }
            ChangeImageBgByIndex();
            isChangeTex = 0;
        }

        private void ChangeBgImage()
        {
            Texture2D pTexture = null;
            Debug.LogWarning(this.transform.name + " " + cocoAssetData.type);
            // UI entries load synchronously from Resources. Album entries load in a coroutine, so
            // their texture appears frames later.
            if (cocoAssetData.type == PhotoAssetsType.UI) {

                pTexture = Resources.Load(cocoAssetData.imgPath, typeof(Texture2D)) as Texture2D;
                if (pTexture != null && selfImage != null) {
                    selfImage.texture = pTexture;
                    InitShowTexUv();
                }

            } else if (cocoAssetData.type == PhotoAssetsType.Album) {
                StartCoroutine(ProcessDownloadImageByAlbum());
            }

        }

        private IEnumerator ProcessDownloadImageByAlbum()
        {
            Texture2D pTexture = null;
            // Captures the requested entry so the result can be dropped if cocoAssetData changes
            // during the load.
            PhotoAssetsData pAssetData = cocoAssetData;
            string pHeadString = Application.platform == RuntimePlatform.Android ? "file://" : "file://";
            string pIconPath = pHeadString + cocoAssetData.imgPath;
            WWW www = new WWW(pIconPath);
            yield return www;
            if (www.error != null) 
            {
                Debug.LogWarning("www error : " + www.error);
            }
            else
            {
                pTexture = www.texture;
            }

            // selfImage is null if the view unregistered while the file was loading, and
            // cocoAssetData differs if the panel has moved on to another image meanwhile.
            if (pTexture != null && selfImage != null && pAssetData == cocoAssetData) {
                // Album textures are created at runtime, so the previous one is destroyed when
                // replaced, and an unused result is destroyed too.
                if (albumTexture != null) {
                    Destroy(albumTexture);
                }
                albumTexture = pTexture;
                selfImage.texture = pTexture;
                InitShowTexUv();
            } else if (pTexture != null) {
                Destroy(pTexture);
            }

            // Runs on every path, including errors, so the request is always released.
            www.Dispose();
        }
    }
}
