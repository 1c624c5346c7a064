namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    // Written from 015's callers (ISchedulerController, Scheduling/Scheduler.cs): a schedule with the task it runs.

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
    }

    /// <summary>
    /// Result of ISchedulerController.GetScheduledTasksCount; no line of the tree reads a member of it.
    /// </summary>
    public class ScheduledTasksCountResult
    {
    }
}
