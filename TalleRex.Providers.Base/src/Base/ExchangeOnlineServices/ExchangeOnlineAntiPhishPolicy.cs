    /*
     * Plain data holder for one anti-phishing policy: identifiers, on/off switches, enum-typed
     * actions, quarantine tag names, and lists of protected or excluded users and domains. It
     * carries no attributes, unlike several neighbouring models.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices;

    [Serializable]
    public class ExchangeOnlineAntiPhishPolicy
    {
        public string Id { get; set; }

        public string Identity { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The action properties are nullable enums, so a missing value stays null instead of
        /// falling back to the enum's zero member.
        /// </summary>
        public ExchangeOnlineAntiPhishPolicyAuthenticationFailActionEnum? AuthenticationFailAction { get; set; }

        public ExchangeOnlineAntiPhishPolicyDmarcQuarantineActionEnum? DmarcQuarantineAction { get; set; }

        public ExchangeOnlineAntiPhishPolicyDmarcRejectActionEnum? DmarcRejectAction { get; set; }

        /// <summary>
        /// The boolean switches default to false, so an object that was never filled reads as every
        /// protection turned off.
        /// </summary>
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

        /// <summary>
        /// String arrays default to null, not empty, so code that iterates them needs a null check.
        /// </summary>
        public string[] ExcludedDomains { get; set; }

        public string[] ExcludedSenders { get; set; }

        public bool HonorDmarcPolicy { get; set; }

        public ExchangeOnlineAntiPhishPolicyImpersonationProtectionStateEnum? ImpersonationProtectionState { get; set; }

        public ExchangeOnlineAntiPhishPolicyMailboxIntelligenceProtectionActionEnum? MailboxIntelligenceProtectionAction { get; set; }

        /// <summary>
        /// Each protection action has a matching recipients array and quarantine tag string. These
        /// are separate properties, and this class does not keep them consistent with each other.
        /// </summary>
        public string[] MailboxIntelligenceProtectionActionRecipients { get; set; }

        public string MailboxIntelligenceQuarantineTag { get; set; }

        /// <summary>
        /// Plain int, so an unset threshold reads as 0.
        /// </summary>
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

        public bool IsDefault { get; set; }
    }
