// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objName;

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => instanceId;
        public HideFlags hideFlags { get; set; }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !Alive(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t <= 0) Engine.destroyQueue.Add(obj);
            else Engine.delayedDestroy.Add((Time.time + t, obj));
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // This marks the root of whatever object it is given, whereas Unity's
            // DontDestroyOnLoad works only on a root object and only warns when given a child.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, null, null);
        /// <summary>
        /// worldPositionStays is ignored, so the clone always keeps its local position under the
        /// parent, whereas Unity with true keeps the original's world position.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>()
                  .Concat(Engine.SceneObjects().Where(g => g.activeInHierarchy).OfType<T>()).ToArray();

        internal virtual Object CloneAsset() => (Object)MemberwiseClone();
        internal void ResetId() => Unsafe.SetId(this, ++nextId);
        static class Unsafe
        {
            static readonly FieldInfo idField = typeof(Object).GetField("instanceId", BindingFlags.NonPublic | BindingFlags.Instance);
            public static void SetId(Object o, int id) => idField.SetValue(o, id);
        }
    }

    /// <summary>
    /// Only some of Unity's hide flags are declared here.
    /// </summary>
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool persistent;
        /// <summary>A blank stand-in for missing content: lookups inside it yield blank children and components.</summary>
        internal bool placeholder;
        /// <summary>A prefab asset: not in the scene, its behaviours are not awoken.</summary>
        internal bool asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            asset = isAsset;
            // Every GameObject gets a RectTransform here, whereas Unity gives an ordinary
            // GameObject a plain Transform.
            var tr = new RectTransform();
            tr.Attach(this);
            components.Add(tr);
            if (!isAsset) Engine.allObjects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => Alive(this) && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.asset;
        internal bool IsPlaceholder => placeholder;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (Alive(c) && type.IsInstanceOfType(c)) return c;
            // On a placeholder that is not part of a prefab, a missing component is added and
            // returned instead of null, which Unity never does.
            return placeholder && !IsAsset ? Engine.BlankComponent(this, type) : null;
        }
        public Component GetComponent(string typeName) => components.FirstOrDefault(c => Alive(c) && c.GetType().Name == typeName);
        public T[] GetComponents<T>() => components.Where(c => Alive(c)).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => Alive(c) && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Engine.Hierarchy(this, includeInactive))
                foreach (var c in go.components) if (Alive(c) && c is T t) return t;
            return placeholder ? (T)(object)Engine.BlankComponent(this, typeof(T)) : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = Engine.Hierarchy(this, includeInactive).SelectMany(g => g.components.Where(c => Alive(c)).OfType<T>()).ToArray();
            if (found.Length > 0 || !placeholder || IsAsset) return found;
            var blank = Engine.BlankComponent(this, typeof(T));
            return blank == null ? found : new[] { (T)(object)blank };
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy || t == transform)
                    foreach (var c in t.gameObject.components) if (Alive(c) && c is T r) return r;
            return default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            // includeInactive is ignored, so components on inactive ancestors are always included,
            // whereas Unity leaves them out unless includeInactive is true.
            for (Transform t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.components.Where(c => Alive(c)).OfType<T>());
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string first = name.TrimStart('/').Split('/')[0];
                foreach (var r in Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == first))
                {
                    var t = r.transform.Find(name.TrimStart('/').Substring(first.Length).TrimStart('/'));
                    if (t != null) return t.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindGameObjectWithTag(string tag) => Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        GameObject owner;
        internal void Attach(GameObject go) => owner = go;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public Component GetComponent(string type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject != null && gameObject.activeInHierarchy && !destroyed && this is MonoBehaviour mb && mb.awoken)
                    Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledValue && Alive(this) && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            Engine.coroutines.Add(co);
            co.Step(Engine.Phase.Update);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.ToArray()) if (co.root == routine) co.Stop();
        }
        public void StopAllCoroutines() { foreach (var co in coroutines.ToArray()) co.Stop(); }

        public void Invoke(string methodName, float time) => invocations.Add(new Engine.Invocation(methodName, Time.time + time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invocations.Add(new Engine.Invocation(methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => invocations.Clear();
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>A running coroutine: a stack of enumerators stepped by the player loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        float waitUntil = -1, waitUntilReal = -1;
        Engine.Phase waitPhase = Engine.Phase.Update;
        Coroutine waitFor;
        int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            methodName = Engine.IteratorMethodName(routine);
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready(Engine.Phase phase)
        {
            if (done || phase != waitPhase || Time.frameCount < resumeFrame) return false;
            if (waitUntil >= 0 && Time.time < waitUntil - 1e-4f) return false;
            if (waitUntilReal >= 0 && Time.unscaledTime < waitUntilReal - 1e-4f) return false;
            if (waitFor != null && !waitFor.done) return false;
            return true;
        }

        internal void Step(Engine.Phase phase)
        {
            waitUntil = waitUntilReal = -1; waitFor = null; waitPhase = Engine.Phase.Update;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more) { stack.Pop(); continue; }
                object cur = top.Current;
                resumeFrame = Time.frameCount + 1;
                switch (cur)
                {
                    case null: return;
                    case WaitForSeconds w: waitUntil = Time.time + w.seconds; return;
                    case WaitForSecondsRealtime w: waitUntilReal = Time.unscaledTime + w.seconds; return;
                    case WaitForEndOfFrame _: waitPhase = Engine.Phase.EndOfFrame; resumeFrame = Time.frameCount; return;
                    // This resumes at the next frame's Update-phase step, the same as yielding
                    // null, whereas Unity resumes after the next physics step.
                    case WaitForFixedUpdate _: return;
                    case Coroutine c: if (!c.done) { waitFor = c; resumeFrame = Time.frameCount; return; } continue;
                    case IEnumerator e: stack.Push(e); continue;
                    // Any other yielded value waits only one frame, whereas Unity waits on an
                    // AsyncOperation until it is done.
                    default: return;
                }
            }
            if (stack.Count == 0) Stop();
        }
    }
}
