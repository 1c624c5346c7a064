/*
 * Baseline policy settings numbered 1 to 13, each with display text in a Description attribute.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public enum SecurityComplianceBaselinePolicySetting
    {
        /// <summary>
        /// Values start at 1, so a default value names no setting; a new setting takes 14 at the
        /// end.
        /// </summary>
        [Description("Safe Links Enabled")]
        SafeLinksEnabled = 1,
        [Description("MFA Enforced By Conditional Access")]
        MfaEnforcedByConditionalAccess = 2,
        [Description("Diagnostic Settings Enabled")]
        DiagnosticSettingsEnabled = 3,
        [Description("Users Can Register Applications")]
        UsersCanRegisterApplications = 4,
        [Description("Restrict Access To Azure AD Portal")]
        RestrictAccessToAzureADPortal = 5,
        [Description("Require MFA Auth to Join Devices")]
        RequireMfaAuthToJoinDevices = 6,
        [Description("Azure AD License")]
        AzureAdLicense = 7,
        [Description("Block Legacy Authentication Enabled")]
        BlockLegacyAuthenticationEnabled = 8,
        [Description("Spam Filtering Enabled")]
        SpamFilteringEnabled = 9,
        [Description("Microsoft Intune MDM User Scope")]
        MicrosoftIntuneMdmUserScope = 10,
        [Description("Unified Audit Log Enabled")]
        UnifiedAuditLogEnabled = 11,
        [Description("User Consent Settings")]
        UserConsentSettings = 12,
        /// <summary>
        /// Editing a Description changes only the text read from the attribute, never the setting's
        /// number.
        /// </summary>
        [Description("Standard Protection Enabled")]
        StandardProtectionEnabled = 13,
    }
}
