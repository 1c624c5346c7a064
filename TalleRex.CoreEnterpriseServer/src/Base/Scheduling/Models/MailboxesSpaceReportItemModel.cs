/*
 * One mailbox row of the space report, with limit, usage and archive sizes in bytes.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Scheduling.Models
{
    public class MailboxesSpaceReportItemModel
    {
        public int ExchangeAccountId { get; set; }
        public string OrganizationName { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public bool IsO365Account { get; set; }
        public long LimitSizeInBytes { get; set; }
        public long UsageSizeInBytes { get; set; }
        public string ArchiveDatabase { get; set; }
        /// <summary>
        /// Derived rather than stored: it is true exactly when ArchiveDatabase is non-empty, so
        /// both null and "" give false. To change it, set ArchiveDatabase.
        /// </summary>
        public bool EnableArchiving
        {
            get
            {
                return !string.IsNullOrEmpty(ArchiveDatabase);
            }
        }
        public long ArchiveSizeInBytes { get; set; }
        public string RetentionPolicy { get; set; }
    }
}
