/*
 * Gathers the string keys used to identify scheduled tasks and to name the parameters each task
 * reads, with one nested class per task. Every member is a const string, so referencing assemblies
 * compile the literal in and must be rebuilt if a value changes. Matching happens on the value,
 * not on the member name, so two members with equal literals in different classes address the same
 * key. Task identifiers all begin with SCHEDULE_TASK_ and are exposed as TaskId, ScheduleTaskId or
 * ExportO365MailboxScheduleTaskId; several classes declare no identifier and carry only parameter
 * keys.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// Only a container: it declares no members of its own, so constants are reached as
    /// ScheduleTaskParamters.Task.Constant.
    /// </summary>
    public class ScheduleTaskParamters
    {
        /// <summary>
        /// Keys for the MosO365 user sync task; besides TaskId, each constant names one parameter,
        /// and SyncAzureBudgets is a parameter key even though it lacks the Parameter suffix.
        /// </summary>
        public class MosO365UserSyncTask
        {
            public const string TaskId = "SCHEDULE_TASK_MOS_O365_USER_SYNC";
            public const string SyncUsersParameter = "SYNC_USERS";
            public const string SyncGroupsParameter = "SYNC_GROUPS";
            public const string SyncLicensesParameter = "SYNC_LICENSES";
            public const string SyncAttributesAndRolesParameter = "SYNC_USERS_ATTRIBUTES_AND_ROLES";
            public const string AadUserSyncPriorityParameter = "AAD_USER_SYNC_PRIORITY";
            public const string SyncEmailAddressesParameter = "SYNC_EMAIL_ADDRESSES";
            public const string SyncDomainsParameter = "SYNC_DOMAINS";
            public const string SyncAzureBudgets = "SYNC_AZURE_BUDGETS";
            public const string FixSubscriptionsQuantityParameter = "FIX_SUBSCRIPTIONS_QUANTITY";
            public const string CheckAzureAdminCredentialsParameter = "CHECK_AZURE_ADMIN_CREDENTIALS";
            public const string DeleteUnmatchedUsersParameter = "DELETE_UNMATCHED_USERS";
            public const string DeleteUnmatchedGroupsParameter = "DELETE_UNMATCHED_GROUPS";
            /// <summary>
            /// ORGANIZATION_ITEM_ID is a different key from the ORGANIZATION_ID used by
            /// OrganizationUsersReportTask, so the two tasks do not share one parameter name for
            /// the organization.
            /// </summary>
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
        }
        /// <summary>
        /// Holds parameter keys only; this class declares no task identifier.
        /// </summary>
        public class MosO365CredentialRegenerateTask
        {
            public const string ValidityPeriodParam = "VALIDITY_PERIOD";
            public const string ApplyForAllParam = "APPLY_FOR_ALL";
        }
        public class ExchangeDistributionListsReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT";
        }
        public class OrganizationUsersReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_ORGANIZATION_USERS_REPORT";
            public const string OrganizationID = "ORGANIZATION_ID";
            public const string Email = "EMAIL";
            /// <summary>
            /// Same literal as CustomersQuotasReportTask.RemoveScheduleAfterExecution, so a value
            /// stored under this key is found through either task's constant.
            /// </summary>
            public const string RemoveScheduleAfterExecution = "REMOVE_SCHEDULE_AFTER_EXECUTION";
        }
        public class CustomersQuotasReportTask
        {
            public const string TaskId = "SCHEDULE_TASK_CUSTOMERS_QUOTAS_REPORT";
            /// <summary>
            /// Plural EMAIL_ADDRESSES_TO_NOTIFY; many other classes use the singular
            /// EMAIL_ADDRESS_TO_NOTIFY, which is a different key, so using a constant from another
            /// task can miss the stored value.
            /// </summary>
            public const string EmailAddressesToNotify = "EMAIL_ADDRESSES_TO_NOTIFY";
            public const string RemoveScheduleAfterExecution = "REMOVE_SCHEDULE_AFTER_EXECUTION";
        }
        public class AzureUtilizationRecordsRestoreTask
        {
            public const string TaskId = "SCHEDULE_TASK_AZURE_UTILIZATION_RECORDS_RESTORE";
            public const string MonthFromCurrent = "MONTH_FROM_CURRENT";
            public const string EmailAddressesToNotify = "EMAIL_ADDRESSES_TO_NOTIFY";
            public const string NotifyOnFail = "NOTIFY_ON_FAIL";
            public const string NotifyOnSuccess = "NOTIFY_ON_SUCCESS";
        }

        /// <summary>
        /// Declares the same four parameter literals as AzureUtilizationRecordsRestoreTask; only
        /// TaskId tells the two tasks apart.
        /// </summary>
        public class AzurePlanUtilizationRecordsUpdateTask
        {
            public const string TaskId = "SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE";
            public const string MonthFromCurrent = "MONTH_FROM_CURRENT";
            public const string EmailAddressesToNotify = "EMAIL_ADDRESSES_TO_NOTIFY";
            public const string NotifyOnFail = "NOTIFY_ON_FAIL";
            public const string NotifyOnSuccess = "NOTIFY_ON_SUCCESS";
        }
        public class SendCloudAgreementsReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT";
            /// <summary>
            /// The value is the singular EMAIL_ADDRESS_TO_NOTIFY, shared with the Mailchimp,
            /// guest-user, archive, QMTH and MFA classes and with each EmailToNotify member below.
            /// </summary>
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }
        public class SendCloudAgreementsTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT";
            /// <summary>
            /// WEB_PORTAL_URL is the only parameter key this task declares.
            /// </summary>
            public const string WebPortalUrlParameter = "WEB_PORTAL_URL";
        }

        /// <summary>
        /// Three fixed list slots, each a Use, Id and Name triple keyed LIST1_ to LIST3_; no key
        /// exists for a fourth list, so supporting one means adding constants here.
        /// </summary>
        public class MailchimpSyncTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_MAILCHIMP_SYNC";

            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";

            public const string List1UseParameter = "LIST1_USE";
            public const string List1IdParameter = "LIST1_ID";
            public const string List1NameParameter = "LIST1_NAME";

            public const string List2UseParameter = "LIST2_USE";
            public const string List2IdParameter = "LIST2_ID";
            public const string List2NameParameter = "LIST2_NAME";

            public const string List3UseParameter = "LIST3_USE";
            public const string List3IdParameter = "LIST3_ID";
            public const string List3NameParameter = "LIST3_NAME";
        }

        public class AzureRemoveExpiredGuestUsersTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }
        /// <summary>
        /// No task identifier is declared here, only three parameter keys.
        /// </summary>
        public class RemoveUsersArchivesTask
        {
            public const string RemoveEmptyArchivesParameter = "REMOVE_EMPTY_ARCHIVES";
            public const string RemoveArchivesOlderThen = "REMOVE_ARCHIVES_OLDER_THAN";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public class BelnetiaReportTask
        {
            /// <summary>
            /// Same EMAIL literal as OrganizationUsersReportTask.Email, so both tasks store the
            /// address under one key.
            /// </summary>
            public const string Email = "EMAIL";
        }

        public class QmthProgramReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_QMTH_PROGRAM_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";

            public const string OfficeAppRegexParameter = "OFFICE_APP_REGEX";
            public const string ProjectAppRegexParameter = "PROJECT_APP_REGEX";
            public const string VisioAppRegexParameter = "VISIO_APP_REGEX";
        }

        public class UsersMfaReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_USERS_MFA_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public class QmthReportNotCompliantAccountsTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// Same OFFICE_APP_REGEX literal as QmthProgramReportTask, so both tasks name this
            /// parameter identically.
            /// </summary>
            public const string OfficeAppRegexParameter = "OFFICE_APP_REGEX";
        }
        
        public class ExportMailboxesTask
        {
            /// <summary>
            /// The class's single identifier is exposed under this name rather than TaskId or
            /// ScheduleTaskId.
            /// </summary>
            public const string ExportO365MailboxScheduleTaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX";
        }

		public class ExchangeOnlineDistributionListsReportTask
		{
			/// <summary>
			/// Distinct from ExchangeDistributionListsReportTask.ScheduleTaskId, so the two report
			/// tasks are scheduled under different identifiers.
			/// </summary>
			public const string ScheduleTaskId = "SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT";
		}

        /// <summary>
        /// Member names here start lower-case, but their values are upper-case keys like the rest.
        /// </summary>
        public class CreatePersonalFolderTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER";
            public const string folderSize = "FOLDER_SIZE";
            public const string folderQuotaType = "FOLDER_QUOTA_TYPE";
            public const string userIds = "USER_IDS";
            public const string itemId = "ITEM_ID";
            public const string initiatorId = "INITIATOR_ID";
            public const string availableNumberFolders = "AVAILABLE_NUMBER_FOLDERS";
            public const string availableSpace = "AVAILABLE_SPACE";
            public const string driveLetter = "DRIVE_LETTER";
        }

		/// <summary>
		/// Twelve settings each have a matching _IS_MORE key (MINIMUM_LENGTH and
		/// MINIMUM_LENGTH_IS_MORE, for instance). The notify address,
		/// SEND_PASSWORD_CHANGE_NOTIFICATION, ENABLE_LOCKOUT_SETTINGS and
		/// ENABLE_PASSWORD_COMPLEXITY have no such partner, and no task identifier is declared.
		/// </summary>
		public class OrganizationMaxPasswordAgeReportTask
		{
			public const string EmailAddressesToNotifyParameter = "EMAIL_ADDRESSES_TO_NOTIFY";
			public const string MinimumlengthParameter = "MINIMUM_LENGTH";
			public const string MaximumlengthParameter = "MAXIMUM_LENGTH";
			public const string EnforcePasswordHistoryParameter = "ENFORCE_PASSWORD_HISTORY";
			public const string NotificationDaysParameter = "NOTIFICATION_DAYS";
			public const string MaxPasswordAgeParameter = "MAX_PASSWORD_AGE";
			public const string MinPasswordAgeParameter = "MIN_PASSWORD_AGE";
			public const string SendPasswordChangeNotificationParameter = "SEND_PASSWORD_CHANGE_NOTIFICATION";
			public const string EnableLockoutSettingsParameter = "ENABLE_LOCKOUT_SETTINGS";			
			public const string AccountLockoutDurationParameter = "ACCOUNT_LOCKOUT_DURATION";
			public const string AccountLockoutThresholdParameter = "ACCOUNT_LOCKOUT_THRESHOLD";
			public const string ResetAccountLockoutCounterAfterParameter = "RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER";
			public const string EnablePasswordComplexityParameter = "ENABLE_PASSWORD_COMPLEXITY";
			public const string UppercaseLettersParameter = "UPPERCASE_LETTERS";
			public const string NumbersParameter = "NUMBERS";
			public const string NonAlphanumericSymbolsParameter = "NON_ALPHANUMERIC_SYMBOLS";
			public const string MinimumlengthIsMoreParameter = "MINIMUM_LENGTH_IS_MORE";
			public const string MaximumlengthIsMoreParameter = "MAXIMUM_LENGTH_IS_MORE";
			public const string EnforcePasswordHistoryIsMoreParameter = "ENFORCE_PASSWORD_HISTORY_IS_MORE";
			public const string NotificationDaysIsMoreParameter = "NOTIFICATION_DAYS_IS_MORE";
			public const string MaxPasswordAgeIsMoreParameter = "MAX_PASSWORD_AGE_IS_MORE";
			public const string MinPasswordAgeIsMoreParameter = "MIN_PASSWORD_AGE_IS_MORE";
			public const string AccountLockoutDurationIsMoreParameter = "ACCOUNT_LOCKOUT_DURATION_IS_MORE";
			public const string AccountLockoutThresholdIsMoreParameter = "ACCOUNT_LOCKOUT_THRESHOLD_IS_MORE";
			public const string ResetAccountLockoutCounterAfterIsMoreParameter = "RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER_IS_MORE";
			public const string UppercaseLettersIsMoreParameter = "UPPERCASE_LETTERS_IS_MORE";
			public const string NumbersIsMoreParameter = "NUMBERS_IS_MORE";
			public const string NonAlphanumericSymbolsIsMoreParameter = "NON_ALPHANUMERIC_SYMBOLS_IS_MORE";
		}

		public class UsersPasswordNeverExpiresReportTask
		{
			/// <summary>
			/// Named Email but valued EMAIL_ADDRESSES_TO_NOTIFY, matching the plural key of the
			/// quotas and Azure utilization tasks rather than the EMAIL value of the other Email
			/// members.
			/// </summary>
			public const string Email = "EMAIL_ADDRESSES_TO_NOTIFY";

		}

		/// <summary>
		/// Holds the notify address, USAGE_THRESHOLD and INCLUDE_ALL_MAILBOXES keys; no task
		/// identifier is declared.
		/// </summary>
		public class MailboxesSpaceReportTask
		{
			public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
			public const string UsageTreshold = "USAGE_THRESHOLD";
			public const string IncludeAllMailboxes = "INCLUDE_ALL_MAILBOXES";
		}

		public class CreateOrganizationUserTask
		{
			/// <summary>
			/// An identifier plus two keys, DATA and ACCOUNT_ID, for the organization user creation
			/// task.
			/// </summary>
			public const string TaskId = "SCHEDULE_TASK_CREATE_ORGANIZATION_USER";
			public const string DataParameter = "DATA";
			public const string AccountIdParameter = "ACCOUNT_ID";
		}

		public class UnprotectedDomainsReportTask
		{
			public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
		}

		public class GenerateMissingManagersTask
		{
			/// <summary>
			/// LocationsIPAddressesReportTask and UnprotectedDomainsReportTask reuse this same
			/// EMAIL_ADDRESS_TO_NOTIFY key but declare no identifier.
			/// </summary>
			public const string ScheduleTaskId = "SCHEDULE_TASK_GENERATE_MISSING_MANAGERS";
			public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
		}
		public class LocationsIPAddressesReportTask
		{
			public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
			public const string IncludeAllIPAddresses = "INCLUDE_ALL_IP_ADDRESSES";
		}
		
		public class DevicesReportTask
		{
			/// <summary>
			/// The only key in this class; it declares no identifier or notify address.
			/// </summary>
			public const string MissingUpdates = "MISSING_UPDATES";
		}
	}
}
