using System;

// Mailbox plans and retention policy tags of an organization's Exchange: declared by no folder,
// written with the members that the enterprise server, its web API and the portal read and set.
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
    }

    [Serializable]
    public class ExchangeRetentionPolicyTag
    {
        public int TagID { get; set; }

        public int ItemID { get; set; }

        public string TagName { get; set; }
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
