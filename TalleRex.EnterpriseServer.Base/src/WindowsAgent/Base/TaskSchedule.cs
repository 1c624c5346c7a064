/*
 * Describes when a task runs: auto-run flag, schedule type, day of week, day of month and optional
 * start time.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public class TaskSchedule
{
    public bool AutoRun { get; set; }
    public TaskScheduleType ScheduleType { get; set; }
    public DayOfWeek DayOfWeek { get; set; }
    public int DayOfMonth { get; set; }
    public DateTime? StartTime { get; set; }
}
