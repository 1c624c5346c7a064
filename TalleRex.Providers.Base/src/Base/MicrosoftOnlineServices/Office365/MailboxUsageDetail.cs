/*
 * Holds one mailbox's usage figures: item counts and sizes as 64-bit integers, deleted and archive
 * flags, and dates kept as strings, with no parsing or checks.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {
    public class MailboxUsageDetail {
        public string UserPrincipalName { get; set; }
        public string DisplayName { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// The dates are strings, so callers must parse them; nothing here checks their format.
        /// </summary>
        public string DeletedDate { get; set; }
        public string CreatedDate { get; set; }
        public string LastActivityDate { get; set; }
        public System.Int64 ItemCount { get; set; }
        public System.Int64 StorageUsedInBytes { get; set; }
        public System.Int64 DeletedItemCount { get; set; }
        public System.Int64 DeletedItemSizeInByte { get; set; }
        public bool HasArchive { get; set; }
    }
}
