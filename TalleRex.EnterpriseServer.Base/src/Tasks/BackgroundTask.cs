using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Tasks
{
    /// <summary>
    /// A background task as the task manager runs and logs it: what it works on, its parameters and
    /// its log records.
    /// </summary>
    public class BackgroundTask
    {
        public Guid Guid { get; set; }

        public string TaskId { get; set; }

        public int ScheduleId { get; set; }

        public int PackageId { get; set; }

        public int UserId { get; set; }

        public int EffectiveUserId { get; set; }

        public string Source { get; set; }

        public string TaskName { get; set; }

        public int ItemId { get; set; }

        public string ItemName { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime FinishDate { get; set; }

        /// <summary>The longest run, in seconds, that the task may take.</summary>
        public int MaximumExecutionTime { get; set; }

        /// <summary>The task's own severity (0 information, 1 warning, 2 error), as its log records use.</summary>
        public int Severity { get; set; }

        /// <summary>Log records below this severity are not kept in the audit log.</summary>
        public int MinimumRecordSeverityForSave { get; set; }

        public bool Completed { get; set; }

        public BackgroundTaskStatus Status { get; set; }

        public List<BackgroundTaskParameter> Params { get; set; } = new List<BackgroundTaskParameter>();

        public List<BackgroundTaskLogRecord> Logs { get; set; } = new List<BackgroundTaskLogRecord>();

        /// <summary>
        /// The value of the parameter of that name, or null when the task has none; callers convert
        /// it, so a missing number reads as 0.
        /// </summary>
        public object GetParamValue(string name)
        {
            return Params?.FirstOrDefault(p => p.Name == name)?.Value;
        }
        /// <summary>The task's row id in BackgroundTasks (ID), as the task storage gives it.</summary>
        public int Id { get; set; }

        /// <summary>True for a run of a schedule: the scheduler's root task carries the schedule's id.</summary>
        public bool IsScheduler => ScheduleId > 0;
    }

    /// <summary>
    /// One named parameter of a background task.
    /// </summary>
    public class BackgroundTaskParameter
    {
        public BackgroundTaskParameter()
        {
        }

        public BackgroundTaskParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
