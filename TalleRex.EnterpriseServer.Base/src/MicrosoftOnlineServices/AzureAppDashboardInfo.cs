using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// The Azure applications dashboard: counters over the catalog and the tenant links, the
    /// customer rollup and the finding lists.
    /// </summary>
    public class AzureAppDashboardInfo
    {
        public int TotalApps { get; set; }
        public int TotalCustomers { get; set; }
        public int NewlyDiscoveredApps { get; set; }
        public int PendingConsents { get; set; }
        public int ApprovedConsents { get; set; }
        public int DeclinedConsents { get; set; }
        public int ExpiredConsents { get; set; }
        public int ApprovedApps { get; set; }
        public int ReviewApps { get; set; }
        public int BlockedApps { get; set; }
        public int RiskNone { get; set; }
        public int RiskLow { get; set; }
        public int RiskMedium { get; set; }
        public int RiskHigh { get; set; }
        public int RiskCritical { get; set; }
        public int OrphanedApps { get; set; }
        public int InsecureRedirectApps { get; set; }
        public int ImplicitGrantApps { get; set; }
        public int PublicClientFallbackApps { get; set; }
        public int LongLivedSecretApps { get; set; }
        public int ConsentRiskHigh { get; set; }
        public int ConsentRiskMedium { get; set; }
        public int ConsentRiskLow { get; set; }
        public int OrgWideConsentApps { get; set; }
        public int ThirdPartyConsentedApps { get; set; }
        public int DormantHighRiskApps { get; set; }
        public int StaleApps { get; set; }
        public int NeverSignedInApps { get; set; }
        public int VerifiedPublisherApps { get; set; }
        public int UnverifiedPublisherApps { get; set; }

        public List<AzureAppCustomerRollupInfo> CustomerRollups { get; set; }
        public List<AzureAppHygieneFindingInfo> HygieneFindings { get; set; }
        public List<AzureAppConsentRiskFindingInfo> ConsentRiskFindings { get; set; }
        public List<AzureAppDormancyFindingInfo> DormancyFindings { get; set; }
        public List<AzureAppPublisherFindingInfo> PublisherFindings { get; set; }
    }

    /// <summary>
    /// One customer's applications: how many, how many blocked and how many consents pending.
    /// </summary>
    public class AzureAppCustomerRollupInfo
    {
        public int ItemId { get; set; }
        public string CustomerName { get; set; }
        public int AppCount { get; set; }
        public int BlockedCount { get; set; }
        public int PendingConsentCount { get; set; }
    }

    /// <summary>
    /// A catalog application with a registration weakness: no owner, an insecure redirect URI or a
    /// long-lived secret.
    /// </summary>
    public class AzureAppHygieneFindingInfo
    {
        public int ApplicationId { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string SignInAudience { get; set; }
        public bool IsMultiTenant { get; set; }
        public int? OwnerCount { get; set; }
        public bool IsOrphaned { get; set; }
        public bool HasInsecureRedirectUri { get; set; }
        public bool ImplicitGrant { get; set; }
        public bool IsFallbackPublicClient { get; set; }
        public int? MaxCredentialLifetimeDays { get; set; }
        public bool IsLongLivedSecret { get; set; }
        public DateTime? AppCreatedDateUtc { get; set; }
    }

    /// <summary>
    /// A tenant link whose consent carries risk: high-risk permissions, an organization-wide grant
    /// or a third party's admin consent.
    /// </summary>
    public class AzureAppConsentRiskFindingInfo
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string CustomerName { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// An AzureApplicationRiskLevel value; null when not assessed.
        /// </summary>
        public int? ConsentRiskLevel { get; set; }

        public string HighRiskPermissionsJson { get; set; }
        public bool HasAllPrincipalsGrant { get; set; }
        public bool IsThirdParty { get; set; }
        public bool AdminConsented { get; set; }
    }

    /// <summary>
    /// A tenant link not signed in to for a long time, or never.
    /// </summary>
    public class AzureAppDormancyFindingInfo
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string CustomerName { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public DateTime? LastSignInDateUtc { get; set; }
        public bool SignInActivityKnown { get; set; }
        public string HighRiskPermissionsJson { get; set; }
        public int? ConsentRiskLevel { get; set; }
    }

    /// <summary>
    /// A multi-tenant catalog application whose publisher is not verified.
    /// </summary>
    public class AzureAppPublisherFindingInfo
    {
        public int ApplicationId { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string Publisher { get; set; }
        public string PublisherDomain { get; set; }
        public string SignInAudience { get; set; }
        public bool IsMultiTenant { get; set; }
    }
}
