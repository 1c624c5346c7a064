using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of the AuditLogDecrypted view (TalleRex.EnterpriseServer.DataBase's Migration4581): an AuditLog row with its execution log decrypted
    /// (while the key is open), the user's and organization's names, and the owners of its package and item.
    /// </summary>
    public partial class AuditLogDecryptedEntity
    {
        [Key]
        public long Id { get; set; }
        public int UserId { get; set; }
        public int SeverityId { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset FinishDate { get; set; }
        public int ItemId { get; set; }
        public string SourceName { get; set; }
        public string TaskName { get; set; }
        public string ItemName { get; set; }
        public string Username { get; set; }
        public string UsernameCustomerOrganization { get; set; }
        public string ExecutionLog { get; set; }
        public int PackageId { get; set; }
        public int? LogPackageUserId { get; set; }
        public int? ServiceItemPackageUserId { get; set; }
    }
}
