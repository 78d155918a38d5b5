// Stand-in for the LeanTween tweening library: tweens of position, scale, rotation, alpha and values that run on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This stub has only seven ease types, while the real LeanTweenType also has cubic, sine and
/// bounce eases and loop types such as pingPong; notUsed and linear both fall to the default branch
/// of LeanTween.Ease, which returns t unchanged.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeOutBack,
    easeOutElastic
}

/// <summary>One tween: what it changes, from and to, its timing, loops and callbacks.</summary>
public class LTDescr
{
    internal enum Kind { Move, MoveLocal, MoveLocalX, MoveLocalY, Scale, ScaleX, ScaleY, RotateLocal, RotateY, RotateAroundLocal, Alpha, Value, DelayedCall }

    internal readonly Kind kind;
    internal bool started, paused, removed;
    internal Vector3 from, to;
    bool fromGiven, pingPong, repeatSet, reversed;
    int legsDone;
    float passed;
    Vector3 exactTarget, axis;
    float lastAngle;
    Func<float> getAlpha;
    Action<float> setAlpha;

    public int id { get; }
    public GameObject gameObject { get; }
    public float time { get; private set; }
    public float delay { get; private set; }
    /// <summary>Legs to play: 0 or 1 once, n legs, -1 forever.</summary>
    public int loopCount { get; private set; }
    public LeanTweenType tweenType { get; private set; } = LeanTweenType.linear;
    public bool useEstimatedTime { get; private set; }
    public Action onComplete;
    public Action<float> onUpdateFloat;
    public Action<Vector3> onUpdateVector3;

    internal LTDescr(int id, Kind kind, GameObject gameObject, Vector3 to, float time)
    {
        this.id = id;
        this.kind = kind;
        this.gameObject = gameObject;
        this.to = to;
        this.time = time;
    }

    internal bool NeedsObject => kind != Kind.DelayedCall;
    bool IsFloat => kind != Kind.Move && kind != Kind.MoveLocal && kind != Kind.Scale && kind != Kind.RotateLocal;

    internal LTDescr From(Vector3 value)
    {
        from = value;
        fromGiven = true;
        return this;
    }

    internal LTDescr Around(Vector3 rotationAxis)
    {
        axis = rotationAxis.normalized;
        return From(Vector3.zero);
    }

