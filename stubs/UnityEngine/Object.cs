// Stand-in for the Unity engine (UnityEngine): objects, components and the transform hierarchy.
// It draws nothing; it holds the scene's objects and sends them Unity's messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        public static implicit operator bool(Object o) { return !IsNull(o); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Engine.Clone(source, null, map);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            Engine.Wake(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Destruction is immediate here and sends no OnDisable or OnDestroy. Unity delays it until
        /// after the current Update loop and sends both. So here a destroyed object tests as null
        /// at once, and a destroyed component is gone from GetComponent at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) Engine.DestroyHierarchy(go);
            else if (obj is Component c && !c.destroyed) { c.destroyed = true; c.gameObject.components.Remove(c); Engine.StopCoroutinesOf(c); }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (!IsNull(go)) go.Root().persistent = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, persistent;
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal GameObject Root() { return transform.parent == null ? this : transform.parent.gameObject.Root(); }

        internal void Attach(Component c)
        {
            c.go = this;
            c.name = name;
            if (c is Transform t && t != transform)
            {
                t.CopyFrom(transform);
                components.Remove(transform);
                transform = t;
                components.Insert(0, t);
                return;
            }
            components.Add(c);
            if (c is MonoBehaviour b) Engine.behaviours.Add(b);
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            var before = new List<(GameObject, bool)>();
            foreach (GameObject g in transform.Hierarchy()) before.Add((g, g.activeInHierarchy));
            active = value;
            foreach (var (g, was) in before)
            {
                bool now = g.activeInHierarchy;
                if (was == now || g.isAsset || Engine.building) continue;
                if (now) Engine.WakeObject(g);
                else
                {
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.awoken)
                        {
                            Engine.StopCoroutinesOf(b);
                            if (b.enabled) Engine.Send(b, "OnDisable");
                        }
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (c is MonoBehaviour b && !Engine.building) Engine.WakeBehaviour(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        /// <summary>Calls the named method on every script of this object, as Unity's messages do.</summary>
        public void SendMessage(string methodName)
        {
            // A method that no script has is skipped silently; Unity's SendMessage by default logs
            // an error when nothing receives the message.
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Engine.Send(b, methodName);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Engine.Stop(routine);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal long frame;
        internal double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>Children follow their parent's position; scale and rotation are kept per object.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => parentTransform;

        public Vector3 position
        {
            // A world position is the sum of local positions up the chain. Unity also applies each
            // parent's rotation and scale, so a child of a scaled or rotated parent lands
            // elsewhere there.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            position = world;
        }

        public void Rotate(Vector3 eulerAngles) { localRotation.eulerAngles += eulerAngles; }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localRotation = other.localRotation;
            if (other.parentTransform != null)
            {
                int i = other.parentTransform.children.IndexOf(other);
                other.parentTransform.children[i] = this;
                parentTransform = other.parentTransform;
            }
            children.AddRange(other.children);
            foreach (Transform child in children) child.parentTransform = this;
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return gameObject;
            foreach (Transform child in children.ToArray())
                foreach (GameObject g in child.Hierarchy()) yield return g;
        }

        internal void Detach()
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 anchorMin;
        public Vector2 anchorMax = Vector2.one;
        public Vector2 sizeDelta;

        /// <summary>
        /// Built from sizeDelta alone and centred on the object. Unity's rect also spans the
        /// parent's size between anchorMin and anchorMax and is placed by the pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
