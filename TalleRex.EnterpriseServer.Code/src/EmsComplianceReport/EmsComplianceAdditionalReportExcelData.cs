/*
 * Holds one organization's compliance report as flat, spreadsheet-ready fields. Most settings are
 * strings, multi-valued settings are lists or string arrays, and counts and percentages are ints
 * and decimals. The constructor gives each string it sets an empty value and each collection an
 * empty instance, so readers can emit a value or iterate without null checks. Several settings are
 * kept twice, as a nullable enum suffixed NotFormatted and as a display string, so code can test
 * the state while the text is shown. A few members are left at their language defaults instead.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;

public class EmsComplianceAdditionalReportExcelData
{
    /// <summary>
    /// Sets defaults group by group, loosely following the regions below. Strings start as
    /// string.Empty rather than null, so reading one yields null only if a caller later assigns
    /// null. Members the constructor skips keep their language defaults: 0 for ints, false for
    /// bools and null for the internal-set strings.
    /// </summary>
    public EmsComplianceAdditionalReportExcelData()
    {
        CustomerUsername = string.Empty;
        CustomerName = string.Empty;
        // Assigning 0 gives the same value an int already has by default, so a caller that never
        // sets the id still reads 0.
        OrganizationId = 0;
        OrganizationName = string.Empty;
        OrganizationServiceLevelName = string.Empty;

        ConnectWiseCompanyId = string.Empty;

        // These lists hold location strings, not the OrganizationLocation objects that
        // EmsComplianceAdditionalReportData stores. They start empty so a caller can Add directly.
        MonitoredLocations = new List<string>();
        SendReportToCustomerEmails = string.Empty;
        SendReportToOfficerEmails = string.Empty;
        // Each Enabled value is text and sits apart from its location list, so an empty flag and
        // an empty list are separate facts.
        EnforceMfaWithConditionalAccessRuleEnabled = string.Empty;
        EnforceMfaWithConditionalAccessRuleLocations = new List<string>();
        BlockLegacyAuthenticationEnabled = string.Empty;
        BlockLegacyAuthenticationLocations = new List<string>();
        EnforceStrongAuthTypeEnabled = string.Empty;
        EnforceStrongAuthTypes = new List<string>();

        // Counts start at zero and percentages at 0.00m. A decimal literal keeps its scale, so
        // 0.00m.ToString() gives "0.00" while 0m.ToString() would give "0".
        TotalNumberOfDevicesMonitored = 0;
        PercentageOfDevicesJoinedToAzureAD = 0.00m;
        PercentageOfDevicesJoinedToIntune = 0.00m;
        PercentageOfDevicesCompliantInIntune = 0.00m;
        NumberOfExcludedDevices = 0;

        NumberOfUsersAtMonitoredLocations = 0;
        PercentageOfUsersWithMFAEnabled = 0.00m;
        NumberOfExcludedUsersFromMFAMonitoring = 0;

        // All five device-registration values are strings, including the device limit and the
        // admin list. The raw data class holds these as a DeviceRegistrationServicePolicy and a
        // List<MsolRoleMember>.
        DRSPUsersMayJoinDevicesToAzureAd = string.Empty;
        DRSPUsersMayRegisterTheirDevicesWithAzureAD = string.Empty;
        DRSPRequireMultiFactorAuthToJoinDevices = string.Empty;
        DRSPMaximumNumberOfDevicesPerUser = string.Empty;
        DRSPAdditionalAdminsOnAllAzureADJoinedDevices = string.Empty;

        ESRUsersMaySyncSettingsAndAppDataAcrossDevices = string.Empty;

        AndroidEnrollmentManagedGooglePlayStatus = string.Empty;
        AndroidEnrollmentManagedGooglePlayGoogleAccount = string.Empty;
        AndroidEnrollmentManagedGooglePlayOrganization = string.Empty;
        AndroidEnrollmentManagedGooglePlayRegistrationDate = string.Empty;

        AppleEnrollmentMDMPushCertificateStatus = string.Empty;
        AppleEnrollmentMDMPushCertificateAppleID = string.Empty;
        AppleEnrollmentMDMPushCertificateExpirationDate = string.Empty;
        AppleEnrollmentMDMPushCertificateLastUpdatedDate = string.Empty;
        // Unlike the four certificate text fields, the compliance status is a nullable enum set to
        // null. An unset status can therefore be told apart from every enum member, including the
        // enum's default.
        AppleEnrollmentMDMPushCertificateEmsComplianceStatus = null;

        SelfServicePasswordResetEnabled = string.Empty;

        UsersCanRegisterApplications = string.Empty;
        RestrictAccessToAzureADAdministrationPortal = string.Empty;
        LinkedInAccountConnections = string.Empty;
        GuestInviteAdminsAndUsersInTheGuestInviterRoleCanInvite = string.Empty;
        GuestInviteMembersCanInvite = string.Empty;
        GuestInviteGuestsCanInvite = string.Empty;
        GuestInviteEnableEmailOneTimePasscodeForGuests = string.Empty;
        GuestUserAccessRestrictions = string.Empty;
        GuestInviteEnableGuestSelfServiceSignUp = string.Empty;
        CollaborationRestrictions = string.Empty;
        UserConsentSettings = string.Empty;
        SignInPageBackgroundImageExist = string.Empty;
        BannerLogoExist = string.Empty;
        UsernameHint = string.Empty;
        SignInPageText = string.Empty;
        SignInPageBackgroundColor = string.Empty;
        SquareLogoImageExist = string.Empty;
        SquareLogoImageDarkThemeExist = string.Empty;
        ShowOptionToRemainSignedIn = string.Empty;

        PhoneCallSettingsMfaCallerIdNumber = string.Empty;
        PhoneCallSettingsOperatorRequiredToTransferExtensions = string.Empty;
        PhoneCallSettingsNumberOfPinAttemptsAllowedPerCall = string.Empty;

        SecurityDefaultsEnabled = string.Empty;
        O365ModernAuthenticationEnabled = string.Empty;

        DiagnosticSettingsMonitoringEnabled = string.Empty;
        DiagnosticSettingsWorkspaceName = string.Empty;
        DiagnosticSettingsMonitorSettingWithName = string.Empty;
        DiagnosticSettingsStatus = string.Empty;
        DiagnosticSettingsStatusInfo = string.Empty;

        // Each NotFormatted member starts as null and is paired with the string that follows it.
        // The enum can be compared in code, while the string holds its display text.
        MDMApplicationMicrosoftIntuneMdmUserScopeNotFormatted = null;
        MDMApplicationMicrosoftIntuneMdmUserScope = string.Empty;
        MDMApplicationMicrosoftIntuneMamUserScopeNotFormatted = null;
        MDMApplicationMicrosoftIntuneMamUserScope = string.Empty;

        MicrosoftDefenderSecureScoreAverage = string.Empty;
        MicrosoftDefenderIdentitySecureScoreAverage = string.Empty;
        MicrosoftDefenderUnresolvedIncidentsCount = string.Empty;
        UnresolvedSecurityRecommendationsCount = string.Empty;

        ConnectWiseAutoTicketCreationForIncidentsDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForRiskyUsersDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForRiskySignInsDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled = string.Empty;
        // The ticket contact address is reset here among the ticket-creation flags, although its
        // property is declared with the customer fields.
        ConnectWiseTicketContactEmailAddress = string.Empty;
        ConnectWiseSyncContactsDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled = string.Empty;
        ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled = string.Empty;

        HideIncidentsFromAdminReportDisabled = string.Empty;
        HideHighSecurityRecommendationsFromAdminReportDisabled = string.Empty;
        HideMediumSecurityRecommendationsFromAdminReportDisabled = string.Empty;
        HideLowSecurityRecommendationsFromAdminReportDisabled = string.Empty;

        // The license is text here, while the raw data class holds it as AzureADLicenseEnum?.
        AzureADLicense = string.Empty;

        SafeLinksEnabled = string.Empty;
        // Safe Links domains and do-not-rewrite URLs are growable lists, unlike the Standard
        // Protection collections set further down.
        SafeLinksDomains = new List<string>();
        SafeLinksDoNotRewriteUrls = new List<string>();
        SafeLinksStatus = string.Empty;

        SpamFilteringEnabled = string.Empty;
        SpamFilteringStatus = string.Empty;

        SystemPreferredMfaPolicyState = string.Empty;
        SystemPreferredMfaPolicyIncludeTarget = string.Empty;
        SystemPreferredMfaPolicyExcludeTarget = string.Empty;

        RiskyUserPoliciesConfigured = string.Empty;
        RiskySignInPoliciesConfigured = string.Empty;

        // These five enum and text pairs match, one to one, the five nullable states of
        // EmsComplianceMicrosoftManagedPoliciesState. Dropping the MicrosoftManaged prefix and the
        // NotFormatted suffix gives the name on that class.
        MicrosoftManagedBlockLegacyAuthenticationPolicyStateNotFormatted = null;
        MicrosoftManagedBlockLegacyAuthenticationPolicyState = string.Empty;
        MicrosoftManagedBlockDeviceCodeFlowPolicyStateNotFormatted = null;
        MicrosoftManagedBlockDeviceCodeFlowPolicyState = string.Empty;
        MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyStateNotFormatted = null;
        MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyState = string.Empty;
        MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyStateNotFormatted = null;
        MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyState = string.Empty;
        MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyStateNotFormatted = null;
        MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyState = string.Empty;

        EnforceMfaForEntraIdFreeUsersEnabled = string.Empty;
        IncludeEntraIdFreeUsersInMfaConditionalAccessEnabled = string.Empty;
        EnforceMfaForEntraIdGuestUsersEnabled = string.Empty;

        UnifiedAuditLogEnabled = string.Empty;
        AdminAuditLogRetentionLimit = string.Empty;

        IntuneAppleVppTokensStateTotalTokens = string.Empty;
        IntuneAppleVppTokensStateAllActive = string.Empty;
        IntuneAppleVppTokensStateEarliestExpiration = string.Empty;
        IntuneAppleVppTokensStateLastUpdated = string.Empty;

        // The Autopilot profile count is a string here, while the raw data class holds it as
        // long?. A null count and a zero count both have to be written as text by whoever fills
        // this in.
        WindowsAutopilotProfilesCount = string.Empty;
        WindowsAutopilotProfilesDefaultTemplate = string.Empty;

        // Direct Send is text here, while the raw data class holds it as bool?, so its three
        // states must be mapped to strings.
        O365DirectSendEnabled = string.Empty;

        StandardProtectionEnabled = string.Empty;
        // The Standard Protection targets and exclusions are arrays, and Array.Empty<string>()
        // gives a shared zero-length instance that cannot grow. A caller must assign a new array
        // rather than add items, as it can with the list properties.
        StandardProtectionTargetedUsersToProtect = Array.Empty<string>();
        StandardProtectionTargetedDomainsToProtect = Array.Empty<string>();
        StandardProtectionExcludedSenders = Array.Empty<string>();
        StandardProtectionExcludedDomains = Array.Empty<string>();
        StandardProtectionStatus = string.Empty;
    }

    #region customer and package
    /// <summary>
    /// Identity fields for the customer and organization the report describes. OrganizationId is
    /// the only non-string member in this group.
    /// </summary>
    public string CustomerUsername { get; set; }
    public string CustomerName { get; set; }
    public int OrganizationId { get; set; }
    public string OrganizationName { get; set; }
    public string OrganizationServiceLevelName { get; set; }

    /// <summary>
    /// Both ConnectWise values live here, but the constructor resets the contact address together
    /// with the ticket-creation flags.
    /// </summary>
    public string ConnectWiseCompanyId { get; set; }
    public string ConnectWiseTicketContactEmailAddress { get; set; }
    #endregion

    #region security compliance report
    /// <summary>
    /// MonitoredLocations and the two rule location lists are never null after construction unless
    /// a caller assigns null.
    /// </summary>
    public List<string> MonitoredLocations { get; set; }
    public string SendReportToCustomerEmails { get; set; }
    public string SendReportToOfficerEmails { get; set; }
    public string EnforceMfaWithConditionalAccessRuleEnabled { get; set; }
    public List<string> EnforceMfaWithConditionalAccessRuleLocations { get; set; }
    public string BlockLegacyAuthenticationEnabled { get; set; }
    public List<string> BlockLegacyAuthenticationLocations { get; set; }
    public string EnforceStrongAuthTypeEnabled { get; set; }
    public List<string> EnforceStrongAuthTypes { get; set; }

    /// <summary>
    /// Device and user figures are numeric rather than text, so formatting is left to whoever
    /// writes them out. Apart from the nullable enums, the two bool flags and OrganizationId, these
    /// are the only non-string scalars in the class.
    /// </summary>
    public int TotalNumberOfDevicesMonitored { get; set; }
    public decimal PercentageOfDevicesJoinedToAzureAD { get; set; }
    public decimal PercentageOfDevicesJoinedToIntune { get; set; }
    public decimal PercentageOfDevicesCompliantInIntune { get; set; }
    public int NumberOfExcludedDevices { get; set; }
    /// <summary>
    /// The constructor does not set this count, but as an int it still starts at 0. The raw data
    /// class carries a count under the same name.
    /// </summary>
    public int NumberOfDevicesConfiguredInIntune { get; set; }

    public int NumberOfUsersAtMonitoredLocations { get; set; }
    public decimal PercentageOfUsersWithMFAEnabled { get; set; }
    public int NumberOfExcludedUsersFromMFAMonitoring { get; set; }

    public string ESRUsersMaySyncSettingsAndAppDataAcrossDevices { get; set; }

    public string SelfServicePasswordResetEnabled { get; set; }
    public string SecurityDefaultsEnabled { get; set; }

    public string O365ModernAuthenticationEnabled { get; set; }
    #endregion

    #region azure ad device registration service policy
    public string DRSPUsersMayJoinDevicesToAzureAd { get; set; }
    public string DRSPUsersMayRegisterTheirDevicesWithAzureAD { get; set; }
    public string DRSPRequireMultiFactorAuthToJoinDevices { get; set; }
    public string DRSPMaximumNumberOfDevicesPerUser { get; set; }
    public string DRSPAdditionalAdminsOnAllAzureADJoinedDevices { get; set; }
    #endregion

    #region intune managed android google play
    public string AndroidEnrollmentManagedGooglePlayStatus { get; set; }
    public string AndroidEnrollmentManagedGooglePlayGoogleAccount { get; set; }
    public string AndroidEnrollmentManagedGooglePlayOrganization { get; set; }
    public string AndroidEnrollmentManagedGooglePlayRegistrationDate { get; set; }
    #endregion

    #region intune apple mdm push notification certificate
    public string AppleEnrollmentMDMPushCertificateStatus { get; set; }
    public string AppleEnrollmentMDMPushCertificateAppleID { get; set; }
    public string AppleEnrollmentMDMPushCertificateExpirationDate { get; set; }
    public string AppleEnrollmentMDMPushCertificateLastUpdatedDate { get; set; }
    /// <summary>
    /// Nullable so that "no status" stays distinct from each enum value; the constructor sets it to
    /// null explicitly.
    /// </summary>
    public SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum? AppleEnrollmentMDMPushCertificateEmsComplianceStatus { get; set; }
    #endregion

    #region azure ad user settings
    public string UsersCanRegisterApplications { get; set; }
    public string RestrictAccessToAzureADAdministrationPortal { get; set; }
    public string LinkedInAccountConnections { get; set; }

    #region azure ad guest access settings
    public string GuestInviteAdminsAndUsersInTheGuestInviterRoleCanInvite { get; set; }
    public string GuestInviteMembersCanInvite { get; set; }
    public string GuestInviteGuestsCanInvite { get; set; }
    public string GuestInviteEnableEmailOneTimePasscodeForGuests { get; set; }
    public string GuestUserAccessRestrictions { get; set; }
    public string GuestInviteEnableGuestSelfServiceSignUp { get; set; }
    public string CollaborationRestrictions { get; set; }
    #endregion

    public string UserConsentSettings { get; set; }
    #endregion

    #region azure ad portal site branding
    public string SignInPageBackgroundImageExist { get; set; }
    public string BannerLogoExist { get; set; }
    public string UsernameHint { get; set; }
    public string SignInPageText { get; set; }
    public string SignInPageBackgroundColor { get; set; }
    public string SquareLogoImageExist { get; set; }
    public string SquareLogoImageDarkThemeExist { get; set; }
    public string ShowOptionToRemainSignedIn { get; set; }
    #endregion

    #region phone call settings
        public string PhoneCallSettingsMfaCallerIdNumber { get; set; }
        public string PhoneCallSettingsOperatorRequiredToTransferExtensions { get; set; }
        public string PhoneCallSettingsNumberOfPinAttemptsAllowedPerCall { get; set; }
    #endregion

    #region global settings
        // diagnostic settings
        public string DiagnosticSettingsMonitoringEnabled { get; set; }
        public string DiagnosticSettingsWorkspaceName { get; set; }
        public string DiagnosticSettingsMonitorSettingWithName { get; set; }
        public string DiagnosticSettingsStatus { get; set; }
        public string DiagnosticSettingsStatusInfo { get; set; }
    #endregion

    #region mdm user scope and mam user scope for microsoft intune
        /// <summary>
        /// Both scopes are MdmApplicationUserScope? values and null until set. Each is followed by
        /// its text form, and the two members of a pair are set independently.
        /// </summary>
        public MdmApplicationUserScope? MDMApplicationMicrosoftIntuneMdmUserScopeNotFormatted { get; set; }
        public string MDMApplicationMicrosoftIntuneMdmUserScope { get; set; }
        public MdmApplicationUserScope? MDMApplicationMicrosoftIntuneMamUserScopeNotFormatted { get; set; }
        public string MDMApplicationMicrosoftIntuneMamUserScope { get; set; }
    #endregion

    #region microsoft defender for office secure score
    public string MicrosoftDefenderSecureScoreAverage { get; set; }
    public string MicrosoftDefenderIdentitySecureScoreAverage { get; set; }
    public string MicrosoftDefenderUnresolvedIncidentsCount { get; set; }
    public string UnresolvedSecurityRecommendationsCount { get; set; }
    #endregion

    #region connectwise settings
        public string ConnectWiseAutoTicketCreationForIncidentsDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForRiskyUsersDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForRiskySignInsDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled { get; set; }
        public string ConnectWiseSyncContactsDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled { get; set; }
        public string ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled { get; set; }
    #endregion

    #region admin access reports settings
    public string HideIncidentsFromAdminReportDisabled { get; set; }
    public string HideHighSecurityRecommendationsFromAdminReportDisabled { get; set; }
    public string HideMediumSecurityRecommendationsFromAdminReportDisabled { get; set; }
    public string HideLowSecurityRecommendationsFromAdminReportDisabled { get; set; }
    #endregion

    /// <summary>
    /// Text form of the license setting, which starts as an empty string.
    /// </summary>
    public string AzureADLicense { get; set; }

    #region microsoft defender for office safe links
        public string SafeLinksEnabled { get; set; }
        /// <summary>
        /// Lists, so callers may Add domains and URLs one by one after construction.
        /// </summary>
        public List<string> SafeLinksDomains { get; set; }
        public List<string> SafeLinksDoNotRewriteUrls { get; set; }
        public string SafeLinksStatus { get; set; }
    #endregion

    #region microsoft defender for office spam filtering
        public string SpamFilteringEnabled { get; set; }
        public string SpamFilteringStatus { get; set; }
    #endregion

    #region system preferred mfa policy
        public string SystemPreferredMfaPolicyState { get; set; }
        public string SystemPreferredMfaPolicyIncludeTarget { get; set; }
        public string SystemPreferredMfaPolicyExcludeTarget { get; set; }
    #endregion

    #region user risk policy and sign-in risk policy
        public string RiskyUserPoliciesConfigured { get; set; }
        public string RiskySignInPoliciesConfigured { get; set; }
    #endregion

    #region microsoft managed security and compliance baseline policies
        /// <summary>
        /// Each nullable state is null until assigned, and its string neighbour starts empty.
        /// Setting one member of a pair does not update the other.
        /// </summary>
        public EmsComplianceConditionaAccessPolicyState? MicrosoftManagedBlockLegacyAuthenticationPolicyStateNotFormatted { get; set; }
        public string MicrosoftManagedBlockLegacyAuthenticationPolicyState { get; set; }

        public EmsComplianceConditionaAccessPolicyState? MicrosoftManagedBlockDeviceCodeFlowPolicyStateNotFormatted { get; set; }
        public string MicrosoftManagedBlockDeviceCodeFlowPolicyState { get; set; }

        public EmsComplianceConditionaAccessPolicyState? MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyStateNotFormatted { get; set; }
        public string MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyState { get; set; }

        public EmsComplianceConditionaAccessPolicyState? MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyStateNotFormatted { get; set; }
        public string MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyState { get; set; }

        public EmsComplianceConditionaAccessPolicyState? MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyStateNotFormatted { get; set; }
        public string MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyState { get; set; }

        /// <summary>
        /// These three flags are plain strings, and EmsComplianceMicrosoftManagedPoliciesState has
        /// no matching members.
        /// </summary>
        public string EnforceMfaForEntraIdFreeUsersEnabled { get; set; }
        public string IncludeEntraIdFreeUsersInMfaConditionalAccessEnabled { get; set; }
        public string EnforceMfaForEntraIdGuestUsersEnabled { get; set; }
    #endregion

    #region exchange online admin audit log configuration and retention limit
        public string UnifiedAuditLogEnabled { get; set; }
        public string AdminAuditLogRetentionLimit { get; set; }
        /// <summary>
        /// The two MatchBaselinePolicy flags are bools that the constructor leaves at false. A
        /// report filled in without comparing against a baseline therefore reads as not matching
        /// for both.
        /// </summary>
        public bool UnifiedAuditLogEnabledMatchBaselinePolicy { get; set; }
        public bool AdminAuditLogRetentionLimitMatchBaselinePolicy { get; set; }
    #endregion

    #region intune apple vpp tokens
    public string IntuneAppleVppTokensStateTotalTokens { get; set; }
    public string IntuneAppleVppTokensStateAllActive { get; set; }
    public string IntuneAppleVppTokensStateEarliestExpiration { get; set; }
    public string IntuneAppleVppTokensStateLastUpdated { get; set; }
    #endregion

    #region intune windows autopilot profiles
    public string WindowsAutopilotProfilesCount { get; set; }
    public string WindowsAutopilotProfilesDefaultTemplate { get; set; }
    /// <summary>
    /// The internal setters mean only code in this assembly can assign these two strings. The
    /// constructor skips them, so they start as null, unlike the empty-string members around them.
    /// </summary>
    public string IntuneAutopilotDeploymentStatus { get; internal set; }
    public string IntuneAutopilotUserlessKeyExpiration { get; internal set; }
    #endregion

    #region exchange online o365 direct send settings
    /// <summary>
    /// Text form of the raw data class's bool? Direct Send setting, empty until set.
    /// </summary>
    public string O365DirectSendEnabled { get; set; }
    #endregion
        
    #region exchange online standard protection
        public string StandardProtectionEnabled { get; set; }
        /// <summary>
        /// Arrays rather than lists, so they are replaced as a whole, not appended to.
        /// </summary>
        public string[] StandardProtectionTargetedUsersToProtect { get; set; }
        public string[] StandardProtectionTargetedDomainsToProtect { get; set; }
        public string[] StandardProtectionExcludedSenders { get; set; }
        public string[] StandardProtectionExcludedDomains { get; set; }
        /// <summary>
        /// Status stays text like the other status fields, empty until assigned.
        /// </summary>
        public string StandardProtectionStatus { get; set; }
    #endregion
}
