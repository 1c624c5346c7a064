/*
 * Result shapes for reading a tenant's hosted email protection policies: AntiSpamPoliciesResult
 * gathers one list each of spam-filter, anti-phish, Safe Links, malware-filter and quarantine
 * policy snapshots. Each snapshot class flattens one policy into booleans, action strings and
 * string arrays, with no behaviour of its own. Lists and arrays start empty rather than null, and
 * the result inherits OrgItemId, Available, Reason and Notes from EmailTriageResultBase, so an
 * unavailable read can still be returned with empty policy lists.
 */
namespace TalleRex.EnterpriseServer.Base.EmailTriage;

/// <summary>
/// The five lists are independent; nothing here links one policy type to another.
/// </summary>
public class AntiSpamPoliciesResult : EmailTriageResultBase
{
    public List<SpamFilterPolicyInfo> SpamFilterPolicies { get; set; } = new();
    public List<AntiPhishPolicyInfo> AntiPhishPolicies { get; set; } = new();
    public List<SafeLinksPolicyInfo> SafeLinksPolicies { get; set; } = new();
    public List<MalwareFilterPolicyInfo> MalwareFilterPolicies { get; set; } = new();
    public List<QuarantinePolicyInfo> QuarantinePolicies { get; set; } = new();
}

public class SpamFilterPolicyInfo
{
    public string? Name { get; set; }
    public bool IsDefault { get; set; }
    public int BulkThreshold { get; set; }
    public string? SpamAction { get; set; }
    public string? HighConfidenceSpamAction { get; set; }
    public string? PhishSpamAction { get; set; }
    public string? HighConfidencePhishAction { get; set; }
    public string? BulkSpamAction { get; set; }
    public bool SpamZapEnabled { get; set; }
    public bool PhishZapEnabled { get; set; }
    public int QuarantineRetentionPeriodDays { get; set; }
    public string? SpamQuarantineTag { get; set; }
    public string? HighConfidenceSpamQuarantineTag { get; set; }
    public string? PhishQuarantineTag { get; set; }
    public string? HighConfidencePhishQuarantineTag { get; set; }
    public string? BulkQuarantineTag { get; set; }

    /// <summary>
    /// Sender and domain arrays default to Array.Empty, so an absent list reads as zero entries
    /// rather than null.
    /// </summary>
    public string[] AllowedSenders { get; set; } = Array.Empty<string>();
    public string[] AllowedSenderDomains { get; set; } = Array.Empty<string>();
    public string[] BlockedSenders { get; set; } = Array.Empty<string>();
    public string[] BlockedSenderDomains { get; set; } = Array.Empty<string>();
}

public class AntiPhishPolicyInfo
{
    public string? Name { get; set; }
    public bool IsDefault { get; set; }
    public int PhishThresholdLevel { get; set; }

    public bool EnableSpoofIntelligence { get; set; }
    public string? AuthenticationFailAction { get; set; }
    public bool HonorDmarcPolicy { get; set; }

    public bool EnableMailboxIntelligence { get; set; }
    public bool EnableMailboxIntelligenceProtection { get; set; }

    /// <summary>
    /// Impersonation state is a single string, while the user, domain and organization-domain
    /// protection switches below are separate booleans.
    /// </summary>
    public string? ImpersonationProtectionState { get; set; }

    public bool EnableTargetedUserProtection { get; set; }
    public string? TargetedUserProtectionAction { get; set; }
    public bool EnableTargetedDomainsProtection { get; set; }
    public string? TargetedDomainProtectionAction { get; set; }
    public bool EnableOrganizationDomainsProtection { get; set; }

    /// <summary>
    /// These arrays also default to empty, so enumeration needs no null check unless a caller
    /// assigns null.
    /// </summary>
    public string[] TargetedUsersToProtect { get; set; } = Array.Empty<string>();
    public string[] TargetedDomainsToProtect { get; set; } = Array.Empty<string>();
    public string[] ExcludedSenders { get; set; } = Array.Empty<string>();
    public string[] ExcludedDomains { get; set; } = Array.Empty<string>();
}

public class SafeLinksPolicyInfo
{
    public string? Name { get; set; }
    public bool EnableSafeLinksForEmail { get; set; }
    public bool EnableSafeLinksForOffice { get; set; }
    public bool EnableSafeLinksForTeams { get; set; }
    public bool ScanUrls { get; set; }
    public bool DeliverMessageAfterScan { get; set; }
    public bool EnableForInternalSenders { get; set; }
    public bool TrackClicks { get; set; }
    public bool AllowClickThrough { get; set; }
    public bool DisableUrlRewrite { get; set; }

    /// <summary>
    /// Defaults to an empty array; it is a separate value and is not tied to DisableUrlRewrite by
    /// this class.
    /// </summary>
    public string[] DoNotRewriteUrls { get; set; } = Array.Empty<string>();
}

public class MalwareFilterPolicyInfo
{
    public string? Name { get; set; }
    public bool IsDefault { get; set; }
    public bool EnableFileFilter { get; set; }
    public string? FileTypeAction { get; set; }
    /// <summary>
    /// A count of configured file types, not the list itself, so the types cannot be read back from
    /// this snapshot.
    /// </summary>
    public int FileTypeCount { get; set; }
    public bool ZapEnabled { get; set; }
    public string? QuarantineTag { get; set; }
}

public class QuarantinePolicyInfo
{
    public string? Name { get; set; }

    /// <summary>"Default" when the platform reports it as a built-in policy, otherwise "Custom".</summary>
    public string? PolicyType { get; set; }

    /// <summary>
    /// Raw permission number, nullable so a missing value differs from zero; the booleans below are
    /// separate properties and are not computed from it.
    /// </summary>
    public int? PermissionsValue { get; set; }
    public bool RecipientMayRelease { get; set; }
    public bool RecipientMayRequestRelease { get; set; }
    public bool RecipientMayPreview { get; set; }
    public bool RecipientMayDelete { get; set; }
    public bool RecipientMayAllowSender { get; set; }
    public bool RecipientMayBlockSender { get; set; }
    public bool NotificationsEnabled { get; set; }

    /// <summary>Provider-composed one-liner, e.g. "Default policy (engine-default action)".</summary>
    public string? Summary { get; set; }
}
