/*
 * Holds the typed settings and objects gathered for one organization's compliance report, such as
 * policies, branding, secure-score averages and device counts. Many of the same settings appear as
 * text in EmsComplianceAdditionalReportExcelData. The constructor creates only the five list
 * properties. Every other reference property stays null until a caller assigns it, and the
 * nullable value properties use null for a value that was never set.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;

public class EmsComplianceAdditionalReportData
{
    /// <summary>
    /// The lists are created up front so callers can Add locations, MFA method types and role
    /// members without checking for null. Assigning one of these properties replaces its list
    /// instead of adding to it.
    /// </summary>
    public EmsComplianceAdditionalReportData()
    {
        Locations = new List<OrganizationLocation>();
        EnforceMfaWithConditionalAccessRuleLocations = new List<OrganizationLocation>();
        BlockLegacyAuthenticationLocations = new List<OrganizationLocation>();
        EnforceStrongAuthTypes = new List<SecurityComplianceMfaMethodType>();
        AdditionalAdminsOnAllAzureADJoinedDevices = new List<MsolRoleMember>();
    }

    public UserInfo PackageOwner { get; set; }

    public List<OrganizationLocation> Locations { get; set; }
    public List<OrganizationLocation> EnforceMfaWithConditionalAccessRuleLocations { get; set; }
    public List<OrganizationLocation> BlockLegacyAuthenticationLocations { get; set; }
    public List<SecurityComplianceMfaMethodType> EnforceStrongAuthTypes { get; set; }

    public DeviceRegistrationServicePolicy DeviceRegistrationServicePolicy { get; set; }
    public List<MsolRoleMember> AdditionalAdminsOnAllAzureADJoinedDevices { get; set; }

    public EnterpriseStateRoaming EnterpriseStateRoaming { get; set; }
    public IntuneAndroidManagedStoreSettings IntuneAndroidManagedStoreSettings { get; set; }
    public SecurityComplianceAppleEnrollmentMDMPushCertificate IntuneApplePushNotificationCertificate { get; set; }
    public PasswordResetPoliciesModel PasswordResetPolicies { get; set; }
    public UserSettingsModel UserSettings { get; set; }
    public AuthorizationPolicy AuthorizationPolicy { get; set; }
    public LoginTenantBrandings LoginTenantBrandingsDefault { get; set; }
    public MfaExpandedTenantModel MfaExpandedTenantModel { get; set; }
    public SecurityDefaultsPolicy SecurityDefaultsPolicy { get; set; }
    /// <summary>
    /// bool? and long? members keep three states. A null here means nothing was assigned, which a
    /// reader can tell apart from false or zero.
    /// </summary>
    public bool? O365ModernAuthenticationEnabled { get; set; }
    public EMSComplienceDiagnosticSettingsData DiagnosticSettingsData { get; set; }
    public MdmApplicationModel MdmApplicationMicrosoftIntune { get; set; }
    public EmsComplianceMicrosoftDefenderSecureScore MicrosoftDefenderSecureScore { get; set; }

    public OrganizationBranding OrganizationBrandingDefault { get; set; }
    /// <summary>
    /// AzureADLicense is a nullable enum here, but the Excel data class keeps the same setting as a
    /// string.
    /// </summary>
    public AzureADLicenseEnum? AzureADLicense { get; set; }

    public EMSComplienceSafeLinksData SafeLinksData { get; set; }
    public EMSComplienceSpamFilteringData SpamFilteringData { get; set; }
    public SystemPreferredMfaPolicy SystemPreferredMfaPolicy { get; set; }
    public EmsComplianceMicrosoftManagedPoliciesState MicrosoftManagedPoliciesState { get; set; }
    public ExchangeOnlineAdminAuditLogConfig ExchangeOnlineAdminAuditLogConfig { get; set; }
    public EmsCompliancetIntuneAppleVppTokensState IntuneAppleVppTokensState { get; set; }
    public long? WindowsAutopilotProfilesCount { get; set; }
    public WindowsAutopilotTemplate WindowsAutopilotProfilesDefaultTemplate { get; set; }

    public bool? O365DirectSendEnabled { get; set; }

    /// <summary>
    /// Unlike the nullable members above, this count is a plain int, so a value that was never
    /// assigned reads as 0 and looks the same as a real count of zero.
    /// </summary>
    public int NumberOfDevicesConfiguredInIntune { get; set; }

    public EMSComplianceStandardProtectionData StandardProtectionData { get; set; }
}
