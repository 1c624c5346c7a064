using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AccessItems: a user's request for, or grant of, access to another user's documentation item (LinkedItemType, LinkedItemId).
    /// </summary>
    public partial class AccessItemsEntity
    {
        [Key]
        public int ID { get; set; }
        public int LinkedItemId { get; set; }
        public int LinkedItemType { get; set; }
        public int AccessUserId { get; set; }
        public int AccessStatus { get; set; }
        public DateTime? SettedAccessAvailable { get; set; }
        public int? ViewAvaialbleHours { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int? UpdatedBy { get; set; }
        public string RequestReason { get; set; }
        public string IPAddress { get; set; }
        public DateTime? RequestExpirationDateUtc { get; set; }
        public bool? RequestReviewedResult { get; set; }
        public DateTime? RequestReviewedDateUtc { get; set; }
        public int? RequestReviewedBy { get; set; }
    }
}
