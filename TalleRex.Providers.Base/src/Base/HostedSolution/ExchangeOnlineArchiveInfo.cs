/*
 * Enumerations for mailbox export request status, retention tag actions and folder types, and
 * archive kinds. Members without explicit values number from 0 in declaration order, so inserting
 * or reordering a member shifts every later stored value.
 */
using System.Text.Json.Serialization;

namespace TalleRex.Providers.Base.HostedSolution
{
    public enum ExchangeMailboxExportRequestStatuses
    {
        AutoSuspended,
        Completed,
        CompletedWithWarning,
        CompletionInProgress,
        Failed,
        InProgress,
        /// <summary>
        /// None is 6, not 0, so a default-initialised status reads as AutoSuspended.
        /// </summary>
        None,
        Queued,
        Suspended,
        Synced
    }

    public enum ExchangeRetentionPolicyTagAction
    {
        MoveToDeletedItems,
        MoveToFolder,
        DeleteAndAllowRecovery,
        PermanentlyDelete,
        MarkAsPastRetentionLimit,
        MoveToArchive
    }

    public enum ExchangeRetentionPolicyTagType
    {
        Calendar,
        Contacts,
        DeletedItems,
        Drafts,
        Inbox,
        JunkEmail,
        Journal,
        Notes,
        Outbox,
        SentItems,
        Tasks,
        All,
        ManagedCustomFolder,
        RssSubscriptions,
        SyncIssues,
        ConversationHistory,
        Personal,
        RecoverableItems,
        NonIpmRoot,
        LegacyArchiveJournals
    }

    public enum ExchangeAccountArchiveTypes
    {
        /// <summary>
        /// Starts at 1, so 0 is not a named archive type.
        /// </summary>
        Mailbox = 1,
        EDiscoverySearchResult = 2
    }
}
