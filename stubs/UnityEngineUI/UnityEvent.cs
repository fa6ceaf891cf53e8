// Stands in for Unity's UnityEngine.Events (UnityEvent, UnityAction): listeners are kept in order
// and Invoke calls each of them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call) { if (call != null) listeners.Add(call); }
        /// <summary>
        /// Removes only the first equal delegate; Unity's RemoveListener removes every registration
        /// of that target and method.
        /// </summary>
        protected void Remove(Delegate call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        // A listener added while the event runs takes effect from the next Invoke.
        protected void Raise(Action<Delegate> call)
        {
            foreach (var listener in listeners.ToArray())
            {
                call(listener);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { Raise(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { Raise(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Raise(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }
}
