using System;
using System.Linq;
using System.Reflection;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// The FixInstrument scene's objects that no code creates, as the engine's scene holds them: the
    /// tool button with its icon, the three item sprites, the band slot of each item, and a room per
    /// item with its tools and what they work on. Blank objects with only the values that give them
    /// their identity (item id, index, the clip names the code plays), all at the origin, so a tool's
    /// head is over the targets of its room. The piano is repaired with the paint tool.
    /// </summary>
    internal static class RepairShopSceneViews
    {
        public static void Create(GameObject managerObject)
        {
            var manager = managerObject.GetComponent<GameRepairShopSceneManager>();
            Transform root = managerObject.transform;
            var ids = (RepairShopItemId[])Enum.GetValues(typeof(RepairShopItemId));
            var toolButton = CocoSceneTable.CreateView(typeof(CocoUINormalButton), "ToolButton", root, null, go => Blank("Icon", go.transform).AddComponent<Image>());
            // One tool object per item; the manager shows the first one, in the tool button.
            SetField(manager, "toolObj", new[] { toolButton.gameObject, Blank("Tool1", root, false), Blank("Tool2", root, false) });
            SetField(manager, "toolButtonSprite", ids.Select(id => Resources.Load<Sprite>("RepairShop_" + id)).ToArray());
            manager.finishObj = ids.Select(id => Blank(id + "Finish", root, false)).ToArray();

            Transform drum = Room(root, RepairShopItemId.Drum);
            Tool<RepairDrumHammerItem>(drum, "Hammer", tool => tool.targetObj.AddComponent<Animation>());
            Target<RepairDrumCymbalItem>(drum, "Cymbal", cymbal => cymbal.targetAnimation.clip = new AnimationClip { name = "Take 001" });
            Tool<RepairDrumNeedleItem>(drum, "Needle", tool =>
            {
                tool.tipObj = Tips(tool.transform, "NeedleTip", 2);
                // The needles' clip chains; the first needle's is the longer (its bubble sounds run longer).
                _ = tool.needleAnim_01["needle_01"];
                _ = tool.needleAnim_01["needle_02"];
                _ = tool.needleAnim_02["needle_01"];
            });
            Target<RepairDrumNeedleColliderItem>(drum, "NeedleHole1", hole => hole.Index = 0);
            Target<RepairDrumNeedleColliderItem>(drum, "NeedleHole2", hole => hole.Index = 4);

            Transform guitar = Room(root, RepairShopItemId.Guitar);
            const int strings = 6;
            Tool<RepairGuitarLineItem>(guitar, "Strings", tool =>
            {
                tool.linesObj = Enumerable.Range(0, strings).Select(i => Blank("Line" + i, guitar)).ToArray();
                tool.brokenLinesObj = Enumerable.Range(0, strings).Select(i => Target<RepairGuitarBrokenLineItem>(guitar, "BrokenLine" + i, line => line.brokenIndex = i, false).gameObject).ToArray();
                tool.bentLinesObj = Enumerable.Range(0, strings).Select(i => Blank("BentLine" + i, guitar, false)).ToArray();
                tool.nutAnims = Enumerable.Range(0, strings).Select(i => Blank("Nut" + i, guitar).AddComponent<Animation>()).ToArray();
                tool.tipObj = Tips(guitar, "NutTip", strings);
            });

            Transform piano = Room(root, RepairShopItemId.Piano);
            Tool<RepairDrumPaintItem>(piano, "Paint", tool => tool.tipObj = Tips(piano, "ScratchTip", 3));
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                Target<RepairGuitarScratchItem>(piano, "Scratch" + i, scratch => scratch.index = index);
            }
        }

        private static GameObject Blank(string name, Transform parent, bool active = true)
        {
            GameObject go = Engine.CreatePlaceholder(name);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        private static GameObject[] Tips(Transform parent, string name, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                GameObject tip = Blank(name + i, parent, false);
                Blank("Hand", tip.transform);
                return tip;
            }).ToArray();
        }

        private static Transform Room(Transform parent, RepairShopItemId id)
        {
            return CocoSceneTable.CreateView(typeof(RepairShopRoom), id + "Room", parent, room => ((RepairShopRoom)room).itemId = id).transform;
        }

        /// <summary>A tool of the room's item; its target object has a head, the point it works at; its done mark is hidden.</summary>
        private static void Tool<T>(Transform room, string name, Action<T> configure) where T : RepairBasicItem
        {
            CocoSceneTable.CreateView(typeof(T), name, room, view =>
            {
                var tool = (T)view;
                tool.itemId = room.GetComponent<RepairShopRoom>().itemId;
                // The stand-in camera looks along z, so the tool follows the pointer on a z plane.
                tool.isScreenVerticalY = false;
                Blank("Head", tool.targetObj.transform);
                tool.finishObj.SetActive(false);
                configure(tool);
            });
        }

        /// <summary>
        /// What a tool works on: a component with a collider, found under the tool's head. It is a
        /// plain object (its empty fields filled), so a lookup of another tool's target type finds nothing.
        /// </summary>
        private static T Target<T>(Transform room, string name, Action<T> configure, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(room, false);
            var target = go.AddComponent<T>();
            Engine.FillPlaceholders(target);
            configure(target);
            go.AddComponent<BoxCollider>();
            go.SetActive(active);
            return target;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
