/*
 * A coroutine wait measured in real time. The deadline is fixed at construction from
 * realtimeSinceStartup, which Time.timeScale does not affect, and MoveNext returns true until that
 * deadline passes.
 */
using System.Collections;
using UnityEngine;

namespace Gravity.Farm
{
    public class WaitForRealSeconds : IEnumerator
    {
        private float end;
        public object Current { get { return null; } }

        public WaitForRealSeconds(float seconds) 
        {
            end = Time.realtimeSinceStartup + seconds;
        }

        public bool MoveNext() 
        {
            return Time.realtimeSinceStartup < end;
        }

        public void Reset() { }
    }
}
