using System;

// Mailbox plans and retention policy tags of an organization's Exchange, as the enterprise server, its
// web API and the portal read and set them.
namespace TalleRex.Providers.HostedSolution
{
    [Serializable]
    public class ExchangeMailboxPlan
    {
        public int MailboxPlanId { get; set; }

        public int ItemId { get; set; }

        public string MailboxPlan { get; set; }

        public int MailboxPlanType { get; set; }

        public bool IsDefault { get; set; }

        public bool AllowLitigationHold { get; set; }

        public bool EnableArchiving { get; set; }

        // The plan's stored limits and protocols, as TalleRex.EnterpriseServer.DataBase's AddExchangeMailboxPlan takes them (the
        // enterprise server's ExchangeServerController keeps and applies them).
        public bool EnableActiveSync { get; set; }
        public bool EnableIMAP { get; set; }
        public bool EnableMAPI { get; set; }
        public bool EnableOWA { get; set; }
        public bool EnablePOP { get; set; }
        public int IssueWarningPct { get; set; }
        public int KeepDeletedItemsDays { get; set; }
        public int MailboxSizeMB { get; set; }
        public int MaxReceiveMessageSizeKB { get; set; }
        public int MaxRecipients { get; set; }
        public int MaxSendMessageSizeKB { get; set; }
        public int ProhibitSendPct { get; set; }
        public int ProhibitSendReceivePct { get; set; }
        public bool HideFromAddressBook { get; set; }
        public long RecoverableItemsSpace { get; set; }
        public long RecoverableItemsWarningPct { get; set; }
        public string LitigationHoldUrl { get; set; }
        public string LitigationHoldMsg { get; set; }
        public bool Archiving { get; set; }
        public int ArchiveSizeMB { get; set; }
        public int ArchiveWarningPct { get; set; }
        public int LitigationHoldDuration { get; set; }
    }

    [Serializable]
    public class ExchangeRetentionPolicyTag
    {
        public int TagID { get; set; }

        public int ItemID { get; set; }

        public string TagName { get; set; }

        // Stored with the tag (TalleRex.EnterpriseServer.DataBase's AddExchangeRetentionPolicyTag) and set at Exchange.
        public int TagType { get; set; }
        public int AgeLimitForRetention { get; set; }
        public int RetentionAction { get; set; }
    }

    /// <summary>A retention policy tag assigned to a mailbox plan.</summary>
    [Serializable]
    public class ExchangeMailboxPlanRetentionPolicyTag
    {
        public int MailboxPlanId { get; set; }

        public int TagID { get; set; }

        /// <summary>The row's own id, which DeleteExchangeMailboxPlanRetentionPolicyTag takes.</summary>
        public int PlanTagID { get; set; }
    }
}
