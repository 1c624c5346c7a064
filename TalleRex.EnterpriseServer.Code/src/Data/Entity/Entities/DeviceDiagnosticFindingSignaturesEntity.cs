using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceDiagnosticFindingSignatures (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceDiagnosticFindingSignaturesEntity
    {
        [Key]
        public int Id { get; set; }
        public int BundleId { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public DateTime CollectedAtUtc { get; set; }
        public string Category { get; set; }
        public string Signature { get; set; }
        public string Severity { get; set; }
        public int Count { get; set; }
        public DateTime? FirstSeenUtc { get; set; }
        public DateTime? LastSeenUtc { get; set; }
    }
}
