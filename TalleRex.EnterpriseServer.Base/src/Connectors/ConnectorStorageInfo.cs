// Tenant-level OneDrive/SharePoint storage readings.

using System;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// Storage readings for one user on one connection, split into files, mail and photos, each
    /// taken at the AsOf time.
    /// </summary>
    public class ConnectorUserStorageInfo
    {
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; } = string.Empty;
        public string ConnectorKey { get; set; } = string.Empty;
        public string ExternalUserId { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        /// <summary>
        /// Each byte count may be null independently, so TotalBytes should not be assumed to equal
        /// the sum of the parts.
        /// </summary>
        public long? TotalBytes { get; set; }
        public long? FilesBytes { get; set; }
        public long? MailBytes { get; set; }
        public long? PhotosBytes { get; set; }
        public DateTime AsOf { get; set; }
        public int? CynedexAccountId { get; set; }
    }

    /// <summary>
    /// One shared storage item on a connection, with its administrators, member counts, size and an
    /// orphaned flag.
    /// </summary>
    public class ConnectorSharedStorageInfo
    {
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; } = string.Empty;
        public string ConnectorKey { get; set; } = string.Empty;
        public string ExternalId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public DateTime? CreatedDate { get; set; }
        /// <summary>Administrator emails, ";"-joined.</summary>
        public string AdministratorEmails { get; set; }
        public int? MemberCount { get; set; }
        public int? ActiveMemberCount { get; set; }
        public long? SizeBytes { get; set; }
        public bool IsOrphaned { get; set; }
    }

    /// <summary>
    /// Overall storage position for a connection: total and used bytes and a user count, each
    /// optional, taken at the AsOf time.
    /// </summary>
    public class ConnectorStoragePositionInfo
    {
        public int ConnectionId { get; set; }
        public string ConnectionName { get; set; } = string.Empty;
        public string ConnectorKey { get; set; } = string.Empty;
        public long? TotalBytes { get; set; }
        public long? UsedBytes { get; set; }
        public int? UserCount { get; set; }
        public DateTime AsOf { get; set; }
    }
}
