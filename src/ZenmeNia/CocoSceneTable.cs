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
            Add(CocoSceneID.Coloring, "ZenmeNia.CocoSceneModuleBase", "Game.GameColoringSceneManager");
            Add(CocoSceneID.Learn, "ZenmeNia.CocoSceneModuleBase", "Game.GameLearnSceneManager");
            Add(CocoSceneID.RecordingStudio, "RecordingStudioSceneModule", "Game.RecordingStudioSceneManager");
            Add(CocoSceneID.Show, "Game.GameShowSceneModule", "Game.GameShowSceneManage");
            Add(CocoSceneID.Collection, "Game.GameCollectionSceneModule", "Game.GameCollectionSceneManage");
            Add(CocoSceneID.Photo, "Game.GamePhotoStudioSceneModule", "Game.GamePhotoStudioSceneManager");

            entries[CocoSceneID.RecordingStudio].views.Add(AddRecordingStudioViews);
            entries[CocoSceneID.Show].views.Add(ShowSceneViews.Create);
            entries[CocoSceneID.Map].views.Add(managerObject =>
            {
                var uiParent = ((MapSceneManager)managerObject.GetComponent(typeof(MapSceneManager))).uiParent;
                foreach (var id in entries.Keys.Where(id => id != CocoSceneID.Map))
                {
                    CreateView(typeof(MapSceneSwitchButton), id.ToString(), uiParent.transform, view => ((MapSceneSwitchButton)view).sceneId = id);
                }
            });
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
                foreach (ComBtnData data in CocoPlay.CocoRoot.GetInstance<CommonData>().allBearBtnDataList)
                {
                    CreateView(typeof(ComBtnView), "BearBtn_" + data.buttonName, manager.bearBtnsParent.transform, view => ((ComBtnView)view).btnData = data);
                }
                manager.tapColliderTrans.gameObject.AddComponent<BoxCollider>();
                manager.tapColliderTrans.gameObject.layer = LayerMask.NameToLayer("Water");
                manager.roleColliderTrans.gameObject.AddComponent<BoxCollider>();
                manager.bgUIParnet.AddComponent<BoxCollider>();
                manager.bgUIParnet.layer = LayerMask.NameToLayer("Background");
                manager.nextButton.AddComponent<CocoUINormalButton>().ButtonID = CocoUIButtonID.Common_Ok;
                manager.nextButton.SetActive(false);
            });
        }

        /// <summary>
        /// The studio's scene content that the code only finds by name: its audio sources go through
        /// one mixer and the applause sources hold their cheering clips; the applause button and the
        /// two turntables sit under the music camera.
        /// </summary>
        private static void AddRecordingStudioViews(GameObject managerObject)
        {
            Transform audios = managerObject.transform.Find("MusicAudioParent");
            var mixerGroup = Resources.Load<AudioMixerGroup>("RecordingStudioMixer");
            foreach (var source in new[] { "MusicClap", "MusicClapCheer", "MusicPiano", "MusicGuitar", "MusicTrumpet", "MusicDrums", "MusicLeftDisk", "MusicRightDisk", "MusicPlayer", "MusicBg" })
            {
                audios.Find(source).GetComponent<AudioSource>().outputAudioMixerGroup = mixerGroup;
            }
            audios.Find("MusicClap").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/button_click_cheering_01");
            audios.Find("MusicClapCheer").GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/button_click_cheering_02");

            Transform musicCamera = ((RecordingStudioSceneManager)managerObject.GetComponent(typeof(RecordingStudioSceneManager))).musicCamera.transform;
            CreateView(typeof(RecordingStudioClapControl), "RecordClap", musicCamera);
            CreateView(typeof(RecordingStudioDiskControl), "LeftDisk", musicCamera, view => ((RecordingStudioDiskControl)view).isLeftDisk = true);
            CreateView(typeof(RecordingStudioDiskControl), "RightDisk", musicCamera);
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
