using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceDiagnosticAnalyses (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceDiagnosticAnalysesEntity
    {
        public string FindingsJson { get; set; }
        [Key]
        public int Id { get; set; }
        public int BundleId { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public byte Status { get; set; }
        public byte TriggerSource { get; set; }
        public int? RequestedByUserId { get; set; }
        public DateTime RequestedAtUtc { get; set; }
        public DateTime? CompletedAtUtc { get; set; }
        public string ModelName { get; set; }
        public string PromptVersion { get; set; }
        public int? ResultSchemaVersion { get; set; }
        public string ResultJson { get; set; }
        public string FailureReason { get; set; }
        public string PseudonymMapJson { get; set; }
        public int? InputTokens { get; set; }
        public int? OutputTokens { get; set; }
        public int? DurationMs { get; set; }
        public string TimelineJson { get; set; }
    }
}
