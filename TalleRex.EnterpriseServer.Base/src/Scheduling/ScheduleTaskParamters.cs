/*
 * Catalogues the string ids of scheduled jobs and the keys of their settings, and contains no
 * logic: each nested class groups the values for one job, reached as
 * ScheduleTaskParamters.ClassName.Member. The same key text recurs across classes under different
 * member names, for instance TEST_MODE, ITEM_ID, ORGANIZATION_ID and NOT_ESCALATE_AFTER_HOURS, so
 * two classes can name one key. Near-identical texts such as EMAIL and EMAIL_ADDRESS_TO_NOTIFY are
 * distinct keys. Some classes declare only an id, some only keys, and the others both. Fields are
 * const in the earlier classes, many later static classes use static readonly, and a few mix the
 * two; one class also holds two int values.
 */
namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// Catalogue of job ids and parameter keys, one nested class per job. The nested classes share
    /// no base type and no common member names: ids appear as TaskId, ScheduleTaskId and
    /// ExportO365MailboxScheduleTaskId, so each must be referenced through its own class. Jobs and
    /// their settings are looked up by the string values. A member can be renamed freely, but
    /// editing a string changes which key it matches.
    /// </summary>
    public class ScheduleTaskParamters
    {


        /// <summary>
        /// A nested class is reached through the outer one, as
        /// ScheduleTaskParamters.MosO365UserSyncTask.TaskId. It is not static, so it can be
        /// instantiated, but every field it declares is const and belongs to the type, so an
        /// instance carries no data of its own.
        /// </summary>
        public class MosO365UserSyncTask
        {
            /// <summary>
            /// Const strings are copied into every assembly that reads them at compile time. After
            /// a value changes, callers built against the old value keep using it until they are
            /// rebuilt.
            /// </summary>
            public const string TaskId = "SCHEDULE_TASK_MOS_O365_USER_SYNC";
            /// <summary>
            /// SYNC_USERS and each SYNC_ key after it is a separate key. None is built from another
            /// at run time, so each setting is stored and read under its own full text.
            /// </summary>
            public const string SyncUsersParameter = "SYNC_USERS";
            public const string SyncGroupsParameter = "SYNC_GROUPS";
            public const string SyncLicensesParameter = "SYNC_LICENSES";
            /// <summary>
            /// The key adds USERS_ after SYNC_, which the member name leaves out. The text matched
            /// is SYNC_USERS_ATTRIBUTES_AND_ROLES, not SYNC_ATTRIBUTES_AND_ROLES.
            /// </summary>
            public const string SyncAttributesAndRolesParameter = "SYNC_USERS_ATTRIBUTES_AND_ROLES";
            /// <summary>
            /// AAD_USER_SYNC_PRIORITY is declared only in this class; no other class in the
            /// catalogue names it.
            /// </summary>
            public const string AadUserSyncPriorityParameter = "AAD_USER_SYNC_PRIORITY";
            public const string SyncEmailAddressesParameter = "SYNC_EMAIL_ADDRESSES";
            public const string SyncDomainsParameter = "SYNC_DOMAINS";
            /// <summary>
            /// This member lacks the Parameter suffix its neighbours have. The suffix belongs to
            /// member names only: no key in this catalogue contains PARAMETER, so adding or
            /// dropping it never changes a lookup.
            /// </summary>
            public const string SyncAzureBudgets = "SYNC_AZURE_BUDGETS";
            public const string FixSubscriptionsQuantityParameter = "FIX_SUBSCRIPTIONS_QUANTITY";
            /// <summary>
            /// DELETE_UNMATCHED_USERS and DELETE_UNMATCHED_GROUPS on the next line are two keys,
            /// one per kind of object, so a value under one is not read through the other.
            /// </summary>
            public const string DeleteUnmatchedUsersParameter = "DELETE_UNMATCHED_USERS";
            public const string DeleteUnmatchedGroupsParameter = "DELETE_UNMATCHED_GROUPS";
            /// <summary>
            /// ORGANIZATION_ITEM_ID is shared with many classes here, among them
            /// AzureAlertRulesSyncTask, LocationsIPAddressesReportTask,
            /// EmptyDistributionListsReportTask, CreateAzureInvoicesTask and
            /// CloudFilesCheckupReportTask, whatever each one calls the member.
            /// </summary>
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
            public const string SyncAdministrativeUnits = "SYNC_ADMINISTRTIVE_UNITS";
            /// <summary>
            /// REMOVE_ORPHANED_DLISTS appears only in this class.
            /// </summary>
            public const string RemoveOrphanedDListsParameter = "REMOVE_ORPHANED_DLISTS";
            /// <summary>
            /// The member name is plural, but the key is the singular EMAIL_ADDRESS_TO_NOTIFY,
            /// which most jobs here share. Other jobs hold addresses under different keys:
            /// EMAIL_ADDRESSES_TO_NOTIFY, NOTIFY_EMAIL, EMAIL, EMAIL_ADDRESSES, MAIL_TO, RECIPIENTS
            /// and EMAIL_FOR_SEND. A value stored under one of these is not found under another.
            /// </summary>
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// The key is ATTRIBUTE_TEST_MODE, not the bare TEST_MODE that UltiProSyncTask,
            /// RemoveUsersArchivesTask and many other classes hold. A value stored under TEST_MODE
            /// is therefore not found through this constant, and the reverse holds as well.
            /// </summary>
            public const string IsAttributeSyncTestModeParameter = "ATTRIBUTE_TEST_MODE";
            /// <summary>
            /// SYNC_UNMATCHED_PRIMARY_EMAILS begins with SYNC_ like the switches above, although it
            /// is declared after the notify and test-mode keys.
            /// </summary>
            public const string SyncUnmatchedPrimaryEmailsParameter = "SYNC_UNMATCHED_PRIMARY_EMAILS";
            /// <summary>
            /// GROUP_AD_MASTER_SYNC_MODE is declared only here.
            /// </summary>
            public const string GroupAdMasterSyncModeParameter = "GROUP_AD_MASTER_SYNC_MODE";
        }

        /// <summary>
        /// Both of its keys have the same text as the members of the same name in
        /// MosO365UserSyncTask. The id SCHEDULE_TASK_AZURE_ALERT_RULES_SYNC is the only string in
        /// this class not found elsewhere in the catalogue.
        /// </summary>
        public class AzureAlertRulesSyncTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_ALERT_RULES_SYNC";
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }


        /// <summary>
        /// Holds an id plus two keys. ChangeO365LicensesServicePlans below declares the same three
        /// member names, and both of its keys have the same text as these.
        /// </summary>
        public class ChangeO365Licenses
        {
            public const string TaskId = "SCHEDULE_TASK_CHANGE_O365_LICENSES";
            /// <summary>
            /// The member is named OrganizationItemId, but its key is ITEM_ID. Under the same
            /// member name, MosO365UserSyncTask uses ORGANIZATION_ITEM_ID and
            /// RemoveUsersArchivesTask uses ORGANIZATION_ID. Read each job's organisation through
            /// the constant of that job's own class.
            /// </summary>
            public const string OrganizationItemId = "ITEM_ID";
            /// <summary>
            /// This is the same key as ChangeO365LicensesServicePlans.ActionsParameter. The two
            /// jobs differ only in their TaskId.
            /// </summary>
            public const string ActionsParameter = "ACTIONS_DATA_SERIALIZED";
        }

        public class ChangeO365LicensesServicePlans
        {
            public const string TaskId = "SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS";
            /// <summary>
            /// This is the same ITEM_ID key that ChangeO365Licenses, AssignO365Licenses and
            /// NewCommerceMigrationTask declare under OrganizationItemId.
            /// </summary>
            public const string OrganizationItemId = "ITEM_ID";
            public const string ActionsParameter = "ACTIONS_DATA_SERIALIZED";
        }

        /// <summary>
        /// Shares the ITEM_ID organisation key with the two change jobs above, but carries
        /// LICENSE_SERIALIZED where they carry ACTIONS_DATA_SERIALIZED.
        /// </summary>
        public class AssignO365Licenses
        {
            public const string TaskId = "SCHEDULE_TASK_ASSIGN_O365_LICENSE";
            public const string OrganizationItemId = "ITEM_ID";
            /// <summary>
            /// LICENSE_SERIALIZED is declared only in this class.
            /// </summary>
            public const string LicenseParameter = "LICENSE_SERIALIZED";
        }

        /// <summary>
        /// ArchiveMailboxTask, DeleteUserTask and RestoreUserTask each declare a TaskId and no
        /// other member, so this catalogue names no setting keys for those three jobs.
        /// </summary>
        public class ArchiveMailboxTask
        {
            public const string TaskId = "SCHEDULE_TASK_ARCHIVE_MAILBOX";
        }

        public class DeleteUserTask
        {
            public const string TaskId = "SCHEDULE_TASK_DELETE_USER";
        }

        public class RestoreUserTask
        {
            public const string TaskId = "SCHEDULE_TASK_RESTORE_USER";
        }

        /// <summary>
        /// Shares ITEM_ID with the license jobs above and USER_FOR_NOTIFY_ID with
        /// AzureAggregatedConsumptionReportTask below.
        /// </summary>
        public class NewCommerceMigrationTask
        {
            public const string TaskId = "SCHEDULE_TASK_NEW_COMMERCE_MIGRATION";
            public const string OrganizationItemId = "ITEM_ID";
            /// <summary>
            /// USER_FOR_NOTIFY_ID ends in _ID and is a separate key from every address key such as
            /// EMAIL_ADDRESS_TO_NOTIFY or NOTIFY_EMAIL. A value stored under one of those is not
            /// read through this constant.
            /// </summary>
            public const string UserForNotificationId = "USER_FOR_NOTIFY_ID";
        }

        public class AzureAggregatedConsumptionReportTask
        {
            public const string TaskId = "SCHEDULE_TASK_AGGREGATED_CONSUMPTION_REPORT";
            /// <summary>
            /// The organisation key is ITEM_ID, as in the license jobs, not the
            /// ORGANIZATION_ITEM_ID of AzureAlertRulesSyncTask or CreateAzureInvoicesTask.
            /// </summary>
            public const string OrganizationItemId = "ITEM_ID";
            /// <summary>
            /// Each end of the billing range is split into a year key and a month key. A complete
            /// range therefore needs all four values: BILLING_YEAR_FROM, BILLING_MONTH_FROM,
            /// BILLING_YEAR_TO and BILLING_MONTH_TO.
            /// </summary>
            public const string BillingYearFrom = "BILLING_YEAR_FROM";
            /// <summary>
            /// BILLING_MONTH_FROM pairs with BILLING_YEAR_FROM above, and BILLING_MONTH_TO below
            /// pairs with BILLING_YEAR_TO. The FROM pair opens the range and the TO pair closes it.
            /// </summary>
            public const string BillingMonthFrom = "BILLING_MONTH_FROM";
            public const string BillingYearTo = "BILLING_YEAR_TO";
            public const string BillingMonthTo = "BILLING_MONTH_TO";
            /// <summary>
            /// USER_FOR_NOTIFY_ID has the same text as the member of the same name in
            /// NewCommerceMigrationTask.
            /// </summary>
            public const string UserForNotificationId = "USER_FOR_NOTIFY_ID";
        }

        /// <summary>
        /// No task id is declared here, only the two keys.
        /// </summary>
        public class MosO365CredentialRegenerateTask
        {
            /// <summary>
            /// Mos365CredentialsRegenerateTask further down declares an id containing
            /// MOS_O365_CREDENTIAL_REGENERATE, but not these two keys. Nothing in this catalogue
            /// links the two classes, so a reader needs both to name the id and these settings.
            /// </summary>
            public const string ValidityPeriodParam = "VALIDITY_PERIOD";
            /// <summary>
            /// APPLY_FOR_ALL is declared only here; no other class in the catalogue names it.
            /// </summary>
            public const string ApplyForAllParam = "APPLY_FOR_ALL";
        }

        /// <summary>
        /// Declares only an id. ExchangeOnlineDistributionListsReportTask further down has its own
        /// id, with EXCHANGEONLINE in place of EXCHANGE, so the two strings name different jobs.
        /// </summary>
        public class ExchangeDistributionListsReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT";
        }

        public class OrganizationUsersReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_ORGANIZATION_USERS_REPORT";
            /// <summary>
            /// ORGANIZATION_ID is one of several organisation key texts in this catalogue. The
            /// capital ID at the end of the member name is only part of the name and has no bearing
            /// on the key.
            /// </summary>
            public const string OrganizationID = "ORGANIZATION_ID";
            /// <summary>
            /// EMAIL is a bare address key shared with CloudFilesCheckupReportTask,
            /// SharePointOnlineStorageMonitorTask and the static report classes from
            /// CloudReportTask on. It is distinct from EMAIL_ADDRESS_TO_NOTIFY and
            /// EMAIL_ADDRESSES_TO_NOTIFY.
            /// </summary>
            public const string Email = "EMAIL";
            /// <summary>
            /// Several report jobs declare the REMOVE_SCHEDULE_AFTER_EXECUTION key. The member
            /// names differ, with or without the Parameter suffix, and so does the field kind, but
            /// the string is the same in every one.
            /// </summary>
            public const string RemoveScheduleAfterExecution = "REMOVE_SCHEDULE_AFTER_EXECUTION";
        }

        public class CustomersQuotasReportTask
        {
            public const string TaskId = "SCHEDULE_TASK_CUSTOMERS_QUOTAS_REPORT";
            /// <summary>
            /// EMAIL_ADDRESSES_TO_NOTIFY is the plural address key. It is also used by the two
            /// Azure utilization jobs, OrganizationMaxPasswordAgeReportTask,
            /// UsersPasswordNeverExpiresReportTask and EntraIdMissedUsersReportTask.
            /// </summary>
            public const string EmailAddressesToNotify = "EMAIL_ADDRESSES_TO_NOTIFY";
            public const string RemoveScheduleAfterExecution = "REMOVE_SCHEDULE_AFTER_EXECUTION";
        }

        public class AzureUtilizationRecordsRestoreTask
        {
            public const string TaskId = "SCHEDULE_TASK_AZURE_UTILIZATION_RECORDS_RESTORE";
            /// <summary>
            /// MONTH_FROM_CURRENT is one key. AzureAggregatedConsumptionReportTask instead spreads
            /// its period over four year and month keys, so the two jobs cannot read each other's
            /// period settings.
            /// </summary>
            public const string MonthFromCurrent = "MONTH_FROM_CURRENT";
            public const string EmailAddressesToNotify = "EMAIL_ADDRESSES_TO_NOTIFY";
            /// <summary>
            /// NOTIFY_ON_FAIL and NOTIFY_ON_SUCCESS give each outcome its own key. The same pair
            /// appears in ImportNewEcommerceOffersTask, Mos365CredentialsRegenerateTask and
            /// RemoveCustomersPartnerRelationshipTask.
            /// </summary>
            public const string NotifyOnFail = "NOTIFY_ON_FAIL";
            public const string NotifyOnSuccess = "NOTIFY_ON_SUCCESS";
        }

        /// <summary>
        /// This class shares MONTH_FROM_CURRENT, EMAIL_ADDRESSES_TO_NOTIFY, NOTIFY_ON_FAIL and
        /// NOTIFY_ON_SUCCESS with AzureUtilizationRecordsRestoreTask. ALGO_VERSION is declared only
        /// here.
        /// </summary>
        public class AzurePlanUtilizationRecordsUpdateTask
        {
            public const string TaskId = "SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE";
            public const string MonthFromCurrent = "MONTH_FROM_CURRENT";
            public const string EmailAddressesToNotify = "EMAIL_ADDRESSES_TO_NOTIFY";
            public const string NotifyOnFail = "NOTIFY_ON_FAIL";
            public const string NotifyOnSuccess = "NOTIFY_ON_SUCCESS";
            public const string AlgorithmVersion = "ALGO_VERSION";
        }

        public class PartnerInvoicesReconciliationSyncTask
        {
            public const string TaskId = "SCHEDULE_TASK_PARTNER_INVOICES_RECONCILIATION_SYNC";
            /// <summary>
            /// DAYS_BEFORE is also declared by DomainExpirationTask, as DaysBeforeParameter, and by
            /// ScheduledTasksReportTask, as DaysBefore. The text is the same in all three.
            /// </summary>
            public const string DaysBefore = "DAYS_BEFORE";
        }

        public class SendCloudAgreementsReportTask
        {
            /// <summary>
            /// This id is the text of SendCloudAgreementsTask's id below with _REPORT appended.
            /// They are two distinct strings, so one never matches the other.
            /// </summary>
            public const string ScheduleTaskId = "SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public class SendCloudAgreementsTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_SEND_MS_CLOUD_AGREEMENT";
            /// <summary>
            /// WEB_PORTAL_URL is also declared by DomainExpirationTask, under the same member name.
            /// </summary>
            public const string WebPortalUrlParameter = "WEB_PORTAL_URL";
        }

        public class MailchimpSyncTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_MAILCHIMP_SYNC";
            /// <summary>
            /// EMAIL_ADDRESS_TO_NOTIFY again, under the same member name, EmailAddressesParameter,
            /// that MosO365UserSyncTask uses.
            /// </summary>
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";

            /// <summary>
            /// There are three fixed list slots, each a USE, ID and NAME triple under a numbered
            /// prefix. A fourth list needs a new triple, since nothing here enumerates the slots.
            /// </summary>
            public const string List1UseParameter = "LIST1_USE";
            public const string List1IdParameter = "LIST1_ID";
            public const string List1NameParameter = "LIST1_NAME";

            /// <summary>
            /// The second slot repeats the first with 2 in place of 1: LIST1_USE becomes LIST2_USE,
            /// LIST1_ID becomes LIST2_ID and LIST1_NAME becomes LIST2_NAME. The third slot below
            /// uses 3 in the same way.
            /// </summary>
            public const string List2UseParameter = "LIST2_USE";
            public const string List2IdParameter = "LIST2_ID";
            public const string List2NameParameter = "LIST2_NAME";

            public const string List3UseParameter = "LIST3_USE";
            public const string List3IdParameter = "LIST3_ID";
            public const string List3NameParameter = "LIST3_NAME";
        }

        public class UltiProSyncTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_ULTIPRO_SYNC";
            /// <summary>
            /// TEST_MODE is the key behind every test-mode member here, whatever the member is
            /// called: TesModeParameter, TestModeParameter or TestMode.
            /// </summary>
            public const string TesModeParameter = "TEST_MODE";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// The member name and the key are worded differently. Every job here that declares
            /// TelrivanSkipAfterHours uses the same NOT_ESCALATE_AFTER_HOURS string.
            /// </summary>
            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";
        }

        /// <summary>
        /// ConnectorSyncTask and PublicSuffixListSyncTask below each declare only an id.
        /// </summary>
        public class ConnectorSyncTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CONNECTOR_SYNC";
        }

        public class PublicSuffixListSyncTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_PUBLIC_SUFFIX_LIST_SYNC";
        }

        public class GuardedActionRetentionTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_GUARDED_ACTION_RETENTION";

            /// <summary>
            /// Failed and succeeded records each have their own retention key, so each outcome can
            /// be kept for a different number of days.
            /// </summary>
            public const string FailedRetentionDays = "FAILED_RETENTION_DAYS";

            public const string SucceededRetentionDays = "SUCCEEDED_RETENTION_DAYS";

            /// <summary>
            /// BATCH_SIZE is declared only in this class.
            /// </summary>
            public const string BatchSize = "BATCH_SIZE";
        }

        public class ConnectorAuthHealthMonitorTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CONNECTOR_AUTH_HEALTH_MONITOR";
            /// <summary>
            /// NOTIFY_EMAIL is one more address key. It is shared with
            /// GdapAdminRelationshipsCheckingTask, the Azure subscription jobs and the offer,
            /// credential and relationship jobs, but not with EMAIL, EMAIL_ADDRESS_TO_NOTIFY or
            /// EMAIL_ADDRESSES_TO_NOTIFY.
            /// </summary>
            public const string NotifyEmailParameter = "NOTIFY_EMAIL";
            /// <summary>
            /// CREATE_CW_TICKET is shared only with GdapAdminRelationshipsCheckingTask. Other
            /// classes keep ticket switches under different texts, such as
            /// ENABLE_CREATING_CONNECTWISE_TICKETS, and those do not match this key.
            /// </summary>
            public const string CreateCwTicketParameter = "CREATE_CW_TICKET";
        }

        public class AssignTeamsUserPlanTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN";
            public const string UserIdParameter = "USER_ID";
            /// <summary>
            /// The member names put Source and Destination first, while the keys put them last, as
            /// PLAN_ID_SOURCE and PLAN_ID_DESTINATION.
            /// </summary>
            public const string SourcePlanIdParameter = "PLAN_ID_SOURCE";
            public const string DestinationPlanIdParameter = "PLAN_ID_DESTINATION";
            /// <summary>
            /// ITEM_ID is held here under ItemIdParameter rather than OrganizationItemId, but its
            /// text is the same as the organisation key of the license jobs.
            /// </summary>
            public const string ItemIdParameter = "ITEM_ID";
            /// <summary>
            /// ACCOUNT_ID is shared with CreateOrganizationUserTask,
            /// ImplementDisableUserOptionsTask, OrgUserDeferredOnOffTask and
            /// CreateOnlineMailboxRuleTask.
            /// </summary>
            public const string AccountIdParameter = "ACCOUNT_ID";
            /// <summary>
            /// NOT_CHANGE_ORG_WIDE_POLICIES is declared only in this class.
            /// </summary>
            public const string NotChangeOrgWidePoliciesParameter = "NOT_CHANGE_ORG_WIDE_POLICIES";

        }

        public class AzureRemoveExpiredGuestUsersTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_REMOVE_EXPIRED_GUEST_USERS";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public class RemoveUsersArchivesTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_REMOVE_ARCHIVES";
            /// <summary>
            /// REMOVE_EMPTY_ARCHIVES and REMOVE_ARCHIVES_OLDER_THAN on the next line are separate
            /// keys, each with a value of its own.
            /// </summary>
            public const string RemoveEmptyArchivesParameter = "REMOVE_EMPTY_ARCHIVES";
            public const string RemoveArchivesOlderThen = "REMOVE_ARCHIVES_OLDER_THAN";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// The blob and store import keys differ only in their last word, BLOB or STORE, so
            /// they are two independent settings.
            /// </summary>
            public const string ImportArchivesFromBlobParameter = "IMPORT_ARCHIVER_FROM_BLOB";
            public const string ImportArchivesFromStoreParameter = "IMPORT_ARCHIVER_FROM_STORE";
            public const string RemoveProcessingArchivesParameter = "REMOVE_PROCESSING_ARCHIVES";
            /// <summary>
            /// Its text extends REMOVE_PROCESSING_ARCHIVES with _OLDER_THAN_DAYS. The two keys are
            /// linked only by that shared prefix, and nothing here derives one from the other.
            /// </summary>
            public const string RemoveProcessingOlderThanDaysParameter = "REMOVE_PROCESSING_ARCHIVES_OLDER_THAN_DAYS";
            public const string TesModeParameter = "TEST_MODE";
            /// <summary>
            /// Here OrganizationItemId is the ORGANIZATION_ID key, not the ORGANIZATION_ITEM_ID key
            /// that MosO365UserSyncTask declares under the same name.
            /// </summary>
            public const string OrganizationItemId = "ORGANIZATION_ID";
        }

        public class QmthProgramReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_QMTH_PROGRAM_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// OFFICE_APP_REGEX, PROJECT_APP_REGEX and VISIO_APP_REGEX are three separate keys.
            /// QmthReportNotCompliantAccountsTask further down shares only the first.
            /// </summary>
            public const string OfficeAppRegexParameter = "OFFICE_APP_REGEX";
            public const string ProjectAppRegexParameter = "PROJECT_APP_REGEX";
            public const string VisioAppRegexParameter = "VISIO_APP_REGEX";
        }

        public class EmsComplianceReportTask
        {
            /// <summary>
            /// The id names an MFA report, while this class carries keys for many report sections.
            /// Find this job by the id string, not by the class name.
            /// </summary>
            public const string ScheduleTaskId = "SCHEDULE_TASK_USERS_MFA_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// INCLUDE_MFA_REPORT starts a run of INCLUDE_ keys, one per section.
            /// INCLUDE_MFA_REPORT_ALL_USERS further down is a distinct key, not this one with a
            /// suffix added at lookup.
            /// </summary>
            public const string IncludeMfaReportParameter = "INCLUDE_MFA_REPORT";
            public const string IncludeIntuneNotJoinedReportParameter = "INCLUDE_INTUNE_NOT_JOINED_REPORT";
            public const string IncludeIntuneNotCompliantReportParameter = "INCLUDE_INTUNE_NOT_COMPLAINT_REPORT";
            public const string IncludeNotJoinedOfAzureAdReportParameter = "INCLUDE_NOT_JOINED_OF_AZURE_AD_REPORT";
            public const string IncludeEmsComplianceReportParameter = "INCLUDE_EMS_COMPLIANCE_REPORT";
            public const string IncludeRiskyUsersReportParameter = "INCLUDE_RISKY_USERS_REPORT";
            /// <summary>
            /// Its text ends in LAST_X_DAYS, like GET_DATA_START_WITHIN_LAST_X_DAYS in
            /// UnifiedAuditLogReportTask and GET_INCIDENTS_WITHIN_LAST_X_DAYS in
            /// ConnectWiseSyncTask. The three texts differ, so each class names its own key.
            /// </summary>
            public const string GetRiskyDataStartWithinLastXDays = "GET_RISKY_DATA_START_WITHIN_LAST_X_DAYS";
            public const string IncludeSecurityRecommendationsReportParameter = "INCLUDE_SECURITY_RECOMMENDATIONS_REPORT";
            public const string IncludeIncidentsReportParameter = "INCLUDE_INCIDENTS_REPORT";
            public const string IncludeMfaReportAllUsersParameter = "INCLUDE_MFA_REPORT_ALL_USERS";
            /// <summary>
            /// BASELINE_POLICY_SYNC_ENABLED puts ENABLED at the end, unlike the INCLUDE_ keys
            /// around it, and it is declared only here.
            /// </summary>
            public const string BaselinePolicySyncEnabledParameter = "BASELINE_POLICY_SYNC_ENABLED";
            /// <summary>
            /// The organisation key here is ORGANIZATION_ID, under a member with the Parameter
            /// suffix.
            /// </summary>
            public const string OrganizationIdParameter = "ORGANIZATION_ID";
            public const string RemoveScheduleAfterExecutionParameter = "REMOVE_SCHEDULE_AFTER_EXECUTION";
            /// <summary>
            /// INCLUDE_AI_SECURITY_ANALYSIS is declared only in this class.
            /// </summary>
            public const string IncludeAiSecurityAnalysisParameter = "INCLUDE_AI_SECURITY_ANALYSIS";
        }

        public class QmthReportNotCompliantAccountsTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// Of the three regex keys in QmthProgramReportTask, this class declares only
            /// OFFICE_APP_REGEX, with the same text and member name.
            /// </summary>
            public const string OfficeAppRegexParameter = "OFFICE_APP_REGEX";
        }
        
        public class ExportMailboxesTask
        {
            /// <summary>
            /// Code that expects an id under TaskId or ScheduleTaskId will not find it here,
            /// because this class names its id member differently.
            /// </summary>
            public const string ExportO365MailboxScheduleTaskId = "SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX";
        }

        public class ExchangeOnlineDistributionListsReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT";
        }

        public class ExchangeOnlineMesgReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_EXCHANGEONLINE_MESG_REPORT";
        }

        public class CreatePersonalFolderTask
        {
            /// <summary>
            /// These members begin with a lower-case letter, unlike those of every other class
            /// here, while their keys stay upper-case. C# names are case-sensitive, so callers must
            /// spell the members exactly as declared.
            /// </summary>
            public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_PERSONAL_FOLDER";
            public const string folderSize = "FOLDER_SIZE";
            public const string folderQuotaType = "FOLDER_QUOTA_TYPE";
            public const string userIds = "USER_IDS";
            /// <summary>
            /// itemId holds ITEM_ID, the same text as the organisation key of the license jobs.
            /// </summary>
            public const string itemId = "ITEM_ID";
            /// <summary>
            /// INITIATOR_ID is a different key from INITIATOR_EMAIL in
            /// ImplementDisableUserOptionsTask, and a value under one is not read through the
            /// other.
            /// </summary>
            public const string initiatorId = "INITIATOR_ID";
            public const string availableNumberFolders = "AVAILABLE_NUMBER_FOLDERS";
            public const string availableSpace = "AVAILABLE_SPACE";
            /// <summary>
            /// DRIVE_LETTER is declared only in this class.
            /// </summary>
            public const string driveLetter = "DRIVE_LETTER";
        }

        public class CheckWebSitePointers
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CHECK_WEBSITE_POINTERS";
            /// <summary>
            /// PACKAGE_ID is shared with CloudflareZoneActivationCheckTask.
            /// </summary>
            public const string PackageId = "PACKAGE_ID";
            /// <summary>
            /// MAIL_TO is shared with DomainExpirationTask and DomainLookupViewTask. It is another
            /// address key, distinct from EMAIL and the NOTIFY keys.
            /// </summary>
            public const string MailToParameter = "MAIL_TO";
            /// <summary>
            /// USER_ID is shared with AssignTeamsUserPlanTask, WordpressReportTask,
            /// ConnectWiseSyncTask and UserStatusChangeTask.
            /// </summary>
            public const string UserId = "USER_ID";
        }

        /// <summary>
        /// This class declares no task id, only keys. Twelve numeric settings each have an _IS_MORE
        /// twin further down. Each twin is tied to its setting only by its key text. A setting
        /// added here has no twin until one is declared as well. The notify key and the three flags
        /// SEND_PASSWORD_CHANGE_NOTIFICATION, ENABLE_LOCKOUT_SETTINGS and
        /// ENABLE_PASSWORD_COMPLEXITY have no twin.
        /// </summary>
        public class OrganizationMaxPasswordAgeReportTask
        {

            public const string EmailAddressesToNotifyParameter = "EMAIL_ADDRESSES_TO_NOTIFY";
            /// <summary>
            /// For example, MINIMUM_LENGTH pairs with MINIMUM_LENGTH_IS_MORE further down, and
            /// ACCOUNT_LOCKOUT_THRESHOLD pairs with ACCOUNT_LOCKOUT_THRESHOLD_IS_MORE.
            /// </summary>
            public const string MinimumlengthParameter = "MINIMUM_LENGTH";
            public const string MaximumlengthParameter = "MAXIMUM_LENGTH";
            public const string EnforcePasswordHistoryParameter = "ENFORCE_PASSWORD_HISTORY";
            /// <summary>
            /// NOTIFICATION_DAYS is declared only in this class, and it has its own twin among the
            /// _IS_MORE keys.
            /// </summary>
            public const string NotificationDaysParameter = "NOTIFICATION_DAYS";
            public const string MaxPasswordAgeParameter = "MAX_PASSWORD_AGE";
            public const string MinPasswordAgeParameter = "MIN_PASSWORD_AGE";
            public const string SendPasswordChangeNotificationParameter = "SEND_PASSWORD_CHANGE_NOTIFICATION";
            /// <summary>
            /// ENABLE_LOCKOUT_SETTINGS comes just before the three lockout settings. Each of those
            /// has its own key and twin, while this flag has neither a twin nor any link to them
            /// beyond its position.
            /// </summary>
            public const string EnableLockoutSettingsParameter = "ENABLE_LOCKOUT_SETTINGS";
            public const string AccountLockoutDurationParameter = "ACCOUNT_LOCKOUT_DURATION";
            public const string AccountLockoutThresholdParameter = "ACCOUNT_LOCKOUT_THRESHOLD";
            public const string ResetAccountLockoutCounterAfterParameter = "RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER";
            public const string EnablePasswordComplexityParameter = "ENABLE_PASSWORD_COMPLEXITY";
            public const string UppercaseLettersParameter = "UPPERCASE_LETTERS";
            public const string NumbersParameter = "NUMBERS";
            public const string NonAlphanumericSymbolsParameter = "NON_ALPHANUMERIC_SYMBOLS";
            /// <summary>
            /// From here on, each key repeats a setting above with _IS_MORE appended. The order is
            /// the same as above, with the three flags left out.
            /// </summary>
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
            /// The member is called Email, but its key is EMAIL_ADDRESSES_TO_NOTIFY. It is not the
            /// bare EMAIL key that OrganizationUsersReportTask.Email and the EmailParameter members
            /// hold.
            /// </summary>
            public const string Email = "EMAIL_ADDRESSES_TO_NOTIFY";
        }

        public class MailboxesSpaceReportTask
        {
            public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// USAGE_THRESHOLD and AUTO_CLOSE_THRESHOLD further down are two distinct threshold
            /// keys. Only AUTO_CLOSE_THRESHOLD is shared, with SharePointOnlineStorageMonitorTask.
            /// </summary>
            public const string UsageTreshold = "USAGE_THRESHOLD";
            public const string IncludeAllMailboxes = "INCLUDE_ALL_MAILBOXES";
            /// <summary>
            /// This key text is shared with EntraIdMissedUsersReportTask and
            /// SharePointOnlineStorageMonitorTask. It does not match CREATE_CW_TICKET.
            /// </summary>
            public const string EnableCreatingConnectwiseTickets = "ENABLE_CREATING_CONNECTWISE_TICKETS";
            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";
            public const string AutoCloseThreshold = "AUTO_CLOSE_THRESHOLD";
        }

        public class CreateOrganizationUserTask
        {
            public const string TaskId = "SCHEDULE_TASK_CREATE_ORGANIZATION_USER";
            /// <summary>
            /// DATA is shared with CreateRdsCollectionTask and OrgUserDeferredOnOffTask.
            /// </summary>
            public const string DataParameter = "DATA";
            public const string AccountIdParameter = "ACCOUNT_ID";
        }

        /// <summary>
        /// Declares keys only, with no id member. Its ticket switches begin ENABLE_ and end
        /// TICKET_CREATION, while the DMARC switch ends AUTO_CORRECTION instead.
        /// </summary>
        public class UnprotectedDomainsReportTask
        {
            public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string EnableDmarcRecordAutoCorrection = "ENABLE_DMARC_RECORD_AUTO_CORRECTION";
            public const string EnableMxRecordsMismatchTicketCreation = "ENABLE_MX_RECORDS_MISMATCH_TICKET_CREATION";
            /// <summary>
            /// The member names spell out Misconfiguration, but this key and the next one use
            /// MISCONFIG. Only the key text is matched.
            /// </summary>
            public const string EnableRejectListMisconfigurationTicketCreation = "ENABLE_REJECT_LIST_MISCONFIG_TICKET_CREATION";
            public const string EnableEnhancedFilterMisconfigurationTicketCreation = "ENABLE_ENHANCED_FILTER_MISCONFIG_TICKET_CREATION";
            public const string EnableNoConnectorExistsTicketCreation = "ENABLE_NO_CONNECTOR_EXISTS_TICKET_CREATION";
            /// <summary>
            /// ORGANIZATION_ID and TEST_MODE on the next line are the shared texts that many other
            /// classes also declare.
            /// </summary>
            public const string OrganizationId = "ORGANIZATION_ID";
            public const string TestMode = "TEST_MODE";
        }

        public class GenerateMissingManagersTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_GENERATE_MISSING_MANAGERS";
            public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        /// <summary>
        /// Declares only an id.
        /// </summary>
        public class UpdateLicenseTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_UPDATE_LICENSE";
        }

        public class MaintenanceIPAddressesReportTask
        {
            /// <summary>
            /// The class name ends in ReportTask, but the id has no _REPORT in it. Look the job up
            /// by SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES.
            /// </summary>
            public const string ScheduleTaskId = "SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES";
            public const string CleanupUnallocatedIPs = "CLEANUP_UNALLOCATED_IPS";
            /// <summary>
            /// DAYS_TO_KEEP_UNALLOCATED_IPS goes with CLEANUP_UNALLOCATED_IPS above. They are tied
            /// only by their shared UNALLOCATED_IPS ending.
            /// </summary>
            public const string DaysToKeepUnallocatedIPs = "DAYS_TO_KEEP_UNALLOCATED_IPS";
        }

        public class LocationsIPAddressesReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT";
            public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// INCLUDE_ALL_IP_ADDRESSES resembles INCLUDE_ALL_MAILBOXES in
            /// MailboxesSpaceReportTask, but it is a different key.
            /// </summary>
            public const string IncludeAllIPAddresses = "INCLUDE_ALL_IP_ADDRESSES";
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
            /// <summary>
            /// IP_BAN_SYNC and SEND_LOCATION_REPORT on the next line are declared only in this
            /// class.
            /// </summary>
            public const string IpBanSync = "IP_BAN_SYNC";
            public const string SendLocationReport = "SEND_LOCATION_REPORT";
        }

        /// <summary>
        /// The two keys here, MISSING_UPDATES and NOT_MEETING_SLA, appear in no other class.
        /// </summary>
        public class DevicesReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_DEVICES_REPORT";
            public const string MissingUpdates = "MISSING_UPDATES";
            public const string NotMeetingSla = "NOT_MEETING_SLA";
        }

        /// <summary>
        /// Declares keys only, with no id member.
        /// </summary>
        public class DomainExpirationTask
        {
            public const string DaysBeforeParameter = "DAYS_BEFORE";
            public const string MailToParameter = "MAIL_TO";
            public const string EnableNotificationParameter = "ENABLE_NOTIFICATION";
            public const string IncludeNonExistenDomainsParameter = "INCLUDE_NONEXISTEN_DOMAINS";
            public const string IncludeExternalNsDomainsParameter = "INCLUDE_EXTERNAL_NS_DOMAINS";
            public const string WebPortalUrlParameter = "WEB_PORTAL_URL";
            /// <summary>
            /// The member name and the key put their words in a different order. The key is
            /// ENABLE_FORCED_LOOKUP_EXPIRED_DOMAINS.
            /// </summary>
            public const string EnableExpiredDomainForcedLookupParameter = "ENABLE_FORCED_LOOKUP_EXPIRED_DOMAINS";
            /// <summary>
            /// The initializer is broken across two source lines, but it is a single string
            /// literal. The key is the one text POST_EXPIRY_FORCED_LOOKUP_PERIOD_DAYS.
            /// </summary>
            public const string PostExpiryForcedLookupDaysParameter =
                "POST_EXPIRY_FORCED_LOOKUP_PERIOD_DAYS";

            public const string IncludeEnabledDomainsWithIncorrectNameServersParameter =
                "INCLUDE_ENABLED_DOMAINS_WITH_INCORRECT_NAMESERVERS";

            public const string IncludeDomainsWithIncorrectMxRecordsParameter =
                "INCLUDE_DOMAINS_WITH_INCORRECT_MX_RECORDS";

            /// <summary>
            /// The key is shorter than the member name:
            /// ENABLE_CW_TICKETS_FOR_DOMAINS_WITH_WRONG_NAMESRVRS. Only this exact text is matched.
            /// </summary>
            public const string EnableCwTicketsCreationForDomainsWithIncorrectNameServersParameter =
                "ENABLE_CW_TICKETS_FOR_DOMAINS_WITH_WRONG_NAMESRVRS";

            /// <summary>
            /// EXCLUDE_SUBDOMAINS_FROM_CW_TICKET_CREATION is declared only in this class.
            /// </summary>
            public const string ExcludeSubdomainsFromCwTicketCreation =
                "EXCLUDE_SUBDOMAINS_FROM_CW_TICKET_CREATION";

            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";

            /// <summary>
            /// LOG_NS_LOOKUP_DISABLED is declared only here.
            /// </summary>
            public const string LogNsLookupDisabledParameter =
                "LOG_NS_LOOKUP_DISABLED";
        }

        public class CustomersUsersOfficeRestoreTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CUSTOMERS_USERS_OFFICE_RESTORE";
            /// <summary>
            /// SELECTED_ITEM_ID is a separate key from ITEM_ID, and it is declared only in this
            /// class.
            /// </summary>
            public const string SelectedItemIdParameter = "SELECTED_ITEM_ID";
        }

        /// <summary>
        /// Declares only a notify key and no id.
        /// </summary>
        public class CheckSpaceAddonsChangesAndNotifyTask
        {
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public class EmptyDistributionListsReportTask
        {
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
            /// <summary>
            /// ASSIGN_MANAGER_AS_MEMBER is declared only in this class.
            /// </summary>
            public const string AssignManagerAsMember = "ASSIGN_MANAGER_AS_MEMBER";
        }

        public class DevicesLocalUsersReportTask
        {
            public const string TaskId = "SCHEDULE_TASK_DEVICES_LOCAL_USERS_REPORT";
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public class CreateAzureInvoicesTask
        {
            public const string TaskId = "SCHEDULE_TASK_CREATE_AZURE_INVOICES";
            /// <summary>
            /// OrganizationItemIdParameter holds ORGANIZATION_ITEM_ID here, while
            /// ImplementDisableUserOptionsTask's member of the same name holds ITEM_ID.
            /// </summary>
            public const string OrganizationItemIdParameter = "ORGANIZATION_ITEM_ID";
        }

        public class ImportNewEcommerceOffersTask
        {
            /// <summary>
            /// The id reads NEW_COMMERCE where the class name says Ecommerce. Look the job up by
            /// SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS.
            /// </summary>
            public const string ScheduleTaskId = "SCHEDULE_TASK_IMPORT_NEW_COMMERCE_OFFERS";
            /// <summary>
            /// ImportNewEcommerceOffersTask, Mos365CredentialsRegenerateTask and
            /// RemoveCustomersPartnerRelationshipTask declare the same three member names with the
            /// same texts: NOTIFY_EMAIL, NOTIFY_ON_SUCCESS and NOTIFY_ON_FAIL.
            /// </summary>
            public const string NotifyEmailParameter = "NOTIFY_EMAIL";
            public const string NotifyOnSuccessParameter = "NOTIFY_ON_SUCCESS";
            public const string NotifyOnFailParameter = "NOTIFY_ON_FAIL";
        }

        public class Mos365CredentialsRegenerateTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE";
            public const string NotifyEmailParameter = "NOTIFY_EMAIL";
            public const string NotifyOnSuccessParameter = "NOTIFY_ON_SUCCESS";
            public const string NotifyOnFailParameter = "NOTIFY_ON_FAIL";
        }
        
        public class GdapAdminRelationshipsCheckingTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING";
            public const string NotifyEmailParameter = "NOTIFY_EMAIL";
            /// <summary>
            /// DAYS_BEFORE_EXPIRATION_NOTIFY is shared with MosO365SubscriptionsExpirationTask.
            /// </summary>
            public const string DaysBeforeExpirationNotifyParameter = "DAYS_BEFORE_EXPIRATION_NOTIFY";
            public const string TestModeParameter = "TEST_MODE";
            public const string CreateCwTicketParameter = "CREATE_CW_TICKET";
            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";
        }

        public class RemoveCustomersPartnerRelationshipTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_REMOVE_CUSTOMERS_PARTNER_RELATIONSHIP";
            public const string NotifyEmailParameter = "NOTIFY_EMAIL";
            public const string NotifyOnSuccessParameter = "NOTIFY_ON_SUCCESS";
            public const string NotifyOnFailParameter = "NOTIFY_ON_FAIL";
        }

        public class AzureChangeSubscriptionFriendlyNameTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CHANGE_AZURE_SUBSCRIPTION_FRIENDLY_NAME";
            /// <summary>
            /// OrgIdParameter holds ORGANIZATION_ITEM_ID, not ORGANIZATION_ID.
            /// AzurePlanSuspendAfterCancelTask below uses the same member name and text.
            /// </summary>
            public const string OrgIdParameter = "ORGANIZATION_ITEM_ID";
            public const string FriendlyNameParameter = "FRIENDLY_NAME";
            public const string NotifyEmailParameter = "NOTIFY_EMAIL";
        }

        public class AzurePlanSuspendAfterCancelTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_PLAN_SUSPEND_AFTER_CANCEL";
            public const string OrgIdParameter = "ORGANIZATION_ITEM_ID";
            public const string NotifyEmailParameter = "NOTIFY_EMAIL";
        }

        public class UnifiedAuditLogReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT";
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string GetDataStartWithinLastXDays = "GET_DATA_START_WITHIN_LAST_X_DAYS";
            public const string SearchIntervalMinutes = "SEARCH_INVTERVAL_MINUTES";
            /// <summary>
            /// FILTER_BY_OPERATIONS and FILTER_BY_KEYWORDS are separate keys, so a value under one
            /// says nothing about the other.
            /// </summary>
            public const string FilterByOperations = "FILTER_BY_OPERATIONS";
            public const string FilterByKeywords = "FILTER_BY_KEYWORDS";
            /// <summary>
            /// REMOVE_DUPLICATES and FREE_TEXT on the next line are declared only in this class.
            /// </summary>
            public const string RemoveDuplicates = "REMOVE_DUPLICATES";
            public const string FreeText = "FREE_TEXT";
        }

        public class GoogleDomainSharedContactsSyncTask
        {
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public class WordpressReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_WORDPRESS_REPORT";
            public const string EmailToNotify = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// USER_ID has the same text as in CheckWebSitePointers and ConnectWiseSyncTask.
            /// </summary>
            public const string UserId = "USER_ID";
        }

        /// <summary>
        /// Declares keys only, with no id member. ConnectWiseTicketTask and
        /// ServiceDeskConnectWiseSyncTask further down are separate classes, and their keys overlap
        /// with this one only in EMAIL_ADDRESS_TO_NOTIFY and NOT_ESCALATE_AFTER_HOURS.
        /// </summary>
        public class ConnectWiseSyncTask
        {
            /// <summary>
            /// Of the DISABLE_SYNC_ members, only this one has the Parameter suffix. The keys all
            /// begin DISABLE_SYNC_ either way.
            /// </summary>
            public const string DisableSyncIncidentsParameter = "DISABLE_SYNC_INCIDENTS";
            public const string DisableSyncSecurityRecommendations = "DISABLE_SYNC_SECURITY_RECOMMENDATIONS";
            public const string DisableSyncContacts = "DISABLE_SYNC_CONTACTS";
            public const string DisableSyncRiskyUsers = "DISABLE_SYNC_RISKY_USERS";
            public const string DisableSyncRiskySignIns = "DISABLE_SYNC_RISKY_SIGNINS";
            public const string DisableSyncRiskDetections = "DISABLE_SYNC_RISK_DETECTIONS";
            public const string DisableSyncExpiringAppleCertificates = "DISABLE_SYNC_EXPIRING_APPLE_CERTIFICATES";
            public const string DisableSyncExpiringAppleVppTokens = "DISABLE_SYNC_EXPIRING_APPLE_VPP_TOKENS";
            public const string DisableSyncSecurityComplianceBaselinePolicy = "DISABLE_SYNC_SECURITY_COMPLIANCE_BASELINE_POLICY";
            /// <summary>
            /// SYNC_CONTACTS_MARK_NOT_MATCHED_AS_INACTIVE is declared only here. It is a separate
            /// key from DISABLE_SYNC_CONTACTS above.
            /// </summary>
            public const string SyncContactsMarkNotMatchedAsInactive = "SYNC_CONTACTS_MARK_NOT_MATCHED_AS_INACTIVE";
            public const string EmailAddressToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string UserId = "USER_ID";
            public const string TestMode = "TEST_MODE";
            /// <summary>
            /// DISABLE_ALL_NOTIFICATIONS and DISABLE_EMPTY_NOTIFICATIONS further down are two
            /// distinct keys.
            /// </summary>
            public const string DisableAllNotifications = "DISABLE_ALL_NOTIFICATIONS";

            public const string DisableSyncEmailSecurityAlerts = "DISABLE_SYNC_EMAIL_SECURITY_ALERTS";
            public const string DisableSyncDomainsDkimSignature = "DISABLE_SYNC_DOMAINS_DKIM_SIGNATURE";
            public const string AddNewSitesFromCw = "ADD_NEW_SITES_FROM_CW";
            /// <summary>
            /// This key extends ADD_NEW_SITES_FROM_CW with _WITH_ACTIVE_CONTACT_ONLY. The two are
            /// separate keys, each with its own value.
            /// </summary>
            public const string AddNewSitesFromCwWithActiveContactOnly = "ADD_NEW_SITES_FROM_CW_WITH_ACTIVE_CONTACT_ONLY";
            public const string DisableSyncDomainsDkimRecordsDoesNotExist = "DISABLE_SYNC_DOMAINS_DKIM_RECORDS_DOES_NOT_EXIST";
            public const string DisableSyncDomainsSpfRecordsDoesNotExist = "DISABLE_SYNC_DOMAINS_SPF_RECORDS_DOES_NOT_EXIST";
            public const string DisableSyncDomainsDmarcRecordsDoesNotExist = "DISABLE_SYNC_DOMAINS_DMARC_RECORDS_DOES_NOT_EXIST";
            public const string DisableEmptyNotifications = "DISABLE_EMPTY_NOTIFICATIONS";
            /// <summary>
            /// GET_INCIDENTS_WITHIN_LAST_X_DAYS is separate from the incident keys of
            /// EmsComplianceReportTask, such as INCLUDE_INCIDENTS_REPORT.
            /// </summary>
            public const string GetIncidentsWithinLastXDays = "GET_INCIDENTS_WITHIN_LAST_X_DAYS";
            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";
            public const string DisableSyncDomainsWithNonCompliantDmarcRecord = "DISABLE_SYNC_DOMAINS_WITH_NON_COMPLIANT_DMARC";
            public const string DisableSyncGlobalAdminsWithoutMfa = "DISABLE_SYNC_GLOBAL_ADMINS_WITHOUT_MFA";
        }

        public class AzureIoTTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_IOT_MESSAGES";
            /// <summary>
            /// START_DATE is shared with DeviceConnectionAlertsTask, whose member is named
            /// StartDateParameter.
            /// </summary>
            public const string StarDateParameter = "START_DATE";
        }

        public class DeviceConnectionAlertsTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_DEVICE_CONNECTION_ALERTS";
            public const string StartDateParameter = "START_DATE";
        }

        public class CloudFilesCheckupReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CLOUD_FILES_CHECKUP_REPORT";
            public const string EmailParameter = "EMAIL";
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
            /// <summary>
            /// SEND_GLOBAL_REPORT and FORCE_SEND_EMPTY_REPORT on the next line are declared only in
            /// this class.
            /// </summary>
            public const string SendGlobalReport = "SEND_GLOBAL_REPORT";
            public const string ForceSendEmptyReport = "FORCE_SEND_EMPTY_REPORT";
        }

        /// <summary>
        /// This class and the static classes below it use static readonly fields instead of const.
        /// Their values are read at runtime, so a change reaches callers without a rebuild. Such
        /// fields cannot be used as switch case labels or as attribute arguments.
        /// </summary>
        public static class CloudReportTask
        {
            public static readonly string EmailParameter = "EMAIL";
            /// <summary>
            /// INCLUDE_PERSONAL_FOLDERS and INCLUDE_SHARED_FOLDERS on the next line are declared
            /// only here.
            /// </summary>
            public static readonly string IncludePersonalFolders = "INCLUDE_PERSONAL_FOLDERS";
            public static readonly string IncludeSharedFolders = "INCLUDE_SHARED_FOLDERS";
            public static readonly string OrganizationIdParameter = "ORGANIZATION_ID";
            public static readonly string RemoveScheduleAfterExecutionParameter = "REMOVE_SCHEDULE_AFTER_EXECUTION";
            /// <summary>
            /// The id names a cloud folders overage report, not the class name. Look this job up by
            /// the string.
            /// </summary>
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_CLOUD_FOLDERS_OVERAGE_REPORT";
        }

        /// <summary>
        /// SecurityGroupsReportTask, GuestUsersReportTask and SharePointOnlinePermReportTask
        /// declare the same four member names. Their key texts match in every member except
        /// ScheduleTaskId.
        /// </summary>
        public static class SecurityGroupsReportTask
        {
            public static readonly string EmailParameter = "EMAIL";
            public static readonly string OrganizationIdParameter = "ORGANIZATION_ID";
            public static readonly string RemoveScheduleAfterExecutionParameter = "REMOVE_SCHEDULE_AFTER_EXECUTION";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_SECURITY_GROUPS_REPORT";
        }

        public static class GuestUsersReportTask
        {
            public static readonly string EmailParameter = "EMAIL";
            public static readonly string OrganizationIdParameter = "ORGANIZATION_ID";
            public static readonly string RemoveScheduleAfterExecutionParameter = "REMOVE_SCHEDULE_AFTER_EXECUTION";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_GUEST_USERS_REPORT";
        }

        public static class SharePointOnlinePermReportTask
        {
            public static readonly string EmailParameter = "EMAIL";
            public static readonly string OrganizationIdParameter = "ORGANIZATION_ID";
            public static readonly string RemoveScheduleAfterExecutionParameter = "REMOVE_SCHEDULE_AFTER_EXECUTION";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_SHARE_POINT_ONLINE_PERM_REPORT";
        }

        public static class RepairSharepointOnlineOneDriveShortcutsTask
        {
            public static readonly string EmailParameter = "EMAIL";
            /// <summary>
            /// FIND_ERRORS_ONLY is declared only here. Unlike the report classes above, this class
            /// has no REMOVE_SCHEDULE_AFTER_EXECUTION member.
            /// </summary>
            public static readonly string FindErrorsOnlyParameter = "FIND_ERRORS_ONLY";
            public static readonly string OrganizationIdParameter = "ORGANIZATION_ID";
            /// <summary>
            /// Unlike the other ids here, this one does not start with SCHEDULE_TASK_, so it is
            /// matched only by its full string.
            /// </summary>
            public static readonly string ScheduleTaskId = "REPAIR_SHAREPOINT_ONLINE_ONE_DRIVE_SHORTCUTS";
        }

        public static class ActiveUserRolesComplianceCheckTask
        {
            public static readonly string EmailParameter = "EMAIL";
            public static readonly string OrganizationIdParameter = "ORGANIZATION_ID";
            /// <summary>
            /// Like the id in RepairSharepointOnlineOneDriveShortcutsTask, this one has no
            /// SCHEDULE_TASK_ prefix.
            /// </summary>
            public static readonly string ScheduleTaskId = "ACTIVE_USER_ROLES_COMPLIANCE_CHECK";
            /// <summary>
            /// This is a human-readable name, not a lookup key. Changing it does not change which
            /// job or setting is found.
            /// </summary>
            public static readonly string DefaultTaskName = "Active User Roles Compliance Check";
        }

        /// <summary>
        /// This class is not static and its members are const, so these values are compiled into
        /// callers, even though the static classes around it use static readonly.
        /// </summary>
        public class CreateRdsCollectionTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_RDS_COLLECTION";
            /// <summary>
            /// COLLECTION_ID is declared only in this class.
            /// </summary>
            public const string CollectionId = "COLLECTION_ID";
            public const string DataParameter = "DATA";
        }

        public static class CommonUrlRewriteForAllWebsitesTask
        {
            /// <summary>
            /// The id member is called TaskId here, where its static neighbours use ScheduleTaskId.
            /// RULES_JSON on the next line is declared only in this class.
            /// </summary>
            public static readonly string TaskId = "SCHEDULE_TASK_COMMON_URLREWRITE_FOR_ALL_WEBSITES";
            public static readonly string RulesJson = "RULES_JSON";
        }

        public static class CustomerSnapshotReportTask
        {
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_CUSTOMER_SNAPSHOT_REPORT";
            public static readonly string OrganizationID = "ORGANIZATION_ID";
            /// <summary>
            /// RECIPIENTS is one more address key, shared with DexScoreReportTask and
            /// TicketDashboardTask.
            /// </summary>
            public static readonly string Recipients = "RECIPIENTS";
            /// <summary>
            /// DAY_OF_MONTH is declared only here.
            /// </summary>
            public static readonly string DayOfMonthParameter = "DAY_OF_MONTH";
        }

        public static class MaintenanceMfaTask
        {
            /// <summary>
            /// The id text is about auto-enforcing MFA on users rather than following the class
            /// name, so look the job up by the string.
            /// </summary>
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_AUTO_ENFORCE_MFA_ON_USERS";
            public static readonly string OrganizationId = "ORGANIZATION_ID";
        }

        public static class ReapplyGlobalSpamFilteringTask
        {
            /// <summary>
            /// This class mixes both kinds. RemoveScheduleAfterExecution is const and can be a
            /// switch case label; ScheduleTaskId is static readonly and cannot.
            /// </summary>
            public const string RemoveScheduleAfterExecution = "REMOVE_SCHEDULE_AFTER_EXECUTION";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_REAPPLY_GLOBAL_SPAM_FILTERING_POLICY";
        }

        public static class FtpInactivityTask
        {
            /// <summary>
            /// Only this member is const; the two below are static readonly. Only this one can
            /// serve as a case label or an attribute argument.
            /// </summary>
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_FTP_INACTIVITY";
            public static readonly string OrganizationID = "ORGANIZATION_ID";
        }

        public static class DomainLookupViewTask
        {
            /// <summary>
            /// The id is SCHEDULE_TASK_DOMAIN_LOOKUP, without the View of the class name.
            /// </summary>
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_DOMAIN_LOOKUP";
            public static readonly string MailTo = "MAIL_TO";
            /// <summary>
            /// PAUSE_BETWEEN_QUERIES is declared only in this class.
            /// </summary>
            public static readonly string PauseBetweenQueries = "PAUSE_BETWEEN_QUERIES";
            public static readonly string TestMode = "TEST_MODE";
        }

        public static class ScheduledTasksReportTask
        {
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_SCHEDULED_TASKS_REPORT";
            public static readonly string OrganizationID = "ORGANIZATION_ID";
            /// <summary>
            /// INCLUDE_ERRORS, INCLUDE_WARNINGS and INCLUDE_INFOS are three separate keys, each
            /// declared only here.
            /// </summary>
            public static readonly string IncludeErrors = "INCLUDE_ERRORS";
            public static readonly string IncludeWarnings = "INCLUDE_WARNINGS";
            public static readonly string IncludeInfos = "INCLUDE_INFOS";
            public static readonly string DaysBefore = "DAYS_BEFORE";
        }

        public static class AzureManagedDevicesSyncTask
        {
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC";
            public static readonly string OrganizationID = "ORGANIZATION_ID";
        }

        public static class AssetDispositionUpdateReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_ASSSET_DISPOSITION_UPDATE_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// OrganizationId is static readonly, while the id and notify key above are const. Only
            /// those two can be used as case labels.
            /// </summary>
            public static readonly string OrganizationId = "ORGANIZATION_ID";
        }

        public static class WindowsAutopilotSyncTask
        {
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_WINDOWS_AUTOPILOT_SYNC";
            public static readonly string OrganizationId = "ORGANIZATION_ID";
        }

        public static class ImplementDisableUserOptionsTask
        {
            /// <summary>
            /// ITEM_ID again, under OrganizationItemIdParameter. The four keys here are const, but
            /// the id below is static readonly.
            /// </summary>
            public const string OrganizationItemIdParameter = "ITEM_ID";
            public const string AccountIdParameter = "ACCOUNT_ID";
            public const string OptionsParameter = "OPTIONS";
            /// <summary>
            /// INITIATOR_EMAIL is declared only in this class.
            /// </summary>
            public const string InitiatorEmailParameter = "INITIATOR_EMAIL";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_IMPLEMENT_DISABLE_USER_OPTIONS";
        }

        public static class EntraIdMissedUsersReportTask
        {
            /// <summary>
            /// The id names a missing-user notification rather than following the class name. Look
            /// this job up by the string.
            /// </summary>
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION";
            /// <summary>
            /// The text matches CustomersQuotasReportTask.EmailAddressesToNotify, but this field is
            /// static readonly while that one is const. Only that one can be a case label.
            /// </summary>
            public static readonly string EmailToNotifyParameter = "EMAIL_ADDRESSES_TO_NOTIFY";
            public static readonly string TestModeParameter = "TEST_MODE";
            public static readonly string ImportUsersParameter = "IMPORT_USERS";
            /// <summary>
            /// SERVICE_LEVEL_ID is shared with MailboxAccountsMaintenanceTask.
            /// </summary>
            public static readonly string ServiceLevelIdParameter = "SERVICE_LEVEL_ID";
            public static readonly string ExcludeElevatedRolesParameter = "EXCLUDE_ELEVATED_ROLES";
            public static readonly string ExcludeInsufficientLicenseQuotaParameter = "EXCLUDE_INSUFFICIENT_LICENSE_QUOTA";
            public static readonly string EnableCreatingConnectWiseTicketsParameter = "ENABLE_CREATING_CONNECTWISE_TICKETS";
        }

        public static class AzureDevicesGroupSyncTask
        {
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC";
            public static readonly string OrganizationId = "ORGANIZATION_ID";
            /// <summary>
            /// DEVICE_TEMPLATE_ID is declared only here.
            /// </summary>
            public static readonly string DeviceTemplateId = "DEVICE_TEMPLATE_ID";
        }

        public static class AzureIntuneSettingsCatalogSyncTask
        {
            /// <summary>
            /// Declares only an id.
            /// </summary>
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_AZURE_INTUNE_SETTINGS_CATALOG_SYNC";
        }

        /// <summary>
        /// Holds two int fields, MaximumExecutionTimeInSec and LocalizingUserId, next to its string
        /// keys. Both are static readonly, set when the class is initialised.
        /// </summary>
        public static class UserStatusChangeTask
        {
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_CHANGE_USER_STATUS";
            public static readonly string UserIdParameter = "USER_ID";
            /// <summary>
            /// USER_STATUS is declared only in this class.
            /// </summary>
            public static readonly string UserStatusParameter = "USER_STATUS";

            /// <summary>
            /// This is the only number among these members; the rest are keys. 1800 seconds is 30
            /// minutes for one run of this job. It is static readonly, so it is read at runtime and
            /// is not copied into the assemblies that use it.
            /// </summary>
            public static readonly int MaximumExecutionTimeInSec = 1800;
            // UserStatusChangeTask's user id when USER_ID cannot be read: no user (0), so no account's status changes.
            public static readonly int LocalizingUserId = 0;
        }

        public static class OrgUserDeferredOnOffTask
        {
            public const string AccountIdParameter = "ACCOUNT_ID";
            /// <summary>
            /// ACTIVATE is declared only here. The two keys around it are shared: ACCOUNT_ID with
            /// several classes and DATA with CreateOrganizationUserTask and
            /// CreateRdsCollectionTask.
            /// </summary>
            public const string ActivateParameter = "ACTIVATE";
            public const string DataParameter = "DATA";
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_ORG_USER_DEFERRED_ON_OFF";
        }

        public static class EDiscoverySearchTask
        {
            public static readonly string ScheduleTaskId = "SCHEDULE_TASK_EDISCOVERY_SEARCH";
            /// <summary>
            /// SEARCH_REQUEST_ID is declared only in this class.
            /// </summary>
            public static readonly string SearchRequestIdParameter = "SEARCH_REQUEST_ID";
        }

        /// <summary>
        /// The class is static, but every member is const. The values are therefore compiled into
        /// callers and can be case labels, unlike the static readonly fields of many neighbouring
        /// static classes.
        /// </summary>
        public static class AzureAdvisorRecommendationsTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_ADVISOR_RECOMMENDATIONS";
            /// <summary>
            /// ADMIN_MODE and CUSTOMER_MODE on the next line are two separate keys, declared only
            /// here.
            /// </summary>
            public const string AdminModeParameter = "ADMIN_MODE";
            public const string CustomerModeParameter = "CUSTOMER_MODE";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public static class AzureAppsExpirationMaintenanceTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE";
            public const string DaysToExpireParameter = "DAYS_TO_EXPIRE";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string TesModeParameter = "TEST_MODE";
            /// <summary>
            /// The member name is plural and adds Parameters, but the key is WHITE_LIST, and it is
            /// declared only in this class.
            /// </summary>
            public const string WhiteListParameters = "WHITE_LIST";
            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
        }

        public static class AzurePendingConsentCheckTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_PENDING_CONSENT_CHECK";
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
        }

        public static class CloudflareZoneActivationCheckTask
        {
            /// <summary>
            /// Uses TaskId rather than ScheduleTaskId. SERVICE_ID, DOMAIN_NAME and ATTEMPT below
            /// appear only in this class, while PACKAGE_ID is shared with CheckWebSitePointers.
            /// </summary>
            public const string TaskId = "SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK";
            public const string PackageId = "PACKAGE_ID";
            public const string ServiceId = "SERVICE_ID";
            public const string DomainName = "DOMAIN_NAME";
            public const string Attempt = "ATTEMPT";
        }

        /// <summary>
        /// Declares keys only, with no id member.
        /// </summary>
        public static class ConnectWiseTicketTask
        {
            public const string EmailAddressToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string ReSyncOpenTicketsParameter = "RESYNC_OPEN_TICKETS";
            public const string UseAltIndexParameter = "USE_ALTERNATIVE_INDEX";
            public const string CloseChildTicketsParameter = "CLOSE_CHILD_TICKETS";
            public const string TicketQueueParameter = "TICKET_QUEUE";
            /// <summary>
            /// LAST_UPDATED_TICKET_DATE and SYNC_TICKET_STOP_DATE on the next line are two separate
            /// date keys. The member of this one leaves DATE out of its name.
            /// </summary>
            public const string LastUpdatedTicketParameter = "LAST_UPDATED_TICKET_DATE";
            public const string SyncTicketsStopDateParameter = "SYNC_TICKET_STOP_DATE";
            /// <summary>
            /// The key says TICKETS in the plural while the member says Ticket. Only
            /// TICKETS_PAGE_SIZE matches.
            /// </summary>
            public const string TicketPageSizeParameter = "TICKETS_PAGE_SIZE";
        }

        public static class ConsentedAppsReportTask
        {
            /// <summary>
            /// The id includes AZURE_ before CONSENTED_APPS, which the class name does not have.
            /// </summary>
            public const string ScheduleTaskId = "SCHEDULE_TASK_AZURE_CONSENTED_APPS_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string OrganizationItemId = "ORGANIZATION_ITEM_ID";
        }

        public static class CopyDataBetweenCustomersTask
        {
            public const string TaskId = "SCHEDULE_TASK_COPY_DATA_BETWEEN_CUSTOMERS";
            /// <summary>
            /// SOURCE_CUSTOMER_ID and DESTINATION_CUSTOMER_ID on the next line are separate keys.
            /// The three switches after them appear only in this class.
            /// </summary>
            public const string SourceCustomerIdParameter = "SOURCE_CUSTOMER_ID";
            public const string DestinationCustomerIdParameter = "DESTINATION_CUSTOMER_ID";
            public const string CopyPasswordsParameter = "COPY_PASSWORDS";
            public const string CopyNotesParameter = "COPY_NOTES";
            public const string RemoveFromSourceParameter = "REMOVE_FROM_SOURCE";
        }

        public static class CreateDefaultExchangeOnlineTransportRulesTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_DEFAULT_EXCHANGE_ONLINE_TRANSPORT_RULES";
            /// <summary>
            /// ORG_ITEM_ID is one more spelling of an organisation key. CreateOnlineMailboxRuleTask
            /// and OrphanedAdUsersReportTask share it. It is distinct from ITEM_ID, ORGANIZATION_ID
            /// and ORGANIZATION_ITEM_ID.
            /// </summary>
            public const string OrgItemId = "ORG_ITEM_ID";
        }

        public static class CreateOnlineMailboxRuleTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_CREATE_ONLINE_MAILBOX_RULE";
            /// <summary>
            /// ORG_ITEM_ID has the same text as in CreateDefaultExchangeOnlineTransportRulesTask,
            /// under the same member name.
            /// </summary>
            public const string OrgItemId = "ORG_ITEM_ID";
            public const string AccountId = "ACCOUNT_ID";
        }

        public static class DeviceTelemetryRollupTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP";
            /// <summary>
            /// ORGANIZATION_ID is const here. AzureManagedDevicesSyncTask holds the same text under
            /// the same member name as static readonly.
            /// </summary>
            public const string OrganizationID = "ORGANIZATION_ID";
        }

        public static class DexScoreReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_DEX_SCORE_REPORT";
            /// <summary>
            /// RECIPIENTS has the same text as in CustomerSnapshotReportTask and
            /// TicketDashboardTask.
            /// </summary>
            public const string Recipients = "RECIPIENTS";
        }

        public static class GlobalQuarantineReportTask
        {
            /// <summary>
            /// Declares only a notify key and no id.
            /// </summary>
            public const string EmailToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
        }

        public static class MailboxAccountsMaintenanceTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string TesModeParameter = "TEST_MODE";
            /// <summary>
            /// As in RemoveUsersArchivesTask, OrganizationItemId here is the ORGANIZATION_ID key.
            /// </summary>
            public const string OrganizationItemId = "ORGANIZATION_ID";
            public const string DisableSharedMailboxesParameter = "DISABLE_SHARED_MAILBOXES";
            public const string DisableRoomMailboxesParameter = "DISABLE_ROOM_MAILBOXES";
            /// <summary>
            /// ChangeAccountType has no Parameter suffix, unlike its neighbours, and
            /// CHANGE_ACCOUNT_TYPE is declared only in this class.
            /// </summary>
            public const string ChangeAccountType = "CHANGE_ACCOUNT_TYPE";
            public const string DisableEquipmentMailboxesParameter = "DISABLE_EQUIPMENT_MAILBOXES";
            /// <summary>
            /// ENFORCE_SERVICE_LEVEL is followed by SERVICE_LEVEL_ID and SERVICE_LEVEL_NAME. Only
            /// SERVICE_LEVEL_ID is shared, with EntraIdMissedUsersReportTask.
            /// </summary>
            public const string EnforceServiceLevelParameter = "ENFORCE_SERVICE_LEVEL";
            public const string ServiceLevelIdParameter = "SERVICE_LEVEL_ID";
            public const string ServiceLevelNameParameter = "SERVICE_LEVEL_NAME";
            /// <summary>
            /// LICENSE_VERIFICATION is declared only here.
            /// </summary>
            public const string LicenseVerificationParameter = "LICENSE_VERIFICATION";
        }

        public static class MosO365SubscriptionsExpirationTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_O365SUBSCRIPTIONS_EXPIRATION_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string TesModeParameter = "TEST_MODE";
            /// <summary>
            /// The literal continues on the next source line but is one string,
            /// DAYS_BEFORE_EXPIRATION_NOTIFY, the same text as in
            /// GdapAdminRelationshipsCheckingTask.
            /// </summary>
            public const string DaysBeforeExpirationNotifyParameter =
                "DAYS_BEFORE_EXPIRATION_NOTIFY";
            /// <summary>
            /// ITEM_ID is held here under ItemIdParameter, as in
            /// SharePointOnlineStorageMonitorTask.
            /// </summary>
            public const string ItemIdParameter = "ITEM_ID";
            /// <summary>
            /// TERMS_AND_BILLINGS is declared only in this class.
            /// </summary>
            public const string TermsAndBillingsParameter = "TERMS_AND_BILLINGS";
        }

        public static class OrphanedAdUsersReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_ORPHANED_AD_USERS_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            /// <summary>
            /// The member name OrganizationItemId holds ORG_ITEM_ID here, while the same name holds
            /// ITEM_ID, ORGANIZATION_ID or ORGANIZATION_ITEM_ID in other classes.
            /// </summary>
            public const string OrganizationItemId = "ORG_ITEM_ID";
        }

        public static class OsServicingStatusRefreshTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH";
        }

        /// <summary>
        /// Declares keys only, with no id member.
        /// </summary>
        public static class ServiceDeskConnectWiseSyncTask
        {
            public const string EmailAddressToNotifyParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";
        }

        public static class SharePointOnlineStorageMonitorTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR";
            public const string ItemIdParameter = "ITEM_ID";
            /// <summary>
            /// NOTIFICATION_PERCENTAGE is declared only here. It is a separate key from
            /// NOTIFICATION_DAYS in OrganizationMaxPasswordAgeReportTask.
            /// </summary>
            public const string NotificationPercentageParameter = "NOTIFICATION_PERCENTAGE";
            public const string EmailParameter = "EMAIL";
            /// <summary>
            /// The literal is split across two source lines but is the single key
            /// ENABLE_CREATING_CONNECTWISE_OPPORTUNITIES. That is a different key from the TICKETS
            /// one below.
            /// </summary>
            public const string EnableCreatingConnectwiseOpportunitiesParameter =
                "ENABLE_CREATING_CONNECTWISE_OPPORTUNITIES";
            public const string EnableCreatingConnectwiseTicketsParameter = "ENABLE_CREATING_CONNECTWISE_TICKETS";
            public const string TelrivanSkipAfterHours = "NOT_ESCALATE_AFTER_HOURS";
            /// <summary>
            /// AUTO_CLOSE_THRESHOLD has the same text as
            /// MailboxesSpaceReportTask.AutoCloseThreshold, though this member adds the Parameter
            /// suffix.
            /// </summary>
            public const string AutoCloseThresholdParameter = "AUTO_CLOSE_THRESHOLD";
        }

        public static class SkillsetSelfAssessmentReminderTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_SKILLSET_SELF_ASSESSMENT_REMINDER";
            /// <summary>
            /// EMAIL_FOR_SEND is declared only in this class.
            /// </summary>
            public const string EmailForSendParameter = "EMAIL_FOR_SEND";
        }

        public static class SmileBackSyncTask
        {
            /// <summary>
            /// Declares only an id.
            /// </summary>
            public const string TaskId = "SCHEDULE_TASK_SMILEBACK_SYNC";
        }

        public static class TicketDashboardTask
        {
            public const string TaskId = "SCHEDULE_TASK_TICKET_DASHBOARD";
            public const string RecipientsParameter = "RECIPIENTS";

            /// <summary>
            /// The category and the four action names below are not parameter keys like
            /// RecipientsParameter. They name a category and actions that belong to this job.
            /// </summary>
            public const string TaskCategory = "TICKET_DASHBOARD";
            /// <summary>
            /// SEND_TICKET_DASHBOARD and GET_TICKET_DASHBOARD_DATA carry the dashboard name, while
            /// VALIDATE_USERS and SEND_TO_RECIPIENTS below do not. Each is matched by its full
            /// text.
            /// </summary>
            public const string SendDashboardAction = "SEND_TICKET_DASHBOARD";
            public const string GetDashboardDataAction = "GET_TICKET_DASHBOARD_DATA";
            public const string ValidateUsersAction = "VALIDATE_USERS";
            public const string SendToRecipientsAction = "SEND_TO_RECIPIENTS";
        }

        public static class WeeklyTimesheetLockReminderTask
        {
            public const string TaskId = "SCHEDULE_TASK_WEEKLY_TIMESHEET_LOCK_REMINDER";
            /// <summary>
            /// EMAIL_ADDRESSES is one more address key, without TO_NOTIFY, and it is declared only
            /// in this class.
            /// </summary>
            public const string EmailAddressesParameter = "EMAIL_ADDRESSES";
        }

        public static class WindowsAgentPolicyReportTask
        {
            public const string ScheduleTaskId = "SCHEDULE_TASK_WINDOWS_AGENT_POLICY_REPORT";
            public const string EmailAddressesParameter = "EMAIL_ADDRESS_TO_NOTIFY";
            public const string OrganizationIdParameter = "ORGANIZATION_ID";
            /// <summary>
            /// SCHEDULED is a separate key and does not match the SCHEDULE_TASK_ prefix of the ids.
            /// It is declared only here.
            /// </summary>
            public const string ScheduledParameter = "SCHEDULED";
        }
    }
}
