/*
 * Runs the app for its whole life. Boot makes one persistent object whose Awake sets the static
 * Instance, rebuilds the injection context, binds the shared services and models, registers prefab
 * setups and enters the Map scene. EnterScene then reaches SwitchScene through Instance, which
 * leaves the old scene, moves the current scene id to the previous one, loads the new scene and
 * builds its module and view when loading calls back. Popups from ShowPopup sit in one static
 * list, newest last; ClosePopup and removePopupSignal take them off and report each name through
 * popupCloseSignal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CocoPlay;
using Game;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The app's root: made once at start, it binds the app-wide objects, enters the Map scene, and
    /// switches scenes and shows popups for the rest of the run.
    /// </summary>
    public class CocoMainController : MonoBehaviour
    {
        /// <summary>The switch that runs now (the target scene), or null between switches.</summary>
        public class CocoSceneSwitchControl
        {
            public CocoSceneID targetSceneID;
        }

        public static CocoMainController Instance { get; private set; }

        /// <summary>
        /// Non-null from the start of a switch until one frame later; while it is set, SwitchScene
        /// drops every other request instead of queuing it.
        /// </summary>
        public static CocoSceneSwitchControl sceneSwitchControl { get; private set; }

        /// <summary>
        /// Both are made once with the class and, unlike popups and sceneSwitchControl, Awake does
        /// not reset them.
        /// </summary>
        public static CocoAdsControl AdsControl { get; } = new CocoAdsControl();

        public static CocoPluginManager PluginManager { get; } = new CocoPluginManager();

        public static Camera UICamera
        {
            get
            {
                // Searches by name on every read; null when no active object is named UICamera or
                // that object has no Camera.
                var go = GameObject.Find("UICamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        /// <summary>
        /// Open popups in the order shown, newest last; shared through the statics below and
        /// cleared on each Awake and on each scene switch.
        /// </summary>
        private static readonly List<CocoGenericPopupBase> popups = new List<CocoGenericPopupBase>();

        public static bool isPopupShowing
        {
            // A destroyed popup compares equal to null under Unity's equality, so one destroyed
            // without ClosePopup does not keep this true.
            get { return popups.Any(p => p != null); }
        }

        /// <summary>Closes the newest popup.</summary>
        public readonly Signal removePopupSignal = new Signal();

        /// <summary>Tells the scene that a popup closed, with the popup's name.</summary>
        public readonly Signal<string> popupCloseSignal = new Signal<string>();

        public bool TouchEnable { get; set; } = true;

        /// <summary>
        /// Whether a touch on the screen is taken by the UI: the mask of a popup that shows. The UI's
        /// own buttons get their pointer events from the host directly.
        /// </summary>
        public bool IsUITouched
        {
            get { return isPopupShowing; }
        }

        public CocoSceneModuleBase CurrentModule { get; private set; }

        public GameGenericSceneBase CurrentScene { get; private set; }

        /// <summary>Starts the game as the engine would: the main controller enters the Map scene.</summary>
        public static CocoMainController Boot()
        {
            var go = new GameObject("CocoMainController");
            // Keeps the controller, and the components BindAppWide adds to it, alive across every
            // scene load.
            DontDestroyOnLoad(go);
            // AddComponent runs Awake right away, so the bindings and the request to enter Map are
            // done before Boot returns.
            return go.AddComponent<CocoMainController>();
        }

        private void Awake()
        {
            // Set first because EnterScene at the end of Awake reaches SwitchScene through
            // Instance.
            Instance = this;
            // The list and the switch guard are static and outlive an earlier controller, so a new
            // one starts them empty.
            popups.Clear();
            sceneSwitchControl = null;
            // The context is rebuilt before BindAppWide, whose bindings and command binder go
            // through it.
            Context.Reset();
            new MVCSContext();
            BindAppWide();
            removePopupSignal.AddListener(CloseTopPopup);
            // Prefab setups are registered before the first scene loads, since that scene's views
            // may instantiate them.
            RegisterPrefabs();
            EnterScene(CocoSceneID.Map);
        }

        private void OnDestroy()
        {
            // Only the current instance clears it, so destroying an older controller does not wipe
            // a newer one.
            if (Instance == this)
                Instance = null;
        }

        private void BindAppWide()
        {
            CocoRoot.BindValue(this);
            CocoRoot.BindValue(new SoundManager());
            var backButton = new BackButtonService();
            // Bound under the interface and under its own type, so lookups by either get the same
            // service.
            CocoRoot.BindValue<IBackButtonService>(backButton);
            CocoRoot.BindValue(backButton);
            CocoRoot.BindValue<IRateUsService>(new RateUsService());
            var recordStateModel = new GameRecordStateModel();
            // Counts this launch as the stored count plus one, e.g. 3 becomes 4, which the record
            // model below reads back as its session number.
            recordStateModel.SetData("sessionNumber", recordStateModel.GetInt("sessionNumber") + 1);
            CocoRoot.BindValue(recordStateModel);
            CocoRoot.BindValue(new CommonVideoStateModel());
            CocoRoot.Bind<LocationShownSignal>();
            CocoRoot.Bind<LocationClosedSignal>();
            CocoRoot.Bind<CocoSceneInitFinishSignal>();
            CocoRoot.BindValue(new CocoGlobalRecordModel { SessionNumber = recordStateModel.GetInt("sessionNumber") });
            CocoRoot.Bind<CommonRvStateModel>();
            CocoRoot.Bind<CocoDressStateModel>();
            CocoRoot.Bind<UpdateRvStatusSignal>();
            CocoRoot.Bind<RequestRewardedAdsSignal>();
            CocoRoot.Bind<RewardedAdResultSignal>();
            // The one picture save, for every scene that saves (Coloring, Collection and Photo).
            Context.firstContext.commandBinder.Bind<SaveImageSignal>().To<PhotoAlbumSaveImageCommand>();
            CocoRoot.Bind<CocoStoreUpdateStateSignal>();
            CocoRoot.Bind<CocoUIButtonClickSignal>();
            CocoRoot.Bind<CocoStoreControl>();
            CocoRoot.Bind<CocoAssetControl>();
            // Added to the controller's own object, so they share its lifetime, and the bound
            // values are those very components.
            CocoRoot.BindValue(gameObject.AddComponent<CocoRoleControl>());
            CocoRoot.BindValue(gameObject.AddComponent<GameFingerGestureControl>());
            gameObject.AddComponent<CommonHandTip>();

            var audioData = new GameAudioData();
            audioData.InitAudioDatas();
            // Bound under the base type, so lookups of CocoAudioBaseData get the game's table.
            CocoRoot.BindValue<CocoAudioBaseData>(audioData);

            var globalData = new GameGlobalData();
            // Its injections are filled before it is bound, so it is complete when scenes first
            // look it up.
            CocoRoot.Inject(globalData);
            CocoRoot.BindValue(globalData);
            // Bound under both types so SwitchScene's GameGlobalData lookup and CocoGlobalData
            // lookups share the one object that holds the scene ids.
            CocoRoot.BindValue<CocoGlobalData>(globalData);
        }

        /// <summary>The popups and buttons whose views a job needs, in their plainest form: the view and no art.</summary>
        private static void RegisterPrefabs()
        {
            // Each registration pairs a Resources path with an action that sets up the object
            // built for that path; paths may share a view type, as the two coloring confirm popups
            // do.
            Resources.RegisterPrefab("Map_ShowLImitPopup", go => go.AddComponent<MapLimitShowPopup>());
            Resources.RegisterPrefab("SelectPaintPanelPopup", go => go.AddComponent<SelectPicPopupView>());
            Resources.RegisterPrefab("CleanPaintPopup", go => go.AddComponent<ColoringConfirmPopup>());
            Resources.RegisterPrefab("SavePaintingPopup", go => go.AddComponent<ColoringConfirmPopup>());
            Resources.RegisterPrefab("CategoryUis/Du_Btn_Category", go => go.AddComponent<ComBtnView>());
            Resources.RegisterPrefab("CategoryUis/Du_Btn_Item", go => go.AddComponent<ComBtnView>());
            Resources.RegisterPrefab("Prefabs/Panel_CollectionFull", go => go.AddComponent<GameCollectionFullView>());
            Resources.RegisterPrefab("UIPrefabs/PhotoStudio_Photo_Prefab", go =>
            {
                go.AddComponent<AppModalView>();
                var view = go.AddComponent<PhotoStudioPhotoPrefabView>();
                var close = new GameObject("mCloseBtnImage");
                close.transform.SetParent(go.transform, false);
                // The close image lives on a child object whose button calls prefabViewDisAppear
                // when clicked.
                view.mCloseBtnImage = close.AddComponent<UnityEngine.UI.Image>();
                close.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(view.prefabViewDisAppear);
            });
            // The wall models: a tap finds each by its collider.
            foreach (var item in GameCollectionData.Instance.collectItems)
            {
                // Every collection model gets a box collider of 0.07 by 0.08 by 0.07 local units.
                Resources.RegisterPrefab(item.modelPath, go => go.AddComponent<BoxCollider>().size = new Vector3(0.07f, 0.08f, 0.07f));
            }
            Resources.RegisterPrefab("CategoryUis/Instruments_Btn_Category", go => go.AddComponent<ComBtnView>());
            Resources.RegisterPrefab("CategoryUis/Instruments_Btn_Item", go => go.AddComponent<ComBtnView>());
            Resources.RegisterPrefab("NoteItem", go => go.AddComponent<GameLearnNoteItemView>());
            Resources.RegisterPrefab("KeyEffectItem", go => go.AddComponent<GameLearnKeyEffectItemView>());
            // The four text objects must be direct children of the panel; they fill txtContents in
            // this order, from txtAmazing to txtTryAgain.
            Resources.RegisterPrefab("Panel_LearnEnd", go => LearnSceneViews.SetField(go.AddComponent<GameLearnEndView>(), "txtContents",
                new[] { "txtAmazing", "txtVeryNice", "txtNiceTry", "txtTryAgain" }.Select(name => go.transform.Find(name).gameObject).ToArray()));
            // A leaf on the bear's head: the leaf holds its thorn, and the brush's collider sits below it.
            for (int i = 1; i <= 6; i++)
            {
                // i from 1 to 6 builds Prop/Bath_Leaf_01 up to Prop/Bath_Leaf_06; the 0 is
                // literal, so the pattern holds only for one-digit numbers.
                Resources.RegisterPrefab("Prop/Bath_Leaf_0" + i, go =>
                {
                    var leaf = new GameObject("leaf");
                    leaf.transform.SetParent(go.transform, false);
                    var collider = new GameObject("collider");
                    collider.transform.SetParent(leaf.transform, false);
                    collider.AddComponent<BoxCollider>();
                    collider.AddComponent<BathItemColliderObj>().itemId = BathItemId.Brush;
                });
            }
            Resources.RegisterPrefab("Bath_Bubble", go =>
            {
                go.AddComponent<BoxCollider>();
                go.AddComponent<GameBathBubbleItem>();
            });
            Resources.RegisterPrefab("Panel_PuasePop", go => go.AddComponent<GamePausePopup>());
            VideoPrefabViews.Register();
        }

        public static void EnterScene(CocoSceneID sceneID)
        {
            // Goes through Instance, so it needs a booted controller.
            Instance.SwitchScene(sceneID);
        }

        private void SwitchScene(CocoSceneID sceneID)
        {
            // A request made while a switch runs is dropped, not queued.
            if (sceneSwitchControl != null)
                return;
            CocoSceneTable.Entry entry = CocoSceneTable.Find(sceneID);
            // An unknown or unavailable scene is only logged; no state changes and the guard stays
            // clear.
            if (entry == null || !entry.IsAvailable)
            {
                Engine.Print("[scene] " + sceneID + " is not available yet");
                return;
            }

            // Set before anything else changes, so calls made while the old scene is left cannot
            // start a second switch.
            sceneSwitchControl = new CocoSceneSwitchControl { targetSceneID = sceneID };
            var globalData = CocoRoot.GetInstance<GameGlobalData>();
            var recordStateModel = CocoRoot.GetInstance<GameRecordStateModel>();

            if (CurrentScene != null)
            {
                CurrentScene.LeaveScene();
                // Counts an entry for the scene being left, so it must run before CurSceneID is
                // overwritten below.
                recordStateModel.AddSceneEnterNum(globalData.CurSceneID);
            }
            if (CurrentModule != null)
            {
                CurrentModule.Clean();
            }
            // Only the list is emptied; the old scene's popups no longer count for isPopupShowing,
            // TopPopup or CloseTopPopup.
            popups.Clear();

            // Order matters: Map to Bath leaves FrontSceneID Map and CurSceneID Bath; on the first
            // entry FrontSceneID takes CurSceneID's initial value.
            globalData.FrontSceneID = globalData.CurSceneID;
            globalData.CurSceneID = sceneID;
            CocoRoot.GetInstance<CocoGlobalRecordModel>().FunnelSceneCount++;
            Engine.Print("[scene] " + sceneID + " entered");
            // The module and the scene view are built only when loading calls back; until then
            // CurrentModule and CurrentScene still hold the old ones.
            Engine.LoadScene(sceneID.ToString(), () =>
            {
                // The module is a component on a new object named after the module's type.
                CurrentModule = (CocoSceneModuleBase)new GameObject(entry.module.Name).AddComponent(entry.module);
                // Each of the entry's view setups runs on the created manager object, in the
                // entry's order.
                CurrentScene = (GameGenericSceneBase)CocoSceneTable.CreateView(entry.manager, entry.manager.Name, null, null, go =>
                {
                    foreach (var view in entry.views)
                    {
                        view(go);
                    }
                });
            });
            // Clears the guard one frame later, whether or not loading has called back by then.
            StartCoroutine(FinishSwitch());
        }

        private IEnumerator FinishSwitch()
        {
            // Waiting one frame drops every other switch requested in the same frame.
            yield return null;
            sceneSwitchControl = null;
        }

        public static GameObject ShowPopup(string popupName, IModalMaskType maskType, CocoAudioID audioID = CocoAudioID.ShowPopup)
        {
            // None plays no sound; any other id, ShowPopup by default, plays before the popup is
            // made.
            if (audioID != CocoAudioID.None)
            {
                CocoAudio.PlaySound(audioID);
            }
            var prefab = Resources.Load<GameObject>(popupName);
            var go = Instantiate(prefab);
            // Renamed to the path so the instance carries no clone suffix.
            go.name = popupName;
            // A prefab without a popup component still gets one, so every shown popup can be
            // tracked and closed.
            var popup = go.GetComponent<CocoGenericPopupBase>() ?? go.AddComponent<CocoGenericPopupBase>();
            // Keeps the text after the last slash: Prefabs/Panel_CollectionFull gives
            // Panel_CollectionFull, and a name without a slash stays whole since -1 plus 1 is 0.
            popup.popupName = popupName.Substring(popupName.LastIndexOf('/') + 1);
            // Added last, so it becomes the top popup.
            popups.Add(popup);
            Engine.Print("[popup] " + popupName + " shown");
            return go;
        }

        /// <summary>Closes a popup: it is removed, and the scene hears its name.</summary>
        public void ClosePopup(CocoGenericPopupBase popup)
        {
            // A popup not in the list, or one already closed, is ignored: nothing is destroyed and
            // no signal is sent.
            if (!popups.Remove(popup))
                return;
            Destroy(popup.gameObject);
            Engine.Print("[popup] " + popup.popupName + " closed");
            // Listeners get the short name set in ShowPopup, not the full path.
            popupCloseSignal.Dispatch(popup.popupName);
        }

        private void CloseTopPopup()
        {
            // Entries destroyed elsewhere are dropped first, so the last entry is a live popup; an
            // empty list closes nothing.
            popups.RemoveAll(p => p == null);
            if (popups.Count > 0)
            {
                ClosePopup(popups[popups.Count - 1]);
            }
        }

        /// <summary>The newest popup, or null.</summary>
        public static CocoGenericPopupBase TopPopup
        {
            get { return popups.LastOrDefault(p => p != null); }
        }

        public void ShowMainStorePopup(Vector3 position, CocoStoreID storeID)
        {
            ShowPopup("MainStorePopup", IModalMaskType.Masked);
        }

        public void PauseGame()
        {
            // A time scale of 0 stops scaled time, so Time.time stands still; of the sound layers,
            // only Main is paused.
            Time.timeScale = 0f;
            CocoRoot.GetInstance<SoundManager>().PauseSoundLayer(SoundLayer.Main);
        }

        public void ResumeGame()
        {
            // Sets the scale back to 1, not to whatever it was before PauseGame.
            Time.timeScale = 1f;
            CocoRoot.GetInstance<SoundManager>().UnPauseSoundLayer(SoundLayer.Main);
        }
    }
}
