using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TimeEntryPoints: one check-in (Type 0), check-out (1) or meal break (2) of a time entry
    /// (TalleRex.EnterpriseServer.DataBase's migration 4282), with the approval request that may stand for it.
    /// </summary>
    public partial class TimeEntryPointsEntity
    {
        [Key]
        public int Id { get; set; }
        public int TimeEntryId { get; set; }
        public int Type { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Comment { get; set; }
        public int Site { get; set; }
        public string IpAddress { get; set; }
        public int? EditorId { get; set; }
        public DateTimeOffset LastUpdated { get; set; }

        [ForeignKey(nameof(TimeEntryId))]
        public virtual TimeEntriesEntity TimeEntry { get; set; }

        [ForeignKey(nameof(EditorId))]
        public virtual UsersEntity Editor { get; set; }

        [InverseProperty(nameof(TimeEntryLinksEntity.TimeEntryPoint))]
        public virtual ICollection<TimeEntryLinksEntity> TimeEntryLinks { get; set; } = new List<TimeEntryLinksEntity>();

        [InverseProperty(nameof(CheckInApprovalRequestsEntity.TimeEntryPoint))]
        public virtual CheckInApprovalRequestsEntity CheckInApprovalRequests { get; set; }
    }
}
