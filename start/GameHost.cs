/*
 * GameHost drives the game from text commands: call Boot once, then Execute once per line. Execute
 * parses the words, turns each command into queued input, direct handler calls, signals or scene
 * changes, and then advances exactly one frame with Engine.Step. quit, wait, tree and unknown
 * commands return before that step. Any exception, including one from a missing or malformed
 * argument, is logged and the step still runs. Click, Pointer and Drag call the handlers directly
 * after the same CanvasGroup check the event system applies, while ScreenTouch goes through the
 * queued touch input.
 */
using System;
using System.Globalization;
using System.Linq;
using CocoPlay;
using Game;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;

/// <summary>
/// The engine's part of the start: it boots the main controller, runs frames, and turns the
/// host's commands into the input the engine would deliver. All results come from the game.
/// </summary>
public class GameHost
{
    public void Boot()
    {
        Engine.Reset();
        // The game runs as the Android phone it is made for, so its device branches call the plug-in.
        Application.platform = RuntimePlatform.Android;
        CocoMainController.Boot();
        Engine.Step();
    }

    /// <summary>Runs one command; returns false on quit.</summary>
    public bool Execute(string line)
    {
        // Split drops empty entries, so extra spaces are ignored and a blank line does nothing.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // InvariantCulture makes "0.5" parse the same way in every locale.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        // As in the engine, an exception in an input handler is printed and the frame goes on.
        try
        {
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    // wait advances by the given seconds and skips the extra frame step.
                    Engine.Update(Number(1));
                    return true;
                case "click":
                    Click(words[1]);
                    break;
                case "tap":
                    // With a name, each handler gets down, up and click in that order; with no
                    // name, a tap is a screen-centre touch with no movement.
                    if (words.Length > 1) Pointer(words[1], (h, e) => { (h as IPointerDownHandler)?.OnPointerDown(e); (h as IPointerUpHandler)?.OnPointerUp(e); (h as IPointerClickHandler)?.OnPointerClick(e); });
                    else ScreenTouch(Vector2.zero);
                    break;
                case "drag":
                    // "drag Knob 10 20" drags the named object by (10, 20), while "drag 10 20"
                    // moves a screen-centre touch by (10, 20).
                    if (words.Length > 3) Drag(words[1], new Vector2(Number(2), Number(3)));
                    else ScreenTouch(new Vector2(Number(1), Number(2)));
                    break;
                case "pinch":
                    CocoRoot.GetInstance<GameFingerGestureControl>().Pinch(Number(1));
                    break;
                case "pan":
                    CocoRoot.GetInstance<GameFingerGestureControl>().TwoFingerDrag(new Vector2(Number(1), Number(2)));
                    break;
                case "down":
                case "move":
                case "up":
                    var phase = words[0] == "down" ? TouchPhase.Began : words[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
                    Input.QueuePointer(phase, new Vector2(Number(1), Number(2)));
                    break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    Input.QueueKey(key);
                    // Escape is queued as a key and is also passed straight to the back-button
                    // service.
                    if (key == KeyCode.Escape) CocoRoot.GetInstance<BackButtonService>().HandleBackButton();
                    break;
                case "scene":
                    CocoMainController.EnterScene((CocoSceneID)Enum.Parse(typeof(CocoSceneID), words[1], true));
                    break;
                case "ad":
                    // Any word other than "shown" dispatches the closed signal, in both cases with
                    // success set.
                    var result = new TabTale.Publishing.LocationResult { success = true };
                    if (words[1] == "shown") CocoRoot.GetInstance<LocationShownSignal>().Dispatch(result);
                    else CocoRoot.GetInstance<LocationClosedSignal>().Dispatch(result);
                    break;
                case "tree":
                    Engine.Print(Engine.Tree().TrimEnd());
                    return true;
                default:
                    Engine.Print("unknown command: " + words[0]);
                    return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Engine.Step();
        return true;
    }

    /// <summary>Presses and releases the button with this key in the newest popup, else in the scene;
    /// with none there, the blank placeholder button of that popup or scene.</summary>
    private void Click(string key)
    {
        GameObject root = (GameObject)CocoMainController.TopPopup?.gameObject ?? CocoMainController.Instance.CurrentScene?.gameObject;
        // With a popup open, only that popup's buttons are searched; otherwise every active button
        // in the scene is.
        var scope = CocoMainController.TopPopup != null ? CocoMainController.TopPopup.GetComponentsInChildren<CocoUINormalButton>()
            : UnityEngine.Object.FindObjectsOfType<CocoUINormalButton>();
        var button = scope.FirstOrDefault(b => b.ButtonKey == key);
        if (button == null && root != null)
        {
            // The button is added while its object is inactive, so its id or key is set before the
            // object becomes active.
            var go = Engine.CreatePlaceholder(key);
            go.transform.SetParent(root.transform, false);
            go.SetActive(false);
            button = go.AddComponent<CocoUINormalButton>();
            CocoUIButtonID id;
            // A key that names a CocoUIButtonID other than None sets ButtonID; any other key is
            // kept as ButtonKey.
            if (Enum.TryParse(key, out id) && id != CocoUIButtonID.None) button.ButtonID = id;
            else button.ButtonKey = key;
            go.SetActive(true);
        }
        if (button == null || Blocked(button.gameObject))
        {
            Engine.Print("[input] " + key + " does not take clicks now");
            return;
        }
        var data = new PointerEventData(EventSystem.current) { position = Vector2.zero };
        button.OnPointerDown(data);
        button.OnPointerUp(data);
        button.OnPointerClick(data);
    }

    /// <summary>
    /// Only active objects are matched, and the first one found with that name is used.
    /// </summary>
    private static GameObject FindActive(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    /// <summary>The engine sends no pointer events through a CanvasGroup that blocks none.</summary>
    private static bool Blocked(GameObject go) => go.GetComponentsInParent<CanvasGroup>().Any(g => !g.blocksRaycasts);

    private void Pointer(string name, Action<Component, PointerEventData> send)
    {
        var go = FindActive(name);
        if (go == null || Blocked(go))
        {
            Engine.Print("[input] " + name + (go == null ? " is not in the scene" : " does not take taps now"));
            return;
        }
        // The event position is the object's screen point as seen through the main camera.
        var data = new PointerEventData(EventSystem.current) { position = (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) };
        foreach (var handler in go.GetComponents<Component>().Where(c => c is IEventSystemHandler).ToList())
            send(handler, data);
    }

    private void Drag(string name, Vector2 delta)
    {
        Pointer(name, (h, e) =>
        {
            (h as IPointerDownHandler)?.OnPointerDown(e);
            (h as IBeginDragHandler)?.OnBeginDrag(e);
            // The same event data moves on to the end position, so for a start at (300, 200) with
            // delta (10, 0), OnDrag, OnEndDrag and OnPointerUp all see (310, 200).
            e.delta = delta;
            e.position += delta;
            (h as IDragHandler)?.OnDrag(e);
            (h as IEndDragHandler)?.OnEndDrag(e);
            (h as IPointerUpHandler)?.OnPointerUp(e);
        });
    }

    /// <summary>A touch on the screen's centre that moves by delta before it lifts.</summary>
    private void ScreenTouch(Vector2 delta)
    {
        var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.QueuePointer(TouchPhase.Began, center);
        // Each phase gets its own frame, so the game reads Began and Moved on separate frames.
        Engine.Step();
        if (delta != Vector2.zero)
        {
            Input.QueuePointer(TouchPhase.Moved, center + delta);
            Engine.Step();
        }
        // Ended is left queued; the step at the end of Execute delivers it.
        Input.QueuePointer(TouchPhase.Ended, center + delta);
    }
}
