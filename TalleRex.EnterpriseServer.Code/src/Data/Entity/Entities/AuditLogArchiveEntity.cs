using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of dbo.AuditLogArchive (the older audit log, renamed by migration 4581); the archive access check reads it.
    /// </summary>
    public partial class AuditLogArchiveEntity
    {
        [Key]
        public string RecordID { get; set; }
        public int? UserID { get; set; }
    }
}
