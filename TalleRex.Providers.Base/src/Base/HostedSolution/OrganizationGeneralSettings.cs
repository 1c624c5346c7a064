using System.Collections.Generic;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// The general settings of an organization: notifications, Active Directory sync, the HR (UKG/UltiPro),
    /// ManageEngine ServiceDesk Plus and Google shared-contacts integrations, and the tenant-migration mode.
    /// </summary>
    public class OrganizationGeneralSettings
    {
        public string OrganizationLogoUrl { get; set; }

        // Notifications
        public bool EnableInactiveUsersNotifications { get; set; }
        public string EnableInactiveUsersEmail { get; set; }
        public string EmailAddressesToNotify { get; set; }
        public bool RequireManager { get; set; }
        public bool NotifyMissingManager { get; set; }
        public string NotifyMissingManagerEmail { get; set; }
        public bool NotifyInvalidFileNames { get; set; }
        public string NotifyInvalidFileNamesEmail { get; set; }
        public bool EnablePasswordChangesPendingNotifications { get; set; }
        public string PasswordChangesPendingEmail { get; set; }
        public bool NotifyOversizedMailboxes { get; set; }
        public string NotifyOversizedMailboxesEmail { get; set; }
        public EmailSecurityRecipientProtectionReportFrequencyEnum EmailProtectionReportFrequency { get; set; }

        // Users
        public bool AllowUserAlternativeEmails { get; set; }

        /// <summary>
        /// Null: archives are kept without an age limit.
        /// </summary>
        public int? MaxUsersArchivesAge { get; set; }

        /// <summary>
        /// Null: the caller's default direction applies.
        /// </summary>
        public ADSyncDirection? AdSyncDirection { get; set; }

        /// <summary>
        /// Null: the reseller's Exchange policy decides.
        /// </summary>
        public bool? ScreenConnectAllowed { get; set; }

        public bool RequireAllUsersEnableMFA { get; set; }

        // UKG (UltiPro) sync
        public bool UltimateSyncEnabled { get; set; }
        public string UltimateApiKey { get; set; }
        public bool SyncAlternateEmailWithUltimate { get; set; }
        public bool SyncWorkPhoneWithUltimate { get; set; }
        public bool SyncMobilePhoneWithUltimate { get; set; }
        public bool SyncHireDateWithUltimate { get; set; }
        public bool SyncBirthDateWithUltimate { get; set; }
        public bool SyncManagerWithUltimate { get; set; }
        public bool SyncLocationWithUltimate { get; set; }
        public bool SyncDepartmentWithUltimate { get; set; }
        public bool SyncJobTitleWithUltimate { get; set; }
        public bool SyncEmployeeNumber { get; set; }
        public bool SyncEmployeeStatus { get; set; }
        public bool SyncLocationCode { get; set; }
        public bool AllowDisableUkgTerminatedUser { get; set; }
        public bool AllowDisableUkgLeaveUser { get; set; }
        public bool CreateUkgTicketForTerminatedUser { get; set; }
        public bool CreateUkgTicketForLeaveUser { get; set; }

        // ManageEngine ServiceDesk Plus sync to ConnectWise
        public bool ManageEngineSdpSyncEnabled { get; set; }
        public string ManageEngineSdpEmailAddressToNotify { get; set; }
        public string ManageEngineSdpClientId { get; set; }
        public string ManageEngineSdpClientSecret { get; set; }
        public string ManageEngineSdpClientRefreshToken { get; set; }
        public string ManageEngineSdpPortalUrlName { get; set; }
        public string ManageEngineSdpSyncConnectWiseBoardName { get; set; }
        public string ManageEngineSdpSyncConnectWiseCompanyId { get; set; }
        public string ManageEngineSdpSyncTechnicianEmailId { get; set; }
        public string ManageEngineSdpSyncCwUnassignedRequestAutoCloseStatusName { get; set; }

        // Tenant-to-tenant migration
        public bool? OrgMigrationModeEnabled { get; set; }
        public int? OrgMigrationModeDestinationOrgItemId { get; set; }
        public string OrgMigrationT2TExcludedAntiviruses { get; set; }

        // Google domain shared contacts sync
        public bool GoogleDomainSharedContactsSyncEnabled { get; set; }
        public string GoogleDomainSharedContactsSyncEmailAddressToNotify { get; set; }
        public string GoogleDomainSharedContactsSyncClientId { get; set; }
        public string GoogleDomainSharedContactsSyncClientSecret { get; set; }
        public string GoogleDomainSharedContactsSyncClientRefreshToken { get; set; }
        public string GoogleDomainSharedContactsSyncClientDirectoryName { get; set; }

        /// <summary>
        /// Domains separated by commas or new lines.
        /// </summary>
        public string GoogleDomainSharedContactsSyncDomains { get; set; }

        /// <summary>
        /// Null: all locations.
        /// </summary>
        public bool? GoogleDomainSharedContactsSyncAllLocations { get; set; }

        public List<int> GoogleDomainSharedContactsSyncSelectedLocations { get; set; }

        /// <summary>
        /// The organization's service level (OrganizationServiceLevels.Id); null: the default level.
        /// </summary>
        public int? OrganizationServiceLevelId { get; set; }

        // The organization's Huntress keys the Intune-deployed Huntress agent installs with (OrgContextFactory).
        public string HuntressAccountKey { get; set; }
        public string HuntressOrganizationKey { get; set; }
        public System.DateTime? HuntressKeysUpdatedUtc { get; set; }
        /// <summary>
        /// The expired-application check (AzureApplicationsController) gathers the organization's applications but opens no tickets for them.
        /// </summary>
        public bool ExcludeCheckingAzureExpiredApplications { get; set; }
        // Empty distribution lists: null values fall back to the owner's Exchange policy; the days are DayOfWeek numbers.
        public bool? AddManagerAsMember { get; set; }
        public int? DefaultDistributionListManagerAccountId { get; set; }
        public bool NotifyAboutEmptyDistributionListsEnabled { get; set; }
        public string NotifyAboutEmptyDistributionListsEmailAddressToNotify { get; set; }
        public int? NotifyAboutEmptyDistributionListsAtDayOfWeek { get; set; }
        public bool SendEmptyDistributionListsNotificationToGroupManager { get; set; }
        public int? SendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeek { get; set; }
        // UKG (UltiPro) web API: its base URL and the user whose "user:password" UltiProApiClient sends; the HR
        // manager's email address the UKG delete-user ticket is assigned to (its contact).
        public string UltimateApiBaseUrl { get; set; }
        public string UltimateApiUserName { get; set; }
        public string UltimateApiPassword { get; set; }
        public string AssignUkgTicketToHrManager { get; set; }

        // The organization's ConnectWise overrides ConnectWiseSyncTaskLogic reads (each group's *OverrideGlobalPolicy flag
        // replaces the group's fields of ConnectWisePolicySettingsModel; each type is that model field's type).
        public bool ConnectWiseContactOverrideGlobalPolicy { get; set; }
        public string ConnectWiseContactPortalSecurityLevelName { get; set; }
        public string ConnectWiseInactiveContactTicketStatusName { get; set; }
        public string ConnectWiseTicketDomainRecordsDoesNotExistBoardName { get; set; }
        public double? ConnectWiseTicketDomainRecordsDoesNotExistBudgetHours { get; set; }
        public bool ConnectWiseTicketDomainRecordsDoesNotExistOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketDomainRecordsDoesNotExistPriorityName { get; set; }
        public string ConnectWiseTicketDomainRecordsDoesNotExistSubTypeName { get; set; }
        public string ConnectWiseTicketDomainRecordsDoesNotExistTypeName { get; set; }
        public bool ConnectWiseTicketEmailSecurityAlertAutoCloseEnabled { get; set; }
        public string ConnectWiseTicketEmailSecurityAlertAutoCloseStatusName { get; set; }
        public string ConnectWiseTicketEmailSecurityAlertBoardName { get; set; }
        public double? ConnectWiseTicketEmailSecurityAlertBudgetHours { get; set; }
        public int? ConnectWiseTicketEmailSecurityAlertGetDataWithinLastXDays { get; set; }
        public bool ConnectWiseTicketEmailSecurityAlertOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketEmailSecurityAlertSubTypeName { get; set; }
        public string ConnectWiseTicketEmailSecurityAlertTypeName { get; set; }
        public bool ConnectWiseTicketExpiringAppleCertificateAutoCloseEnabled { get; set; }
        public string ConnectWiseTicketExpiringAppleCertificateAutoCloseStatusName { get; set; }
        public string ConnectWiseTicketExpiringAppleCertificateBoardName { get; set; }
        public double? ConnectWiseTicketExpiringAppleCertificateBudgetHours { get; set; }
        public bool ConnectWiseTicketExpiringAppleCertificateOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketExpiringAppleCertificateSubTypeName { get; set; }
        public string ConnectWiseTicketExpiringAppleCertificateTypeName { get; set; }
        public bool ConnectWiseTicketIncidentAutoCloseEnabled { get; set; }
        public string ConnectWiseTicketIncidentBoardName { get; set; }
        public double? ConnectWiseTicketIncidentBudgetHours { get; set; }
        public bool ConnectWiseTicketIncidentOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketIncidentPriorityEmergency { get; set; }
        public string ConnectWiseTicketIncidentPriorityHigh { get; set; }
        public string ConnectWiseTicketIncidentPriorityInformational { get; set; }
        public string ConnectWiseTicketIncidentPriorityLow { get; set; }
        public string ConnectWiseTicketIncidentPriorityMedium { get; set; }
        public bool ConnectWiseTicketIncidentPriorityOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketIncidentSubTypeName { get; set; }
        public string ConnectWiseTicketIncidentTypeName { get; set; }
        public string ConnectWiseTicketRecommendationBoardName { get; set; }
        public double? ConnectWiseTicketRecommendationBudgetHours { get; set; }
        public bool ConnectWiseTicketRecommendationOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketRecommendationSubTypeName { get; set; }
        public string ConnectWiseTicketRecommendationTypeName { get; set; }
        public bool ConnectWiseTicketRiskDetectionAutoCloseEnabled { get; set; }
        public string ConnectWiseTicketRiskDetectionBoardName { get; set; }
        public double? ConnectWiseTicketRiskDetectionBudgetHours { get; set; }
        public string ConnectWiseTicketRiskDetectionCloseStateName { get; set; }
        public bool ConnectWiseTicketRiskDetectionOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketRiskDetectionSubTypeName { get; set; }
        public string ConnectWiseTicketRiskDetectionTypeName { get; set; }
        public string ConnectWiseTicketSecurityComplianceBaselinePolicyAutoCloseStatusName { get; set; }
        public string ConnectWiseTicketSecurityComplianceBaselinePolicyBoardName { get; set; }
        public double? ConnectWiseTicketSecurityComplianceBaselinePolicyBudgetHours { get; set; }
        public bool ConnectWiseTicketSecurityComplianceBaselinePolicyOverrideGlobalPolicy { get; set; }
        public string ConnectWiseTicketSecurityComplianceBaselinePolicySubTypeName { get; set; }
        public string ConnectWiseTicketSecurityComplianceBaselinePolicyTypeName { get; set; }
        public string ConnectWiseTicketSecurityComplianceIntuneMdmUserScopeBoardName { get; set; }
        public string ConnectWiseTicketSecurityComplianceIntuneMdmUserScopeSubTypeName { get; set; }
        public string ConnectWiseTicketSecurityComplianceIntuneMdmUserScopeTypeName { get; set; }
        public bool DisableAutoCreationForOversizedMailbox { get; set; }
        public bool DisableOpportunityAutoCreationForSharePointStorage { get; set; }
        public bool DisableTicketAutoCreationForSharePointStorage { get; set; }
        public bool IgnoreOversizedMailbox { get; set; }
        // The custom attribute slot (1-10, as TalleRex.EnterpriseServer.Base's CustomFieldTypeEs; null: not kept) that holds the UKG employee
        // status, employee number and location code (OrganizationUserUltiProExtensions' Get/Set...).
        public int? UltimateEmployeeStatusCustomField { get; set; }
        public int? UltimateEmployeeNumberCustomField { get; set; }
        public int? UltimateLocationCodeCustomField { get; set; }
        // The address UltiProSyncTask mails the organization's own UKG sync report to (none: not sent).
        public string EmailAddressForUltimateReport { get; set; }
        // DomainExpirationTask mails the organization's customer-level expiration notice to this address instead of the customer's own.
        public bool OverrideNotifyDomainExpirationNotification { get; set; }
        public string OverrideNotifyDomainExpirationNotificationEmail { get; set; }
        // The tenant opts out of MosMissingO365UserNotificationTask's ConnectWise tickets (no new tickets, no closures).
        public bool DisableTicketAutoCreationForMissingO365Users { get; set; }
    }
}
