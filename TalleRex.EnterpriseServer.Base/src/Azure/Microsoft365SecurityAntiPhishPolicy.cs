using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// An organisation's anti-phishing settings, from which the expected tenant policy is built and checked (Microsoft365SecuritySpamFilteringHelper); member types follow ExchangeOnlineAntiPhishPolicy.
    /// </summary>
    public class Microsoft365SecurityAntiPhishPolicy
    {
        public ExchangeOnlineAntiPhishPolicyAuthenticationFailActionEnum? AuthenticationFailAction { get; set; }
        public ExchangeOnlineAntiPhishPolicyDmarcQuarantineActionEnum? DmarcQuarantineAction { get; set; }
        public ExchangeOnlineAntiPhishPolicyDmarcRejectActionEnum? DmarcRejectAction { get; set; }
        public bool EnableFirstContactSafetyTips { get; set; }
        public bool EnableMailboxIntelligence { get; set; }
        public bool EnableMailboxIntelligenceProtection { get; set; }
        public bool EnableOrganizationDomainsProtection { get; set; }
        public bool EnableSimilarDomainsSafetyTips { get; set; }
        public bool EnableSimilarUsersSafetyTips { get; set; }
        public bool EnableSpoofIntelligence { get; set; }
        public bool EnableTargetedDomainsProtection { get; set; }
        public bool EnableTargetedUserProtection { get; set; }
        public bool EnableUnauthenticatedSender { get; set; }
        public bool EnableUnusualCharactersSafetyTips { get; set; }
        public bool EnableViaTag { get; set; }
        public string[] ExcludedDomains { get; set; }
        public string[] ExcludedSenders { get; set; }
        public bool HonorDmarcPolicy { get; set; }
        public ExchangeOnlineAntiPhishPolicyImpersonationProtectionStateEnum? ImpersonationProtectionState { get; set; }
        public ExchangeOnlineAntiPhishPolicyMailboxIntelligenceProtectionActionEnum? MailboxIntelligenceProtectionAction { get; set; }
        public string[] MailboxIntelligenceProtectionActionRecipients { get; set; }
        public string MailboxIntelligenceQuarantineTag { get; set; }
        public int PhishThresholdLevel { get; set; }
        public string SpoofQuarantineTag { get; set; }
        public string[] TargetedDomainActionRecipients { get; set; }
        public ExchangeOnlineAntiPhishPolicyTargetedDomainProtectionActionEnum? TargetedDomainProtectionAction { get; set; }
        public string TargetedDomainQuarantineTag { get; set; }
        public string[] TargetedDomainsToProtect { get; set; }
        public string[] TargetedUserActionRecipients { get; set; }
        public ExchangeOnlineAntiPhishPolicyTargetedUserProtectionActionEnum? TargetedUserProtectionAction { get; set; }
        public string TargetedUserQuarantineTag { get; set; }
        public string[] TargetedUsersToProtect { get; set; }
    }
}
