using System;
using System.Reflection;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenmeNia
{
    /// <summary>
    /// The Learn scene's objects that no code creates, as the engine's scene holds them: a key per
    /// NoteKey, pressed and released through its event trigger, the key focus and the next-note
    /// marker, and the guide hand's frames; on the Map, the locked Learn teaser. Blank objects with
    /// only the values that give them their identity.
    /// </summary>
    internal static class LearnSceneViews
    {
        public static void Create(GameObject managerObject)
        {
            CreateKeys(managerObject.transform, false);

            var manager = (GameLearnSceneManager)managerObject.GetComponent(typeof(GameLearnSceneManager));
            Engine.FillPlaceholders(manager.guideView);
            SetField(manager.guideView, "HandSprites", new[] { Resources.Load<Sprite>("learn_hand_01"), Resources.Load<Sprite>("learn_hand_02") });
        }

        /// <summary>
        /// A key per NoteKey, the key focus and the next-note marker: in the lesson a key is pressed
        /// through its event trigger; in a replay (isVideo) the recorded presses play it.
        /// </summary>
        public static void CreateKeys(Transform root, bool isVideo)
        {
            foreach (NoteKey key in Enum.GetValues(typeof(NoteKey)))
            {
                if (key == NoteKey.None)
                    continue;
                CocoSceneTable.CreateView(typeof(GameLearnKeyItemView), "Key" + key, root, view =>
                {
                    var keyView = (GameLearnKeyItemView)view;
                    keyView.key = key;
                    keyView.isUseVideoKeyClick = isVideo;
                    if (isVideo)
                        return;
                    var trigger = view.gameObject.AddComponent<EventTrigger>();
                    foreach (bool isPress in new[] { true, false })
                    {
                        var entry = new EventTrigger.Entry { eventID = isPress ? EventTriggerType.PointerDown : EventTriggerType.PointerUp };
                        entry.callback.AddListener(data => keyView.OnPressHandler(isPress));
                        trigger.triggers.Add(entry);
                    }
                });
            }
            CocoSceneTable.CreateView(typeof(GameLearnBgFocusView), "KeyFocus", root, view => ((GameLearnBgFocusView)view).isUseVideo = isVideo);
            CocoSceneTable.CreateView(typeof(GameLearnNoteTipView), "NoteTip", root, view => ((GameLearnNoteTipView)view).isUseVideo = isVideo);
        }

        public static void CreateMapTeaser(GameObject managerObject)
        {
            var manager = (MapSceneManager)managerObject.GetComponent(typeof(MapSceneManager));
            CocoSceneTable.CreateView(typeof(GameLearnRoleStatus), "LearnRoleStatus", manager.environmentParent.transform);
        }

        /// <summary>Sets a view's serialized private field, as the scene file does.</summary>
        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
