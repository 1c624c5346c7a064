/*
 * Holds the settings for the active user roles compliance check task: a title, an on/off flag, a
 * notification email, optional service level ids and a schedule that starts from
 * CreateDefaultScheduleInfo.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class ActiveUserRolesComplianceCheckTaskParams
    {
        public string TaskNameTitle { get; set; } = "Active User Roles Compliance Check";
        public ScheduleInfo ScheduleInfo { get; set; } = CreateDefaultScheduleInfo();
        public bool Enabled { get; set; }
        public string Email { get; set; }
        public int[] ServiceLevelIds { get; set; }

        /// <summary>
        /// Returns a new ScheduleInfo on each call, so no two parameter objects share one. It is
        /// daily at normal priority, starts at 12:00 within a 00:00 to 23:59:59 window, and is
        /// itself enabled.
        /// </summary>
        public static ScheduleInfo CreateDefaultScheduleInfo() => new ScheduleInfo()
        {
            ScheduleType = ScheduleType.Daily,
            Priority = SchedulePriority.Normal,
            StartTime = new DateTime(2000, 1, 1, 12, 0, 0),
            FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
            ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
            Interval = 3600,
            MonthDay = 1,
            WeekDays = ScheduleWeekDays.Monday,
            MaxExecutionTime = 3600,
            Enabled = true
        };
    }
}
