// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: the messages (Awake, OnEnable,
// Start, Update, ..., OnDestroy) found by reflection and called by EngineHost, enabled, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken, enableCalled, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal void Activate()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            if (this is Behaviour b && b.enabledValue && !enableCalled && gameObject.applied && !destroyed)
            { enableCalled = true; Send("OnEnable"); }
        }

        internal void Deactivate()
        {
            if (enableCalled) { enableCalled = false; Send("OnDisable"); }
            (this as MonoBehaviour)?.StopAllCoroutines();
        }

        bool destroySent;

        // Called by EngineHost when the component or its object is destroyed; an object being
        // destroyed marks its components destroyed only after every OnDestroy has run.
        internal void Dispose(bool mark = true)
        {
            if (destroyed) return;
            Deactivate();
            if (awoken && !destroySent) { destroySent = true; Send("OnDestroy"); }
            if (mark) destroyed = true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(Component); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == (name == "OnApplicationPause" ? 1 : 0)) { found = m; break; }
            return messages[(type, name)] = found;
        }

        // Calls a message if the component's type defines it; an exception is logged as Unity does.
        internal void Send(string message, params object[] args)
        {
            var m = FindMessage(GetType(), message);
            if (m == null) return;
            try
            {
                // Any message that returns an IEnumerator is run as a coroutine here; Unity does
                // this for Start, but not for Update, LateUpdate or FixedUpdate, which it reports
                // as a script error.
                if (m.Invoke(this, args) is IEnumerator routine && this is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { EngineHost.Report(e.InnerException ?? e); }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (destroyed || !awoken || !gameObject.applied) return;
                if (value && !enableCalled) { enableCalled = true; Send("OnEnable"); }
                else if (!value && enableCalled) { enableCalled = false; Send("OnDisable"); }
            }
        }

        public bool isActiveAndEnabled => enableCalled && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray()) if (c.routine == routine) c.Stop();
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }

        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }
    }
}