    public LTDescr setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        tweenType = ease;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool ignore)
    {
        useEstimatedTime = ignore;
        return this;
    }

    /// <summary>Goes there and back forever, or for the legs given by setRepeat.</summary>
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        if (!repeatSet) loopCount = -1;
        return this;
    }

    /// <summary>Plays the tween this many times (ping-pong: legs); -1 forever.</summary>
    public LTDescr setRepeat(int count)
    {
        loopCount = count;
        repeatSet = true;
        return this;
    }

    public LTDescr setOnComplete(Action callback)
    {
        onComplete = callback;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> callback)
    {
        onUpdateFloat = callback;
        return this;
    }

    public LTDescr setOnUpdateVector3(Action<Vector3> callback)
    {
        onUpdateVector3 = callback;
        return this;
    }

    /// <summary>Advances by dt seconds; true when the tween has ended.</summary>
    internal bool Advance(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0) return false;
            dt = -delay;
            delay = 0;
            Begin();
        }
        passed += dt;
        while (passed >= time)
        {
            legsDone++;
            bool last = loopCount >= 0 && legsDone >= Math.Max(1, loopCount);
            Apply(1f);
            if (last) return true;
            if (time <= 0) { passed = 0; return false; }
            passed -= time;
            if (pingPong) reversed = !reversed;
            else lastAngle = 0;
        }
        Apply(passed / time);
        return false;
    }

    void Begin()
    {
        started = true;
        if (kind == Kind.Alpha) (getAlpha, setAlpha) = LeanTween.AlphaAccess(gameObject);
        if (!fromGiven) from = Read();
        exactTarget = to;
        if (kind == Kind.RotateLocal || kind == Kind.RotateY)
            to = new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
    }

    static float Closest(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return from + d;
    }

    void Apply(float ratio)
    {
        float t = reversed ? 1f - ratio : ratio;
        Vector3 v = ratio < 1f ? Vector3.LerpUnclamped(from, to, LeanTween.Ease(tweenType, t)) : reversed ? from : exactTarget;
        Write(v);
        onUpdateFloat?.Invoke(IsFloat ? v.x : t);
        onUpdateVector3?.Invoke(v);
    }

    Vector3 Read()
    {
        if (!NeedsObject) return Vector3.zero;
        Transform tr = gameObject.transform;
        switch (kind)
        {
            case Kind.Move: return tr.position;
            case Kind.MoveLocal: return tr.localPosition;
            case Kind.MoveLocalX: return new Vector3(tr.localPosition.x, 0, 0);
            case Kind.MoveLocalY: return new Vector3(tr.localPosition.y, 0, 0);
            case Kind.Scale: return tr.localScale;
            case Kind.ScaleX: return new Vector3(tr.localScale.x, 0, 0);
            case Kind.ScaleY: return new Vector3(tr.localScale.y, 0, 0);
            case Kind.RotateLocal: return tr.localEulerAngles;
            case Kind.RotateY: return new Vector3(tr.eulerAngles.y, 0, 0);
            case Kind.Alpha: return new Vector3(getAlpha(), 0, 0);
            default: return Vector3.zero;
        }
    }

    void Write(Vector3 v)
    {
        if (kind == Kind.Value || kind == Kind.DelayedCall) return;
        Transform tr = gameObject.transform;
        Vector3 p = tr.localPosition, s = tr.localScale, e = tr.eulerAngles;
        switch (kind)
        {
            case Kind.Move: tr.position = v; break;
            case Kind.MoveLocal: tr.localPosition = v; break;
            case Kind.MoveLocalX: tr.localPosition = new Vector3(v.x, p.y, p.z); break;
            case Kind.MoveLocalY: tr.localPosition = new Vector3(p.x, v.x, p.z); break;
            case Kind.Scale: tr.localScale = v; break;
            case Kind.ScaleX: tr.localScale = new Vector3(v.x, s.y, s.z); break;
            case Kind.ScaleY: tr.localScale = new Vector3(s.x, v.x, s.z); break;
            case Kind.RotateLocal: tr.localEulerAngles = v; break;
            case Kind.RotateY: tr.eulerAngles = new Vector3(e.x, v.x, e.z); break;
            case Kind.Alpha: setAlpha(v.x); break;
            case Kind.RotateAroundLocal:
                Vector3 turned = tr.localEulerAngles + axis * (v.x - lastAngle);
                lastAngle = v.x;
                tr.localEulerAngles = new Vector3(Wrap(turned.x, axis.x), Wrap(turned.y, axis.y), Wrap(turned.z, axis.z));
                break;
        }
    }

    static float Wrap(float angle, float axisPart) => axisPart == 0 ? angle : Mathf.Repeat(angle, 360f);
}

