/*
 * Holds an organization's Azure security settings as one flat object: EMS locations, MFA and
 * reporting, legacy authentication blocking, report hiding, Entra ID user options, ConnectWise
 * ticketing, diagnostic settings, baseline overrides, consent approvers, identity protection
 * policies and risk detection. The constructor fills only EmsSettingsSelectedLocations, with an
 * empty list, and RiskDetectionPolicy, with a new RiskDetectionSettings. Every other list and
 * array starts null, and every plain bool starts false.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrganizationAzureSecuritySettings
    {
        public OrganizationAzureSecuritySettings()
        {
            EmsSettingsSelectedLocations = new List<int>();
            RiskDetectionPolicy = new RiskDetectionSettings();
        }

        /// <summary>
        /// A nullable bool keeps three states, so null is distinct from an explicit false; the same
        /// holds for each bool? below.
        /// </summary>
        public bool? EmsSettingsAllLocations { get; set; }
        public List<int> EmsSettingsSelectedLocations { get; set; }
        /// <summary>
        /// No setter here ties LocationsNone, AllLocations and the selected list together; any
        /// agreement among them is left to the code that fills them.
        /// </summary>
        public bool EmsSettingsLocationsNone { get; set; }

        /// <summary>
        /// Each report recipient has its own enable flag beside its address string, so a recipient
        /// can be switched off while the address stays stored.
        /// </summary>
        public bool EmsSettingsSendReportToOfficerEnabled { get; set; }
        public string EmsSettingsSendReportToOfficer { get; set; }
        public bool EmsSettingsSendReportToCustomerEnabled { get; set; }
        public string EmsSettingsSendReportToCustomer { get; set; }
        public int[] NotificationGroupIds { get; set; }
        /// <summary>
        /// Nullable, so no day may be set; the int's range is not checked here.
        /// </summary>
        public int? EmsSettingsSendReportToCustomerAtDayOfWeek { get; set; }

        public bool EmsSettingsEnforceStrongAuthTypeEnabled { get; set; }
        /// <summary>
        /// The strong auth type is kept as free text beside its enable flag, with no check of its
        /// value here.
        /// </summary>
        public string EmsSettingsEnforceStrongAuthType { get; set; }

        public bool EmsSettingsIncludeMfaCapableUsersInReport { get; set; }
        public bool EmsSettingsIncludeMfaNotCapableUsersInReport { get; set; }
        public bool? EmsSettingsDoNotSendMfaComplianceEmailToUsers { get; set; }

        /// <summary>
        /// The MFA conditional access rule has the same shape as the location settings above: an
        /// enable flag, a nullable all-locations choice and a list of location ids, which here
        /// starts null.
        /// </summary>
        public bool EmsSettingsEnforceMfaWithConditionalAccessRule { get; set; }
        public bool? EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations { get; set; }
        public List<int> EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations { get; set; }

        /// <summary>
        /// Legacy authentication blocking adds an ExcludeUsers string list to that shape; both of
        /// its lists start null.
        /// </summary>
        public bool EmsSettingsBlockLegacyAuthentication { get; set; }
        public bool? EmsSettingsBlockLegacyAuthenticationAllLocations { get; set; }
        public List<int> EmsSettingsBlockLegacyAuthenticationSelectedLocations { get; set; }
        public List<string> EmsSettingsBlockLegacyAuthenticationExcludeUsers { get; set; }

        /// <summary>
        /// These flags are named for disabling a hiding setting, one for incidents and one per
        /// recommendation severity; all start false.
        /// </summary>
        public bool EmsSettingsHideIncidentsFromAdminReportDisabled { get; set; }

        public bool EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled { get; set; }
        public bool EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled { get; set; }
        public bool EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled { get; set; }

        public bool EmsSettingsExcludeFromGlobalAiSummary { get; set; }

        public bool? EmsSettingsEnforceMfaForEntraIdFreeUsers { get; set; }
        public bool? EmsSettingsIncludeEntraIdFreeUsersInMfaConditionalAccess { get; set; }
        public bool? EmsSettingsEnforceMfaForEntraIdGuestUsers { get; set; }

        /// <summary>
        /// OrganizationServiceLevel has a CwTicket...Enabled bool for most ticket kinds named below
        /// (DeviceDiagnosis has none) and CwSyncContactsEnabled beside
        /// ConnectWiseSyncContactsDisabled.
        /// </summary>
        public bool CwOverrideServiceLevel { get; set; }
        public bool? ConnectWiseSyncContactsDisabled { get; set; }

        /// <summary>
        /// The ticket flags here are nullable and named Disabled, while OrganizationServiceLevel's
        /// are plain bools named Enabled. Moving values between them means inverting the sense and
        /// deciding what null maps to.
        /// </summary>
        public bool? ConnectWiseAutoTicketCreationForIncidentsDisabled { get; set; }
        public string ConnectWiseTicketContactEmailAddress { get; set; }
        public bool? ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForRiskyUsersDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForDeviceDiagnosisDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForRiskDetectionsDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForRiskySignInsDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForEmailSecurityAlertsDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForDomainsDkimSignatureDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled { get; set; }
        public bool? ConnectWiseAutoTicketCreationForIntuneSettingsDisabled { get; set; }

        /// <summary>
        /// Diagnostic settings monitoring keeps an enable flag, with the workspace id and monitor
        /// setting name as strings.
        /// </summary>
        public bool DiagnosticSettingsMonitoringEnabled { get; set; }
        public string DiagnosticSettingsWorkspaceId { get; set; }
        public string DiagnosticSettingsMonitorSettingWithName { get; set; }

        /// <summary>
        /// BaseLineOverrideGlobalPolicy is a plain bool, while each Baseline value below is
        /// nullable, so an unset baseline item stays null rather than false.
        /// </summary>
        public bool BaseLineOverrideGlobalPolicy { get; set; }
        public bool? BaselineAutoRemediateEnabled { get; set; }
        public bool? BaselineSafeLinksEnabled { get; set; }
        public bool? BaselineMfaEnforcedByConditionalAccess { get; set; }
        public bool? BaselineDiagnosticSettingsEnabled { get; set; }
        public bool? BaselineUsersCanRegisterApplications { get; set; }
        public bool? BaselineRestrictAccessToAzureADPortal { get; set; }
        public bool? BaselineRequireMfaAuthToJoinDevices { get; set; }
        public string BaselineAzureAdLicense { get; set; }
        public bool? BaselineBlockLegacyAuthenticationEnabled { get; set; }
        public bool? BaselineSpamFilteringEnabled { get; set; }
        public bool? BaselineUnifiedAuditLogEnabled { get; set; }
        public int? BaselineUnifiedAuditLogMinimumDays { get; set; }
        public AuthorizationPolicyUserConsent? BaselineUserConsentSettings { get; set; }
        public bool? BaselineStandardProtectionEnabled { get; set; }

        /// <summary>
        /// Consent approvers are held as an int array of peer ids plus one contact email string,
        /// both null until set.
        /// </summary>
        public int[] ConsentApproverPeerIds { get; set; }

        public string ConsentApproverContactEmail { get; set; }

        /// <summary>
        /// The four identity protection policies share one shape: an enable flag, a nullable
        /// all-users choice, an int array of selected locations and a string array of excluded
        /// users, all arrays starting null.
        /// </summary>
        public bool IdentityProtectionLowRiskySignInRequireMfaEnabled { get; set; }
        public bool? IdentityProtectionLowRiskySignInRequireMfaAllUsers { get; set; }
        public int[] IdentityProtectionLowRiskySignInRequireMfaSelectedLocations { get; set; }
        public string[] IdentityProtectionLowRiskySignInRequireMfaExcludeUsers { get; set; }

        public bool IdentityProtectionLowRiskyUserRequirePwChangeEnabled { get; set; }
        public bool? IdentityProtectionLowRiskyUserRequirePwChangeAllUsers { get; set; }
        public int[] IdentityProtectionLowRiskyUserRequirePwChangeSelectedLocations { get; set; }
        public string[] IdentityProtectionLowRiskyUserRequirePwChangeExcludeUsers { get; set; }

        public bool IdentityProtectionMedHighRiskySignInBlockEnabled { get; set; }
        public bool? IdentityProtectionMedHighRiskySignInBlockAllUsers { get; set; }
        public int[] IdentityProtectionMedHighRiskySignInBlockSelectedLocations { get; set; }
        public string[] IdentityProtectionMedHighRiskySignInBlockExcludeUsers { get; set; }

        public bool IdentityProtectionMedHighRiskyUserBlockEnabled { get; set; }
        public bool? IdentityProtectionMedHighRiskyUserBlockAllUsers { get; set; }
        public int[] IdentityProtectionMedHighRiskyUserBlockSelectedLocations { get; set; }
        public string[] IdentityProtectionMedHighRiskyUserBlockExcludeUsers { get; set; }

        /// <summary>
        /// Two override flags sit beside RiskDetectionPolicy, which the constructor fills so it
        /// starts non-null.
        /// </summary>
        public bool OverrideRiskDetectionPolicy { get; set; }
        public bool OverrideRiskSigninPolicy { get; set; }
        public RiskDetectionSettings RiskDetectionPolicy { get; set; }
    }
}
