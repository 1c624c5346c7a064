using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of CheckInApprovalRequests (TalleRex.EnterpriseServer.DataBase's migrations 4361, 4473, 4541, 4551): a child request stands for one
    /// time entry point and joins a head request (TimeEntryPointId null) through DailyGroupId or WeeklyGroupId.
    /// Status is "Approved", "Pending" or "Declined"; a head request keeps its account in the UserId column.
    /// </summary>
    public partial class CheckInApprovalRequestsEntity
    {
        [Key]
        public int Id { get; set; }
        public int? TimeEntryPointId { get; set; }
        public string Status { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public int RequestType { get; set; }
        public int? ApprovedById { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public DateTime? WeekRangeStart { get; set; }
        public DateTime? WeekRangeEnd { get; set; }
        public int? DailyGroupId { get; set; }
        public int? WeeklyGroupId { get; set; }
        [Column("UserId")]
        public int? AccountId { get; set; }

        [ForeignKey(nameof(TimeEntryPointId))]
        public virtual TimeEntryPointsEntity TimeEntryPoint { get; set; }

        [ForeignKey(nameof(ApprovedById))]
        public virtual UsersEntity ApprovedBy { get; set; }

        /// <summary>The account of a head request (AccountId, the UserId column), as CheckInApprovalService.BulkAndOvertimeMails reads it.</summary>
        [ForeignKey(nameof(AccountId))]
        public virtual ExchangeAccountsEntity Account { get; set; }
    }
}
