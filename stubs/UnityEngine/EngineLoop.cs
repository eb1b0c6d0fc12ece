// Stand-in for the Unity player's frame loop and scene loading. The host registers scenes that it
// builds in code, loads one and steps frames: timers, Start, Invoke, FixedUpdate and physics, Update,
// coroutines, LateUpdate, then the destroys and a requested scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class Timed { public MonoBehaviour target; public string method; public float at; }
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float until; public int frame; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Timed> invokes = new List<Timed>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool building;
        static int frame;
        static int? pendingScene;

        /// <summary>Registers a scene under its name; the build index is the registration order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add((name, build));
        }

        internal static void RequestLoad(int index) { pendingScene = index; }
        /// <summary>
        /// An unregistered name gives index -1, and the load then throws on scenes[-1]. Unity
        /// instead logs an error that the scene cannot be loaded.
        /// </summary>
        internal static void RequestLoad(string name) { pendingScene = scenes.FindIndex(s => s.name == name); }

        /// <summary>Clears the current scene and builds the named one, then wakes its objects.</summary>
        public static void LoadScene(string name)
        {
            RequestLoad(name);
            LoadPending();
        }

        /// <summary>Marks an object the scene code built as an asset: never in the scene, only copied.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        /// <summary>Steps frames of dt seconds until the given time has passed.</summary>
        public static void Run(float seconds, float dt = 1 / 60f)
        {
            for (float t = 0; t < seconds; t += dt) Step(dt);
        }

        public static void Step(float dt = 1 / 60f)
        {
            frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var m in Live().Where(m => !m.started))
            {
                m.started = true;
                // The value Start returns is discarded. Unity runs a Start declared as IEnumerator
                // as a coroutine, but here such a Start never runs past its first yield.
                Call(m, "Start");
            }
            foreach (var t in invokes.Where(i => i.at <= Time.time).ToArray())
            {
                invokes.Remove(t);
                if (t.target) Call(t.target, t.method);
            }
            // FixedUpdate and physics run once per Step with the frame's deltaTime, unlike Unity,
            // which runs them on a fixed timestep zero or more times per frame.
            if (Time.deltaTime > 0)
            {
                foreach (var m in Live().Where(m => m.started)) Call(m, "FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            foreach (var m in Live().Where(m => m.started)) Call(m, "Update");
            foreach (var r in routines.ToArray())
            {
                if (r.frame >= frame || r.until > Time.time) continue;
                routines.Remove(r);
                if (r.owner && r.owner.gameObject.activeInHierarchy) Resume(r);
            }
            foreach (var m in Live().Where(m => m.started)) Call(m, "LateUpdate");
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToArray())
            {
                destroys.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
            LoadPending();
        }

        static void LoadPending()
        {
            if (pendingScene == null) return;
            int index = pendingScene.Value;
            pendingScene = null;
            foreach (var go in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            objects.Clear();
            components.Clear();
            invokes.Clear();
            routines.Clear();
            destroys.Clear();
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null).ToArray()) Activate(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && !g.root.isPrefab);
        }

        static MonoBehaviour[] Live()
        {
            return components.OfType<MonoBehaviour>().Where(m => !m.destroyed && m.awoken && m.enabled
                && m.gameObject.activeInHierarchy && !m.gameObject.root.isPrefab).ToArray();
        }

        internal static void Activate(GameObject go)
        {
            if (building || go.root.isPrefab || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Wake(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour m) || m.destroyed) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
            }
            if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnEnable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var m in go.components.OfType<MonoBehaviour>())
                if (m.awoken && m.enabled) Call(m, "OnDisable");
            routines.RemoveAll(r => r.owner.gameObject == go);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyLater(Object obj, float at) { destroys.Add((obj, at)); }

        static void DestroyNow(Object obj)
        {
            if (obj is Component c)
            {
                if (c is MonoBehaviour m && m.awoken)
                {
                    if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnDisable");
                    Call(m, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var comp in go.components.ToArray()) DestroyNow(comp);
            go.destroyed = true;
            go.transform.destroyed = true;
            go.transform.parent = null;
            objects.Remove(go);
        }

        internal static void Resume(Routine r)
        {
            if (!r.body.MoveNext()) return;
            r.frame = frame;
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            routines.Add(r);
        }

        /// <summary>Calls a script's method by name, whatever its access, as the engine's messages do.</summary>
        internal static object Call(MonoBehaviour target, string name, params object[] args)
        {
            var key = (target.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The load happens at the end of the current frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineLoop.RequestLoad(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { EngineLoop.RequestLoad(sceneBuildIndex); }
    }
}
