using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.Audio;

namespace ZenmeNia
{
    /// <summary>
    /// What loading a scene creates: its module and its scene manager, found by name so that a
    /// scene becomes available once its files are in the build, and for the Map the building
    /// buttons that no code creates (one per scene id, given only its sceneId).
    /// </summary>
    public static class CocoSceneTable
    {
        public class Entry
        {
            public CocoSceneID sceneID;
            public Type module;
            public Type manager;
            public readonly List<Action<GameObject>> views = new List<Action<GameObject>>();

            public bool IsAvailable
            {
                get { return module != null && manager != null; }
            }
        }

        private static readonly Dictionary<CocoSceneID, Entry> entries = new Dictionary<CocoSceneID, Entry>();

        static CocoSceneTable()
        {
            Add(CocoSceneID.Map, "Game.MapSceneModule", "Game.MapSceneManager");
            Add(CocoSceneID.Dressup, "DressupSceneModule", "Game.DressupSceneManager");
            Add(CocoSceneID.InstrumentShop, "InstrumentsSceneModule", "Game.InstrumentsSceneManager");
            Add(CocoSceneID.Bath, "GameBathSceneModule", "Game.GameBathSceneManager");
            Add(CocoSceneID.FixInstrument, "GameRepairShopSceneModule", "Game.GameRepairShopSceneManager");
            Add(CocoSceneID.Coloring, "Game.GameColoringSceneModule", "Game.GameColoringSceneManager");
            Add(CocoSceneID.Learn, "Game.GameLearnSceneModule", "Game.GameLearnSceneManager");
            Add(CocoSceneID.RecordingStudio, "RecordingStudioSceneModule", "Game.RecordingStudioSceneManager");
            Add(CocoSceneID.Show, "Game.GameShowSceneModule", "Game.GameShowSceneManage");
            Add(CocoSceneID.Collection, "Game.GameCollectionSceneModule", "Game.GameCollectionSceneManage");
            Add(CocoSceneID.Photo, "Game.GamePhotoStudioSceneModule", "Game.GamePhotoStudioSceneManager");

            entries[CocoSceneID.RecordingStudio].views.Add(AddRecordingStudioViews);
            entries[CocoSceneID.Learn].views.Add(LearnSceneViews.Create);
            entries[CocoSceneID.Map].views.Add(LearnSceneViews.CreateMapTeaser);
            entries[CocoSceneID.Bath].views.Add(AddBathViews);
            entries[CocoSceneID.Show].views.Add(ShowSceneViews.Create);
            entries[CocoSceneID.Map].views.Add(managerObject =>
            {
                var uiParent = ((MapSceneManager)managerObject.GetComponent(typeof(MapSceneManager))).uiParent;
                foreach (var id in entries.Keys.Where(id => id != CocoSceneID.Map))
                {
                    CreateView(typeof(MapSceneSwitchButton), id.ToString(), uiParent.transform, view => ((MapSceneSwitchButton)view).sceneId = id);
                }
            });
            entries[CocoSceneID.FixInstrument].views.Add(RepairShopSceneViews.Create);
            entries[CocoSceneID.Coloring].views.Add(CreateColoringViews);
            entries[CocoSceneID.Collection].views.Add(CreateCollectionViews);
            entries[CocoSceneID.Photo].views.Add(managerObject =>
            {
                var canvas = ((GamePhotoStudioSceneManager)managerObject.GetComponent(typeof(GamePhotoStudioSceneManager))).uiCanvas.transform;
                for (int i = 0; i < 3; i++)
                {
                    int index = i;
                    CreateView(typeof(GamePhotoBgImageView), "BgImage" + i, canvas, view => ((GamePhotoBgImageView)view).selfBgIndex = index);
                }
                for (int i = 0; i < 5; i++)
                {
                    int index = i;
                    CreateView(typeof(GamePhotoBtnBearView), "BtnBear" + i, canvas, view => ((GamePhotoBtnBearView)view).index = index);
                }
            });

            // Dressup: a bear button per role in button order, the bear's tap and drag colliders, the
            // background the camera pans over, and the next button (hidden until every bear is dressed).
            entries[CocoSceneID.Dressup].views.Add(managerObject =>
            {
                var manager = (DressupSceneManager)managerObject.GetComponent(typeof(DressupSceneManager));
                AddBearButtons(manager.bearBtnsParent.transform);
                manager.tapColliderTrans.gameObject.AddComponent<BoxCollider>();
                manager.tapColliderTrans.gameObject.layer = LayerMask.NameToLayer("Water");
                manager.roleColliderTrans.gameObject.AddComponent<BoxCollider>();
                manager.bgUIParnet.AddComponent<BoxCollider>();
                manager.bgUIParnet.layer = LayerMask.NameToLayer("Background");
                // Where the far camera's forward ray meets the background on entry.
                manager.bgUIParnet.transform.position = new Vector3(-0.0184f, 0.0413f, 0);
                manager.nextButton.AddComponent<CocoUINormalButton>().ButtonID = CocoUIButtonID.Common_Ok;
                manager.nextButton.SetActive(false);
            });

            // InstrumentShop: a bear button per role in button order, the bear's drag collider and the
            // next button (hidden until an instrument is picked).
            entries[CocoSceneID.InstrumentShop].views.Add(managerObject =>
            {
                var manager = (InstrumentsSceneManager)managerObject.GetComponent(typeof(InstrumentsSceneManager));
                foreach (ComBtnData data in CocoPlay.CocoRoot.GetInstance<CommonData>().allBearBtnDataList)
                {
                    CreateView(typeof(ComBtnView), "BearBtn_" + data.buttonName, manager.bearBtnsParent.transform, view => ((ComBtnView)view).btnData = data);
                }
                manager.roleColliderTrans.gameObject.AddComponent<BoxCollider>();
                manager.nextButton.AddComponent<CocoUINormalButton>().ButtonID = CocoUIButtonID.Common_Ok;
                manager.nextButton.SetActive(false);
            });
        }

