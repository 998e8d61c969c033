// Stand-in for the Unity engine: the player loop that Unity runs. The host builds scenes through
// RegisterScene, steps frames with Step and sets each frame's input; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static string activeScene = "";
        static string pendingScene;
        static long frame;
        internal static double time;

        /// <summary>Errors and exceptions logged since the last Reset.</summary>
        public static int ErrorCount { get; internal set; }

        public static void RegisterScene(string sceneName, Action build) { scenes[sceneName] = build; }

        /// <summary>Takes a prefab out of the scene: it gets no messages and outlives scene loads.</summary>
        public static void MakeAsset(GameObject prefab)
        {
            foreach (GameObject g in prefab.transform.Hierarchy()) { g.isAsset = true; objects.Remove(g); }
        }

        /// <summary>Destroys every object and forgets all state but the registered scenes.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) DestroyHierarchy(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear();
            pendingScene = null; activeScene = ""; frame = 0; time = 0; ErrorCount = 0;
            AudioListener.pause = false;
            SceneManager.ClearHandlers();
            Input.EndFrame();
        }

        /// <summary>One frame: Start where due, Update, then coroutines, then a requested scene load.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && !b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
            // Only Start and Update are sent in a frame here; Unity also sends FixedUpdate and
            // LateUpdate.
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && Runs(b)) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.frame < frame && time >= c.resumeAt) Advance(c);
            coroutines.RemoveAll(c => c.done);
            behaviours.RemoveAll(b => b.destroyed);
            Input.EndFrame();
            if (pendingScene != null) LoadNow();
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        internal static void RequestScene(string sceneName) { pendingScene = sceneName; }

        static void LoadNow()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(sceneName, out Action build)) { Debug.LogError("Scene '" + sceneName + "' is not registered"); return; }
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parent == null && !g.persistent) DestroyHierarchy(g);
            activeScene = sceneName;
            int first = behaviours.Count;
            building = true;
            try { build(); } finally { building = false; }
            foreach (MonoBehaviour b in behaviours.GetRange(first, behaviours.Count - first)) WakeBehaviour(b);
            SceneManager.RaiseLoaded(new Scene(sceneName));
        }

        internal static void Wake(GameObject root)
        {
            foreach (GameObject g in root.transform.Hierarchy()) if (g.activeInHierarchy) WakeObject(g);
        }

        internal static void WakeObject(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour b)
                {
                    if (!b.awoken) WakeBehaviour(b);
                    else if (b.enabled && g.activeInHierarchy && !b.destroyed) Send(b, "OnEnable");
                }
        }

        internal static void WakeBehaviour(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy || b.gameObject.isAsset) return;
            b.awoken = true;
            Send(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>Calls a script's message by name, public or private; an exception is logged and play goes on.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Advance(Coroutine c)
        {
            c.frame = frame;
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
                c.resumeAt = c.routine.Current is WaitForSeconds w ? time + w.seconds - 1e-6 : 0;
            }
            catch (Exception e) { c.done = true; Debug.LogException(e); }
        }

        internal static void Stop(Coroutine c) { c.done = true; }

        internal static void StopCoroutinesOf(Component owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        /// <summary>
        /// Objects go at once and their scripts get neither OnDisable nor OnDestroy, unlike Unity,
        /// which sends both and removes destroyed objects later in the frame.
        /// </summary>
        internal static void DestroyHierarchy(GameObject root)
        {
            if (root.destroyed) return;
            root.transform.Detach();
            foreach (GameObject g in root.transform.Hierarchy())
            {
                g.destroyed = true;
                foreach (Component c in g.components) { c.destroyed = true; StopCoroutinesOf(c); }
                objects.Remove(g);
            }
        }

        /// <summary>Copies a hierarchy as Instantiate does: new objects and components, public fields
        /// copied (all fields of the engine's own components), references inside it pointed at the copies.</summary>
        internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject copy = CloneObjects(source, parent, map, pairs);
            foreach (var (from, to) in pairs)
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every public field is copied, whatever its type, but no private field of
                        // a script. Unity's Instantiate copies serialized fields instead, so it
                        // also copies private fields marked SerializeField and skips public fields
                        // of types it cannot serialize. A public list or array is shared by
                        // original and copy here, whereas Unity gives the copy its own.
                        if (!f.IsPublic && (t.Assembly != typeof(Engine).Assembly || t == typeof(Transform) || t == typeof(MonoBehaviour))) continue;
                        object v = f.GetValue(from);
                        if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                        f.SetValue(to, v);
                    }
            return copy;
        }

        static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            copy.tag = source.tag;
            bool wasBuilding = building;
            building = true;
            foreach (Component c in source.components)
            {
                Component n = c is Transform && !(c is RectTransform) ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (n != copy.transform) copy.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            building = wasBuilding;
            if (parent != null) copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            foreach (Transform child in source.transform.children.ToArray()) CloneObjects(child.gameObject, copy.transform, map, pairs);
            if (!source.activeSelf) { building = true; copy.SetActive(false); building = wasBuilding; }
            return copy;
        }
    }
}
