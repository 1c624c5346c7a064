using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DocumentationAccessRequests: the history of one request for access to a documentation item: who asked, why, and how the owner answered (Status).
    /// </summary>
    public partial class DocumentationAccessRequestsEntity
    {
        [Key]
        public int Id { get; set; }
        public int AccessItemId { get; set; }
        public int LinkedItemType { get; set; }
        public int LinkedItemId { get; set; }
        public int? OwnerUserId { get; set; }
        public string OwnerUsername { get; set; }
        public string ItemName { get; set; }
        public int RequesterUserId { get; set; }
        public string RequesterUsername { get; set; }
        public string Reason { get; set; }
        public string IPAddress { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime? ExpiresDateUtc { get; set; }
        public int Status { get; set; }
        public int? ReviewedBy { get; set; }
        public string ReviewedByUsername { get; set; }
        public DateTime? ReviewedDateUtc { get; set; }
        public string ReviewComment { get; set; }
        public int? ViewHours { get; set; }
    }
}
