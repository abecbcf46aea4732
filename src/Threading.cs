using System.Collections.Generic;
using System.Threading;

namespace Threading
{
    /// <summary>
    /// One piece of work for a ManagedThread: the method it runs.
    /// </summary>
    public class ThreadTask
    {
        public delegate void Method();
        public readonly Method method;

        public ThreadTask(Method method)
        {
            this.method = method;
        }
    }

    /// <summary>
    /// One background worker thread that runs its tasks in the order they were added.
    /// </summary>
    public class ManagedThread
    {
        readonly Queue<ThreadTask> tasks = new Queue<ThreadTask>();
        readonly Thread thread;
        bool killed = false;

        public ManagedThread()
        {
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void AddTask(ThreadTask task)
        {
            lock (tasks)
            {
                tasks.Enqueue(task);
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// Lets the running task finish, then ends the thread without starting another.
        /// </summary>
        public void Kill()
        {
            lock (tasks)
            {
                killed = true;
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// Ends the thread now, breaking any wait its task is blocked in.
        /// </summary>
        public void KillImmediately()
        {
            Kill();
            thread.Interrupt();
        }

        void Run()
        {
            try
            {
                while (true)
                {
                    ThreadTask task;
                    lock (tasks)
                    {
                        while (tasks.Count == 0 && !killed)
                            Monitor.Wait(tasks);
                        if (killed)
                            return;
                        task = tasks.Dequeue();
                    }
                    task.method();
                }
            }
            catch (ThreadInterruptedException) { }
        }
    }
}
