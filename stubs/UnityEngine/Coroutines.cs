// Stands in for UnityEngine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction and AsyncOperation. EngineHost resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Runs as a nested routine: it is resumed every frame until keepWaiting is false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    // A running routine with its stack of nested enumerators and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        object waitFor;
        int waitFrame;
        double waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool AtEndOfFrame => waitFor is WaitForEndOfFrame;

        internal bool Ready => !done && (waitFor switch
        {
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            WaitForSeconds _ => Time.exactTime >= waitUntil - 1e-6,
            WaitForEndOfFrame _ => true,
            _ => Time.frameCount > waitFrame,
        });

        // Advances the routine to its next yield; a nested enumerator runs at once in its place.
        internal void Step()
        {
            while (!done)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { EngineHost.Report(ex); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Stop();
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine child && child.done) continue;
                waitFor = y;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) waitUntil = Time.exactTime + w.seconds;
                if (y is Coroutine other) other.waiters.Add(this);
                return;
            }
        }

        // A routine waiting for this one resumes as soon as it ends.
        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            foreach (var w in waiters) if (w.waitFor == this) w.Step();
        }
    }
}
