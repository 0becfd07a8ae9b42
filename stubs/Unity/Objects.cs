// Stand-in for the Unity engine: objects, components, transforms and the behaviour messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, null) || a.destroyed ? ReferenceEquals(b, null) || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));
        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null, Action<GameObject> beforeAwake = null)
        {
            Engine.loading++;
            var go = new GameObject(original.name + "(Clone)");
            // Only objects made by Prefab have a builder, so copying any other GameObject fails
            // here, whereas Unity's Instantiate copies any object. beforeAwake, which Unity lacks,
            // runs after placing and before Awake.
            try { original.build(go); }
            finally { Engine.loading--; }
            go.transform.SetParent(parent);
            go.transform.position = position;
            go.transform.rotation = rotation;
            beforeAwake?.Invoke(go);
            go.Awaken();
            return go;
        }

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal Action<GameObject> build;
        internal bool kept;
        bool selfActive = true;
        public string tag = "Untagged";
        public Transform transform;
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            components.Add(transform = new Transform { gameObject = this });
            all.Add(this);
        }

        GameObject(string name, Action<GameObject> build) { this.name = name; this.build = build; }

        /// <summary>A prefab: an asset whose builder makes each copy.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build) => new GameObject(name, build);

        public bool activeSelf => selfActive;
        public bool active => selfActive;
        public bool activeInHierarchy => selfActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            // OnDisable is never sent, and OnEnable is sent only the first time a behaviour is
            // enabled. Unity sends OnDisable on deactivation and OnEnable again on each
            // reactivation.
            selfActive = value;
            if (activeInHierarchy) Awaken();
        }

        internal void Awaken()
        {
            if (Engine.loading > 0 || !activeInHierarchy) return;
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken) { b.awoken = true; b.Send("Awake"); }
                if (b.enabled && !b.onEnabled) { b.onEnabled = true; b.Send("OnEnable"); }
            }
            foreach (var child in transform.children.ToList()) child.gameObject.Awaken();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Awaken();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var c = GetComponent<T>();
            if (c != null) return c;
            foreach (var child in transform.children)
                if ((c = child.gameObject.GetComponentInChildren<T>()) != null) return c;
            return default;
        }

        /// <summary>The active objects that a name or a path (parent/child) names, in creation order.</summary>
        public static IEnumerable<GameObject> FindAll(string path)
        {
            var parts = path.Split('/');
            return all.Where(g => g.activeInHierarchy && g.Named(parts, parts.Length - 1)).ToList();
        }

        bool Named(string[] parts, int i) => name == parts[i] && (i == 0 || transform.parent != null && transform.parent.gameObject.Named(parts, i - 1));

        public static GameObject Find(string name) => FindAll(name).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        /// <summary>
        /// The components get no OnDisable or OnDestroy here, unlike Unity, which sends both when
        /// it destroys an object.
        /// </summary>
        internal void Kill()
        {
            destroyed = true;
            all.Remove(this);
            transform.parent?.children.Remove(transform);
            foreach (var c in components) c.destroyed = true;
            foreach (var child in transform.children.ToList()) child.gameObject.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal object Send(string message)
        {
            var m = Method(GetType(), message);
            return m == null ? null : Engine.Guard(() => m.Invoke(this, null));
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Send(methodName));

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (c.Step()) Engine.coroutines.Add(c);
            return c;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get
            {
                var q = localRotation;
                // Angles come out between -180 and 180 degrees, unlike Unity, which reports them
                // in 0 to 360.
                return new Vector3(MathF.Asin(Mathf.Clamp(2 * (q.w * q.x - q.y * q.z), -1, 1)), MathF.Atan2(2 * (q.w * q.y + q.x * q.z), 1 - 2 * (q.x * q.x + q.y * q.y)),
                    MathF.Atan2(2 * (q.w * q.z + q.x * q.y), 1 - 2 * (q.x * q.x + q.z * q.z))) * Mathf.Rad2Deg;
            }
            set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void SetParent(Transform p)
        {
            var (pos, rot) = (position, rotation);
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    /// <summary>
    /// This attribute stores nothing and AddComponent never reads it, so required components are
    /// not added, unlike Unity.
    /// </summary>
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility { }
}
