/*
 * Holds the storage usage of one mailbox in bytes, with its limit, archive database, archive size
 * and retention policy.
 */
using System.Runtime.Serialization;
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.HostedSolution
{
    public class ExchangeMailboxStorageUsageDetailed
    {
        [DataMember]
        public string MailboxName { get; set; }

        [DataMember]
        public long UsageSizeInBytes { get; set; }

        [DataMember]
        public long LimitSizeInBytes { get; set; }

        [DataMember]
        public string ArchiveDatabase { get; set; }

        /// <summary>
        /// Derived rather than stored: true when ArchiveDatabase is non-null and non-empty, so an
        /// empty string reads as no archive. It has no setter.
        /// </summary>
        [DataMember]
        public bool ArchiveEnabled { get { return !string.IsNullOrEmpty(ArchiveDatabase); } }

        [DataMember]
        public long ArchiveSizeInBytes { get; set; }

        [DataMember]
        public string RetentionPolicy { get; set; }
    }
}
