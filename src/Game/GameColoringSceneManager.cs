/*
 * Runs a coloring scene in which the player draws lines, places stamps and fills character parts
 * or the background for one of several characters. initScene builds one hidden DrawingContents
 * holder with a History component per character, builds the tool palette, selects the current
 * tool's items and shows the current character. After that, LateUpdate moves the cursor every
 * frame and, while the static interactable flag is true, passes pointer presses to the line, stamp
 * or fill handler chosen by the current tool's feature. Each drawing action raises the current
 * holder's sorting order and records a History.Element for undo and redo; fills also write colors
 * and orders into the holder's dictionaries. Background colors are stored per character in
 * BgColors, so switching characters restores them. A save captures the screen to a PNG, dispatches
 * a save signal and, on success, shows an interstitial before reopening the picture picker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SmartLocalization;
using TabTale;
using ZenmeNia;
using strange.extensions.mediation.impl;

namespace Game
{
    public class GameColoringSceneManager : GameGenericSceneBase
    {
        /// <summary>
        /// Background color for one character, paired with the sorting order the drawing area image
        /// gets when that character is shown. Values are kept in BgColors, keyed by character
        /// index.
        /// </summary>
        public struct ColorInfo
        {
            public Color color;
            /// <summary>
            /// -3 is the order returned when nothing is stored for a character, and the order
            /// written when a character is cleaned.
            /// </summary>
            public int CurrentOrder;

            public ColorInfo(Color c, int order)
            {
                this.color = c;
                this.CurrentOrder = order;
            }
        }

        [Inject]
        public GameColoringData coloringData { get; set; }

        /// <summary>
        /// Counts lines begun since scene start or since the last clean; it is reset to 0 in both
        /// places.
        /// </summary>
        private int linesCount = 0;
        public GameObject cursor;
        public GameObject cursorChild;
        public GameObject linePrefab;
        public GameObject stampPrefab;

        /// <summary>
        /// The line being drawn between press and release. It is non-null only during a stroke, and
        /// while it is set UseLineFeature appends the nib position to it every frame.
        /// </summary>
        private Line currentLine;

        public Transform drawingArea;
        public SpriteRenderer drawingAreaImage;

        public Transform toolContentsParent;

        /// <summary>
        /// Static gate checked by LateUpdate. While it is false, nothing is drawn, but the cursor
        /// still follows the pointer. initScene resets it to false, so drawing starts only after
        /// something sets it to true.
        /// </summary>
        public static bool interactable = false;
        /// <summary>
        /// ChangeCursorToCurrentSprite shows the tool cursor only while this is true.
        /// </summary>
        public static bool clickDownOnDrawArea = false;

        /// <summary>
        /// Captured once in initScene from the cursor's scale before any press, so the press and
        /// release handlers can switch between the two sizes.
        /// </summary>
        private Vector3 cursorDefaultSize;
        private Vector3 cursorClickSize;

        public Sprite arrowSprite;
        [HideInInspector]
        public Sprite currentCursorSprite;
        [HideInInspector]
        public Sprite currentCursorChildSprite;
        [HideInInspector]
        public Color currentCursorChildColor;

        /// <summary>
        /// Its feature chooses the line, stamp or fill handler. Its contents list holds the palette
        /// items built by InstantiateToolsContents.
        /// </summary>
        public Tool currentTool;

        /// <summary>
        /// Per-character background color and order, keyed by Character.currentCharacterIndex. It
        /// is recreated in initScene, so it starts empty on each scene init.
        /// </summary>
        private Dictionary<int, ColorInfo> BgColors;

        public Tool[] tools;
        public ThicknessSize currentThickness;
        public Image[] thicknessSizeImages;

        /// <summary>
        /// Located by type in initScene.
        /// </summary>
        public static UIEvents uiEvents;

        /// <summary>
        /// Subtracted from the world pointer position to place the cursor body. Nib_Offset is
        /// subtracted in the same way to get the point where strokes are drawn, so the cursor and
        /// the drawn point can sit apart.
        /// </summary>
        [SerializeField]
        private Vector3 Body_Offset;
        [SerializeField]
        private Vector3 Nib_Offset;

        /// <summary>
        /// The selected palette item. Its value is the color used by lines and fills, and its
        /// mainSprite supplies the stamp image and the cursor sprite.
        /// </summary>
        [HideInInspector]
        public ToolContent currentToolContent;

        /// <summary>
        /// No character setup is done for this scene.
        /// </summary>
        protected override void initCharacter()
        {
        }

        public GameObject maskImg;

        /// <summary>
        /// Re-entry guard for CaptureScreenshot. It is set when a capture starts and cleared either
        /// when the save fails or after the interstitial in ShowPaintPanelPopup finishes.
        /// </summary>
        private bool isShowInterstitial = false;
        /// <summary>
        /// True when a save started the current flow. OnPopupClose reads it to decide whether
        /// closing the permission popup should run the ad and the picker.
        /// </summary>
        private bool isShowPaintPanelPopup = false;


        /// <summary>
        /// The order matters. The drawing holders must exist before LoadCurrentCharacter indexes
        /// Area.charactersDrawingContents, and the tool contents must be instantiated before
        /// ShowCurrentToolContents selects among them.
        /// </summary>
        protected override void initScene()
        {
            base.initScene();

            // Set to 1 here and back to 0 in PlayEnd.
            GlobalData.curRvWatchNum = 1;

            uiEvents = FindObjectOfType<UIEvents>();
            InstantiateDrawingContents();
            BgColors = new Dictionary<int, ColorInfo>();
            cursorDefaultSize = cursor.transform.localScale;
            // The pressed size is the default divided by 1.2. For example, a default scale of 1.2
            // gives 1.0 while pressed, so the cursor shrinks slightly during a press.
            cursorClickSize = cursorDefaultSize / 1.2f;

            interactable = false;
            clickDownOnDrawArea = false;

            linesCount = 0;

            // Hides the cursor object until ChangeCursorToCurrentSprite enables it.
            ChangeCursorToArrow();
            if (currentTool != null)
            {
                currentTool.EnableSelection();
            }
            // This replaces each tool's contents entries with live instances;
            // ShowCurrentToolContents then activates and selects among those instances.
            InstantiateToolsContents();
            ShowCurrentToolContents();

            LoadCurrentCharacter();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
        }

        /// <summary>
        /// SetCharacteralpha(current, 0) turns off the alpha object at the current index and then
        /// turns on the one at index 0. When the current index is already 0, that object ends up
        /// active. The picker is then opened with its auto-open flag set.
        /// </summary>
        protected override void PlayStart()
        {
            base.PlayStart();

            this.SetCharacteralpha(Character.currentCharacterIndex, 0);
            SelectPicPopupView.isOpenAuto = true;
            CocoMainController.ShowPopup("SelectPaintPanelPopup", IModalMaskType.NonMasked, CocoAudioID.None);
        }

        protected override void PlayEnd()
        {
            // Resetting the static character index means the next entry into the scene starts at
            // the first character.
            GlobalData.curRvWatchNum = 0;
            Character.currentCharacterIndex = 0;
            base.PlayEnd();
        }

        protected override void OnButtonClickWithButtonId(CocoUINormalButton button, CocoUIButtonID buttonID)
        {
            base.OnButtonClickWithButtonId(button, buttonID);

            switch (buttonID)
            {
                // Back and ids not listed here do nothing beyond the base handling.
                case CocoUIButtonID.Coloring_Clean:
                    CocoMainController.ShowPopup("CleanPaintPopup", IModalMaskType.NonMasked, CocoAudioID.None);
                    break;
                case CocoUIButtonID.Coloring_Save:
                    // Clearing the flag here means a later close of Request_Album_Permission will
                    // not run the ad and picker unless CaptureScreenshot sets the flag again.
                    this.isShowPaintPanelPopup = false;
                    CocoMainController.ShowPopup("SavePaintingPopup", IModalMaskType.Masked, CocoAudioID.None);
                    break;
                case CocoUIButtonID.Coloring_Select:
                    // The mask stays up while the picker is open; OnPopupClose hides it when
                    // SelectPaintPanelPopup closes.
                    maskImg.SetActive(true);
                    CocoMainController.ShowPopup("SelectPaintPanelPopup", IModalMaskType.NonMasked, CocoAudioID.None);
                    break;
                case CocoUIButtonID.Coloring_Back:
                    break;
                default:
                    break;
            }
        }

        protected override void OnButtonClickWithButtonName(CocoUINormalButton button, string pButtonName)
        {
            base.OnButtonClickWithButtonName(button, pButtonName);

            switch (pButtonName)
            {
                // The save-and-select button starts the capture-and-save flow.
                case "Paintint_Save_Select":
                    // save paint image
                    CaptureScreenshot();
                    break;
            }
        }

        [Inject]
        public SaveImageSignal m_SavePhotoSingal { get; set; }

        /// <summary>
        /// 截图
        /// </summary>
        private void CaptureScreenshot()
        {
            // A second press while a capture, save or interstitial is still pending is ignored,
            // because the flag is cleared only by the save callback or by ShowPaintPanelPopup.
            if (isShowInterstitial)
            {
                return;
            }
            this.isShowInterstitial = true;
            this.isShowPaintPanelPopup = true;
            // play btn sound
            CocoAudio.PlaySound("button_click_04_photo");
            CocoAudio.PlaySound(CocoAudioID.Button_Normal);
            maskImg.SetActive(true);

            Debug.LogError("CaptureScreenshot");

            // capture screenshot
            coloringData.resetRrawStateSignal.Dispatch();
            Texture2D t2d = CCShot.GetScreenShotWithWidth(1024, Camera.main, TextureFormat.RGB24);
            coloringData.undoDrawStateSignal.Dispatch();

            // save
            byte[] bytes = t2d.EncodeToPNG();
            // The file goes to the temporary cache folder, with CCTool.GetTime() in its name.
            // File.WriteAllBytes overwrites any file already at that path.
            string path = string.Format("{0}/shot_{1}.png", Application.temporaryCachePath, CCTool.GetTime());
            File.WriteAllBytes(path, bytes);

            string imgPath = path;

            bytes = null;

            // On failure, the guard and mask are cleared, and on iPhone the album permission popup
            // is shown; its close reopens the picker through OnPopupClose because
            // isShowPaintPanelPopup is still true. On success, the picker is shown after a 2
            // second wait and the interstitial, and the guard stays set that whole time.
            m_SavePhotoSingal.Dispatch(imgPath, (bool savesucceed) =>
            {
                if (!savesucceed)
                {
                    this.isShowInterstitial = false;
                    this.maskImg.SetActive(false);
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        CocoMainController.ShowPopup("UIPrefabs/Request_Album_Permission", IModalMaskType.Masked, CocoAudioID.None);
                    }
                }
                else
                {
                    this.StartCoroutine(CocoWait.WaitForTime(2f, () =>
                    {
                        this.StartCoroutine(this.ShowPaintPanelPopup());
                    }));
                }

            });
        }

        protected override void OnPopupClose(string key)
        {
            base.OnPopupClose(key);

            // Only the two keys below are handled. Any other key gets the base handling alone.
            switch (key)
            {
                // The ad and picker run here only when a save started the flow.
                case "Request_Album_Permission":
                    maskImg.SetActive(false);
                    if (this.isShowPaintPanelPopup)
                    {
                        this.StartCoroutine(this.ShowPaintPanelPopup());
                    }
                    break;
                case "SelectPaintPanelPopup":
                    // Pairs with the maskImg.SetActive(true) done when the picker is opened from
                    // the Select button or from a save.
                    maskImg.SetActive(false);
                    break;
            }

        }

        /// <summary>
        /// Waits on the value returned by showInterstitial for the generic location. Only then does
        /// it clear the capture guard and reopen the picker, whose close hides the mask.
        /// </summary>
        private IEnumerator ShowPaintPanelPopup()
        {
            yield return CocoMainController.AdsControl.showInterstitial(ApplicationLocation.NameToEvent("genericLocation"));
            this.isShowInterstitial = false;
            CocoMainController.ShowPopup("SelectPaintPanelPopup", IModalMaskType.NonMasked, CocoAudioID.None);
        }

        /// <summary>
        /// The cursor is positioned before the interactable and tool checks, so it keeps following
        /// the pointer even while drawing is blocked.
        /// </summary>
        private void LateUpdate()
        {
            // draw cursor image on click position
            DrawCursor(GetCurrentToolBodyPos());

            if (!interactable)
                return;

            if (currentTool == null)
                return;

            // At most one handler runs per frame. A feature other than these three draws nothing.
            if (currentTool.feature == Tool.ToolFeature.Line)
            {
                UseLineFeature();
            }
            else if (currentTool.feature == Tool.ToolFeature.Stamp)
            {
                UseStampFeature();
            }
            else if (currentTool.feature == Tool.ToolFeature.Fill)
            {
                UseFillFeature();
            }
        }

        static Dictionary<string, int> bgh;

        static Dictionary<string, int> bgi;


        /// <summary>
        /// Holders are built only when the static list is empty, so later scene loads reuse the
        /// holders and drawings from earlier loads. Each holder is named after its character,
        /// parented to drawingArea, starts inactive, and records each part's starting color and
        /// sorting order by part name.
        /// </summary>
        private void InstantiateDrawingContents()
        {   
            if (Area.charactersDrawingContents.Count == 0 && CharactersCanvas.instance.characters.Count != 0)
            {
                foreach (Transform child in CharactersCanvas.instance.characters)
                {
                    if (child == null)
                        continue;

                    // set DrawingContent
                    GameObject go = new GameObject(child.name + " Contents");
                    DrawingContents contents = go.AddComponent(typeof(DrawingContents)) as DrawingContents;
                    go.AddComponent(typeof(History));
                    go.transform.SetParent(drawingArea);
                    go.transform.position = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    // LoadCurrentCharacter activates only the current character's holder.
                    go.SetActive(false);

                    // set CharacterPartsColors if is defined
                    Transform _transform_Parts = child.Find("Parts");
                    if (_transform_Parts != null)
                    {
                        foreach (Transform part in _transform_Parts)
                        {
                            // Only parts with both a CharacterPart and a SpriteRenderer are
                            // recorded. Dictionary.Add throws if two recorded parts share a name.
                            if (part.GetComponent<CharacterPart>() != null && part.GetComponent<SpriteRenderer>() != null)
                            {
                                contents.characterPartsColors.Add(part.name, part.GetComponent<SpriteRenderer>().color);
                                contents.characterPartsSortingOrder.Add(part.name, part.GetComponent<SpriteRenderer>().sortingOrder);
                            }
                        }
                    }

                    Area.charactersDrawingContents.Add(contents);
                }
            }
        }

        /// <summary>
        /// return click current platform click position as Vector3(Z == 0)
        /// </summary>
        private Vector3 GetCurrentPlatformClickPosition()
        {
            // On mobile the first touch is used, and with no touch the position stays at zero. Any
            // zero result, including a mouse exactly at the screen corner, is replaced by (-100,
            // -100) in screen space. That point lies outside the screen, so the cursor is parked
            // off view.
            Vector3 clickPosition = Vector3.zero;

            if (Application.isMobilePlatform)
            {
                if (Input.touchCount >= 1)
                    clickPosition = Input.GetTouch(0).position;
            }
            else
            {
                clickPosition = Input.mousePosition;
            }

            if (clickPosition == Vector3.zero)
                clickPosition = new Vector3(-100, -100, 0);

            clickPosition = Camera.main.ScreenToWorldPoint(clickPosition);
            // Depth is flattened to 0 so cursor, strokes and raycasts all share the z = 0 plane.
            clickPosition.z = 0;

            return clickPosition;
        }

        /// <summary>
        /// Return current body position.
        /// </summary>
        private Vector3 GetCurrentToolBodyPos()
        {
            // For example, a pointer at world (2, 3, 0) with Body_Offset (0.5, -1, 0) places the
            // cursor body at (1.5, 4, 0).
            return GetCurrentPlatformClickPosition() - Body_Offset;
        }

        /// <summary>
        /// return current Nib position
        /// </summary>
        private Vector3 GetCurrentToolNibPos()
        {
            return GetCurrentPlatformClickPosition() - Nib_Offset;
        }

        /// <summary>
        /// Began and Ended drive the start and end of a stroke. Other touch phases, and frames
        /// where the mouse is held, fall through to the append below. The append also runs in the
        /// frame the stroke begins; in the release frame currentLine is already null, so nothing
        /// extra is added.
        /// </summary>
        private void UseLineFeature()
        {
            if (Application.isMobilePlatform)
            {
                if (Input.touchCount >= 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        LineFeatureOnClickBegan();
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        LineFeatureOnClickReleased();
                    }
                }
                    
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                    LineFeatureOnClickBegan();

                else if (Input.GetMouseButtonUp(0))
                    LineFeatureOnClickReleased();
            }

            if (currentLine != null)
            {  
                currentLine.AddPoint(GetCurrentToolNibPos());
            }      
        }

        /// <summary>
        /// Creates the stroke under the current character's holder, so hiding or cleaning that
        /// holder also affects the stroke. It then takes the next sorting order, records the stroke
        /// in History, and styles it from the current tool, content and thickness.
        /// </summary>
        private void LineFeatureOnClickBegan()
        {
            SetCursorClickSize();

            GameObject line = Instantiate(linePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            line.transform.SetParent(Area.charactersDrawingContents[Character.currentCharacterIndex].transform);
            line.name = "Line";
            currentLine = line.GetComponent<Line>();

            linesCount++;

            // sortin order take place
            Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder++;
            // New strokes must draw above the latest filled part or background. For example, with
            // currentSortingOrder 4 and lastPartSortingOrder 10, the increment gives 5, which is
            // not above 10, so the order becomes 11.
            if (Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder <= Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder)
                Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder + 1;

            // write sortig order value to History componentin order to can of undo/redo operations
            History.Element element = new History.Element();
            element.transform = line.transform;
            element.type = History.Element.EType.Object;
            element.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder;
            Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().AddToPool(element);

            currentLine.SetSortingOrder(Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder);
            currentLine.SetMaterial(currentTool.drawMaterial);
            currentLine.SetDotSprite(currentTool.lineDotSprite);
            currentLine.createPaintLines = currentTool.createPaintLines;
            currentLine.SetDotScaleFactors(currentTool.lineDotScaleFactor);
            
            // Color and width are applied only when a content and a thickness are set. Otherwise
            // the prefab's values remain.
            if (currentToolContent != null)
                currentLine.SetColor(currentToolContent.value);

            // Start and end width are both thickness times the tool factor. For example, 0.2 × 5
            // gives 1.0.
            if (currentThickness != null)
                currentLine.SetWidth(currentThickness.value * currentTool.lineThicknessFactor, currentThickness.value * currentTool.lineThicknessFactor);
        }

        /// <summary>
        /// Appends the final point and, for tools that do not create dots, discards strokes of two
        /// or fewer points. A press in one frame and a release in the next gives exactly two
        /// AddPoint calls: one in the begin frame and one here.
        /// </summary>
        private void LineFeatureOnClickReleased()
        {
            if (currentLine != null)
            {
                // add point to drawn line
                currentLine.AddPoint(GetCurrentToolNibPos());

                // destroy line if only single point is exist
                if (!currentTool.createLineDots)
                {
                    if (currentLine.GetPointsCount() <= 2)
                    {
                        // Reverses the begin step: it decrements the sorting order, drops the
                        // History entry added for this stroke, and destroys its object.
                        Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder--;

                        //remove element drawn from pool of History component
                        Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().RemoveLastElement();
                        Destroy(currentLine.gameObject);
                    }
                }
            }

            SetCursorDefaultSize();
            // Clearing the stroke stops UseLineFeature from appending to it in later frames.
            currentLine = null;
        }

        /// <summary>
        /// Unlike lines, stamps need no per-frame work: each press places one stamp, and the
        /// release only restores the cursor size.
        /// </summary>
        private void UseStampFeature()
        {
            if (Application.isMobilePlatform)
            {
                if (Input.touchCount >= 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        StampFeatureOnClickBegan();
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        StampFeatureOnClickReleased();
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                    StampFeatureOnClickBegan();

                else if (Input.GetMouseButtonUp(0))
                    StampFeatureOnClickReleased();
            }
        }

        /// <summary>
        /// The stamp is placed at the raw pointer position, not the nib position. It gets the same
        /// sorting order and History steps as a line, and a random tilt.
        /// </summary>
        private void StampFeatureOnClickBegan()
        {
            SetCursorClickSize();

            GameObject stamp = Instantiate(stampPrefab, GetCurrentPlatformClickPosition(), Quaternion.identity) as GameObject;
            stamp.name = "Stamp";
            stamp.transform.SetParent(Area.charactersDrawingContents[Character.currentCharacterIndex].transform);
            // The integer overload of Random.Range excludes its maximum, so the tilt is a whole
            // number of degrees from -15 to 14.
            stamp.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-15, 15)));

            //sorting order calculation
            Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder++;
            if (Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder <= Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder)
                Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder + 1;

            // write sortig order value to History componentin order to can of undo/redo operations
            History.Element element = new History.Element();
            element.transform = stamp.transform;
            element.type = History.Element.EType.Object;
            element.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder;
            Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().AddToPool(element);  

            SpriteRenderer renderer = stamp.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                // If the selected content has no mainSprite, the prefab's own sprite is kept.
                if (currentToolContent.mainSprite != null)
                {
                    renderer.sprite = currentToolContent.mainSprite.GetComponent<Image>().sprite;
                }

                renderer.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder;
            }
        }

        private void StampFeatureOnClickReleased()
        {
            SetCursorDefaultSize();
        }

        private void UseFillFeature()
        {
            if (Application.isMobilePlatform)
            {
                if (Input.touchCount >= 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        FillFeatureOnClickBegan();
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        FillFeatureOnClickReleased();
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                    FillFeatureOnClickBegan();

                else if (Input.GetMouseButtonUp(0))
                    FillFeatureOnClickReleased();
            }
        }

        /// <summary>
        /// A zero-direction 2D raycast returns the collider under the point. A CharacterPart hit
        /// recolors that part. A miss recolors the background. A hit on a collider without
        /// CharacterPart, or a fill with the color already in place, changes nothing and adds no
        /// History entry.
        /// </summary>
        private void FillFeatureOnClickBegan()
        {
            SetCursorClickSize();

            RaycastHit2D hit = Physics2D.Raycast(GetCurrentPlatformClickPosition(), Vector2.zero);
            if (hit.collider != null)
            {
                CharacterPart part = hit.collider.GetComponent<CharacterPart>();
                if (part != null)
                {
                    SpriteRenderer partRenderer = hit.collider.GetComponent<SpriteRenderer>();
                    if (partRenderer != null)
                    {
                        if (part.targetColor != currentToolContent.value)
                        {
                            part.SetColor(currentToolContent.value);

                            // save current char parts color to data holder (for can use or save drawing of current character)
                            Area.charactersDrawingContents[Character.currentCharacterIndex].characterPartsColors[hit.collider.name] = currentToolContent.value;

                            // The part is lifted above everything drawn so far. For example,
                            // currentSortingOrder 7 and initialSortingOrder 2 give 7 + 1 + 2 = 10.
                            // That value becomes lastPartSortingOrder, so the next stroke is
                            // clamped to 11.
                            partRenderer.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder + 1 + part.initialSortingOrder;

                            // save current char parts sortingOrder to data holder  (for can use or save drawing of current character)
                            Area.charactersDrawingContents[Character.currentCharacterIndex].characterPartsSortingOrder[hit.collider.name] = partRenderer.sortingOrder;

                            // set last part sorting order
                            Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder = partRenderer.sortingOrder;

                            // write sortig order value to History componentin order to can of undo/redo operations
                            History.Element element = new History.Element();
                            element.transform = hit.collider.transform;
                            element.type = History.Element.EType.Color;
                            element.color = currentToolContent.value;
                            element.sortingOrder = partRenderer.sortingOrder;
                            Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().AddToPool(element);
                        }
                    }
                }
            }
            else
            {
                // The background takes currentSortingOrder + 1 as its order and stores it in
                // BgColors together with the color, so switching characters later restores both.
                if (drawingAreaImage.color != currentToolContent.value)
                {
                    drawingAreaImage.color = currentToolContent.value;
                    drawingAreaImage.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder + 1;
                    Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder = drawingAreaImage.sortingOrder;

                    this.setBgcolor(Character.currentCharacterIndex, new ColorInfo(currentToolContent.value, drawingAreaImage.sortingOrder));

                    // write info to History componentin order to can of undo/redo operations
                    History.Element element = new History.Element();
                    element.transform = drawingAreaImage.transform;
                    element.type = History.Element.EType.BgColor;
                    element.color = currentToolContent.value;
                    element.sortingOrder = Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder + 1;
                    Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().AddToPool(element);
                }
            }

        }

        private void FillFeatureOnClickReleased()
        {
            SetCursorDefaultSize();
        }

        /// <summary>
        /// Set cursor position by clickPosition
        /// </summary>
        private void DrawCursor(Vector3 clickPosition)
        {
            // Only x and y are taken from the position; z is set to 0.
            if (cursor == null)
                return;

            cursor.transform.position = new Vector3(clickPosition.x, clickPosition.y, 0);
        }

        public void SetCursorDefaultSize()
        {
            cursor.transform.localScale = cursorDefaultSize;
        }

        public void SetCursorClickSize()
        {
            cursor.transform.localScale = cursorClickSize;
        }

        public void SetCursorSprite(Sprite sprite)
        {
            Debug.LogError("SetCursorSprite");
            cursor.GetComponent<SpriteRenderer>().sprite = sprite;
        }

        /// <summary>
        /// Only hides the cursor object; the current sprites are left as they are.
        /// </summary>
        public void ChangeCursorToArrow()
        {
            cursor.SetActive(false);
        }

        /// <summary>
        /// The tool cursor is shown only when there is a tool, coloringData allows it, and the
        /// press began on the draw area. The child sprite carries the content color and is hidden
        /// for the tool named "EraserTool" or when no child sprite is set.
        /// </summary>
        public void ChangeCursorToCurrentSprite()
        {
            if (currentTool == null)
                return;

            if (!coloringData.isChangeCursorToCurrentSprite)
                return;

            if (!clickDownOnDrawArea)
                return;

            cursor.SetActive(true);
            cursor.GetComponent<SpriteRenderer>().sprite = currentCursorSprite;

            if(currentCursorChildSprite != null && currentTool.name != "EraserTool")
            {
                cursorChild.SetActive(true);
                cursorChild.GetComponent<SpriteRenderer>().sprite = currentCursorChildSprite;
                cursorChild.GetComponent<SpriteRenderer>().color = currentCursorChildColor;
            }
            else
            {
                cursorChild.SetActive(false);
            }

            cursor.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, currentTool.cursorRotation));
        }

        /// <summary>
        /// Tints every thickness image with the selected content's color, or with white for stamp
        /// tools, and re-enables selection on the image that belongs to currentThickness.
        /// </summary>
        public void ChangeThicknessSizeColor()
        {
            if (currentToolContent == null)
                return;

            if (thicknessSizeImages != null)
            {
                Color currentColor;
                if (currentTool.feature == Tool.ToolFeature.Stamp)
                {
                    // change color to white if current tool is Stamp
                    currentColor = Color.white;
                }
                else
                {
                    currentColor = currentToolContent.value;
                }

                // set no transparent
                currentColor.a = 1;

                foreach (var image in thicknessSizeImages)
                {
                    image.color = currentColor;

                    // Compares GameObject instance ids, so only the image on the same GameObject
                    // as currentThickness triggers its selection.
                    if (image.gameObject.GetInstanceID() == currentThickness.gameObject.GetInstanceID())
                    {
                        currentThickness.EnableSelection();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the palette under toolContentsParent. Eraser and Stamp tools clone each of
        /// their own content prefabs. Other tools clone contents[0] once per ColorDatas entry and
        /// take that entry's name and color. Each tool's contents entries are replaced by the
        /// clones, so later show, hide and selection calls act on the live instances. Only the
        /// current tool's clones start active.
        /// </summary>
        public void InstantiateToolsContents()
        {
            if (toolContentsParent == null)
                return;

            //destroy all tools contents which is added to pull by defaukt
            foreach (Transform t in toolContentsParent)
            {
                // Destroy takes effect at the end of the frame, so the old children remain
                // alongside the new clones until then.
                Destroy(t.gameObject);
            }

            //instantiatin
            //tools
            foreach (Tool tool in tools)
            {
                var rotation = new Vector3(0, 0, tool.contentRotation);
                var cellSize = tool.sliderContentsCellSize;

                if (tool.type == Tool.ToolType.Eraser || tool.type == Tool.ToolType.Stamp)
                {
                    //theier contents
                    for (int i = 0; i < tool.contents.Count; i++)
                    {
                        if (tool.contents[i] == null)
                            continue;

                        if (tool.contents[i].GetComponent<ToolContent>() == null)
                            continue;

                        GameObject go = Instantiate(tool.contents[i].gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                        go.name = tool.contents[i].name;
                        go.transform.SetParent(toolContentsParent);
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;

                        ToolContent tc = go.GetComponent<ToolContent>();
                        if (tc)
                        {
                            tc.RotationSelf(rotation, cellSize);
                        }
                        else
                        {
                            go.transform.rotation = Quaternion.Euler(rotation);
                        }

                        Button button = go.GetComponent<Button>();
                        if (button != null)
                        {
                            // tc is declared inside the loop body, so each button's listener calls
                            // its own item's OnItemClick.
                            button.onClick.AddListener(() =>
                            {
                                tc.OnItemClick();
                            });
                        }

                        go.SetActive(false);

                        if (currentTool != null)
                        {
                            if (currentTool.GetInstanceID() == tool.GetInstanceID())
                            {
                                go.SetActive(true);
                            }

                            go.GetComponent<ToolContent>().Index = i;
                        }

                        // Overwrites the prefab reference in place, keeping the same index.
                        tool.contents[i] = go.transform;
                    }
                }

                else
                {
                    //theier content instatiate for each different color exept Editor
                    var dataToUse = ColorDatas.Datas;

                    // These returns leave the whole method, so tools listed after this one in
                    // tools are not built in that call.
                    if (tool.contents.Count <= 0)
                        return;

                    if (tool.contents[0] == null)
                        return;
                       
                    // From i = 1 on, contents[0] already holds the first clone, so later items are
                    // cloned from it; each clone then gets its own name, color and index.
                    for (int i = 0; i < dataToUse.Count; i++)
                    {
                        GameObject go = Instantiate(tool.contents[0].gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                        go.name = dataToUse[i].name;
                        go.transform.SetParent(toolContentsParent);
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.rotation = Quaternion.Euler(rotation);

                        ToolContent tc = go.GetComponent<ToolContent>();
                        if (tool.type == Tool.ToolType.PaintRoller)
                        {
                            // Paint roller colors are made half transparent. For example, an
                            // opaque red becomes red with alpha 0.5.
                            Color PaintRollerColor = dataToUse[i].color;
                            PaintRollerColor.a = 0.5f;
                            tc.value = PaintRollerColor;
                        }
                        else
                        {
                            tc.value = dataToUse[i].color;
                        }
                        tc.Index = i;

                        Button button = go.GetComponent<Button>();
                        if (button != null)
                        {
                            button.onClick.AddListener(() =>
                            {
                                tc.OnItemClick();
                            });
                        }

                        go.SetActive(false);

                        if (currentTool != null)
                        {
                            if (currentTool.GetInstanceID() == tool.GetInstanceID())
                            {
                                go.SetActive(true);
                            }
                        }

                        // The list grows when there are more colors than existing entries. For
                        // example, one template and 12 colors leave 12 entries.
                        if (tool.contents.Count > i)
                        {
                            tool.contents[i] = go.transform;
                        }
                        else
                        {
                            tool.contents.Add(go.transform);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Shows and selects the current tool's items. It dispatches the drag state, sizes the
        /// grid, keeps the static selectedContentIndex valid, assigns item ids and lock types, and
        /// copies the selected item's sprites and color into the cursor fields before refreshing
        /// the thickness colors.
        /// </summary>
        public void ShowCurrentToolContents()
        {
            if (currentTool == null)
            {
                Debug.Log("Current tool is undefined");
                return;
            }

            if (toolContentsParent == null)
                return;

            //activation current tool contents
            if (currentTool.type == Tool.ToolType.PaintingCan)
            {
                // Drag state is true only for the PaintingCan tool type.
                coloringData.setDragStateSignal.Dispatch(true);
            }
            else
            {
                coloringData.setDragStateSignal.Dispatch(false);
            }


            GridLayoutGroup grid = toolContentsParent.GetComponent<GridLayoutGroup>();
            grid.cellSize = currentTool.sliderContentsCellSize;
            grid.spacing = currentTool.sliderContentsSpacing;

            // selectedContentIndex is static and shared by all tools, so it is reset when it does
            // not fit this tool. For example, index 5 with three contents becomes 0.
            if (currentTool.contents.Count <= Tool.selectedContentIndex)
            {
                Tool.selectedContentIndex = 0;
            }

            if (currentTool.contents.Count >= 1 && (currentTool.contents[Tool.selectedContentIndex] == null || currentTool.contents[Tool.selectedContentIndex].GetComponent<ToolContent>() == null))
            {
                Tool.selectedContentIndex = 0;
            }

            for (int i = 0; i < currentTool.contents.Count; i++)
            {
                if (currentTool.contents[i] == null)
                    continue;

                if (currentTool.contents[i].GetComponent<ToolContent>() == null)
                    continue;

                currentTool.contents[i].gameObject.SetActive(true);

                // first item of tool choosing is free
                if (i == 0)
                {
                    // Ids are the tool type name plus the one-based index padded to three digits.
                    // For example, index 4 of a PaintRoller tool gives "PaintRoller_005". Every
                    // index ends up with CocoLockType.Non.
                    string item_id = string.Format("{0}_{1:D3}", currentTool.type.ToString(), (i + 1));
                    ToolContent toolContent2 = currentTool.contents[i].GetComponent<ToolContent>();
                    toolContent2.itemId = item_id;
                    toolContent2.lockType = CocoLockType.Non;
                }
                // other items
                if (i != 0)
                {
                    string item_id = string.Format("{0}_{1:D3}", currentTool.type.ToString(), (i + 1));
                    bool isShowAD = (i - 1) % 2 == 0;
                    ToolContent toolContent = currentTool.contents[i].GetComponent<ToolContent>();
                    toolContent.itemId = item_id;
                    if (isShowAD)
                    {
                        toolContent.lockType = CocoLockType.Non;
                    }
                    else
                    {
                        toolContent.lockType = CocoLockType.Non;
                    }
                }

                ToolContent content = currentTool.contents[i].GetComponent<ToolContent>();

                content.DisableSelection();
                if (Tool.selectedContentIndex == i)
                {
                    content.EnableSelection();
                    // The selected item's main Image sprite becomes the cursor sprite. The first
                    // changeColorparts sprite and the item's value become the cursor child sprite
                    // and color.
                    currentCursorSprite = content.GetComponent<ToolContent>().mainSprite.GetComponent<Image>().sprite;

                    if (content.GetComponent<ToolContent>().changeColorparts.Length > 0)
                    {
                        currentCursorChildSprite = content.GetComponent<ToolContent>().changeColorparts[0].GetComponent<Image>().sprite;
                        currentCursorChildColor = content.GetComponent<ToolContent>().value;
                    }
                    else
                    {
                        currentCursorChildSprite = null;
                    }

                    currentToolContent = content;
                }

            }

            ChangeThicknessSizeColor();

            RectTransform transform = toolContentsParent.GetComponent<RectTransform>();
            // Each call shifts the contents parent another 2000 units to the right in local space.
            transform.localPosition = transform.localPosition + new Vector3(2000, 0, 0);
        }

        public void LoadCurrentCharacter()
        {
            if (CharactersCanvas.instance.characters == null)
                return;

            // Out-of-range indices are ignored. Otherwise the character and its holder are
            // activated, and the undo and redo buttons are refreshed from that holder's History.
            if (Character.currentCharacterIndex < 0 || Character.currentCharacterIndex >= CharactersCanvas.instance.characters.Count)
                return;

            CharactersCanvas.instance.characters[Character.currentCharacterIndex].gameObject.SetActive(true);

            Area.charactersDrawingContents[Character.currentCharacterIndex].gameObject.SetActive(true);

            //activation undo redo buttons for current character
            Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().CheckUnDoRedoButtonsStatus();
        }

        /// <summary>
        /// Hides the current character and holder, advances with wrap-around, and restores that
        /// character's background before showing it. For example, with three characters, index 2
        /// moves to 0.
        /// </summary>
        public void NextCharacter()
        {
            if (CharactersCanvas.instance.characters == null)
                return;

            CharactersCanvas.instance.characters[Character.currentCharacterIndex].gameObject.SetActive(false);

            Area.charactersDrawingContents[Character.currentCharacterIndex].gameObject.SetActive(false);

            if (Character.currentCharacterIndex + 1 >= CharactersCanvas.instance.characters.Count)
                Character.currentCharacterIndex = 0;
            else
                Character.currentCharacterIndex++;

            // Characters with no stored background get white and order -3 from the getters.
            drawingAreaImage.color = this.getBgColor(Character.currentCharacterIndex);
            drawingAreaImage.sortingOrder = this.getBgColorCurrOrder(Character.currentCharacterIndex);

            LoadCurrentCharacter();
        }

        /// <summary>
        /// Picking the current index only refreshes the alpha objects. Any other index hides the
        /// current character and its holder, swaps the alpha objects, switches the index, and
        /// restores the background.
        /// </summary>
        public void ChangeCharacter(int index)
        {
            if (CharactersCanvas.instance.characters == null)
                return;

            if (Character.currentCharacterIndex == index)
            {
                this.SetCharacteralpha(Character.currentCharacterIndex, index);
                return;
            }

            CharactersCanvas.instance.characters[Character.currentCharacterIndex].gameObject.SetActive(false);

            Area.charactersDrawingContents[Character.currentCharacterIndex].gameObject.SetActive(false);

            this.SetCharacteralpha(Character.currentCharacterIndex, index);

            Character.currentCharacterIndex = index;

            drawingAreaImage.color = this.getBgColor(Character.currentCharacterIndex);
            drawingAreaImage.sortingOrder = this.getBgColorCurrOrder(Character.currentCharacterIndex);

            LoadCurrentCharacter();
        }

        /// <summary>
        /// Wraps backward. For example, index 0 with three characters moves to 2.
        /// </summary>
        public void PreviousCharacter()
        {
            if (CharactersCanvas.instance.characters == null)
                return;

            CharactersCanvas.instance.characters[Character.currentCharacterIndex].gameObject.SetActive(false);

            Area.charactersDrawingContents[Character.currentCharacterIndex].gameObject.SetActive(false);

            if (Character.currentCharacterIndex - 1 < 0)
                Character.currentCharacterIndex = CharactersCanvas.instance.characters.Count - 1;
            else
                Character.currentCharacterIndex--;

            drawingAreaImage.color = this.getBgColor(Character.currentCharacterIndex);
            drawingAreaImage.sortingOrder = this.getBgColorCurrOrder(Character.currentCharacterIndex);

            LoadCurrentCharacter();
        }

        public GameObject[] characterAplhaObjs;
        /// <summary>
        /// Dispatches the reset signal, then turns off the alpha object at the previous index
        /// before turning on the one at the next index. When both indices are equal, that object
        /// ends up active. Indices at or beyond the array length are skipped.
        /// </summary>
        private void SetCharacteralpha(int previousIndex, int nextIndex)
        {
            coloringData.resetRrawStateSignal.Dispatch();

            if (previousIndex < characterAplhaObjs.Length)
            {
                this.characterAplhaObjs[previousIndex].SetActive(false);
            }

            if (nextIndex < characterAplhaObjs.Length)
            {
                this.characterAplhaObjs[nextIndex].SetActive(true);
            }
        }

        /// <summary>
        /// Null entries in the tool's contents are skipped.
        /// </summary>
        public void HideToolContents(Tool tool)
        {
            if (tool == null)
                return;

            foreach (var t in tool.contents)
            {
                if (t != null)
                    t.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Null entries in the tool's contents are skipped.
        /// </summary>
        public void ShowToolContents(Tool tool)
        {
            if (tool == null)
                return;

            foreach (var t in tool.contents)
            {
                if (t != null)
                    t.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Returns the current character to its starting state. It empties the undo and redo pools,
        /// destroys every stroke and stamp under its holder, resets each part's color and sorting
        /// order and writes them back to the holder, zeroes both sorting counters, and sets the
        /// background to white at order -3.
        /// </summary>
        public void CleanCurrentCharacterScreen()
        {
            if (Area.charactersDrawingContents[Character.currentCharacterIndex] == null)
                return;

            //clean undo and redo pools which is saved to History component
            Area.charactersDrawingContents[Character.currentCharacterIndex].GetComponent<History>().CleanPool();

            // clear current character drawing
            foreach (Transform t in Area.charactersDrawingContents[Character.currentCharacterIndex].transform)
            {
                Destroy(t.gameObject);
            }

            Transform _transform_Parts = CharactersCanvas.instance.characters[Character.currentCharacterIndex].Find("Parts");
            if (_transform_Parts != null)
            {
                // clear current character parts
                foreach (Transform t in _transform_Parts)
                {                  
                    // The stored color is white for every part, even though ApplyInitialColor then
                    // sets the renderer from the part's own initial color.
                    t.GetComponent<SpriteRenderer>().color = Color.white;// to set initial parts color. rid from drawn color.

                    // save current char parts color to data holder
                    Area.charactersDrawingContents[Character.currentCharacterIndex].characterPartsColors[t.name] = Color.white;

                    // change sorting order to initial version
                    t.GetComponent<CharacterPart>().ApplyInitialSortingOrder();
                    t.GetComponent<CharacterPart>().ApplyInitialColor();

                    // save current char parts sortingOrder to data holder
                    Area.charactersDrawingContents[Character.currentCharacterIndex].characterPartsSortingOrder[t.name] = t.GetComponent<CharacterPart>().initialSortingOrder;
                } 
            }
            // clear other
            linesCount = 0;
            // With both counters at 0, the next stroke gets order 1 until a fill raises
            // lastPartSortingOrder again.
            Area.charactersDrawingContents[Character.currentCharacterIndex].currentSortingOrder = 0;
            Area.charactersDrawingContents[Character.currentCharacterIndex].lastPartSortingOrder = 0;

            this.setBgcolor(Character.currentCharacterIndex, new ColorInfo(Color.white, -3));
            drawingAreaImage.color = this.getBgColor(Character.currentCharacterIndex);
            drawingAreaImage.sortingOrder = this.getBgColorCurrOrder(Character.currentCharacterIndex);

        }

        /// <summary>
        /// Inserts or replaces the entry for that character index.
        /// </summary>
        public void setBgcolor(int index, ColorInfo value)
        {
            if (this.BgColors.ContainsKey(index))
            {
                this.BgColors[index] = value;
            }
            else
            {
                this.BgColors.Add(index, value);
            }
        }

        /// <summary>
        /// Falls back to white for characters that have no stored background.
        /// </summary>
        public Color getBgColor(int index)
        {
            if (this.BgColors.ContainsKey(index))
            {
                return this.BgColors[index].color;
            }

            return Color.white;
        }

        /// <summary>
        /// Falls back to -3, the same order that CleanCurrentCharacterScreen stores.
        /// </summary>
        public int getBgColorCurrOrder(int index)
        {
            if (this.BgColors.ContainsKey(index))
            {
                return this.BgColors[index].CurrentOrder;
            }

            return -3;
        }
    }
}
