namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// One row of the ScheduleTasks table: the task's id, the type that runs it, the role allowed to
    /// schedule it, and how many may run at once (-1 or 0: no limit).
    /// </summary>
    public class ScheduleTaskInfo
    {
        public string TaskId { get; set; }
        public string TaskType { get; set; }
        public int RoleId { get; set; }
        public int MaxNumberOfSimultaneousTasks { get; set; }
    }

    public class SchedulerJob
    {
        public ScheduleInfo ScheduleInfo { get; set; }
        public ScheduleTaskInfo Task { get; set; }

        /// <summary>The semaphore every run waits on; the scheduler shares one among all jobs.</summary>
        public global::System.Threading.SemaphoreSlim GlobalTaskSemaphore { get; set; }

        /// <summary>
        /// What a run does: set by the scheduler controller that builds the job (it runs the
        /// schedule's task); it gets the stop check the scheduler hands to Run.
        /// </summary>
        public global::System.Action<SchedulerJob, global::System.Func<bool>> Runner { get; set; }

        /// <summary>
        /// Starts the run on a new thread and returns it. The thread waits for a slot of
        /// GlobalTaskSemaphore and gives up when the scheduler is stopping by then.
        /// </summary>
        public global::System.Threading.Thread Run(global::System.Func<bool> isStopping)
        {
            var thread = new global::System.Threading.Thread(() =>
            {
                GlobalTaskSemaphore?.Wait();
                try
                {
                    if (!isStopping())
                    {
                        Runner?.Invoke(this, isStopping);
                    }
                }
                finally
                {
                    GlobalTaskSemaphore?.Release();
                }
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }
    }

    /// <summary>
    /// Result of ISchedulerController.GetScheduledTasksCount.
    /// </summary>
    public class ScheduledTasksCountResult
    {
    }
}
