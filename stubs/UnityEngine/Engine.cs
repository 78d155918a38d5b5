// Stand-in for the engine's player loop: frames of 1/30 s, life-cycle calls, coroutines, Invoke,
// destruction at the end of the frame, cloning (Instantiate), blank placeholders and scene loading.
// The console host and the tests drive it through Engine.Step / Engine.Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame has this fixed length here, whereas in Unity the length of a frame follows
        /// real time.
        /// </summary>
        public const float FrameSeconds = 1f / 30f;
        internal enum Phase { Update, EndOfFrame }
        internal sealed class Invocation
        {
            public readonly string method; public float due; public readonly float repeat;
            public Invocation(string method, float due, float repeat) { this.method = method; this.due = due; this.repeat = repeat; }
        }

        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(float at, Object obj)> delayedDestroy = new List<(float, Object)>();

        /// <summary>Where Debug and the stand-ins print; the host and the tests may replace it.</summary>
        public static Action<string> Output = s => Console.WriteLine(s);
        public static void Print(string line) => Output?.Invoke(line);

        /// <summary>Called after a scene's old root objects are gone and before its new ones are made.</summary>
        public static string CurrentScene { get; private set; } = "";

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            Time.Advance(FrameSeconds);
            Input.BeginFrame();
            if (pendingLoad != null) { var load = pendingLoad; pendingLoad = null; load(); }
            RunStarts();
            // FixedUpdate runs exactly once per frame, just before Update, whereas Unity runs it
            // on its own fixed timestep, zero or more times per frame.
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "FixedUpdate");
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            RunInvokes();
            RunCoroutines(Phase.Update);
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            RunStarts();
            foreach (var d in delayedDestroy.Where(d => d.at <= Time.time + 1e-4f).ToList()) { delayedDestroy.Remove(d); destroyQueue.Add(d.obj); }
            FlushDestroyed(); // before rendering, so a destroyed object's coroutine does not reach the end of the frame
            RunCoroutines(Phase.EndOfFrame);
            FlushDestroyed();
            Input.EndFrame();
        }

        /// <summary>Start for each awake behaviour that has not started: at the frame's start, and again before the
        /// end-of-frame coroutines for those added during the frame, as the engine does.</summary>
        static void RunStarts()
        {
            foreach (var mb in Live()) if (!mb.started && mb.isActiveAndEnabled && mb.awoken) { mb.started = true; Call(mb, "Start"); }
        }

        /// <summary>Runs frames for the given seconds of unscaled time (at least one frame).</summary>
        public static void Update(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Destroys every object and clears the clock, input and loaded assets (for a fresh start).</summary>
        public static void Reset()
        {
            foreach (var go in allObjects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            allObjects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); delayedDestroy.Clear();
            Time.ResetClock(); Input.Clear(); Resources.Clear();
            CurrentScene = "";
            pendingLoad = null;
        }

        static Action pendingLoad;

        /// <summary>Loads a scene at the start of the next frame, as the engine does: every root object not kept
        /// by DontDestroyOnLoad is destroyed, the scene's blank cameras are made, then build creates the
        /// scene's root objects.</summary>
        public static void LoadScene(string sceneName, Action build) => pendingLoad = () => Load(sceneName, build);

        static void Load(string sceneName, Action build)
        {
            foreach (var go in allObjects.Where(g => g.transform.parent == null && !g.persistent && !g.destroyed).ToList()) DestroyNow(go);
            CurrentScene = sceneName;
            var rig = new GameObject("CameraRig");
            var main = new GameObject("Main Camera") { tag = "MainCamera" };
            main.transform.SetParent(rig.transform, false);
            main.transform.localPosition = new Vector3(0, 0, -10);
            main.AddComponent<Camera>();
            var ui = new GameObject("UICamera") { tag = "UICamera" };
            ui.AddComponent<Camera>().orthographic = true;
            build?.Invoke();
        }

        internal static IEnumerable<GameObject> SceneObjects() => allObjects.Where(g => !g.destroyed && !g.IsAsset).ToList();
        static List<MonoBehaviour> Live() => behaviours.Where(b => !b.destroyed).ToList();

        internal static IEnumerable<GameObject> Hierarchy(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy && !root.IsAsset) yield break;
            yield return root;
            foreach (var c in root.transform.children.ToArray())
                if (!c.destroyed && (includeInactive || c.gameObject.activeSelf))
                    foreach (var g in Hierarchy(c.gameObject, includeInactive)) yield return g;
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
            return null;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a life-cycle or message method by name, private or public; an exception is printed and the loop goes on.</summary>
        internal static object Call(Component target, string method, object arg = null)
        {
            var key = (target.GetType(), method);
            if (!methodCache.TryGetValue(key, out var m)) methodCache[key] = m = FindMethod(target.GetType(), method);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static string IteratorMethodName(IEnumerator e)
        {
            string n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            behaviours.Add(mb);
            if (!c.gameObject.IsAsset && c.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.IsAsset) return;
            void Walk(GameObject g)
            {
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed) continue;
                    if (active) Awaken(mb);
                    else
                    {
                        if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
                foreach (var c in g.transform.children.ToList()) if (c.gameObject.activeSelf && !c.destroyed) Walk(c.gameObject);
            }
            Walk(go);
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var c in go.transform.children.ToArray()) DestroyNow(c.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var comp in go.components.ToArray()) DestroyComponent(comp, active);
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                go.destroyed = true;
                allObjects.Remove(go);
            }
            else if (obj is Transform) DestroyNow(((Transform)obj).gameObject);
            else if (obj is Component comp)
            {
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (active && mb.enabled && mb.awoken) Call(mb, "OnDisable");
                mb.StopAllCoroutines();
                mb.invocations.Clear();
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        static void RunInvokes()
        {
            foreach (var mb in Live())
                foreach (var inv in mb.invocations.Where(i => i.due <= Time.time + 1e-4f).ToList())
                {
                    if (inv.repeat > 0) inv.due += inv.repeat; else mb.invocations.Remove(inv);
                    if (mb.destroyed) break;
                    Call(mb, inv.method);
                }
        }

        static void RunCoroutines(Phase phase)
        {
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            foreach (var co in coroutines.ToList())
                if (!co.owner.destroyed && co.Ready(phase)) co.Step(phase);
        }

        // ---- cloning -------------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, position, rotation);
            if (original is Component comp)
            {
                var copy = CloneTree(comp.gameObject, parent, position, rotation);
                int index = comp.gameObject.components.IndexOf(comp);
                return copy.components[index];
            }
            var o = original.CloneAsset();
            o.ResetId();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyObjects(source, map);
            copy.name = source.name + "(Clone)";
            copy.asset = false;
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && pair.Value is Component to && from is not Transform) CopyFields(from, to, map);
            // A prefab's button calls on its own components (added by its builder) are its saved calls: the clone keeps them, aimed at its own parts.
            if (source.IsAsset)
                foreach (var pair in map.ToList())
                    if (pair.Key is UI.Button from && pair.Value is UI.Button to) from.onClick.CopyCallsTo(to.onClick, o => map.TryGetValue(o, out var m) ? m : null);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (source.IsAsset && source.placeholder)
                foreach (var g in Hierarchy(copy, true).ToList())
                    foreach (var c in g.components.ToList()) FillPlaceholders(c);
            if (copy.activeInHierarchy)
                ActivationChanged(copy, true);
            return copy;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, placeholder = source.placeholder };
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localScale = st.localScale; t.localEulerAngles = st.localEulerAngles;
            if (st is RectTransform sr && t is RectTransform tr) { tr.sizeDelta = sr.sizeDelta; tr.pivot = sr.pivot; tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; }
            map[st] = t;
            foreach (var c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.Attach(go);
                go.components.Add(n);
                if (n is MonoBehaviour mb) { mb.enabled = ((Behaviour)c).enabled; behaviours.Add(mb); }
                else if (n is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                map[c] = n;
            }
            foreach (var child in st.children)
            {
                if (child.destroyed) continue;
                var cc = CopyObjects(child.gameObject, map);
                cc.transform.parentValue = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && !f.Name.Contains('<') &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true);

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in AllFields(from.GetType()))
            {
                if (f.DeclaringType == typeof(MonoBehaviour)) continue; // its coroutines and invocations are its own
                bool engineOwned = f.DeclaringType.Namespace != null && f.DeclaringType.Namespace.StartsWith("UnityEngine");
                if (!engineOwned && !Serialized(f)) continue;
                object v = f.GetValue(from);
                f.SetValue(to, Remap(v, map, f.FieldType));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map, Type type)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
            {
                var n = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) n.SetValue(Remap(arr.GetValue(i), map, null), i);
                return n;
            }
            if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list) n.Add(Remap(x, map, null));
                return n;
            }
            // Any value that is not an engine object, or an array or list of them, is returned as
            // it is, so the clone shares serializable class instances and other lists with its
            // original, whereas Unity's Instantiate gives the clone its own copies.
            return v;
        }

        // ---- blank placeholders --------------------------------------------------------------

        /// <summary>Gives each public or [SerializeField] engine-object field that is still null a blank placeholder.</summary>
        public static void FillPlaceholders(Component c)
        {
            foreach (var f in AllFields(c.GetType()))
            {
                if (!Serialized(f) || !typeof(Object).IsAssignableFrom(f.FieldType) || Object.Alive((Object)f.GetValue(c))) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(c, BlankChild(c.gameObject, f.Name));
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                {
                    var child = BlankChild(c.gameObject, f.Name);
                    f.SetValue(c, child.GetComponent(f.FieldType));
                }
                else if (!typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    f.SetValue(c, Resources.Blank(f.FieldType, f.Name));
            }
        }

        internal static GameObject BlankChild(GameObject parent, string name)
        {
            var go = new GameObject(name) { placeholder = true };
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        internal static Component BlankComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            return go.AddComponent(type);
        }

        /// <summary>Makes a blank placeholder object: lookups inside it give blank children and components.</summary>
        public static GameObject CreatePlaceholder(string name, bool isAsset = false) => new GameObject(name, isAsset) { placeholder = true };

        /// <summary>Prints a tree of the scene's objects, one per line, indented by depth.</summary>
        public static string Tree()
        {
            var sb = new System.Text.StringBuilder();
            void Walk(Transform t, int depth)
            {
                var comps = string.Join(",", t.gameObject.components.Skip(1).Where(c => !c.destroyed).Select(c => c.GetType().Name));
                sb.Append(new string(' ', depth * 2)).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (inactive)")
                  .Append(comps.Length > 0 ? " [" + comps + "]" : "").Append('\n');
                foreach (var c in t.children) if (!c.destroyed) Walk(c, depth + 1);
            }
            foreach (var r in SceneObjects().Where(g => g.transform.parent == null)) Walk(r.transform, 0);
            return sb.ToString();
        }
    }
}
