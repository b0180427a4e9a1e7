using System;
using System.Collections.Generic;

namespace MCActivity
{
    /// <summary>
    /// The client's connection states, as the status line shows them.
    /// </summary>
    public enum ActivityState
    {
        Disconnected,
        Connecting,
        Connected,
        Disconnecting
    }

    /// <summary>
    /// One row of the task list: begun with its process and step, ended once End is set.
    /// </summary>
    [Serializable]
    public class ActivityTask
    {
        public string Task;
        public string Process;
        public string Step;
        public DateTime Begin;
        public DateTime? End;
    }

    /// <summary>
    /// The client's activity: written by the client, read by ActivityForm. With -L: the remoting
    /// configuration makes `new ActivityLog()` return the client's own log over TCP.
    /// </summary>
    public class ActivityLog : MarshalByRefObject
    {
        private readonly List<ActivityTask> tasks = new List<ActivityTask>();
        private ActivityState state = ActivityState.Disconnected;

        public DateTime ConnectedSince { get; private set; }

        public string Command { get; set; } = "";

        public string Rate { get; set; } = "";

        /// <summary>
        /// Entering Connected starts the connection time that the status line shows.
        /// </summary>
        public ActivityState State
        {
            get { return state; }
            set
            {
                if (value == ActivityState.Connected && state != ActivityState.Connected)
                {
                    ConnectedSince = DateTime.Now;
                }
                state = value;
            }
        }

        public void BeginTask(string task, string process, string step)
        {
            lock (tasks)
            {
                tasks.Add(new ActivityTask { Task = task, Process = process, Step = step, Begin = DateTime.Now });
            }
        }

        /// <summary>
        /// Ends the latest open row of that task; an unknown task changes nothing.
        /// </summary>
        public void EndTask(string task)
        {
            lock (tasks)
            {
                ActivityTask open = tasks.FindLast(t => t.Task == task && t.End == null);
                if (open != null)
                {
                    open.End = DateTime.Now;
                }
            }
        }

        public ActivityTask[] GetTasks()
        {
            lock (tasks)
            {
                return tasks.ToArray();
            }
        }

        /// <summary>
        /// A published log lives as long as the client that publishes it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
