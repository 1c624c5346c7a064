using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of EmailActionApprovalRequest: a guarded action on an organization's mail that waits for (or got) an
    /// operator's decision. Status holds an EmailActionApprovalStatus.
    /// </summary>
    public partial class EmailActionApprovalRequestEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string Action { get; set; }
        public string Target { get; set; }
        public string TargetHash { get; set; }
        public string Summary { get; set; }
        public byte Status { get; set; }
        public string RequestedBy { get; set; }
        public int? RequestedByUserId { get; set; }
        public int? CwTicketId { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime UpdatedDateUtc { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public int? DecidedByUserId { get; set; }
        public DateTime? DecidedDateUtc { get; set; }
        public string DecisionComment { get; set; }
        public DateTime? ConsumedAtUtc { get; set; }
    }
}
