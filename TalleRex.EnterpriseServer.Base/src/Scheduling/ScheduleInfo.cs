using System;

namespace TalleRex.EnterpriseServer.Base.Scheduling
{
	/// <summary>
	/// One schedule of a task, as the Schedule table holds it. The type
	/// and priority are stored as strings (ScheduleTypeId, PriorityId), and ScheduleType and
	/// Priority are their typed views, read without regard to case; an Id that does not parse
	/// reads as the enum's default.
	/// </summary>
	[Serializable]
	public class ScheduleInfo
	{
		public int ScheduleId { get; set; }
		public string TaskId { get; set; }
		public int PackageId { get; set; }
		public string ScheduleName { get; set; }
		public string ScheduleTypeId { get; set; }
		public int Interval { get; set; }
		public DateTime FromTime { get; set; }
		public DateTime ToTime { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime LastRun { get; set; }
		public DateTime NextRun { get; set; }
		public bool Enabled { get; set; }
		public int HistoriesNumber { get; set; }
		public string PriorityId { get; set; }
		public int MaxExecutionTime { get; set; }
		public int WeekMonthDay { get; set; }
		public int MonthDay { get; set; }
		public ScheduleWeekDays WeekDays { get; set; }
		public ScheduleStatus Status { get; set; }
		public int MinimumRecordSeverityForSave { get; set; }
		public ScheduleTaskParameterInfo[] Parameters { get; set; }
		// The notification groups the schedule reports to (the @NotificationGroupIds of the schedule procedures).
		public int[] NotificationGroupIds { get; set; }

		public ScheduleType ScheduleType
		{
			get
			{
				ScheduleType type;
				return Enum.TryParse(ScheduleTypeId, true, out type) ? type : default(ScheduleType);
			}
			set { ScheduleTypeId = value.ToString(); }
		}

		public SchedulePriority Priority
		{
			get
			{
				SchedulePriority priority;
				return Enum.TryParse(PriorityId, true, out priority) ? priority : default(SchedulePriority);
			}
			set { PriorityId = value.ToString(); }
		}
	}
}