        /// <summary>A bear button per role, in button order.</summary>
        private static void AddBearButtons(Transform parent)
        {
            foreach (ComBtnData data in CocoPlay.CocoRoot.GetInstance<CommonData>().allBearBtnDataList)
            {
                CreateView(typeof(ComBtnView), "BearBtn_" + data.buttonName, parent, view => ((ComBtnView)view).btnData = data);
            }
        }

        /// <summary>
        /// The bath's scene content: the bear buttons; the four tools at the screen's bottom edge (the
        /// brush with a tip per leaf slot), their completion stars hidden; where the bear stands, its body, its water and three soap
        /// bubbles (hidden); the three breakable objects with their break and restore particles and the
        /// duck, each apart so a tap finds it; the rising bubbles. The camera stands 1 unit before the
        /// bath on the side the bubbles rise on (z > 0, as in Dressup), as their tap reaches 10 units.
        /// </summary>
        private static void AddBathViews(GameObject managerObject)
        {
            var manager = (GameBathSceneManager)managerObject.GetComponent(typeof(GameBathSceneManager));
            Transform parent = managerObject.transform;
            Camera.main.transform.position = new Vector3(0, 0, 1);
            AddBearButtons(manager.bearBtnsParent.transform);
            foreach (var id in new[] { BathItemId.Brush, BathItemId.Soap, BathItemId.Shower, BathItemId.Dry })
            {
                Type type = id == BathItemId.Brush ? typeof(BathBrushButton) : id == BathItemId.Dry ? typeof(BathDryButton) : typeof(BathBasicItemButton);
                CreateView(type, id.ToString(), parent, view =>
                {
                    ((BathBasicItemButton)view).itemId = id;
                    ((BathBasicItemButton)view).completeObj.SetActive(false);
                    view.transform.position = new Vector3(0, -5, 0);
                    if (view is BathBrushButton brush)
                        brush.tipObjs = Enumerable.Range(1, 6).Select(i => CreateView(typeof(BathBrushTip), "LeafTip" + i, parent).gameObject).ToArray();
                });
            }
            Transform bath = Engine.CreatePlaceholder("Bath").transform;
            bath.SetParent(parent, false);
            AddCollider("BathBody", bath).AddComponent<BathItemColliderObj>().itemId = BathItemId.Body;
            AddCollider("BathWater", bath).AddComponent<BathItemColliderObj>().itemId = BathItemId.Dry;
            for (int i = 1; i <= 3; i++)
            {
                GameObject bubble = AddCollider("BathBubble" + i, AddObject("BathBubbleHolder" + i, bath).transform);
                bubble.AddComponent<MeshRenderer>().enabled = false;
                bubble.AddComponent<Animation>();
                bubble.AddComponent<BathItemColliderObj>().itemId = BathItemId.Soap;
                bubble.AddComponent<BathBubbleItem>().targetParentTrans = bath;
            }
            manager.glassAnimation = new List<Animation>();
            var particles = new List<ParticleSystem>();
            foreach (var (name, x, y) in new[] { ("boli", -5f, 2.5f), ("guanzi", 5f, 2.5f), ("beizi", 5f, -2.5f) })
            {
                GameObject glass = AddCollider(name, parent);
                glass.transform.position = new Vector3(x, y, 0);
                glass.AddComponent<Animation>().clip = new AnimationClip { name = "Take 001" };
                glass.AddComponent<BathGlassAnimationView>().targetTrans = glass.transform;
                manager.glassAnimation.Add(glass.GetComponent<Animation>());
                particles.Add(AddObject(name + "_broken", glass.transform).AddComponent<ParticleSystem>());
                particles.Add(AddObject(name + "_back", glass.transform).AddComponent<ParticleSystem>());
            }
            manager.brokenPar = new[] { particles[0], particles[2], particles[4] };
            manager.brokenBackPar = new[] { particles[1], particles[3], particles[5] };
            GameObject duck = AddCollider("Duck", parent);
            duck.transform.position = new Vector3(-5, -2.5f, 0);
            duck.AddComponent<Animation>();
            duck.AddComponent<BathDuckItem>().duckTrans = duck.transform;
            CreateView(typeof(GameBathBubbleControl), "Bubbles", parent, view => ((GameBathBubbleControl)view).bubbleObj = Resources.Load<GameObject>("Bath_Bubble"));
        }

