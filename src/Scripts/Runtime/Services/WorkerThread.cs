using System;
using System.Threading;

namespace Gravity.Farm
{
    /// <summary>
    /// Runs one action on its own thread each time work is asked for; requests that arrive while
    /// it runs are folded into one more run.
    /// </summary>
    public class WorkerThread
    {
        private readonly Action action;
        private readonly object sync = new object();
        private Thread thread;
        private bool pending;
        private bool stopping;

        public WorkerThread(Action action)
        {
            this.action = action;
        }

        public void Start()
        {
            lock (sync)
            {
                if (thread != null)
                {
                    return;
                }
                stopping = false;
                thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Name = "WorkerThread";
                thread.Start();
            }
        }

        /// <summary>
        /// A stopped worker starts again when new work comes.
        /// </summary>
        public void DoWork()
        {
            Start();
            lock (sync)
            {
                pending = true;
                Monitor.Pulse(sync);
            }
        }

        /// <summary>
        /// Runs the work still pending, then ends the thread.
        /// </summary>
        public void Stop()
        {
            Thread current;
            lock (sync)
            {
                current = thread;
                if (current == null)
                {
                    return;
                }
                stopping = true;
                Monitor.Pulse(sync);
            }

            current.Join();
            lock (sync)
            {
                thread = null;
            }
        }

        private void Run()
        {
            while (true)
            {
                lock (sync)
                {
                    while (!pending && !stopping)
                    {
                        Monitor.Wait(sync);
                    }
                    if (!pending)
                    {
                        return;
                    }
                    pending = false;
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError(ex.ToString());
                }
            }
        }
    }
}
