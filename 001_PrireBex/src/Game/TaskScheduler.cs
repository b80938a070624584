/*
 * Runs delayed callbacks from a fixed pool of task records that is allocated once at construction.
 * ScheduleTask takes a record from the free queue and returns its ID. CancelTask and
 * CancelAllTasks clear live records. Update counts delays down each frame and fires each task
 * whose delay reaches zero. A record counts as live only while its Delay is above zero, and every
 * path that ends a task puts its record back on the free queue.
 */
using System;
using System.Collections.Generic;

namespace PrireBex.Game
{
    public class TaskScheduler
    {
        public delegate void ScheduledTaskDelegate();

        public class ScheduledTaskRecord
        {
            public uint ID;
            public float Delay;
            public ScheduledTaskDelegate Task;
            
            private bool m_isImportant;

            /// <summary>
            /// A record is live only by its remaining delay, so it counts as free once Delay is
            /// zero or below.
            /// </summary>
            public bool IsAlive { get { return Delay > 0; } }
            public bool IsImportant { get { return m_isImportant; } set { m_isImportant = value; } }
        }

        private uint NextTaskID = 1;
        private ScheduledTaskRecord[] Tasks;
        private Queue<ScheduledTaskRecord> FreeTasks;

        public TaskScheduler() : this(50) { }
        public TaskScheduler(int maxTasks)
        {
            //generate as much of the empty tasks queue as needed
            Tasks = new ScheduledTaskRecord[maxTasks];
            FreeTasks = new Queue<ScheduledTaskRecord>(maxTasks);

            for (int i = 0; i < maxTasks; i++)
            {
                Tasks[i] = new ScheduledTaskRecord();
                FreeTasks.Enqueue(Tasks[i]);
            }
        }

        /// <summary>
        /// Throws when every pooled record is in use, because the pool never grows.
        /// </summary>
        public uint ScheduleTask(float delay, ScheduledTaskDelegate task, bool important = false)
        {
            if (FreeTasks.Count == 0) throw new Exception("No free tasks available!");

            //if we're about to run out of values, wrap around to 1 and continue
            if (NextTaskID == uint.MaxValue) NextTaskID = 1u;

            var t = FreeTasks.Dequeue();
            // A delay of zero or below still leaves the record live, so the task runs on the next
            // counted update.
            t.Delay = Math.Max(delay, float.Epsilon);
            t.Task = task;
            t.ID = NextTaskID++;
            t.IsImportant = important;

            return t.ID;
        }
        public void CancelTask(uint taskid)
        {
            for (int i = 0; i < Tasks.Length; i++)
            {
                // The IsAlive check keeps a finished or cancelled record that still holds a
                // matching ID from being queued as free a second time.
                if (Tasks[i].ID == taskid && Tasks[i].IsAlive)
                {
                    Tasks[i].Delay = 0;
                    Tasks[i].Task = null;
                    FreeTasks.Enqueue(Tasks[i]);
                }
            }
        }

        public void CancelAllTasks(bool cancelImportant)
        {
            for (int i = 0; i < Tasks.Length; i++)
            {
                if (!Tasks[i].IsAlive) continue;
                // Non-important tasks are always cancelled, and important ones only when
                // cancelImportant is true.
                if (Tasks[i].IsImportant && Tasks[i].IsImportant != cancelImportant) continue;

                Tasks[i].Delay = 0;
                Tasks[i].Task = null;
                FreeTasks.Enqueue(Tasks[i]);
            }
        }

        public void Update(float elapsed, bool pauseTasks)
        {
            for (int i = 0; i < Tasks.Length; i++)
            {
                if (!Tasks[i].IsAlive) continue;
                // While paused, only important tasks count down.
                if (pauseTasks && !Tasks[i].IsImportant) continue;

                // For example, a delay of 1.0 with elapsed 0.4 per call goes to 0.6, then 0.2,
                // then -0.2, so the task fires on the third counted update.
                Tasks[i].Delay -= elapsed;

                //if this field is dead, execute the task
                if (!Tasks[i].IsAlive)
                {
                    Tasks[i].Task();
                    FreeTasks.Enqueue(Tasks[i]);
                }
            }
        }
    }
}
