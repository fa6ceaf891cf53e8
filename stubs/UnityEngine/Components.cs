// Stands in for UnityEngine's built-in components the game uses: Camera (screen/world maths),
// Animator (records triggers and parameters), ParticleSystem (play state), Rigidbody (holds values),
// Animation and Collider2D (hold their place; the host calls OnTrigger*2D as physics would).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // An orthographic camera looking along +z without rotation: half the view height is orthographicSize.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            float h = orthographicSize;
            return new Vector3((d.x / (h * aspect) + 1) / 2 * pixelWidth, (d.y / h + 1) / 2 * pixelHeight, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = orthographicSize;
            return transform.position + new Vector3((s.x / pixelWidth * 2 - 1) * h * aspect, (s.y / pixelHeight * 2 - 1) * h, s.z);
        }
    }

    // The state graph that an animator controller asset holds, written as code by a scene builder:
    // a trigger moves from a state (or from any state, "*") to another; a timed transition leaves a
    // state after some seconds.
    public class RuntimeAnimatorController : Object
    {
        public string defaultState = "";
        internal readonly List<(string from, string trigger, float seconds, string to)> transitions = new List<(string, string, float, string)>();
        public RuntimeAnimatorController On(string from, string trigger, string to) { transitions.Add((from, trigger, 0, to)); return this; }
        public RuntimeAnimatorController After(string from, float seconds, string to) { transitions.Add((from, null, seconds, to)); return this; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    // Records triggers and parameters; with a controller it follows the controller's transitions
    // once per frame, in the Update phase.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>Every trigger set, in order (for tests).</summary>
        public readonly List<string> triggers = new List<string>();
        readonly HashSet<string> pending = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string state;
        float stateTime;

        public void SetTrigger(string name) { triggers.Add(name); pending.Add(name); }
        public void SetBool(string name, bool value) => bools[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state ?? runtimeAnimatorController?.defaultState };

        void Update()
        {
            var c = runtimeAnimatorController;
            if (c == null) return;
            state ??= c.defaultState;
            stateTime += Time.deltaTime;
            foreach (var (from, trigger, seconds, to) in c.transitions)
            {
                if (from != state && !(from == "*" && trigger != null)) continue;
                if (trigger != null ? !pending.Remove(trigger) : stateTime < seconds) continue;
                state = to;
                stateTime = 0;
                return;
            }
        }
    }

    public class Animation : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 torque;
        public bool sleeping = true;
        public void WakeUp() => sleeping = false;
        public void AddTorque(Vector3 t) => torque += t;
    }

    public class Collider2D : Behaviour
    {
    }
}
