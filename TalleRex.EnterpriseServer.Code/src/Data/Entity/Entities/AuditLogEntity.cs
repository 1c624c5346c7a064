using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of dbo.AuditLog (TalleRex.EnterpriseServer.DataBase's migrations); the audit-log access check and AuditLogController read and write it.
    /// </summary>
    public partial class AuditLogEntity
    {
        [Key]
        public long Id { get; set; }
        public int UserId { get; set; }
        [MaxLength(50)]
        public string Username { get; set; }
        public int ItemId { get; set; }
        public int SeverityId { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset FinishDate { get; set; }
        [MaxLength(50)]
        public string SourceName { get; set; }
        [MaxLength(50)]
        public string TaskName { get; set; }
        [MaxLength(100)]
        public string ItemName { get; set; }
        public int PackageId { get; set; }
        public byte[] ExecutionLog { get; set; }
    }
}
