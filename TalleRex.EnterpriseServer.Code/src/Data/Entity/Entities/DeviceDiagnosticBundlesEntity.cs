using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceDiagnosticBundles (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class DeviceDiagnosticBundlesEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid BundleGuid { get; set; }
        public int DeviceId { get; set; }
        public int? OrgItemId { get; set; }
        public byte Profile { get; set; }
        public byte Status { get; set; }
        public byte TriggerSource { get; set; }
        public string TriggerReason { get; set; }
        public int? RequestedByUserId { get; set; }
        public DateTime RequestedAtUtc { get; set; }
        public DateTime? CollectedAtUtc { get; set; }
        public DateTime? CompletedAtUtc { get; set; }
        public long? SizeBytes { get; set; }
        public string ContentHash { get; set; }
        public string HashAlgorithm { get; set; }
        public string BlobContainer { get; set; }
        public string BlobName { get; set; }
        public bool IsPartial { get; set; }
        public string FailedCollectors { get; set; }
        public string DigestJson { get; set; }
        public int? DigestSchemaVersion { get; set; }
        public DateTime? ExpiresAtUtc { get; set; }
        public Guid? DownloadTokenGuid { get; set; }
        public DateTime? DownloadTokenCreatedAtUtc { get; set; }
        public DateTime? DownloadTokenExpiresAtUtc { get; set; }
        public string DownloadPincode { get; set; }
        public string DownloadSentTo { get; set; }
        public int DownloadCount { get; set; }
        public DateTime? LastDownloadedAtUtc { get; set; }
        public byte? ProgressPercent { get; set; }
        public string ProgressStage { get; set; }
        public DateTime? ProgressAtUtc { get; set; }
        public string RequestedByEmail { get; set; }
        public string Complaint { get; set; }
        public DateTime? NotifiedAtUtc { get; set; }
        public int? TicketId { get; set; }
        public DateTime? FindingSignaturesWrittenAtUtc { get; set; }
        public DateTime? DispatchedAtUtc { get; set; }
        public DateTime? DispatchExpiresAtUtc { get; set; }
    }
}