        /// <summary>A blank object under the parent, with a box collider.</summary>
        private static GameObject AddCollider(string name, Transform parent)
        {
            var go = AddObject(name, parent);
            go.AddComponent<BoxCollider>();
            return go;
        }

        private static GameObject AddObject(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// The studio's scene content that the code only finds by name: its audio sources go through
        /// one mixer and the applause sources hold their cheering clips; the applause button and the
        /// two turntables sit under the music camera.
        /// </summary>
        private static void AddRecordingStudioViews(GameObject managerObject)
        {
            AddStudioAudios(managerObject.transform.Find("MusicAudioParent"));
            AddStudioControls(((RecordingStudioSceneManager)managerObject.GetComponent(typeof(RecordingStudioSceneManager))).musicCamera.transform);
        }

        /// <summary>The studio's sources, through its mixer (the pitch); the two claps keep their cheers.</summary>
        internal static void AddStudioAudios(Transform audios)
        {
            var mixerGroup = Resources.Load<AudioMixerGroup>("RecordingStudioMixer");
            foreach (var source in new[] { "MusicClap", "MusicClapCheer", "MusicPiano", "MusicGuitar", "MusicTrumpet", "MusicDrums", "MusicLeftDisk", "MusicRightDisk", "MusicPlayer", "MusicBg" })
            {
                CocoLoad.GetOrAddComponent<AudioSource>(audios.Find(source).gameObject).outputAudioMixerGroup = mixerGroup;
            }
            audios.Find("MusicClap").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/button_click_cheering_01");
            audios.Find("MusicClapCheer").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/button_click_cheering_02");
        }

        /// <summary>The clap and the two turntables, under the camera that shows them.</summary>
        internal static void AddStudioControls(Transform musicCamera)
        {
            CreateView(typeof(RecordingStudioClapControl), "RecordClap", musicCamera);
            CreateView(typeof(RecordingStudioDiskControl), "LeftDisk", musicCamera, view => ((RecordingStudioDiskControl)view).isLeftDisk = true);
            CreateView(typeof(RecordingStudioDiskControl), "RightDisk", musicCamera);
        }

        /// <summary>
        /// The Coloring scene's content: the drawing view (pan, zoom, pointer), the pictures and
        /// their parts, the tools with their content templates, the thicknesses and the undo button.
        /// </summary>
        private static void CreateColoringViews(GameObject managerObject)
        {
            var manager = (GameColoringSceneManager)managerObject.GetComponent(typeof(GameColoringSceneManager));
            var dragView = (DrawDragView)CreateView(typeof(DrawDragView), "DrawDragView", null);
            dragView.gameObject.AddComponent<UIEvents>();
            manager.drawingArea.SetParent(dragView.scaleObj.transform, false);
            var alphas = new List<GameObject>();
            CreateView(typeof(CharactersCanvas), "CharactersCanvas", dragView.scaleObj.transform, canvas =>
            {
                foreach (var pictureName in new[] { "Picture1", "Picture2", "Picture3" })
                {
                    var picture = new GameObject(pictureName);
                    picture.SetActive(false);
                    picture.transform.SetParent(canvas.transform, false);
                    var parts = new GameObject("Parts");
                    parts.transform.SetParent(picture.transform, false);
                    foreach (var partName in new[] { "Hat", "Body" })
                    {
                        var part = new GameObject(partName);
                        part.transform.SetParent(parts.transform, false);
                        part.transform.localPosition = new Vector3(partName == "Hat" ? -1 : 1, 0, 0);
                        part.AddComponent<SpriteRenderer>();
                        part.AddComponent<Collider2D>();
                        part.AddComponent<CharacterPart>();
                    }
                    var alpha = Engine.CreatePlaceholder(pictureName + "Alpha");
                    alpha.transform.SetParent(picture.transform, false);
                    alpha.SetActive(false);
                    alphas.Add(alpha);
                    ((CharactersCanvas)canvas).characters.Add(picture.transform);
                }
            });
            manager.characterAplhaObjs = alphas.ToArray();

            Tool CreateTool(string name, Tool.ToolType type, Tool.ToolFeature feature, params string[] contents)
            {
                var tool = (Tool)CreateView(typeof(Tool), name, managerObject.transform, view => { ((Tool)view).type = type; ((Tool)view).feature = feature; });
                foreach (var contentName in contents)
                {
                    var content = CreateView(typeof(ToolContent), contentName, tool.transform);
                    content.gameObject.AddComponent<UnityEngine.UI.Button>();
                    content.gameObject.SetActive(false);
                    tool.contents.Add(content.transform);
                }
                return tool;
            }
            manager.tools = new[]
            {
                CreateTool("PaintRollerTool", Tool.ToolType.PaintRoller, Tool.ToolFeature.Line, "Color"),
                CreateTool("EraserTool", Tool.ToolType.Eraser, Tool.ToolFeature.Line, "Eraser"),
                CreateTool("StampTool", Tool.ToolType.Stamp, Tool.ToolFeature.Stamp, "Star", "Heart"),
                CreateTool("PaintingCanTool", Tool.ToolType.PaintingCan, Tool.ToolFeature.Fill, "Color"),
            };
            manager.currentTool = manager.tools[0];

            var sizes = new[] { ("Thin", 0.1f), ("Medium", 0.2f), ("Thick", 0.4f) }.Select(size =>
                (ThicknessSize)CreateView(typeof(ThicknessSize), size.Item1, managerObject.transform, view => ((ThicknessSize)view).value = size.Item2)).ToArray();
            manager.thicknessSizeImages = sizes.Select(size => size.gameObject.AddComponent<UnityEngine.UI.Image>()).ToArray();
            manager.currentThickness = sizes[1];
            History.undoButton = (UnityEngine.UI.Button)CreateView(typeof(UnityEngine.UI.Button), "Undo", managerObject.transform);
        }

        /// <summary>
        /// The Collection scene's content: a shadow under each of the 15 wall places, the plane that takes
        /// the tap behind a shown bear (in front of the wall, hidden until a bear is shown), and the luck
        /// bag under the main camera, whose bag button opens it and whose path has its three line points.
        /// </summary>
        private static void CreateCollectionViews(GameObject managerObject)
        {
            var manager = (GameCollectionSceneManage)managerObject.GetComponent(typeof(GameCollectionSceneManage));
            var fields = typeof(GameCollectionSceneManage);
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            fields.GetField("Shadows", flags).SetValue(manager, Enumerable.Range(0, 15).Select(i => Blank("Shadow" + i, managerObject.transform)).ToArray());
            var plane = (GameObject)fields.GetField("BearPlane", flags).GetValue(manager);
            plane.AddComponent<BoxCollider>().center = new Vector3(0, 0, -1);
            plane.SetActive(false);
            CreateView(typeof(CollectionLuckBagControl), "LuckBag", Camera.main.transform, view =>
            {
                var bag = (CollectionLuckBagControl)view;
                bag.luckBag.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(bag.StartReward);
                bag.bgBtn.transform.SetParent(Blank("BgPanel", view.transform).transform, false);
                for (int i = 0; i < 3; i++)
                {
                    Blank("Line" + i, bag.lineParent.transform);
                }
            });
        }

        private static GameObject Blank(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        private static void Add(CocoSceneID sceneID, string module, string manager)
        {
            Type Find(string name) => typeof(CocoSceneTable).Assembly.GetType(name);
            entries[sceneID] = new Entry { sceneID = sceneID, module = Find(module), manager = Find(manager) };
        }

        public static Entry Find(CocoSceneID sceneID)
        {
            Entry entry;
            return entries.TryGetValue(sceneID, out entry) ? entry : null;
        }

        /// <summary>
        /// Makes a blank object holding the view: its empty engine-object fields get blank
        /// placeholders and configure runs before the view wakes.
        /// </summary>
        public static Component CreateView(Type type, string name, Transform parent, Action<Component> configure = null, Action<GameObject> children = null)
        {
            var go = Engine.CreatePlaceholder(name);
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            var view = go.AddComponent(type);
            Engine.FillPlaceholders(view);
            configure?.Invoke(view);
            children?.Invoke(go);
            go.SetActive(true);
            return view;
        }
    }
}
