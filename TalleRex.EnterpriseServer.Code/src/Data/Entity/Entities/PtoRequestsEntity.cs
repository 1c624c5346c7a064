using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PtoRequests: a user's request for time off from DateFrom to DateTo; Status is 0 pending,
    /// 1 approved, 2 rejected, ApprovedBy the user who decided it. The ConnectWise columns name the entries made there.
    /// </summary>
    public partial class PtoRequestsEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Reason { get; set; }
        public int Status { get; set; }
        public DateTime CreatedDate { get; set; }
        public int? ApprovedBy { get; set; }
        public DateTime? ApprovedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int? ConnectWiseScheduleEntryId { get; set; }
        public string ConnectWiseTimeEntryIds { get; set; }
        public string ConnectWisePersonalTimeEntryIds { get; set; }

        [ForeignKey(nameof(UserId))]
        public virtual UsersEntity User { get; set; }

        [ForeignKey(nameof(ApprovedBy))]
        public virtual UsersEntity ApprovedByNavigation { get; set; }
        [Timestamp] public byte[] RowTimestamp { get; set; }
    }
}
