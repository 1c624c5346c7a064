/*
 * Defines a flat catalogue of string keys, one per mail template, letter, message or report,
 * exposed as public constants so callers can name a template without retyping its text. The class
 * has no methods and no instance state. Only each key's string value exists at runtime; the
 * constant name does not. Several values read differently from their constant names, so any search
 * by value must use the exact string stored here. Related keys come in families, such as base and
 * CustomerLevel variants or per-recipient variants, and each member is a separate string.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.MailTemplate
{
	/// <summary>
	/// Every member is a public const string, so the compiler copies each value into any assembly
	/// that uses it; changing a value here without rebuilding those assemblies leaves them using
	/// the old text.
	/// </summary>
	[Serializable]
	public class MailTemplates
	{
		/// <summary>
		/// These two keys name shared styling and footer content rather than a letter of their own;
		/// nothing in this class links them to the other keys, so any combining happens wherever
		/// the keys are read.
		/// </summary>
		public const string GLOBAL_MAIL_CSS = @"GlobalMailTemplateCSS"; 
		public const string GLOBAL_MAIL_FOOTER = @"GlobalMailTemplateFooter"; 
		/// <summary>
		/// Check-in and check-out have separate keys, and both values are simply the constant name
		/// in mixed case, a pattern that many later keys do not follow.
		/// </summary>
		public const string USER_CHECKED_IN = @"UserCheckedIn"; 
		public const string USER_CHECKED_OUT = @"UserCheckedOut"; 

		/// <summary>
		/// The 8 exists only in the key text; this class defines no hour limit and enforces none.
		/// </summary>
		public const string CHECK_OUT_REMINDER_OVER_8_HOURS = @"CheckOutReminderOver8Hours";
		
		/// <summary>
		/// Unlike the key above, this one keeps a literal N in both name and value, so the key
		/// itself carries no hour count.
		/// </summary>
		public const string NO_CHECKOUT_SUMMARY_OVER_N_HOURS = @"NoCheckoutSummaryOverNHours";

		/// <summary>
		/// Change-request approval mail has one general daily key plus daily keys for the user and
		/// for the authorizer; each is a separate string, so the three can be told apart wherever
		/// only the value is seen.
		/// </summary>
		public const string DAILY_CHANGE_REQUEST_APPROVAL_EMAIL = @"DailyChangeRequestApprovalEmail";
		public const string DAILY_CHANGE_REQUEST_APPROVAL_EMAIL_FOR_USER = @"DailyChangeRequestApprovalEmailForUser";
		public const string DAILY_CHANGE_REQUEST_APPROVAL_EMAIL_FOR_AUTHORIZER = @"DailyChangeRequestApprovalEmailForAuthorizer";
		/// <summary>
		/// The bulk key shares the ForAuthorizer ending with the daily authorizer key but starts
		/// with Bulk, so a check on the ending alone would match both.
		/// </summary>
		public const string BULK_CHANGE_REQUEST_APPROVAL_EMAIL_FOR_AUTHORIZER = @"BulkChangeRequestApprovalEmailForAuthorizer";

		public const string USERS_NOT_CHECKED_IN_REPORT = @"UsersNotCheckedInReport";
		/// <summary>
		/// Weekly overtime has three keys: a request, a summary, and a bulk authorizer variant that
		/// follows the same Bulk...ForAuthorizer pattern as the change-request key above.
		/// </summary>
		public const string WEEKLY_OVERTIME_APPROVAL_REQUEST = @"WeeklyOvertimeApprovalRequest";
		public const string WEEKLY_OVERTIME_APPROVAL_SUMMARY = @"WeeklyOvertimeApprovalSummary";
		public const string BULK_WEEKLY_OVERTIME_APPROVAL_EMAIL_FOR_AUTHORIZER = @"BulkWeeklyOvertimeApprovalEmailForAuthorizer";
		/// <summary>
		/// The timesheet lock reminder for an employee and the weekly lock summary are distinct
		/// keys.
		/// </summary>
		public const string TIMESHEET_LOCK_REMINDER_EMPLOYEE = @"TimesheetLockReminderEmployee";
		public const string TIMESHEET_LOCK_SUMMARY_WEEKLY = @"TimesheetLockSummaryWeekly";

		/// <summary>
		/// The PTO authorizer value ends in ForAuthorizers, plural, while the change-request value
		/// above ends in ForAuthorizer; code that builds a key by appending one shared suffix would
		/// produce only one of the two.
		/// </summary>
		public const string PTO_REQUEST_APPROVAL_NOTIFICATION = @"PtoRequestApprovalNotification";
		public const string PTO_REQUEST_APPROVAL_NOTIFICATION_FOR_USER = @"PtoRequestApprovalNotificationForUser";
		public const string PTO_REQUEST_APPROVAL_NOTIFICATION_FOR_AUTHORIZERS = @"PtoRequestApprovalNotificationForAuthorizers";
		/// <summary>
		/// The notice for deleting an already approved PTO request is kept apart from the approval
		/// notifications above.
		/// </summary>
		public const string APPROVED_PTO_DELETED_NOTIFICATION = @"ApprovedPtoDeletedNotification";

		public const string ACCOUNT_SUMMARY_LETTER = @"AccountSummaryLetter";
		/// <summary>
		/// These four values equal the class names AccountSelfCreatedLetter,
		/// AccountSelfCreatedApproveLetter, AccountSelfCreatedInviteLetter and
		/// AccountSelfCreatedRejectionLetter in the Models namespace.
		/// </summary>
		public const string ACCOUNT_SELFCREATED_LETTER = @"AccountSelfCreatedLetter"; 
		public const string ACCOUNT_SELFCREATED_APPROVE_LETTER = @"AccountSelfCreatedApproveLetter"; 
		public const string ACCOUNT_SELFCREATED_INVITE_LETTER = @"AccountSelfCreatedInviteLetter"; 
		public const string ACCOUNT_SELFCREATED_REJECTION_LETTER = @"AccountSelfCreatedRejectionLetter"; 
		public const string PASSWORD_REMINDER_LETTER = @"PasswordReminderLetter";
		/// <summary>
		/// The value is PeerTwoFactorCodeLetter rather than text matching the constant name, so a
		/// text search for this key must use that string.
		/// </summary>
		public const string PEER_VERIFICATION_CODE_LETTER = @"PeerTwoFactorCodeLetter";
        public const string PEER_PASSWORD_CHANGED_LETTER = @"PeerPasswordChangedLetter";
        public const string PEER_PASSWORD_EXPIRATION_LETTER = @"PeerPasswordExpirationLetter";
		public const string PACKAGE_SUMMARY_LETTER = @"PackageSummaryLetter";
		
		public const string MANY_USERNAMES_LOGIN_FAIL_MESSAGE = @"ManyUsernamesLoginFailMessage";
		public const string PEER_INVITATION_LETTER = @"PeerInvitationLetter";
		public const string CREATE_PERSONAL_FOLDER = @"CreatePersonalFolder";
		public const string EXCHANGE_MAILBOX_SETUP_LETTER = @"ExchangeMailboxSetupLetter";
		/// <summary>
		/// This value and the next one end in ReportSummaryLetter, a longer form than the constant
		/// names suggest; a lookup by value must copy each string exactly as written.
		/// </summary>
		public const string HOSTED_SOLUTION_REPORT = @"HostedSoluitonReportSummaryLetter";
		public const string ORGANIZATION_USERS_REPORT = @"OrganizationUsersReportSummaryLetter";
		
		public const string RDS_SETUP_LETTER = @"RDSSetupLetter";
		public const string ORGANIZATION_USER_SUMMARY_LETTER = @"OrganizationUserSummaryLetter";
		public const string USER_PASSWORD_EXPIRATION_LETTER = @"UserPasswordExpirationLetter";
		/// <summary>
		/// Password resets use three keys: a plain reset, a peer reset and a PIN-code reset.
		/// </summary>
		public const string USER_PASSWORD_RESET_LETTER = @"UserPasswordResetLetter";
		public const string USER_PEER_PASSWORD_RESET_LETTER = @"UserPeerPasswordResetLetter";
		public const string USER_PASSWORD_RESET_PINCODE_LETTER = @"UserPasswordResetPincodeLetter";
		/// <summary>
		/// This value and the one for the password change notification begin with Organization,
		/// which their constant names leave out.
		/// </summary>
		public const string USER_PASSWORD_REQUEST_LETTER = @"OrganizationUserPasswordRequestLetter";
		public const string ORPHANED_AD_USERS_LETTER = @"OrphanedAdUsersLetter";
		public const string IMPLEMENT_DISABLE_USER_OPTIONS_LETTER = @"ImplementDisableUserOptionsLetter";
		/// <summary>
		/// Verification has three keys: the letter itself, a PIN-code letter and a notification
		/// letter.
		/// </summary>
		public const string USER_VERIFICATION_LETTER = @"UserVerificationLetter";
		public const string USER_VERIFICATION_PIN_CODE_LETTER = @"UserVerificationPinCodeLetter";
		public const string USER_VERIFICATION_NOTIFICATION_LETTER = @"UserVerificationNotificationLetter";
		public const string USER_PASSWORD_CHANGE_NOTIFICATION_LETTER = @"OrganizationUserPasswordChangeNotificationLetter";
		/// <summary>
		/// Inactive-user and missing-user notices each have a user version and an admin version.
		/// The admin values insert Admin before NotificationLetter, as in
		/// InactiveUserAdminNotificationLetter. All four values use the singular User although the
		/// constant names say USERS.
		/// </summary>
		public const string INACTIVE_USERS_NOTIFICATION_LETTER = @"InactiveUserNotificationLetter";
		public const string MISSING_O365USERS_NOTIFICATION_LETTER = @"MissingO365UserNotificationLetter";
		public const string INACTIVE_USERS_ADMIN_NOTIFICATION_LETTER = @"InactiveUserAdminNotificationLetter";
		public const string MISSING_O365USERS_ADMIN_NOTIFICATION_LETTER = @"MissingO365UserAdminNotificationLetter";

		/// <summary>
		/// Most keys in this group end in Message rather than Letter, while AssignNewOneDriveOwner
		/// has neither ending; the restore key's value equals the AccountRestoreResultMessage model
		/// class name.
		/// </summary>
		public const string DELETE_ACCOUNT_SUCCESS_MESSAGE = @"DeleteAccountSuccessMessage";
		public const string DELETE_ACCOUNT_FAIL_MESSAGE = @"DeleteAccountFailMessage";
		public const string ACCOUNT_RESTORE_RESULT_MESSAGE = @"AccountRestoreResultMessage";
		public const string DELETE_MAILBOX_SUCCESS_MESSAGE = @"DeleteMailboxSuccessMessage";
		public const string DELETE_MAILBOX_FAIL_MESSAGE = @"DeleteMailboxFailMessage";
		public const string ASSIGN_NEW_ONE_DRIVE_OWNER = @"AssignNewOneDriveOwner";
		public const string WEB_DEV_LOGIN_SUCCESS_MESSAGE = @"WebDevLoginSuccessMessage";
		public const string WEB_DEV_LOGIN_FAIL_MESSAGE = @"WebDevLoginFailMessage";
		public const string MAILBOX_ARCHIVE_RESULT_MESSAGE = @"MailboxArchiveResultMessage";

		public const string USER_PASSWORD_RESET_REMINDER_LETTER = @"UserPasswordResetReminderLetter";
		/// <summary>
		/// The stored value is O365UserNotificationLetter, so the word New in the constant name
		/// does not appear in the key.
		/// </summary>
		public const string NEW_O365_USER_LETTER = @"O365UserNotificationLetter";
		/// <summary>
		/// The pending-changes report has a general key and an Organization-prefixed key, the same
		/// split used by the cloud files checkup keys below.
		/// </summary>
		public const string PASSWORDS_CHANGES_PENDING_REPORT = @"PasswordChangesPandingReportLetter";
		public const string ORGANIZATION_PASSWORDS_CHANGES_PENDING_REPORT = @"OrganizationPasswordChangesPandingReportLetter";
		public const string CLOUD_FOLDERS_OVERAGE_REPORT_LETTER = @"CloudFoldersOverageReportLetter";
		public const string CLOUD_FILES_CHECKUP_REPORT_LETTER = @"CloudFilesCheckupReportLetter";
		public const string ORGANIZATION_CLOUD_FILES_CHECKUP_REPORT_LETTER = @"OrganizationCloudFilesCheckupReportLetter";
		/// <summary>
		/// The value says RepairCloudFoldersLetter, plural, although the constant name says FOLDER.
		/// </summary>
		public const string REPAIR_CLOUD_FOLDER_LETTER = @"RepairCloudFoldersLetter";
		public const string REPAIR_ONE_DRIVE_SHORTCUTS_LETTER = @"RepairOneDriveShortcutsLetter";
		
		public const string ACTIVE_USER_ROLES_COMPLIANCE_REPORT_LETTER = @"ActiveUserRolesComplianceReportLetter";
		public const string DEVICES_REPORT_LETTER = @"DevicesReportLetter";
		/// <summary>
		/// This value has no Letter suffix, while the missing-updates value below adds Letter that
		/// its constant name lacks.
		/// </summary>
		public const string DEX_SCORE_REPORT = @"DexScoreReport";
		public const string DEVICES_MISSING_UPDATES = @"DevicesMissingUpdatesLetter";
		
		public const string REMOVE_USERS_ARCHIVES_LETTER = @"RemoveUsersArchivesLetter";
		public const string MAILBOX_ACCOUNTS_MAINTENANCE_LETTER = @"MailboxAccountsMaintenanceLetter";
		public const string ORGANIZATION_MAX_PASSWORD_AGE_REPORT_TASK_LETTER = @"OrganizationMaxPasswordAgeReportTaskLetter";
		public const string PASSWORD_NEVER_EXPIRES_USERS_REPORT_TASK_LETTER = @"PasswordNeverExpiresUsersReportTaskLetter";

		/// <summary>
		/// These three are plain literals while most neighbours are verbatim. None of these strings
		/// contains a backslash or quote, so the @ prefix changes nothing and both forms give the
		/// same text.
		/// </summary>
		public const string MAILBOXES_SPACE_REPORT = "MailboxesSpaceReportLetter";
		public const string MAILBOXES_SPACE_REPORT_CUSTOMER = "MailboxesSpaceReportCustomerLetter";
		public const string SHAREPOINT_ONLINE_STORAGE_REPORT = "SharePointOnlineStorageReportLetter";
		/// <summary>
		/// The extra spaces before the equals sign have no effect on the value.
		/// </summary>
		public const string CONNECTOR_AUTH_HEALTH_MONITOR    = @"ConnectorAuthHealthMonitorLetter";

		public const string RDS_USERS_REPORT_LETTER = "RdsUsersReportLetter";

		/// <summary>
		/// This value has no Letter suffix, so that suffix cannot be used to pick out letter keys.
		/// </summary>
		public const string GENERATE_MISSING_MANAGERS = "GenerateMissingManagers";

		public const string CHECK_WEBSITE_POINTERS = @"CheckWebSitePointersLetter";
		public const string CHECK_WEBSITE_AVAILABILITY_LETTER = @"CheckWebSiteAvailabilityLetter";

		public const string ASSIGN_GLOBAL_ADMIM_NOTIFICATION_LETTER = @"AssignGlobalAdminNotificationLetter";

		/// <summary>
		/// Success and failure of the security groups report are separate keys, so each outcome can
		/// be identified by its value alone.
		/// </summary>
		public const string SECURITY_GROUPS_REPORT_SUCCESS_NOTIFICATION_LETTER = @"SecurityGroupsReportSuccessNotificationLetter";
		public const string SECURITY_GROUPS_REPORT_FAILED_NOTIFICATION_LETTER = @"SecurityGroupsReportFailedNotificationLetter";

		public const string SHARE_POINT_ONLINE_PERM_REPORT = @"SharePointOnlinePermReportLetter";

		public const string CUSTOMERS_QUOTAS_REPORT_LETTER = @"CustomersQuotasReportLetter";

		/// <summary>
		/// The two distribution-list report values differ only by Online after Exchange.
		/// </summary>
		public const string EXCHANGE_DISTRIBUTION_LISTS_REPORT_LETTER = @"ExchangeDistributionListsReportLetter";
		public const string EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT_LETTER = @"ExchangeOnlineDistributionListsReportLetter";
		public const string EXCHANGEONLINE_MESG_REPORT_LETTER = @"ExchangeOnlineMesgReportLetter";
		public const string UNPROTECTED_DOMAINS_REPORT = @"UnprotectedDomainsReportLetter";
		public const string LOCATIONS_IP_ADDRESSES_REPORT_LETTER = @"LocationsIPAddressesReportLetter";

        public const string AZURE_CONSUMED_REPORT_LETTER = @"AzureConsumedReportLetter";
		public const string AZURE_AGGREGATED_CONSUMPTION_REPORT_LETTER = @"AzureAggregatedConsumptionReportLetter";
        public const string AZURE_PLAN_UTILIZATION_RECORDS_UPDATE_LETTER = @"AzurePlanUtilizationRecordsUpdateLetter";

        /// <summary>
        /// Budget warning, budget exceeded and the system-wide limit warning are three separate
        /// keys rather than one key with a level.
        /// </summary>
        public const string AZURE_BUDGET_WARNING_LETTER = @"AzureBudgetWarningLetter";
		public const string AZURE_BUDGET_EXCEED_LETTER = @"AzureBudgetExceedLetter";
		public const string AZURE_SYSTEMWIDE_LIMIT_WARNING_LETTER = @"AzureSystemwideLimitWarningLetter";
		public const string M365_BACKUP_PROTECTION_ALERT_LETTER = @"M365BackupProtectionAlertLetter";

		public const string NEW_COMMERCE_MIGRATION_TASK_LETTER = @"NewCommerceMigrationTaskLetter";
		public const string AZURE_DOMAIN_SERVICE_CREATE_NOTIFICATION_LETTER = @"AzureDomainServiceCreateNotificationLetter";
		public const string AZURE_DOMAIN_SERVICE_REMOVE_NOTIFICATION_LETTER = @"AzureDomainServiceRemoveNotificationLetter";
		/// <summary>
		/// Both AAD values begin with AAD instead of the Azure that starts their constant names, so
		/// a search for values beginning with Azure misses them, while the alert-rules value
		/// between them does begin with Azure.
		/// </summary>
		public const string AZURE_AD_SYNC_TASK_LETTER = @"AADSyncTaskLetter";
        public const string AZURE_ALERT_RULES_SYNC_TASK_LETTER = @"AzureAlertRulesSyncTaskLetter";
        public const string AZURE_AD_USERS_IMPORT_LETTER = @"AADUsersImportLetter";
		public const string AZURE_APPS_REPORT_LETTER = @"AzureAppsReportLetter";
        public const string AZURE_APPS_EXPIRATION_REPORT_LETTER = @"AzureAppsExpirationReportLetter";

		public const string AZURE_ADVISOR_RECOMMENDATIONS_LETTER = @"AzureAdvisorRecommendationsLetter";

        /// <summary>
        /// These two values lack the Letter suffix. The service-plans value below uses O365 where
        /// its constant name says OFFICE365.
        /// </summary>
        public const string CHANGE_OFFICE365_LICENSES_LETTER = @"ChangeOffice365Licenses";
        public const string ASSIGN_OFFICE365_LICENSE_LETTER = @"AssignOffice365License";
        public const string MS_CLOUD_AGREEMENT_LETTER = @"MSCloudAgreementLetter";
        public const string MS_CLOUD_AGREEMENT_ACCEPTED_LETTER = @"MSCloudAgreementAcceptedLetter";
		public const string MS_CLOUD_AGREEMENT_REPORT_LETTER = @"MSCloudAgreementReportLetter";
		public const string SYNC_USERS_WITH_O365_LETTER = @"SyncUsersWithO365Letter";
		public const string CHANGE_OFFICE365_SERVICE_PLANS_LETTER = @"ChangeO365ServicePlansLetter";
        public const string QMTH_PROGRAM_REPORT_LETTER = @"QmthProgramReportLetter";
        public const string QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS_LETTER = @"QmthReportNotCompliantAccountsLetter";
        public const string AZURE_REMOVE_EXPIRED_GUEST_USERS = "AzureRemoveExpiredGuestUsersLetter";

        public const string AZURE_TRANSITION_TO_AZURE_PLAN_LETTER = @"AzureTransitionToAzurePlanLetter";
		public const string IMPORT_NEW_COMMERCE_OFFERS_LETTER = @"ImportNewCommerceOffersLetter";
		public const string REMOVE_CUSTOMERS_PARTNER_RELATIONSHIP_LETTER = @"RemoveCustomersPartnerRelationshipLetter";
		public const string AZURE_CHANGE_SUBSCRIPTION_FRIENDLY_NAME = @"AzureChangeSubscriptionFriendlyNameLetter";
        public const string AZURE_PLAN_SUSPEND_AFTER_CANCEL = @"AzurePlanSuspendAfterCancelLetter";
        public const string MOS_O365_CREDENTIALS_REGENERATE = @"MosO365CredentialsRegenerateLetter";

        /// <summary>
        /// The checking value has no Letter suffix, and the invitation value on the next line drops
        /// both the Azure and the Gdap parts of its constant name.
        /// </summary>
        public const string AZURE_GDAP_ADMIN_RELATIONSHIPS_CHECKING = @"AzureGdapAdminRelationshipsChecking";
        public const string AZURE_GDAP_ADMIN_RELATIONSHIP_INVITATION = @"AdminRelationshipInvitationLetter";
        public const string PARTNER_INVITATION_LETTER = @"PartnerInvitationLetter";
		public const string O365_SUBSCRIPTIONS_EXPIRATION_REPORT_LETTER = @"O365SubscriptionsExpirationReportLetter";
        /// <summary>
        /// The value begins with GuestUsers, without the Azure prefix that the constant name
        /// carries.
        /// </summary>
        public const string AZURE_GUEST_USERS_REPORT_SUCCESS_NOTIFICATION_LETTER = @"GuestUsersReportSuccessNotificationLetter";
        
        public const string MAIL_CHIMP_SYNC_REPORT_LETTER = @"MailChimpSyncReportLetter";
        public const string ULTIPRO_SYNC_TASK_LETTER = @"UltiProSyncTaskLetter";

        public const string VPS_SUMMARY_LETTER = @"VpsSummaryLetter";

		/// <summary>
		/// Domain expiration has a base key and a CustomerLevel variant, plus customer-level keys
		/// for disabled expiry notices, enabling auto-renew and disabling notify; base and
		/// customer-level letters are distinct strings.
		/// </summary>
		public const string DOMAIN_EXPIRATION_LETTER = @"DomainExpirationLetter";
		public const string DOMAIN_EXPIRATION_LETTER_CUSTOMER_LEVEL = "DomainExpirationLetterCustomerLevel";
        public const string DOMAIN_EXPIRING_NOTIFICATION_DISABLED_LETTER_CUSTOMER_LEVEL = "DomainExpiringNotificationDisabledLetterCustomerLevel";
        public const string DOMAIN_ENABLE_AUTO_RENEW_LETTER_CUSTOMER_LEVEL = "DomainEnableAutoRenewLetterCustomerLevel";
        public const string DOMAIN_DISABLE_NOTIFY_LETTER_CUSTOMER_LEVEL = "DomainDisableNotifyLetterCustomerLevel";
        public const string DOMAIN_LOOKUP_LETTER = @"DomainLookupLetter";

		
		/// <summary>
		/// The renewal notice has a user key and an admin key; the admin value inserts Admin before
		/// NotificationLetter.
		/// </summary>
		public const string LETSENCRYPT_RENEWAL_NOTIFICATION_LETTER = "LetsEncryptRenewalNotificationLetter";
		public const string LETSENCRYPT_RENEWAL_ADMIN_NOTIFICATION_LETTER = "LetsEncryptRenewalAdminNotificationLetter";

		/// <summary>
		/// Install outcomes use four keys, success or failure for admin and non-admin, and the
		/// add-site outcomes use two admin keys. The names put FAULT or SUCCESS first, but the
		/// values put Fail or Success after the action, as in InstallWordpressFailAdminLetter.
		/// </summary>
		public const string FAULT_INSTALL_WORDPRESS_ADMIN_LETTER = "InstallWordpressFailAdminLetter";
		public const string SUCCESS_INSTALL_WORDPRESS_ADMIN_LETTER = "InstallWordpressSuccessAdminLetter";
		public const string FAULT_ADD_WEBSITE_LETTER = "AddSiteFailAdminLetter";
		public const string SUCCESS_ADD_WEBSITE_LETTER = "AddSiteSuccessAdminLetter";
		public const string FAULT_INSTALL_WORDPRESS_LETTER = "InstallWordpressFailLetter";
		public const string SUCCESS_INSTALL_WORDPRESS_LETTER = "InstallWordpressSuccessLetter";

		/// <summary>
		/// Most e-commerce values carry a Settings prefix that their constant names lack, and the
		/// suspended-subscriptions value ends in AllSuspended; the subscription, add-on and term
		/// keys further down use Ecommerce without Settings.
		/// </summary>
		public const string ECOMMERCE_EMAIL_TEMPLATE_PAYMENT_SUCCESS = @"SettingsEcommerceEmailTemplatePaymentSuccess";
		public const string ECOMMERCE_EMAIL_TEMPLATE_PAYMENT_FAILED = @"SettingsEcommerceEmailTemplatePaymentFailed";
		public const string ECOMMERCE_EMAIL_TEMPLATE_PACKAGE_SUSPENDED = @"SettingsEcommerceEmailTemplatePackageSuspended";
		public const string ECOMMERCE_EMAIL_TEMPLATE_FAILED_CHARGES = @"SettingsEcommerceEmailTemplateFailedCharges";
		public const string ECOMMERCE_EMAIL_TEMPLATE_INVOICES = @"SettingsEcommerceEmailTemplateInvoices";
		public const string ECOMMERCE_EMAIL_TEMPLATE_CREDIT_LIMIT_EXCEED = @"SettingsEcommerceEmailTemplateCreditLimitExceed";
		public const string ECOMMERCE_EMAIL_TEMPLATE_SUBSCRIPTIOS_SUSPENDED = @"SettingsEcommerceEmailTemplateAllSuspended";
		/// <summary>
		/// The value equals the AccountStatementLetter model class name.
		/// </summary>
		public const string ACCOUNT_STATEMENT_LETTER = @"AccountStatementLetter";
		public const string ECOMMERCE_EMAIL_TEMPLATE_SUBSCRIPTION_ADDED = @"EcommerceSubscriptionAddedLetter";
		public const string ECOMMERCE_EMAIL_TEMPLATE_SUBSCRIPTION_CANCELLED = @"EcommerceSubscriptionCancelledLetter";
		public const string ECOMMERCE_EMAIL_TEMPLATE_ADDON_ADDED = @"EcommerceAddonAddedLetter";
		public const string ECOMMERCE_EMAIL_TEMPLATE_TERM_CHANGED = @"EcommerceTermChangedLetter";
		public const string AZURE_BACKUP_REPORT = @"AzureBackupReportLetter";
		/// <summary>
		/// This value also starts with Settings and ends in EmailTemplate rather than Letter,
		/// unlike the backup report key above it.
		/// </summary>
		public const string BACKUP_REPORT = @"SettingsBackupReportEmailTemplate";

		/// <summary>
		/// Entering and leaving maintenance mode are separate keys.
		/// </summary>
		public const string SETTINGS_SYSTEM_GOES_INTO_MAINTENANCE_MODE_LETTER = @"SettingsSystemGoesIntoMaintenanceModeLetter";
		public const string SETTINGS_SYSTEM_GOES_OUT_MAINTENANCE_MODE_LETTER = @"SettingsSystemGoesOutMaintenanceModeLetter";

        public const string DB_MIGRATION_FAILED_NOTIFICATION_LETTER = @"DbMigrationFailedNotificationLetter";

        /// <summary>
        /// Most documentation values drop the DOCUMENTATIONS part of the name. The passwords list
        /// view value keeps it, and the access-creation confirmation value is the shorter
        /// DocRequestItemAccessPinLetter.
        /// </summary>
        public const string DOCUMENTATIONS_REQUEST_FOR_ITEM_VIEW_LETTER = @"RequestForItemViewLetter";
        public const string DOCUMENTATIONS_APPROVED_REQUEST_FOR_ITEM_VIEW_LETTER = @"ApprovedRequestForItemViewLetter";
        public const string DOCUMENTATIONS_EXPIRING_CERTIFICATES_NOTIFICATION_LETTER = @"ExpiringCertificatesNotificationLetter";
        public const string DOCUMENTATIONS_PASSWORDS_LIST_VIEW_LETTER = @"DocumentationsPasswordsListViewLetter";
        public const string DOCUMENTATIONS_REQUEST_ITEM_ACCESS_CREATION_CONFIRM_LETTER = @"DocRequestItemAccessPinLetter";
        /// <summary>
        /// This value has no Letter suffix.
        /// </summary>
        public const string WIN_AGENT_LOGS = "WinAgentLogs";

        /// <summary>
        /// Creating a user has one key for success and one for completion with errors.
        /// </summary>
        public const string CREATE_USER_SUCCESS_LETTER = "CreateUserSuccessLetter";
        public const string CREATE_USER_FINISHED_WITH_ERRORS_LETTER = "CreateUserFinishedWithErrorsLetter";

        public const string EMS_COMPLIANCE_REPORT_LETTER = "EmsComplianceReportLetter";
        public const string EMS_COMPLIANCE_REPORT_LETTER_CUSTOMER_LEVEL = "EmsComplianceReportLetterCustomerLevel";
        public const string USER_MFA_NOT_CONFIGURED_WARNING_LETTER = @"UserMfaNotConfiguredWarningLetter";
        public const string SPACE_ADDONS_HISTORY_NOTIFICATION_LETTER = @"SpaceAddonsHistoryNotificationLetter";
        /// <summary>
        /// Empty distribution lists have base, CustomerLevel and GroupManagerLevel keys, with the
        /// add-manager key listed among them.
        /// </summary>
        public const string EMPTY_DISTRIBUTION_LISTS_LETTER = @"EmptyDistributionListsLetter";
        public const string ADD_MANAGER_AS_MEMBER_OF_EMPTY_GROUP_LETTER = @"AddManagerAsMemberOfEmptyGroupLetter";
        public const string EMPTY_DISTRIBUTION_LISTS_LETTER_CUSTOMER_LEVEL = @"EmptyDistributionListsLetterCustomerLevel";
        public const string EMPTY_DISTRIBUTION_LISTS_LETTER_GROUP_MANAGER_LEVEL = @"EmptyDistributionListsLetterGroupManagerLevel";
        public const string DEVICES_LOCAL_USERS_LETTER = @"DevicesLocalUsersLetter";
        public const string AZURE_APP_CONSENT_APPROVAL_REQUEST_LETTER = @"AzureAppConsentApprovalRequestLetter";
        public const string AZURE_APP_CONSENT_APPROVED_LETTER = @"AzureAppConsentApprovedLetter";
        /// <summary>
        /// Privileged access covers a request, a creation confirmation, a reply and a
        /// reviewed-by-authorizer notice. The confirmation and reviewed values start with PAM
        /// instead of the words in their constant names.
        /// </summary>
        public const string PRIVILEGED_ACCESS_REQUEST_LETTER = @"PrivilegedAccessRequestLetter";
        public const string PRIVILEGED_ACCESS_REQUEST_CREATION_CONFIRM_LETTER = @"PAMRequestCreationConfirmLetter";
        public const string PRIVILEGED_ACCESS_REQUEST_REPLY_LETTER = @"PrivilegedAccessRequestReplyLetter";

        /// <summary>
        /// The declaration spans two lines but is one constant with a plain literal value.
        /// </summary>
        public const string PRIVILEGED_ACCESS_REQUEST_REVIEWED_AUTHORIZER_LETTER =
            "PAMRequestReviewedAuthorizerLetter";

        public const string FAULT_SET_FOLDER_PERRMISSIONS_LETTER = "FaultSetFolderPermissionsLetter";
        /// <summary>
        /// Several reports from here come as pairs of a base key and a key ending CustomerLevel:
        /// the audit log, the shared contacts sync, the quarantine report and the service desk
        /// sync.
        /// </summary>
        public const string UNIFIED_AUDIT_LOG_REPORT_LETTER = "UnifiedAuditLogReportLetter";
        public const string UNIFIED_AUDIT_LOG_REPORT_LETTER_CUSTOMER_LEVEL = "UnifiedAuditLogReportLetterCustomerLevel";
        public const string SET_LOCATION_FOR_MULTIPLE_USERS_COMPLETE_LETTER = "SetLocationForMultipleUsersCompleteLetter";
        public const string ENABLE_MAILBOX_ARCHIVE_COMPLETE_LETTER = "EnableMailboxArchiveCompleteLetter";
        public const string GOOGLE_DOMAIN_SHARED_CONTACTS_SYNC_TASK_LETTER = "GoogleDomainSharedContactsSyncTaskLetter";
        public const string GOOGLE_DOMAIN_SHARED_CONTACTS_SYNC_TASK_LETTER_CUSTOMER_LEVEL = "GoogleDomainSharedContactsSyncTaskLetterCustomerLevel";
        public const string WORDPRESS_REPORT_LETTER = "WordpressReportLetter";
        public const string CONNECT_WISE_SYNC_TASK_LETTER = @"ConnectWiseSyncTaskLetter";
        public const string CONNECT_WISE_AZURE_SEARCH_SYNC_TASK_LETTER = @"ConnectWiseAzureSearchSyncTaskLetter";
        public const string GLOBAL_QUARANTINE_REPORT_LETTER = "GlobalQuarantineReportLetter";
        public const string GLOBAL_QUARANTINE_REPORT_LETTER_CUSTOMER_LEVEL = "GlobalQuarantineReportLetterCustomerLevel";
        public const string SERVICE_DESK_CONNECT_WISE_SYNC_TASK_LETTER = @"ServiceDeskConnectWiseSyncTaskLetter";
        public const string SERVICE_DESK_CONNECT_WISE_SYNC_TASK_LETTER_CUSTOMER_LEVEL = @"ServiceDeskConnectWiseSyncTaskLetterCustomerLevel";
        /// <summary>
        /// Most values in this run end in DefaultTemplate instead of Letter; the asset disposition
        /// key ends in Report instead.
        /// </summary>
        public const string CUSTOMER_SNAPSHOT_REPORT = "CustomerSnapshotDefaultTemplate";
        public const string DOCUMENTATION_PASSWORD_ACCESS_NOTIFICATION_LETTER = @"DocumentationPasswordAccessNotificationLetter";
        public const string FTP_INACTIVITY_REPORT = "FtpInactivityReportDefaultTemplate";
        public const string ASSET_DISPOSITION_UPDATE_REPORT = @"AssetDispositionUpdateReport";
        /// <summary>
        /// The value names a reboot notification although the constant name says UPDATE_REPORT.
        /// </summary>
        public const string DEVICE_APPS_UPDATE_REPORT = @"DeviceAppsRebootNotificationDefaultTemplate";
        public const string SCHEDULED_TASKS_REPORT = @"ScheduledTasksReportDefaultTemplate";
		public const string DEVICE_CONNECTION_ALERTS = @"DeviceConnectionAlertsDefaultTemplate";
        /// <summary>
        /// The value reads WindowsAgentReportDefaultTemplate, without the Policy that the constant
        /// name includes.
        /// </summary>
        public const string WINDOWS_AGENT_POLICY_REPORT = @"WindowsAgentReportDefaultTemplate";

        /// <summary>
        /// The automation active-user request has three stage keys: the request, the decision and
        /// the outcome.
        /// </summary>
        public const string AUTOMATION_ACTIVE_USER_REQUEST_NOTIFICATION_LETTER = @"AutomationActiveUserRequestNotificationLetter";
        public const string AUTOMATION_ACTIVE_USER_REQUEST_DECISION_NOTIFICATION_LETTER = @"AutomationActiveUserRequestDecisionNotificationLetter";
        public const string AUTOMATION_ACTIVE_USER_REQUEST_OUTCOME_NOTIFICATION_LETTER = @"AutomationActiveUserRequestOutcomeNotificationLetter";

        /// <summary>
        /// Skillset updates have an invitation, an authorizer notification, an authorizer approval
        /// status, a peer decision and an overdue self-assessment report, each as its own key.
        /// </summary>
        public const string SKILLSET_UPDATE_REQUEST_INVITATION_LETTER = @"SkillsetUpdateRequestInvitationLetter";
        public const string SKILLSET_UPDATE_REQUEST_NOTIFICATION_FOR_AUTHORIZERS_LETTER = @"SkillsetUpdateRequestNotificationForAuthorizersLetter";
        public const string SKILLSET_UPDATE_REQUEST_APPROVAL_STATUS_FOR_AUTHORIZERS_LETTER = @"SkillsetUpdateRequestApprovalStatusForAuthorizersLetter";
        public const string SKILLSET_UPDATE_REQUEST_DECISION_FOR_PEER_LETTER = @"SkillsetUpdateRequestDecisionForPeerLetter";
        public const string SKILLSET_SELF_ASSESSMENT_OVERDUE_REPORT_LETTER = "SkillsetSelfAssessmentOverdueReportLetter";
        public const string NEW_TEAM_MEMBER_ACTIVATION_NOTICE_LETTER = @"NewTeamMemberActivationNoticeLetter";

        /// <summary>
        /// The eDiscovery search result key closes the list and, like several other values, has no
        /// @ prefix.
        /// </summary>
        public const string PST_EDISCOVERY_SEARCH_RESULT_LETTER = "PstEDiscoverySearchResultLetter";
    }
}
