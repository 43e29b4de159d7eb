// Stand-in for the Unity engine: the player loop (frames, life cycle, coroutines, Invoke, input,
// deferred Destroy, scene loads from build settings). Engine is what the host (example/) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double due;
        internal int notBeforeFrame;
        internal bool endOfFrame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly 0.02 s, so Time is frame × 0.02 and Run(1) steps 50
        /// frames. Unity instead measures each frame's length from real time.
        /// </summary>
        const double FrameTime = 0.02;
        static readonly List<(string name, Action build)> buildSettings = new List<(string, Action)>();
        static readonly List<GameObject> sceneRoots = new List<GameObject>();
        static readonly List<GameObject> keptRoots = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Action> input = new List<Action>();
        static readonly HashSet<string> keysDown = new HashSet<string>();
        static int building, frame, sceneRequest = -1;

        internal static double Time { get; private set; }
        internal static int ActiveScene { get; private set; } = -1;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Adds a scene to the build settings; build creates its objects.</summary>
        public static void AddScene(string name, Action build) { buildSettings.Add((name, build)); }

        internal static string SceneName(int index) { return index < 0 ? "" : buildSettings[index].name; }

        /// <summary>Everything in the loaded scenes, kept objects first.</summary>
        public static IEnumerable<GameObject> Roots { get { return keptRoots.Concat(sceneRoots).ToList(); } }

        /// <summary>Destroys every object and clears all engine state, build settings and PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots) DestroyNow(root);
            sceneRoots.Clear(); keptRoots.Clear(); routines.Clear(); invokes.Clear(); toDestroy.Clear();
            input.Clear(); keysDown.Clear(); buildSettings.Clear(); PlayerPrefs.DeleteAll();
            building = 0; frame = 0; Time = 0; sceneRequest = -1; ActiveScene = -1; QuitRequested = false;
            RenderTexture.active = null;
        }

        /// <summary>The key (a lower-case name) is down in the next frame.</summary>
        public static void PressKey(string key) { input.Add(() => keysDown.Add(key)); }

        /// <summary>A mouse click on the object in the next frame: OnMouseDown, if active with an enabled Collider2D.</summary>
        public static void Click(GameObject target)
        {
            input.Add(() =>
            {
                Collider2D collider = target.GetComponent<Collider2D>();
                if (target && target.activeInHierarchy && collider != null && collider.enabled)
                    foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>()) b.Call("OnMouseDown");
            });
        }

        /// <summary>A click on the button in the next frame; it runs onClick if the button is active and enabled.</summary>
        public static void Press(UI.Button button)
        {
            input.Add(() =>
            {
                if (button && button.enabled && button.gameObject.activeInHierarchy) Guard(button.onClick.Invoke);
            });
        }

        public static void Run(double seconds)
        {
            for (int n = 0; n < Math.Max(1, (int)Math.Round(seconds / FrameTime)); n++) Frame();
        }

        public static void Frame()
        {
            frame++;
            Time = frame * FrameTime;
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && b.enabled && Live(b)) { b.started = true; b.Call("Start"); }
            List<Action> events = input.ToList();
            input.Clear();
            foreach (Action e in events) e();
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.enabled && Live(b)) b.Call("Update");
            foreach (Coroutine c in routines.ToList())
                if (!c.endOfFrame && frame >= c.notBeforeFrame && Time >= c.due - 1e-6) Resume(c);
            foreach (var i in invokes.ToList())
                if (Time >= i.due - 1e-6)
                {
                    invokes.Remove(i);
                    if (i.owner) i.owner.Call(i.method);
                }
            foreach (Coroutine c in routines.ToList())
                if (c.endOfFrame) Resume(c);
            foreach (Object o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
            keysDown.Clear();
            if (sceneRequest >= 0) LoadNow();
        }

        static bool Live(Component c) { return c && c.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject root in Roots) Collect(root.transform, found);
            return found;
        }

        static void Collect(Transform t, List<MonoBehaviour> found)
        {
            if (!t.gameObject.activeSelf) return;
            found.AddRange(t.gameObject.components.OfType<MonoBehaviour>());
            foreach (Transform child in t.children) Collect(child, found);
        }

        internal static bool KeyDown(string key) { return keysDown.Contains(key); }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("Exception: " + e);
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c) { routines.Remove(c); }

        static void Resume(Coroutine c)
        {
            if (!routines.Contains(c)) return;
            if (!Live(c.owner)) { routines.Remove(c); return; }
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more) { routines.Remove(c); return; }
            object wait = c.routine.Current;
            c.endOfFrame = wait is WaitForEndOfFrame;
            // Any other yielded value, such as a nested IEnumerator or another Coroutine, waits a
            // single frame here, whereas Unity waits until that nested routine finishes.
            c.due = Time + (wait is WaitForSeconds w ? w.seconds : 0);
            c.notBeforeFrame = frame + 1;
        }

        internal static void DropInactiveRoutines() { routines.RemoveAll(c => !Live(c.owner)); }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, Time + delay)); }

        // ---- hierarchy ----

        internal static void AddRoot(GameObject go) { sceneRoots.Add(go); }

        internal static void Keep(GameObject go)
        {
            if (sceneRoots.Remove(go)) keptRoots.Add(go);
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            Detach(t);
            t.parentTransform = parent;
            if (parent is null) sceneRoots.Add(t.gameObject); else parent.children.Add(t);
            Awaken(t.gameObject);
        }

        static void Detach(Transform t)
        {
            if (t.parentTransform is null) { sceneRoots.Remove(t.gameObject); keptRoots.Remove(t.gameObject); }
            else t.parentTransform.children.Remove(t);
        }

        internal static GameObject FindWithTag(string tag)
        {
            foreach (GameObject root in Roots)
            {
                GameObject found = FindWithTag(root.transform, tag);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindWithTag(Transform t, string tag)
        {
            if (!t.gameObject.activeSelf) return null;
            if (t.gameObject.tag == tag) return t.gameObject;
            foreach (Transform child in t.children)
            {
                GameObject found = FindWithTag(child, tag);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Awake, in component order, for every behaviour that is now active in the hierarchy.</summary>
        internal static void Awaken(GameObject go)
        {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken && b) { b.awoken = true; b.Call("Awake"); }
            foreach (Transform child in go.transform.children.ToList()) Awaken(child.gameObject);
        }

        internal static void MarkForDestroy(Object o) { if (!(o is null)) toDestroy.Add(o); }

        static void DestroyNow(Object o)
        {
            if (o is GameObject go && !go.destroyed)
            {
                Detach(go.transform);
                MarkDestroyed(go.transform);
            }
            o.destroyed = true;
        }

        static void MarkDestroyed(Transform t)
        {
            t.gameObject.destroyed = true;
            foreach (Component c in t.gameObject.components) c.destroyed = true;
            foreach (Transform child in t.children) MarkDestroyed(child);
        }

        /// <summary>Deep copy of a GameObject tree: public fields and settable properties of each component,
        /// references inside the tree pointed at the copies, events and lists copied.</summary>
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            building++;
            GameObject clone = CopyTree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from) CopyMembers(from, (Component)pair.Value, map);
            clone.name = original.name + "(Clone)";
            Reparent(clone.transform, parent);
            if (position.HasValue) clone.transform.position = position.Value;
            building--;
            Awaken(clone);
            return clone;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children)
                Reparent(CopyTree(child.gameObject, map).transform, copy.transform);
            return copy;
        }

        static void CopyMembers(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Only public fields and public read-write properties are copied. Unity's Instantiate
            // also copies private fields marked SerializeField, which are left at their defaults
            // in the clone here.
            foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            foreach (PropertyInfo p in from.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if (p.CanRead && p.CanWrite && p.DeclaringType != typeof(Object) && p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(Transform) && p.GetIndexParameters().Length == 0)
                    p.SetValue(to, CopyValue(p.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            if (value is Events.UnityEvent e) return e.Copy();
            // Arrays are not generic types, so an array is shared between original and clone
            // rather than copied as Unity does. Copied lists keep their original elements, which
            // are not pointed at the copies inside the tree.
            if (value is IList list && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), list);
            return value;
        }

        // ---- scenes ----

        internal static void RequestLoad(int index) { sceneRequest = index; }

        static void LoadNow()
        {
            int index = sceneRequest;
            sceneRequest = -1;
            foreach (GameObject root in sceneRoots.ToList()) DestroyNow(root);
            DropInactiveRoutines();
            ActiveScene = index;
            building++;
            try { buildSettings[index].build(); }
            finally { building--; }
            foreach (GameObject root in Roots) Awaken(root);
        }
    }
}
