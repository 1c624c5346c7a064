using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of BackgroundTasks: a queued or running task (the columns GetProcessBackgroundTasks reads).
    /// </summary>
    public partial class BackgroundTasksEntity
    {
        [Key]
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public string TaskId { get; set; }
        public int ScheduleId { get; set; }
        public int PackageId { get; set; }
        public int UserId { get; set; }
        public int EffectiveUserId { get; set; }
        public string TaskName { get; set; }
        public int? ItemId { get; set; }
        public string ItemName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? FinishDate { get; set; }
        public int? IndicatorCurrent { get; set; }
        public int? IndicatorMaximum { get; set; }
        public int? MaximumExecutionTime { get; set; }
        public string Source { get; set; }
        public int? Severity { get; set; }
        public bool? Completed { get; set; }
        public bool? NotifyOnComplete { get; set; }
        public int Status { get; set; }
        public int MinimumRecordSeverityForSave { get; set; }
    }
}
