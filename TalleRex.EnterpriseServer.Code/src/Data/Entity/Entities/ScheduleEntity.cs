using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Schedule (the columns EsMapper copies to and from Schedule).
    /// </summary>
    public partial class ScheduleEntity
    {
        public DateTimeOffset? ScheduleGrabbedAt { get; set; }
        [Key]
        public int ScheduleID { get; set; }
        public string TaskID { get; set; }
        public int? PackageID { get; set; }
        public string ScheduleTypeID { get; set; }
        public string ScheduleName { get; set; }
        public int? Interval { get; set; }
        public DateTime? FromTime { get; set; }
        public DateTime? ToTime { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? LastRun { get; set; }
        public DateTime? NextRun { get; set; }
        public bool Enabled { get; set; }
        public int? MonthDay { get; set; }
        public int? WeekDays { get; set; }
        public string PriorityID { get; set; }
        public int? HistoriesNumber { get; set; }
        public int? MaxExecutionTime { get; set; }
        public int MinimumRecordSeverityForSave { get; set; }
    }
}
