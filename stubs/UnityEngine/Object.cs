// Stand-in for the Unity engine: objects, components, behaviours and the scene hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) { return Alive(a) ? ReferenceEquals(a, b) : !Alive(b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        static bool Alive(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o) { Engine.MarkForDestroy(o); }

        /// <summary>
        /// Passing a Component fails the cast here, while Unity accepts a component and keeps its
        /// GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { Engine.Keep((GameObject)o); }

        public static GameObject Instantiate(GameObject original, Transform parent) { return Engine.Clone(original, parent, null); }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject clone = Engine.Clone(original, parent, position);
            clone.transform.rotation = rotation;
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new RectTransform());
            Engine.AddRoot(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Activation only sends Awake to behaviours not yet awoken. Unity also sends OnEnable
            // on activation and OnDisable on deactivation, neither of which this stub ever calls.
            if (value) Engine.Awaken(this); else Engine.DropInactiveRoutines();
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default(T);
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T AddComponent<T>() where T : Component, new()
        {
            if (transform is T t) return t;
            T c = new T();
            Attach(c);
            Engine.Awaken(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public static GameObject FindWithTag(string tag) { return Engine.FindWithTag(tag); }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }
        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }

        // Awake, Start, Update, OnMouseDown and invoked methods are found by name, private or public.
        internal void Call(string method)
        {
            // Unity starts an IEnumerator Start as a coroutine. Here such a method is invoked and
            // its enumerator discarded, so its body never runs.
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (m != null) Engine.Guard(() => m.Invoke(this, null));
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get { return parentTransform; } }
        public Transform GetChild(int index) { return children[index]; }

        // World position: the parents' offsets added up (the stand-in has no rotation or scale of positions).
        public Vector3 position
        {
            get { return (parentTransform is null ? Vector3.zero : parentTransform.position) + localPosition; }
            set { localPosition = value - (parentTransform is null ? Vector3.zero : parentTransform.position); }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            Engine.Reparent(this, newParent);
            position = world;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform is null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(index, this);
        }

        public void DetachChildren() { foreach (Transform child in new List<Transform>(children)) Engine.Reparent(child, null); }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public class Collider2D : Behaviour { }
}
