using System;
using System.Collections;
using UnityEngine;

namespace Gravity.Farm
{
    /// <summary>
    /// Runs scheduled actions as coroutines on a GameObject that lives across scenes. Delays count
    /// real time, so a paused game (timeScale 0) still times out.
    /// </summary>
    public class TimeService : MonoBehaviour
    {
        private static TimeService instance;

        public static TimeService Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<TimeService>();
                    if (!instance)
                    {
                        var go = new GameObject("TimeService");
                        DontDestroyOnLoad(go);
                        instance = go.AddComponent<TimeService>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// A task that waits for delay, then runs action once; it starts with StartTask.
        /// </summary>
        public IEnumerator CreateScheduledAction(Action action, TimeSpan delay)
        {
            yield return new WaitForRealSeconds((float)delay.TotalSeconds);
            action();
        }

        public void StartTask(IEnumerator task)
        {
            StartCoroutine(task);
        }

        public void StopTask(IEnumerator task)
        {
            StopCoroutine(task);
        }
    }
}
