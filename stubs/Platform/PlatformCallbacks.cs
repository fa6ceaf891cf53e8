// Part of the phone platform stand-in (Gravity.Platform): the SDK answers on a later frame, as the
// native side would. Posted callbacks run in the next Update of a hidden DontDestroyOnLoad object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.Platform
{
    internal class PlatformCallbacks : MonoBehaviour
    {
        readonly Queue<Action> pending = new Queue<Action>();
        static PlatformCallbacks driver;

        /// <summary>Pending callbacks belong to the driver, so they end with it.</summary>
        internal static void Post(Action callback)
        {
            if (driver == null)
            {
                var go = new GameObject("[PlatformCallbacks]");
                DontDestroyOnLoad(go);
                driver = go.AddComponent<PlatformCallbacks>();
            }
            driver.pending.Enqueue(callback);
        }

        void Update()
        {
            // Callbacks posted meanwhile wait for the next frame.
            for (int count = pending.Count; count > 0; count--)
            {
                pending.Dequeue()();
            }
        }
    }
}
