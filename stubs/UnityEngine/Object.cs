// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// only the members the game's scripts use. Unity itself can't run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects register with EngineLoop as they are built. Instantiate copies a hierarchy while
    /// filling a map from each original to its copy. It then rewrites each copied component's
    /// reference fields through that map, including elements of arrays and generic lists, before
    /// waking the copy. Equality treats destroyed objects as null.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, original.transform.rotation);
        }

        /// <summary>
        /// Copies the hierarchy with its components. References inside the copy that point into the
        /// original hierarchy point at the copies; the copy is awoken at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in map.Values.OfType<Component>())
                if (!(c is Transform)) Remap(c, map);
            EngineLoop.Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject go, Transform parent, Dictionary<object, object> map)
        {
            var c = new GameObject(go.name) { tag = go.tag, layer = go.layer, activeSelf = go.activeSelf };
            map[go] = c;
            map[go.transform] = c.transform;
            c.transform.parent = parent;
            c.transform.localPosition = go.transform.localPosition;
            c.transform.localRotation = go.transform.localRotation;
            c.transform.localScale = go.transform.localScale;
            foreach (var comp in go.components)
            {
                if (comp is Transform) continue;
                // MemberwiseClone copies every field, private and unserialized ones included,
                // where Unity's Instantiate copies only serialized state; references stay shared
                // unless Remap finds them in the map.
                var k = (Component)comp.MemberwiseClone();
                k.gameObject = c;
                if (k is MonoBehaviour m) m.ResetLifecycle();
                c.Attach(k);
                map[comp] = k;
            }
            foreach (var child in go.transform.children.ToArray())
                CopyTree(child.gameObject, c.transform, map);
            return c;
        }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "gameObject") continue;
                    object v = f.GetValue(c);
                    if (v is Array arr)
                    {
                        var a = (Array)arr.Clone();
                        for (int i = 0; i < a.Length; i++) a.SetValue(Mapped(a.GetValue(i), map), i);
                        f.SetValue(c, a);
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        var l = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) l.Add(Mapped(e, map));
                        f.SetValue(c, l);
                    }
                    else if (v is IDictionary dict)
                    {
                        var d = (IDictionary)Activator.CreateInstance(v.GetType());
                        // Dictionary entries are copied as they are, with no remapping of keys or
                        // values into the copy.
                        foreach (DictionaryEntry e in dict) d[e.Key] = e.Value;
                        f.SetValue(c, d);
                    }
                    else f.SetValue(c, Mapped(v, map));
                }
        }

        static object Mapped(object v, Dictionary<object, object> map)
        {
            return v != null && map.TryGetValue(v, out var n) ? n : v;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroys at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t) { EngineLoop.DestroyLater(obj, Time.time + t); }

        public static T FindObjectOfType<T>() where T : Component
        {
            return EngineLoop.SceneObjects().Where(g => g.activeInHierarchy)
                .Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        public Transform transform;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal GameObject root { get { return transform.root.gameObject; } }

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was && !value) EngineLoop.Deactivate(this);
            else if (!was && activeInHierarchy) EngineLoop.Activate(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            EngineLoop.components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (!EngineLoop.building && !root.isPrefab && activeInHierarchy) EngineLoop.Wake(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        /// <summary>
        /// An undefined tag just compares false here, where Unity reports an error.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        /// <summary>Calls the named method on every script of this object.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray()) EngineLoop.Call(c, methodName);
        }

        public static GameObject Find(string name)
        {
            return EngineLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy)
                    EngineLoop.Call(m, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void ResetLifecycle() { awoken = false; started = false; }

        /// <summary>Runs to the first yield now, then on in later frames.</summary>
        public void StartCoroutine(string methodName)
        {
            var routine = EngineLoop.Call(this, methodName) as IEnumerator;
            if (routine != null) EngineLoop.Resume(new EngineLoop.Routine { owner = this, body = routine });
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new EngineLoop.Timed { target = this, method = methodName, at = Time.time + time });
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
