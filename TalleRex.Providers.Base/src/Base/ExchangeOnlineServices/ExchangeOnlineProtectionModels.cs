using System;
using System.Collections.Generic;

// Exchange Online objects:
// the Exchange Online provider fills them from PowerShell, the enterprise server's security
// helpers build and compare them.
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineMailboxContactInformation
    {
        public string City { get; set; }

        public string Country { get; set; }

        public string Fax { get; set; }

        public string HomePhone { get; set; }

        public string MobilePhone { get; set; }

        public string Notes { get; set; }

        public string PostalCode { get; set; }

        public string State { get; set; }

        public string Street { get; set; }

        public string WebPage { get; set; }

        public string WorkPhone { get; set; }

        public string Office { get; set; }
    }

    /// <summary>A mobile device synchronizing a mailbox; times are DateTime.MinValue when unknown.</summary>
    [Serializable]
    public class ExchangeOnlineMobileDevice
    {
        public string Id { get; set; }

        public DateTime FirstSyncTime { get; set; }

        public DateTime LastPolicyUpdateTime { get; set; }

        public DateTime LastSyncAttemptTime { get; set; }

        public DateTime LastSuccessSync { get; set; }

        public string DeviceType { get; set; }

        public string DeviceID { get; set; }

        public string DeviceUserAgent { get; set; }

        public DateTime DeviceWipeSentTime { get; set; }

        public DateTime DeviceWipeRequestTime { get; set; }

        public DateTime DeviceWipeAckTime { get; set; }

        public int LastPingHeartbeat { get; set; }

        public string RecoveryPassword { get; set; }

        public string DeviceModel { get; set; }

        public string DeviceIMEI { get; set; }

        public string DeviceFriendlyName { get; set; }

        public string DeviceOS { get; set; }

        public string DeviceOSLanguage { get; set; }

        public string DevicePhoneNumber { get; set; }

        public ExchangeOnlineMobileDeviceStatus Status { get; set; }
    }

    [Serializable]
    public class ExchangeOnlineMalwareFilterPolicy
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsDefault { get; set; }

        public bool CustomNotifications { get; set; }

        public string CustomExternalBody { get; set; }

        public string CustomExternalSubject { get; set; }

        public string CustomFromAddress { get; set; }

        public string CustomFromName { get; set; }

        public string CustomInternalBody { get; set; }

        public string CustomInternalSubject { get; set; }

        public bool EnableExternalSenderAdminNotifications { get; set; }

        public string ExternalSenderAdminAddress { get; set; }

        public bool EnableInternalSenderAdminNotifications { get; set; }

        public string InternalSenderAdminAddress { get; set; }

        public bool EnableFileFilter { get; set; }

        public ExchangeOnlineMalwareFilterPolicyFileTypeActionEnum? FileTypeAction { get; set; }

        public string[] FileTypes { get; set; }

        public string QuarantineTag { get; set; }

        public bool ZapEnabled { get; set; }

        // The identity ExchangeOnlineController passes back when it updates the policy or rule it found.
        public string Id { get; set; }
    }

    [Serializable]
    public class ExchangeOnlineSafeLinksPolicy
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool EnableSafeLinksForEmail { get; set; }

        public bool EnableSafeLinksForTeams { get; set; }

        public bool EnableSafeLinksForOffice { get; set; }

        public bool EnableForInternalSenders { get; set; }

        public bool ScanUrls { get; set; }

        public bool DeliverMessageAfterScan { get; set; }

        public bool DisableUrlRewrite { get; set; }

        public bool TrackClicks { get; set; }

        public bool AllowClickThrough { get; set; }

        public bool EnableOrganizationBranding { get; set; }

        public string CustomNotificationText { get; set; }

        public string[] DoNotRewriteUrls { get; set; }

        // The identity ExchangeOnlineController passes back when it updates the policy or rule it found.
        public string Id { get; set; }
    }

    [Serializable]
    public class ExchangeOnlineSafeLinksRule
    {
        public string Name { get; set; }

        public string Comments { get; set; }

        public string SafeLinksPolicy { get; set; }

        public bool Enabled { get; set; }

        public int Priority { get; set; }

        public string[] SentTo { get; set; }

        public string[] SentToMemberOf { get; set; }

        public string[] RecipientDomainIs { get; set; }

        public string[] ExceptIfSentTo { get; set; }

        public string[] ExceptIfSentToMemberOf { get; set; }

        public string[] ExceptIfRecipientDomainIs { get; set; }

        // The identity ExchangeOnlineController passes back when it updates the policy or rule it found.
        public string Id { get; set; }
    }

    /// <summary>
    /// The state of the tenant's Standard preset security policy: its EOP and Defender (ATP)
    /// rules, whom they apply to, and the anti-phish impersonation settings.
    /// </summary>
    [Serializable]
    public class ExchangeOnlineStandardProtectionPolicy
    {
        public bool EOPRuleExists { get; set; }

        public string EOPRuleIdentity { get; set; }

        public bool EOPRuleEnabled { get; set; }

        public string[] EOPSentTo { get; set; }

        public string[] EOPSentToMemberOf { get; set; }

        public string[] EOPRecipientDomainIs { get; set; }

        public string[] EOPExceptIfSentTo { get; set; }

        public string[] EOPExceptIfSentToMemberOf { get; set; }

        public string[] EOPExceptIfRecipientDomainIs { get; set; }

        public bool ATPRuleExists { get; set; }

        public string ATPRuleIdentity { get; set; }

        public bool ATPRuleEnabled { get; set; }

        public string[] ATPSentTo { get; set; }

        public string[] ATPSentToMemberOf { get; set; }

        public string[] ATPRecipientDomainIs { get; set; }

        public string[] ATPExceptIfSentTo { get; set; }

        public string[] ATPExceptIfSentToMemberOf { get; set; }

        public string[] ATPExceptIfRecipientDomainIs { get; set; }

        public bool AntiPhishPolicyExists { get; set; }

        public string AntiPhishPolicyIdentity { get; set; }

        public string[] TargetedUsersToProtect { get; set; }

        public string[] TargetedDomainsToProtect { get; set; }

        public string[] ExcludedSenders { get; set; }

        public string[] ExcludedDomains { get; set; }
    }
}

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    /// <summary>A quarantined message as Get-QuarantineMessage lists it.</summary>
    [Serializable]
    public class ExchangeOnlineQuarantineMessage
    {
        public string Identity { get; set; }

        public string MessageId { get; set; }

        public string Subject { get; set; }

        public string SenderAddress { get; set; }

        public List<string> RecipientAddress { get; set; }

        public int RecipientCount { get; set; }

        public DateTime ReceivedTime { get; set; }

        public DateTime Expires { get; set; }

        public string Type { get; set; }

        public string QuarantineTypes { get; set; }

        public string EntityType { get; set; }

        public string PolicyName { get; set; }

        public string PolicyType { get; set; }

        public string TagName { get; set; }

        public string Direction { get; set; }

        public bool Released { get; set; }

        public List<string> ReleasedUser { get; set; }

        public string ReleaseStatus { get; set; }

        public bool Reported { get; set; }

        public int Size { get; set; }

        public bool SystemReleased { get; set; }

        public List<string> QuarantinedUser { get; set; }

        public List<string> DeletedForRecipients { get; set; }
    }
}

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>An organization's email disclaimer; WSPUniqueName names it at Exchange.</summary>
    [Serializable]
    public class ExchangeDisclaimer
    {
        public int ExchangeDisclaimerId { get; set; }

        public int ItemId { get; set; }

        public string DisclaimerName { get; set; }

        public string WSPUniqueName { get; set; }

        // The disclaimer's text, stored by TalleRex.EnterpriseServer.DataBase's AddExchangeDisclaimer and set at Exchange.
        public string DisclaimerText { get; set; }

        // The name of the disclaimer's Exchange Online transport rule: the unique name itself, the identity the
        // enterprise server removes the rule by (RemoveDisclaimer(credentials, WSPUniqueName, WSPUniqueName)).
        public static string GetExchangeOnlineRuleName(string wspUniqueName) => wspUniqueName;
    }
}
