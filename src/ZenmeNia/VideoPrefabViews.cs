using System.Linq;
using Game;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The saved videos' prefabs in their plainest working form: the list popup, and each replay
    /// manager with the parts its scene file gives it (the hidden parents, the Show's five bear
    /// positions, the Learn keys that replay the presses with the lesson's signals bound, and the
    /// studio's music UI and sources).
    /// </summary>
    internal static class VideoPrefabViews
    {
        public static void Register()
        {
            Resources.RegisterPrefab("CommonVideoUiPopup", go => go.AddComponent<CommonVideoUiPopup>());
            Resources.RegisterPrefab("GameShowVideoManager", go =>
            {
                var manager = go.AddComponent<GameShowVideoManager>();
                manager.hideParents = Blanks(go.transform, "HideParent", 2);
                LearnSceneViews.SetField(manager, "bearsPos", Blanks(go.transform, "BearPos", 5).Select(b => b.transform).ToArray());
            });
            Resources.RegisterPrefab("GameLearnVideoManager", go =>
            {
                go.AddComponent<GameLearnSceneModule>();
                go.AddComponent<GameLearnVideoManager>();
                LearnSceneViews.CreateKeys(go.transform, true);
            });
            Resources.RegisterPrefab("RecordingStudioVideoManager", go => go.AddComponent<RecordingStudioVideoManager>().hideParents = Blanks(go.transform, "HideParent", 1));
            Resources.RegisterPrefab("RecordingStudioAudioParent", go => CocoSceneTable.AddStudioAudios(Blanks(go.transform, "MusicAudioParent", 1)[0].transform));
            Resources.RegisterPrefab("RecordingStudioUiParent", go =>
            {
                Blanks(go.transform, "MusicUiParent", 1);
                GameObject musicCamera = Blanks(go.transform, "MusicCamera", 1)[0];
                musicCamera.AddComponent<Camera>();
                CocoSceneTable.AddStudioControls(musicCamera.transform);
            });
        }

        private static GameObject[] Blanks(Transform parent, string name, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var go = Engine.CreatePlaceholder(count > 1 ? name + i : name);
                go.transform.SetParent(parent, false);
                return go;
            }).ToArray();
        }
    }
}
