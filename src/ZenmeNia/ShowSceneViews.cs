/*
 * Create builds the Show scene's objects straight onto its manager's fields by reflection. Field
 * reads a field by name, public or not, and SetField writes one; Blanks makes five named empty
 * children and Blank makes one. The three listed objects are hidden before the countdown component
 * is added, so Unity runs that component's Awake only when the countdown is shown. The arrange
 * panel is scaled so one local unit is one screen pixel, and bear i's icon sits 200 units below
 * mark i.
 */
using System.Linq;
using System.Reflection;
using Game;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The Show scene's objects that no code creates, as the engine's scene holds them: the five
    /// stage positions, the arrange panel with its five position marks and the five bear icons
    /// (one panel unit is one screen pixel; bear i's icon lies 200 below mark i), the five effect
    /// buttons (index 0-4), the countdown (four blank sprites), the camera rig, the luck bag, and
    /// the reward objects, hidden until used.
    /// </summary>
    internal static class ShowSceneViews
    {
        public static void Create(GameObject managerObject)
        {
            var manager = managerObject.GetComponent<GameShowSceneManage>();
            Transform root = managerObject.transform;
            SetField(manager, "bearsPos", Blanks("StagePos", root));
            manager.rainbows = new[] { Blank("rainbow", root) };
            // Field throws NullReferenceException if a name matches no field, because GetField
            // then returns null.
            foreach (var field in new[] { "heart", "countDown", "luckBagParent" })
            {
                Field<GameObject>(manager, field).SetActive(false);
            }
            var countDown = Field<GameObject>(manager, "countDown").AddComponent<GameShowCountDownView>();
            SetField(countDown, "changeSprites", Enumerable.Range(0, 4).Select(i => Resources.Load<Sprite>("countdown_" + i)).ToArray());

            var arrangeParent = Field<GameObject>(manager, "arrangeParent").transform;
            CocoSceneTable.CreateView(typeof(GameShowArrangeView), "ArrangeView", arrangeParent, view =>
            {
                // An orthographic camera shows 2 × orthographicSize world units over Screen.height
                // pixels, so with size 5 and a 1000-pixel screen the scale is 0.01: one panel unit
                // per pixel.
                view.transform.localScale = Vector3.one * (2f * CocoMainController.UICamera.orthographicSize / Screen.height);
                var btnOK = Field<GameObject>(view, "btnOK");
                btnOK.name = "btnArrangeOK";
                Blank("Disabled", btnOK.transform);
                var button = btnOK.AddComponent<CocoUINormalButton>();
                button.handleClick = false;
                button.pressScale.Used = false;
                Transform[] marks = Blanks("BearUIPos", Field<GameObject>(view, "bearUIPosParent").transform);
                SetField(view, "BearUIPos", marks);
                SetField(view, "Bear3DTip", Blanks("Bear3DTip", view.transform));
                for (int i = 0; i < marks.Length; i++)
                {
                    // The lambda captures this per-pass copy; capturing i would give every icon
                    // the loop's final value.
                    int index = i;
                    // For i = 0..4 the marks lie at x = -400, -200, 0, 200, 400, centred on the
                    // panel.
                    marks[i].localPosition = new Vector3(200 * (i - 2), 0, 0);
                    CocoSceneTable.CreateView(typeof(GameShowArrangeBearDragButton), "ArrangeBear" + i, view.transform,
                        icon => ((GameShowArrangeBearDragButton)icon).bearIndex = index).transform.localPosition = marks[i].localPosition + new Vector3(0, -200, 0);
                }
            });

            var effectUIParent = Field<GameObject>(manager, "effectUIParent").transform;
            for (int i = 0; i < 5; i++)
            {
                int index = i;
                CocoSceneTable.CreateView(typeof(GameShowBtnEffect), "BtnEffect" + i, effectUIParent, view => ((GameShowBtnEffect)view).index = index);
            }
            CocoSceneTable.CreateView(typeof(GameShowCameraView), "ShowCameraView", root);
            CocoSceneTable.CreateView(typeof(GameShowLuckBagView), "LuckBag", Field<GameObject>(manager, "luckBagParent").transform);
        }

        private static Transform[] Blanks(string name, Transform parent)
        {
            return Enumerable.Range(0, 5).Select(i => Blank(name + i, parent).transform).ToArray();
        }

        private static GameObject Blank(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