/// <summary>Starts, cancels, pauses and resumes tweens; a hidden runner object advances them each frame.</summary>
public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;
    static int lastId;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Move, gameObject, to, time);
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.MoveLocal, gameObject, to, time);
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) => Add(LTDescr.Kind.MoveLocalX, gameObject, new Vector3(to, 0, 0), time);
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => Add(LTDescr.Kind.MoveLocalY, gameObject, new Vector3(to, 0, 0), time);
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.Scale, gameObject, to, time);
    public static LTDescr scaleX(GameObject gameObject, float to, float time) => Add(LTDescr.Kind.ScaleX, gameObject, new Vector3(to, 0, 0), time);
    public static LTDescr scaleY(GameObject gameObject, float to, float time) => Add(LTDescr.Kind.ScaleY, gameObject, new Vector3(to, 0, 0), time);
    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) => Add(LTDescr.Kind.RotateLocal, gameObject, to, time);
    /// <summary>Turns the world Euler y angle to the given angle the short way round.</summary>
    public static LTDescr rotateY(GameObject gameObject, float to, float time) => Add(LTDescr.Kind.RotateY, gameObject, new Vector3(to, 0, 0), time);

    /// <summary>Turns the local rotation by degrees about the axis (added to the local Euler angles).</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float degrees, float time) =>
        Add(LTDescr.Kind.RotateAroundLocal, gameObject, new Vector3(degrees, 0, 0), time).Around(axis);

    /// <summary>Fades the color alpha of the object's graphic (a component with a Color `color`), canvas group or material.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time) => Add(LTDescr.Kind.Alpha, gameObject, new Vector3(to, 0, 0), time);
    public static LTDescr alpha(RectTransform rectTransform, float to, float time) => alpha(rectTransform.gameObject, to, time);

    public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time) =>
        Add(LTDescr.Kind.Value, gameObject, new Vector3(to, 0, 0), time).From(new Vector3(from, 0, 0)).setOnUpdate(onUpdate);

    public static LTDescr delayedCall(float delay, Action callback) =>
        Add(LTDescr.Kind.DelayedCall, null, Vector3.zero, delay).setOnComplete(callback);

    /// <summary>Stops the object's tweens; their on-complete is not called.</summary>
    public static void cancel(GameObject gameObject) => Remove(t => Same(t, gameObject));
    public static void cancel(GameObject gameObject, int id) => Remove(t => t.id == id && Same(t, gameObject));
    public static void cancel(int id) => Remove(t => t.id == id);

    public static void pause(GameObject gameObject) { foreach (var t in tweens) if (Same(t, gameObject)) t.paused = true; }
    public static void resume(GameObject gameObject) { foreach (var t in tweens) if (Same(t, gameObject)) t.paused = false; }

    static bool Same(LTDescr t, GameObject gameObject) => gameObject is not null && ReferenceEquals(t.gameObject, gameObject);

    static void Remove(Predicate<LTDescr> match)
    {
        foreach (var t in tweens) if (match(t)) t.removed = true;
        tweens.RemoveAll(t => t.removed);
    }

    static LTDescr Add(LTDescr.Kind kind, GameObject gameObject, Vector3 to, float time)
    {
        if (kind != LTDescr.Kind.DelayedCall && gameObject is null) throw new ArgumentNullException(nameof(gameObject));
        if (runner == null)
        {
            var go = new GameObject("~LeanTween") { hideFlags = HideFlags.HideInHierarchy };
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        var tween = new LTDescr(++lastId, kind, gameObject, to, time);
        tweens.Add(tween);
        return tween;
    }

    /// <summary>One frame: every running tween advances by deltaTime (unscaledDeltaTime when it ignores time scale).</summary>
    internal static void Update()
    {
        foreach (var t in tweens.ToArray())
        {
            if (t.removed || t.paused) continue;
            if (t.NeedsObject && t.gameObject == null) { t.removed = true; continue; }
            bool done = false;
            try { done = t.Advance(t.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime); }
            catch (Exception e) { Debug.LogException(e); }
            if (!done || t.removed) continue;
            t.removed = true;
            tweens.Remove(t);
            try { t.onComplete?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        tweens.RemoveAll(t => t.removed);
    }

    internal static void RunnerDestroyed(LeanTweenRunner destroyed)
    {
        if (!ReferenceEquals(destroyed, runner)) return;
        runner = null;
        Remove(t => true);
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                float u = t - 1f;
                return 1f + (s + 1f) * u * u * u + s * u * u;
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            default: return t;
        }
    }

    /// <summary>Reads and writes the alpha of the object's UI graphic, sprite renderer, canvas group or renderer material, in that order.</summary>
    internal static (Func<float>, Action<float>) AlphaAccess(GameObject gameObject)
    {
        var graphic = gameObject.GetComponent<Graphic>();
        if (graphic != null) return (() => graphic.color.a, a => graphic.color = WithAlpha(graphic.color, a));
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null) return (() => sprite.color.a, a => sprite.color = WithAlpha(sprite.color, a));
        var group = gameObject.GetComponent<CanvasGroup>();
        if (group != null) return (() => group.alpha, a => group.alpha = a);
        var renderer = gameObject.GetComponent<Renderer>();
        if (renderer != null) return (() => renderer.material.color.a, a => renderer.material.color = WithAlpha(renderer.material.color, a));
        float alpha = 1f;
        return (() => alpha, a => alpha = a);
    }

    static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
}

/// <summary>The hidden object "~LeanTween" whose Update advances the tweens.</summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    void Update() => LeanTween.Update();
    void OnDestroy() => LeanTween.RunnerDestroyed(this);
}
