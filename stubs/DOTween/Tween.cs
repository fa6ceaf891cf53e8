// Stands in for the DOTween plug-in (DG.Tweening): tweens, sequences and eases. Each tween runs
// over its duration on the engine clock (Time.deltaTime), eases its value from the start value read
// when it begins to the end value, then fires OnComplete. A hidden DontDestroyOnLoad GameObject,
// made on demand, advances every live tween in its Update; a tween whose target was destroyed is
// killed without completing.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutQuart
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal bool sequenced;
        float position;

        internal bool IsActive() { return !killed && !completed; }

        /// <summary>Moves the tween to a time measured from its start.</summary>
        internal void Goto(float time)
        {
            if (killed || completed)
            {
                return;
            }
            if (IsTargetDestroyed())
            {
                killed = true;
                return;
            }
            position = time;
            if (!started)
            {
                started = true;
                Startup();
            }
            bool done = position >= duration;
            Render(done ? duration : position);
            if (done)
            {
                completed = true;
                // As DOTween's safe mode does, a failing callback is logged and the other tweens go on.
                try
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        internal void Advance(float deltaTime) { Goto(position + deltaTime); }

        bool IsTargetDestroyed()
        {
            var unityObject = target as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }

        protected virtual void Startup() { }

        protected abstract void Render(float localTime);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuart: return 1f - (float)Math.Pow(1f - t, 4);
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            ease = Ease.OutQuad;
            DOTween.Add(this);
        }

        /// <summary>A tween of a value read by getter when the tween begins, eased to endValue.</summary>
        internal static Tweener Create<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return new Tweener(target, duration, () => start = getter(), t => setter(lerp(start, endValue, t)));
        }

        protected override void Startup() { startup(); }

        protected override void Render(float localTime)
        {
            float t = duration > 0f ? localTime / duration : 1f;
            apply(Evaluate(ease, t));
        }
    }

    /// <summary>Runs appended tweens one after another and inserted ones at their given time.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.sequenced = true;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        protected override void Render(float localTime)
        {
            foreach (var item in items.ToArray())
            {
                if (localTime >= item.Key)
                {
                    item.Value.Goto(localTime - item.Key);
                }
            }
        }
    }

    public static class DOTween
    {
        static DOTweenComponent driver;

        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Live tweens belong to the driver, so they end with it.</summary>
        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                var go = new UnityEngine.GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            driver.tweens.Add(t);
        }
    }

    internal class DOTweenComponent : UnityEngine.MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Advances every live tween that is not part of a sequence; tweens made meanwhile wait for the next frame.</summary>
        void Update()
        {
            float deltaTime = UnityEngine.Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.sequenced)
                {
                    t.Advance(deltaTime);
                }
            }
            tweens.RemoveAll(t => t.sequenced || !t.IsActive());
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
