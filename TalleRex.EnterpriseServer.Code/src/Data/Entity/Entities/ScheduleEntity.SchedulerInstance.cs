namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ScheduleEntity
    {
        /// <summary>The scheduler instance that claimed the schedule (TalleRex.EnterpriseServer.DataBase's Migration2023); null when free.</summary>
        public int? SchedulerInstanceId { get; set; }
    }
}
