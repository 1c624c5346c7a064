/*
 * Carries security compliance options as plain settable values: the weekday for the customer
 * report, three optional severity thresholds, baseline checks with their expected values, MFA
 * enforcement options and two AI prompt texts.
 */
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.Azure;

public class SecurityCompliancePolicySettingsModel
{
    public int SendReportToCustomerAtDayOfWeek { get; set; }
    /// <summary>
    /// The three thresholds are nullable, so null means that no threshold was given rather than
    /// zero.
    /// </summary>
    public double? RecommendationsSeverityHighThreshold { get; set; }
    public double? RecommendationsSeverityMediumThreshold { get; set; }
    public double? RecommendationsSeverityLowThreshold { get; set; }
    public bool BaselineAutoRemediateEnabled { get; set; }
    public bool BaselineSafeLinksEnabled { get; set; }
    public bool BaselineMfaEnforcedByConditionalAccess { get; set; }
    public bool BaselineDiagnosticSettingsEnabled { get; set; }
    public bool BaselineUsersCanRegisterApplications { get; set; }
    public bool BaselineRestrictAccessToAzureADPortal { get; set; }
    public bool BaselineRequireMfaAuthToJoinDevices { get; set; }
    /// <summary>
    /// Held as a string, unlike the boolean baseline flags around it.
    /// </summary>
    public string BaselineAzureAdLicense { get; set; }
    public bool BaselineBlockLegacyAuthenticationEnabled { get; set; }
    public bool BaselineSpamFilteringEnabled { get; set; }
    public string BaselineIntuneMdmUserScope { get; set; }
    public bool BaselineUnifiedAuditLogEnabled { get; set; }
    public int BaselineUnifiedAuditLogMinimumDays { get; set; }
    public AuthorizationPolicyUserConsent BaselineUserConsentSettings { get; set; }
    public bool BaselineStandardProtectionEnabled { get; set; }
    public bool EnforceMfaForEntraIdFreeUsers { get; set; }
    /// <summary>
    /// The only nullable flag, so it can hold an unset state that the other bool options cannot.
    /// </summary>
    public bool? IncludeEntraIdFreeUsersInMfaConditionalAccess { get; set; }
    public bool EnforceMfaForEntraIdGuestUsers { get; set; }
    public string AiCustomerPostureAnalysisPrompt { get; set; }
    public string AiGlobalPortfolioSummaryPrompt { get; set; }
}
