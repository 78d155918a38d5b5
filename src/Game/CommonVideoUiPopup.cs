/*
 * Builds one button per stored video when the popup starts, named and keyed by the video's name,
 * and keeps each new mark in a table under that name. A click finds the stored JSON with that
 * name, puts it in the global data as curVideoJson and creates the replay prefab of its scene. The
 * reference to that instance blocks further clicks until Unity destroys it.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The Map TV's list of saved videos, in the order the model keeps them: each shows its
    /// screenshot and its new mark, and choosing one plays it full screen through the replay manager
    /// of its scene. The marks are read again when the replay ends.
    /// </summary>
    public class CommonVideoUiPopup : CocoGenericPopupBase
    {
        [Inject]
        public CommonVideoStateModel videoStateModel { get; set; }

        [Inject]
        public GameGlobalData globalData { get; set; }

        /// <summary>
        /// Maps a video's scene to the Resources path of its replay manager prefab, loaded and
        /// instantiated on a click.
        /// </summary>
        private static readonly Dictionary<CocoSceneID, string> managerPrefabs = new Dictionary<CocoSceneID, string>
        {
            { CocoSceneID.Show, "GameShowVideoManager" },
            { CocoSceneID.Learn, "GameLearnVideoManager" },
            { CocoSceneID.RecordingStudio, "RecordingStudioVideoManager" },
        };

        private readonly Dictionary<string, GameObject> newMarks = new Dictionary<string, GameObject>();
        private GameObject playingVideo;

        protected override void Start()
        {
            base.Start();
            foreach (string videoJson in videoStateModel.recordVideoList)
            {
                CommonVideoData data = JsonMapper.ToObject<CommonVideoData>(videoJson);
                GameObject item = new GameObject(data.videoName);
                item.transform.SetParent(transform, false);
                item.AddComponent<RawImage>().texture = videoStateModel.GetScreenShot(data.screenShotPath);
                item.AddComponent<CocoUINormalButton>().ButtonKey = data.videoName;
                GameObject newMark = new GameObject("New");
                newMark.transform.SetParent(item.transform, false);
                newMark.SetActive(data.isNew);
                // A later video with the same name replaces the earlier one's mark in this table.
                newMarks[data.videoName] = newMark;
            }
        }

        private void Update()
        {
            // Unity's == reports a destroyed object as null while the reference is still set, so
            // this holds only in the first frame after the replay instance is destroyed; clearing
            // the field keeps it from running again.
            if (playingVideo == null && !ReferenceEquals(playingVideo, null))
            {
                playingVideo = null;
                foreach (string videoJson in videoStateModel.recordVideoList)
                {
                    CommonVideoData data = JsonMapper.ToObject<CommonVideoData>(videoJson);
                    // Each mark is set from isNew as saved now, so a video the replay marked
                    // watched loses its mark.
                    newMarks[data.videoName].SetActive(data.isNew);
                }
            }
        }

        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            // While a replay instance is alive, clicks on any video are ignored.
            if (playingVideo != null)
            {
                return;
            }
            foreach (string videoJson in videoStateModel.recordVideoList)
            {
                CommonVideoData data = JsonMapper.ToObject<CommonVideoData>(videoJson);
                // If two videos share a name, the first one in the list is played.
                if (data.videoName == buttonName)
                {
                    globalData.curVideoJson = videoJson;
                    playingVideo = Instantiate(Resources.Load<GameObject>(managerPrefabs[data.sceneID]));
                    return;
                }
            }
        }
    }
}
