using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ObjectAuditLog: one change of an object (ObjectTypeId, ObjectId), its encrypted content and the row it follows (PrevId).
    /// </summary>
    public partial class ObjectAuditLogEntity
    {
        [Key]
        public long Id { get; set; }
        public long? PrevId { get; set; }
        public int ActorId { get; set; }
        public int ObjectTypeId { get; set; }
        public string ObjectId { get; set; }
        public int ActionTypeId { get; set; }
        public DateTime CreateDateUtc { get; set; }
        public string Message { get; set; }
        public string ContentType { get; set; }
        public string Content { get; set; }
        public bool IsScheduler { get; set; }
        public string Source { get; set; }
    }
}
