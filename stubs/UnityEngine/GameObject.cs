// Stands in for UnityEngine.GameObject: a Transform plus components; AddComponent (Awake and OnEnable
// at once when the object is active, else on its first activation), GetComponent(s) (also for
// interfaces), SetActive with OnEnable/OnDisable, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, applied, isAsset, keptOnLoad;

        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] types)
        {
            this.name = name;
            isAsset = asset;
            bool rect = types != null && types.Contains(typeof(RectTransform));
            var t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            this.components.Add(t);
            transform = t;
            if (!asset) EngineHost.Register(this);
            Refresh();
            if (types != null)
                foreach (var type in types)
                    if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is stored here, whereas Unity rejects a tag that is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, whereas Unity only accepts layers from 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfValue == value) return;
            activeSelfValue = value;
            Refresh();
        }

        // Applies a change of activeInHierarchy to this object and its children: Awake on the first
        // activation, OnEnable/OnDisable on each change.
        internal void Refresh()
        {
            if (isAsset || destroyed || EngineHost.suspend > 0) return;
            bool now = activeInHierarchy;
            if (now != applied)
            {
                applied = now;
                foreach (var c in components.ToArray())
                {
                    if (applied != now || c.destroyed) break;
                    if (now) c.Activate(); else c.Deactivate();
                }
            }
            foreach (var child in transform.children.ToArray()) child.gameObject.Refresh();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) { transform = transform.ToRect(); return transform; }
            // Asking for a Transform returns the existing one here, whereas Unity refuses to add a
            // second Transform, logs an error and returns null.
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (applied && !isAsset) c.Activate();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, result);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T found) return found;
            return default;
        }

        internal static GameObject CreateAsset(string name) => new GameObject(name, true, null);
    }
}
