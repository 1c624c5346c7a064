using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ScheduleEntity
    {
        /// <summary>The schedule's parameter values (ScheduleParameters.ScheduleID).</summary>
        public ICollection<ScheduleParametersEntity> ScheduleParameters { get; set; }

        /// <summary>The notification groups the schedule reports to (NotificationGroupSchedules; EnterpriseServerContext.OnModelCreating).</summary>
        public ICollection<NotificationGroupsEntity> NotificationGroup { get; set; } = new List<NotificationGroupsEntity>();
    }
}
