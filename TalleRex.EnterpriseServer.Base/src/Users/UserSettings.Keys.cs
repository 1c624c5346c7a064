/*
 * Declares the text keys for UserSettings and a few typed defaults, grouped as policies whose name
 * joins a property name into a "Policy.Property" key. Every member is static readonly, so values
 * are set once when the type initializes but are not compile-time constants. One property text,
 * such as "Enabled" or "ClientId", can recur under several policies. Near the end,
 * EncryptedProperties lists qualified keys stored encrypted, SecretKeys holds bare secret names
 * compared without regard to case, and SecretTargets maps each qualified secret to companion
 * properties that move with it. All three read fields declared above them, so textual order
 * matters.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public partial class UserSettings
    {
        /// <summary>
        /// Top-level key with no sub-key constants of its own. Because this field and every other
        /// key here is static readonly rather than const, none of them can appear as a plain case
        /// label in a switch statement. Code has to compare against their values at run time
        /// instead.
        /// </summary>
        public static readonly string MIGRATION_ERRORS = "MigrationErrors";

        // Azure Policy Settings
        public static readonly string AZURE_POLICY = "AzurePolicy";
        /// <summary>
        /// Prefix for the GDAP group further down. EncryptedProperties joins it with three
        /// properties: role definition IDs, access assignments and AzureGdapPolicyValue.
        /// Relationship duration, admin agents group and partner name stay plain. No GDAP property
        /// is in SecretKeys, and none has a SecretTargets entry.
        /// </summary>
        public static readonly string AZURE_GDAP_POLICY = "AzureGdapPolicy";
        /// <summary>
        /// Policy name that nothing in EncryptedProperties, SecretKeys or SecretTargets is joined
        /// to, so no value under it is handled by those three collections.
        /// </summary>
        public static readonly string AZURE_BILLING_POLICY = "AzureBillingPolicy";
        /// <summary>
        /// The stored text is "PartnerInvitationLink", with no Azure prefix; the text, not the
        /// constant name, is what a lookup matches. It is not encrypted.
        /// </summary>
        public static readonly string AZURE_PARTNER_INVITATION_LINK = "PartnerInvitationLink";
        /// <summary>
        /// Flag key with no hard-coded default in this class, unlike the SecurityCompliancePolicy
        /// booleans further down, which have _DefaultValue fields beside their keys.
        /// </summary>
        public static readonly string AZURE_DEVICE_LOG_ANALYTICS_ENABLED = "AzureDeviceLogAnalyticsEnabled";
        /// <summary>
        /// The stored text is "OMSWorkspacePolicy" and carries no "Azure" word despite the AZURE_
        /// prefix on the constant; only that text reaches storage.
        /// </summary>
        public static readonly string AZURE_OMSWORKSPACE_POLICY = "OMSWorkspacePolicy";
        /// <summary>
        /// Encrypted as "AzurePolicy.TalleRexApplicationClientId", though not in SecretKeys.
        /// SecretTargets lists it as the companion of
        /// AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_SECRET, which is declared further down with the
        /// other authorize keys.
        /// </summary>
        public static readonly string AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_ID = "TalleRexApplicationClientId";
        /// <summary>
        /// Sentinel watchlist sync uses three keys that share the "SyncSentinelWatchlists" stem:
        /// this flag, a tenant ID and a workspace ID. None of the three is encrypted or named as a
        /// companion in SecretTargets.
        /// </summary>
        public static readonly string AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS = "SyncSentinelWatchlists";
        /// <summary>
        /// The tenant ID and the workspace ID after it are separate plain keys, and neither has a
        /// default here, so a reader that finds one unset gets no fallback from this class.
        /// </summary>
        public static readonly string AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_TENANT_ID = "SyncSentinelWatchlistsTenantId";
        public static readonly string AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_WORKSPACE_ID = "SyncSentinelWatchlistsWorkspaceId";

        // Risky users and signins
        public static readonly string RISK_DETECTION_POLICY = "RiskDetectionPolicy";
        /// <summary>
        /// The risk keys after RISK_DETECTION_POLICY split into five RiskDetection* properties and
        /// two RiskSignin* ones. Each filter (details, event types, levels, states, days) is its
        /// own key rather than one combined value.
        /// </summary>
        public static readonly string RISK_DETECTION_DETAILS = "RiskDetectionDetails";
        public static readonly string RISK_DETECTION_EVENT_TYPES = "RiskDetectionEventTypes";
        public static readonly string RISK_DETECTION_LEVELS = "RiskDetectionLevels";
        public static readonly string RISK_DETECTION_STATES = "RiskDetectionStates";
        public static readonly string RISK_DETECTION_DAYS = "RiskDetectionDays";
        /// <summary>
        /// The sign-in days and states keys mirror RiskDetectionDays and RiskDetectionStates but
        /// use distinct text, so detections and sign-ins are stored and changed independently.
        /// </summary>
        public static readonly string RISK_SIGNIN_DAYS = "RiskSigninDays";
        public static readonly string RISK_SIGNIN_STATES = "RiskSigninStates";

        // Microsoft Secure Score
        public static readonly string SECURITY_COMPLIANCE_POLICY = "EMSCompliancePolicy";
        /// <summary>
        /// The stored text keeps a trailing "Key" ("SendReportToCustomerAtDayOfWeekKey"). Its
        /// default, 1, is SecurityCompliancePolicy_SendReportToCustomerAtDayOfWeek_DefaultValue
        /// further down. The key is text and the default is an int, and nothing ties them together
        /// except the naming.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_SEND_REPORT_TO_CUSTOMER_AT_DAY_OF_WEEK_KEY = "SendReportToCustomerAtDayOfWeekKey";
        /// <summary>
        /// The high, medium and low severity thresholds are three independent keys. No default is
        /// declared for any of them, so one can be set without the others.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_HIGH_THRESHOLD = "RecommendationsSeverityHighThreshold";
        public static readonly string SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_MEDIUM_THRESHOLD = "RecommendationsSeverityMediumThreshold";
        public static readonly string SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_LOW_THRESHOLD = "RecommendationsSeverityLowThreshold";
        /// <summary>
        /// The Baseline* keys that start here each name one baseline check. Of these, only the
        /// unified audit log (enabled and minimum days), user consent settings and standard
        /// protection get hard-coded defaults below. The others have only a key.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_AUTO_REMEDIATE_ENABLED = "BaselineAutoRemediateEnabled";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_SAFE_LINKS_ENABLED = "BaselineSafeLinksEnabled";
        /// <summary>
        /// The stored text says MFA is enforced "ByConditionalAccess". The
        /// EnforceMfaForEntraIdFreeUsers and guest keys further down are separate properties of the
        /// same policy.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_MFA_ENFORCED_BY_CONDITIONAL_ACCESS = "BaselineMfaEnforcedByConditionalAccess";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_DIAGNOSTIC_SETTINGS_ENABLED = "BaselineDiagnosticSettingsEnabled";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_USERS_CAN_REGISTER_APPLICATIONS = "BaselineUsersCanRegisterApplications";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_RESTRICT_ACCESS_TO_AZURE_AD_PORTAL = "BaselineRestrictAccessToAzureADPortal";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_REQUIRE_MFA_AUTH_TO_JOIN_DEVICES = "BaselineRequireMfaAuthToJoinDevices";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_AZURE_AD_LICENSE = "BaselineAzureAdLicense";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_BLOCK_LEGACY_AUTHENTICATION_ENABLED = "BaselineBlockLegacyAuthenticationEnabled";
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_SPAM_FILTERING_ENABLED = "BaselineSpamFilteringEnabled";
        /// <summary>
        /// The stored text drops the "Baseline" prefix that the constant and its neighbours carry:
        /// it is "UnifiedAuditLogEnabled". Its default is
        /// SecurityCompliancePolicy_BaselineUnifiedAuditLogEnabled_DefaultValue, which is true.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_UNIFIED_AUDIT_LOG_ENABLED = "UnifiedAuditLogEnabled";
        /// <summary>
        /// Also stored without "Baseline", as "UnifiedAuditLogMinimumDays". Its default is 30, in
        /// SecurityCompliancePolicy_BaselineUnifiedAuditLogMinimumDays_DefaultValue.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_UNIFIED_AUDIT_LOG_MINIMUM_DAYS = "UnifiedAuditLogMinimumDays";
        /// <summary>
        /// The default for this key is an AuthorizationPolicyUserConsent enum member rather than
        /// text or a number. It is declared below as
        /// SecurityCompliancePolicy_BaselineUserConsentSettings_DefaultValue.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_USER_CONSENT_SETTINGS = "BaselineUserConsentSettings";
        /// <summary>
        /// Default true, held in
        /// SecurityCompliancePolicy_BaselineStandardProtectionEnabled_DefaultValue.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_BASELINE_STANDARD_PROTECTION_ENABLED = "BaselineStandardProtectionEnabled";
        /// <summary>
        /// Approver peers and approver contact are two separate keys. The resend-interval key
        /// follows them, and its default of 3 sits in the int field right after it.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_APPROVER_PEERS = "AzureConsentApproverPeers";
        public static readonly string SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_APPROVER_CONTACT = "AzureConsentApproverContact";
        public static readonly string SECURITY_COMPLIANCE_POLICY_AZURE_CONSENT_RESEND_AFTER_DAYS = "AzureConsentResendAfterDays";
        /// <summary>
        /// Default 3 for AzureConsentResendAfterDays. It is typed int while the key beside it is
        /// text, so the pair is linked only by the shared words in their names.
        /// </summary>
        public static readonly int SecurityCompliancePolicy_AzureConsentResendAfterDays_DefaultValue = 3;
        /// <summary>
        /// Only the key text is declared here; the default DMARC record value itself is not set
        /// anywhere in this class.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_DEFAULT_DMARC_RECORD_VALUE = "DefaultDmarcRecordValue";
        /// <summary>
        /// Default 1 for the send-report day-of-week key. The Exchange empty-distribution-list
        /// defaults further down also use 1, and their comments call that day Monday.
        /// </summary>
        public static readonly int SecurityCompliancePolicy_SendReportToCustomerAtDayOfWeek_DefaultValue = 1;
        /// <summary>
        /// Default true for the key whose stored text is "UnifiedAuditLogEnabled", without the
        /// "Baseline" word that appears in this field's name.
        /// </summary>
        public static readonly bool SecurityCompliancePolicy_BaselineUnifiedAuditLogEnabled_DefaultValue = true;
        /// <summary>
        /// Default 30 for the key stored as "UnifiedAuditLogMinimumDays". It is paired with the
        /// true default above; these are the two audit-log defaults.
        /// </summary>
        public static readonly int SecurityCompliancePolicy_BaselineUnifiedAuditLogMinimumDays_DefaultValue = 30;
        /// <summary>
        /// The type is fully qualified because the enum lives in
        /// TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD and only System is imported
        /// here. The chosen member is Self_Service_Consent_For_All_Apps.
        /// </summary>
        public static readonly TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AuthorizationPolicyUserConsent SecurityCompliancePolicy_BaselineUserConsentSettings_DefaultValue = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.AuthorizationPolicyUserConsent.Self_Service_Consent_For_All_Apps;
        /// <summary>
        /// Default true for the key stored as "BaselineStandardProtectionEnabled".
        /// </summary>
        public static readonly bool SecurityCompliancePolicy_BaselineStandardProtectionEnabled_DefaultValue = true;
        /// <summary>
        /// There are three MFA keys: enforce for Entra ID free users, include free users in the MFA
        /// Conditional Access policy, and enforce for guests. Each is independent, and none has a
        /// default in this class.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_ENFORCE_MFA_FOR_ENTRA_ID_FREE_USERS = "EnforceMfaForEntraIdFreeUsers";
        public static readonly string SECURITY_COMPLIANCE_POLICY_INCLUDE_ENTRA_ID_FREE_USERS_IN_MFA_CONDITIONAL_ACCESS = "IncludeEntraIdFreeUsersInMfaConditionalAccess";
        public static readonly string SECURITY_COMPLIANCE_POLICY_ENFORCE_MFA_FOR_ENTRA_ID_GUEST_USERS = "EnforceMfaForEntraIdGuestUsers";
        /// <summary>
        /// The stored text names JSON, but this class only supplies the key. It does no parsing, so
        /// the structure of the label definitions is left to whatever code reads the value.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_SENSITIVITY_LABELS_DEFINITIONS_JSON = "SensitivityLabelsDefinitionsJson";
        /// <summary>
        /// The label policy name and the compliance-check flag sit beside the JSON key as two more
        /// plain keys of SECURITY_COMPLIANCE_POLICY.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_SENSITIVITY_LABEL_POLICY_NAME = "SensitivityLabelPolicyName";
        public static readonly string SECURITY_COMPLIANCE_POLICY_SENSITIVITY_LABEL_COMPLIANCE_CHECK_ENABLED = "SensitivityLabelComplianceCheckEnabled";
        /// <summary>
        /// Two prompt keys, one per AI report. Each pairs with a _DefaultValue string below that
        /// holds a complete prompt text.
        /// </summary>
        public static readonly string SECURITY_COMPLIANCE_POLICY_AI_CUSTOMER_POSTURE_ANALYSIS_PROMPT = "AiCustomerPostureAnalysisPrompt";
        public static readonly string SECURITY_COMPLIANCE_POLICY_AI_GLOBAL_PORTFOLIO_SUMMARY_PROMPT = "AiGlobalPortfolioSummaryPrompt";
        /// <summary>
        /// Default customer-posture prompt, written as a verbatim @ literal: its line breaks are
        /// part of the text, and each doubled quote becomes one quote character. It asks for ten
        /// numbered sections plus three appendices. It tells the model to keep only the named
        /// customer's rows, using the organization column or the per-customer header row, and to
        /// state what could not be assessed when a file is absent.
        /// </summary>
        public static readonly string SecurityCompliancePolicy_AiCustomerPostureAnalysisPrompt_DefaultValue = @"You are a senior cybersecurity consultant at Sytera, an IT support and cybersecurity provider. Write a customer-facing Security Posture Report for the customer named in the request.

Analyze ONLY the selected customer. The User Report and the Device Report contain data for many customers: use their Organization column (""Organization Name"" in the User Report), or the ""Customer: ..."" row that opens each customer's section, to ignore every row that belongs to another customer. Never mention other customers.

Structure the report as:
1. Executive summary - a headline scores table (Microsoft Secure Score, Identity Secure Score, unresolved incidents, open security recommendations, each with a one-line interpretation) and a ""Bottom line"" with the three most important actions.
2. Tenant snapshot - users, licenses, devices and the key configuration facts.
3. What is working well.
4. Identity & access - gaps to close (MFA, Conditional Access, risky users, legacy authentication, guests).
5. Devices & endpoint posture (Intune and Entra ID join and compliance, encryption, operating systems).
6. Patch priorities - Defender recommendations, publicly exploited vulnerabilities first.
7. Configuration hardening - top priorities.
8. Email security and collaboration.
9. Logging, alerting & operations.
10. Prioritized 30 / 60 / 90-day roadmap - a table of action, why it matters, effort.
Appendix A - Source data: every file used and its row count. Appendix B - Methodology. Appendix C - Glossary.

Every number must come from the provided files. When a file is missing or empty, say what could not be assessed rather than guessing. Write for a business owner: plain language, specific, prioritized, and constructive.";
        /// <summary>
        /// Default portfolio prompt, in the same verbatim form. Unlike the customer prompt it
        /// covers every customer. It asks for seven sections and two appendices, including one
        /// scorecard row per customer, and it limits comparisons to data present for each customer.
        /// </summary>
        public static readonly string SecurityCompliancePolicy_AiGlobalPortfolioSummaryPrompt_DefaultValue = @"You are a senior cybersecurity consultant at Sytera, an IT support and cybersecurity provider. Write an internal Security Portfolio Summary that analyzes ALL customers in the provided reports together, for Sytera account managers and engineers.

Structure the report as:
1. Executive summary - the overall state of the portfolio and the five most important actions across all customers.
2. Portfolio scorecard - one table row per customer: Microsoft Secure Score, Identity Secure Score, users without MFA, non-compliant or unmanaged devices, unresolved incidents, high-severity recommendations, and an overall risk rating (Critical / High / Medium / Low).
3. Customers needing attention first - the highest-risk customers and why.
4. Common gaps across the portfolio - the issues that repeat across many customers, with how many customers each affects.
5. Patch and vulnerability priorities across customers.
6. Remediation and service opportunities - per customer, the projects that would most improve its posture.
7. Prioritized 30 / 60 / 90-day portfolio roadmap.
Appendix A - Source data: every file used and its row count. Appendix B - Methodology.

Every number must come from the provided files; compare customers only on data that is present for them, and say when data is missing rather than guessing.";

        // Device Backups
        public static readonly string DEVICE_BACKUP_REPORT_POLICY = "SettingsDeviceBackupReportPolicy";
        /// <summary>
        /// Policy name for automated deep-dive bundles. Its sub-keys are bare texts such as
        /// "Enabled" or "OnCaution", so they are told apart from other policies' identical texts
        /// only when joined with this name.
        /// </summary>
        public static readonly string DEVICE_AUTO_DEEPDIVE_POLICY = "SettingsDeviceAutoDeepDivePolicy";
        // Sub-keys under DEVICE_AUTO_DEEPDIVE_POLICY. The 'enabled' key flips
        // automated bundle dispatch on/off.
        public static readonly string DEVICE_AUTO_DEEPDIVE_ENABLED = "Enabled";
        /// <summary>
        /// One trigger flag per device state (caution, degraded, critical). Each is stored
        /// separately, so any mix of states can be enabled.
        /// </summary>
        public static readonly string DEVICE_AUTO_DEEPDIVE_ON_CAUTION = "OnCaution";
        public static readonly string DEVICE_AUTO_DEEPDIVE_ON_DEGRADED = "OnDegraded";
        public static readonly string DEVICE_AUTO_DEEPDIVE_ON_CRITICAL = "OnCritical";
        // Minutes a bad state must persist before a bundle request fires --
        // prevents flap-driven thrash when a device oscillates between states.
        public static readonly string DEVICE_AUTO_DEEPDIVE_HYSTERESIS = "HysteresisMinutes";
        // Hours after a successful automated bundle before another will fire
        // for the same device.
        public static readonly string DEVICE_AUTO_DEEPDIVE_COOLDOWN = "CooldownHours";
        // Soft cap per organization, per hour.
        public static readonly string DEVICE_AUTO_DEEPDIVE_MAX_PER_HOUR_ORG = "MaxPerHourPerOrganization";
        // Hard ceiling per hour across all organizations.
        public static readonly string DEVICE_AUTO_DEEPDIVE_MAX_PER_HOUR_PLATFORM = "MaxPerHourPlatform";
        // Concurrency guards. Org-level cap stops a large tenant from
        // monopolizing the bundle pipeline.
        public static readonly string DEVICE_AUTO_DEEPDIVE_MAX_CONCURRENT_ORG = "MaxConcurrentPerOrganization";
        // Platform-wide concurrency cap on in-flight bundles across every organization.
        public static readonly string DEVICE_AUTO_DEEPDIVE_MAX_CONCURRENT_PLATFORM = "MaxConcurrentPlatform";
        // Bundle reuse window in hours.
        public static readonly string DEVICE_AUTO_DEEPDIVE_REUSE_HOURS = "ReuseBundleHours";
        // Service-level IDs whose customer-company contacts are notified about bundle requests.
        public static readonly string DEVICE_AUTO_DEEPDIVE_COVERED_SERVICE_LEVELS = "CoveredServiceLevelIds";
        /// <summary>
        /// The backup-report sub-keys resume here, after the deep-dive group, and belong to
        /// DEVICE_BACKUP_REPORT_POLICY. "MaxLastSeenDaysCount" is the same text as the Azure backup
        /// key and is told apart only by the policy name.
        /// </summary>
        public static readonly string DEVICE_BACKUP_REPORT_POLICY_MAX_LAST_SEEN_DAYS_COUNT = "MaxLastSeenDaysCount";
        /// <summary>
        /// Same text as AZURE_BACKUP_REPORT_POLICY_MIN_RESTORE_POINTS_COUNT. Swapping the two
        /// constants would not change the stored property text; only the policy it is paired with
        /// decides which value is meant.
        /// </summary>
        public static readonly string DEVICE_BACKUP_REPORT_POLICY_MIN_RESTORE_POINTS_COUNT = "MinRestorePointsCount";
        /// <summary>
        /// The copies count has no Azure backup counterpart; this key exists only for device
        /// backups.
        /// </summary>
        public static readonly string DEVICE_BACKUP_REPORT_POLICY_MIN_COPIES_COUNT = "MinCopiesCount";
        public static readonly string DEVICE_BACKUP_REPORT_POLICY_MIN_RPO_DAYS_ALLOWED = "MinRpoDaysAllowed";
        /// <summary>
        /// Override flag for device backups. The Azure backup group declares no such key, so it has
        /// no matching flag there.
        /// </summary>
        public static readonly string DEVICE_BACKUP_REPORT_POLICY_ALLOW_CUSTOMER_OVERRIDE = "AllowCustomerOverride";
        /// <summary>
        /// Same text "AiSummaryPromptHint" as the Azure backup hint. The two hints are kept apart
        /// only by their policy names.
        /// </summary>
        public static readonly string DEVICE_BACKUP_REPORT_POLICY_AI_SUMMARY_PROMPT_HINT = "AiSummaryPromptHint";

        // Azure Backups
        public static readonly string AZURE_BACKUP_REPORT_POLICY = "SettingsAzureBackupReportPolicy";
        /// <summary>
        /// The first two Azure backup keys match the device backup texts word for word. The disk,
        /// SQL-retention and storage-restorable keys below exist only here.
        /// </summary>
        public static readonly string AZURE_BACKUP_REPORT_POLICY_MAX_LAST_SEEN_DAYS_COUNT = "MaxLastSeenDaysCount";
        public static readonly string AZURE_BACKUP_REPORT_POLICY_MIN_RESTORE_POINTS_COUNT = "MinRestorePointsCount";
        /// <summary>
        /// The disk thresholds mirror the two keys above with a "Disk" infix, covering last-seen
        /// days and restore points.
        /// </summary>
        public static readonly string AZURE_BACKUP_REPORT_POLICY_MAX_DISK_LAST_SEEN_DAYS_COUNT = "MaxDiskLastSeenDaysCount";
        public static readonly string AZURE_BACKUP_REPORT_POLICY_MIN_DISK_RESTORE_POINTS_COUNT = "MinDiskRestorePointsCount";
        /// <summary>
        /// SQL retention days and storage restorable days are separate minimum keys, one per
        /// resource kind.
        /// </summary>
        public static readonly string AZURE_BACKUP_REPORT_POLICY_MIN_SQL_RETENTION_DAYS_COUNT = "MinSqlRetentionDaysCount";
        public static readonly string AZURE_BACKUP_REPORT_POLICY_MIN_STORAGE_RESTORABLE_DAYS_COUNT = "MinStorageRestorableDaysCount";
        public static readonly string AZURE_BACKUP_REPORT_POLICY_AI_SUMMARY_PROMPT_HINT = "AiSummaryPromptHint";

        // Azure Security
        public static readonly string AZURE_SECURITY_POLICY = "SettingsAzureSecurityPolicy";
        /// <summary>
        /// The workspace name suffix, region and retention days are three plain keys of
        /// SettingsAzureSecurityPolicy. None of them has a default in this class.
        /// </summary>
        public static readonly string AZURE_SECURITY_POLICY_WORKSPACE_NAME_SUFFIX = "WorkspaceNameSuffix";
        public static readonly string AZURE_SECURITY_POLICY_WORKSPACE_REGION = "WorkspaceRegion";
        public static readonly string AZURE_SECURITY_POLICY_WORKSPACE_RETENTION_DAYS = "WorkspaceRetentionDays";

        // Domain Registrar and Dns Settings
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY = "SettingsDomainRegistrarPolicy";
        /// <summary>
        /// Plain key under the registrar policy. The value is one stored entry, so any list format
        /// inside it is up to whoever reads it.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_TOP_LEVEL_DOMAINS = "TopLevelDomains";
        /// <summary>
        /// A policy separate from the registrar. Its secret property has no constant of its own:
        /// EncryptedProperties joins it with the literal ".ApiToken", and SecretKeys lists the bare
        /// "ApiToken". Renaming that property therefore means changing both literals.
        /// </summary>
        public static readonly string DNS_PROVIDER_POLICY = "SettingsDnsProviderPolicy";
        /// <summary>
        /// The test and production groups mirror each other, with _Test and _Prod suffixes in the
        /// stored text. In each group the API key and secret are encrypted and in SecretKeys, while
        /// the URL and the name servers are neither.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_TEST = "ApiUrl_Test";
        /// <summary>
        /// SecretTargets binds this test key to ApiUrl_Test alone. It binds the test secret to both
        /// ApiUrl_Test and this key, so this key is a secret and a companion at the same time.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_TEST = "ApiKey_Test";
        /// <summary>
        /// The stored text is "ApiSecretPassword_Test". EncryptedProperties builds
        /// "SettingsDomainRegistrarPolicy.ApiSecretPassword_Test" from it.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_TEST = "ApiSecretPassword_Test";
        /// <summary>
        /// The test name servers are not encrypted and are not a companion of any secret.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_NAMESERVERS_TEST = "NameServers_Test";
        /// <summary>
        /// Production URL. It is stored plainly, yet it is a companion of both the production key
        /// and the production secret.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_PROD = "ApiUrl_Prod";
        /// <summary>
        /// Production key. It is encrypted, is in SecretKeys, and travels with ApiUrl_Prod.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_PROD = "ApiKey_Prod";
        /// <summary>
        /// Production secret. It is encrypted, is in SecretKeys, and travels with ApiUrl_Prod and
        /// ApiKey_Prod.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_PROD = "ApiSecretPassword_Prod";
        /// <summary>
        /// Production name servers, plain like the test ones.
        /// </summary>
        public static readonly string DEVICE_DOMAIN_REGISTRAR_POLICY_NAMESERVERS_PROD = "NameServers_Prod";

        // Ecommerece Gateway
        public static readonly string ECOMMERCE_POLICY = "SettingsEcommercePolicy";
        /// <summary>
        /// Stored as "SubscriptionsCancellationNote". The e-commerce constants switch to mixed case
        /// after ECOMMERCE_POLICY_, but only the text reaches storage.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_CancellationNote = "SubscriptionsCancellationNote";
        /// <summary>
        /// Invoice message and default hosting plan are plain text keys under the same policy, with
        /// no defaults here.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_InvoiceMessage = "InvoiceMessage";
        public static readonly string ECOMMERCE_POLICY_DefaultHostingPlan = "DefaultHostingPlan";

        /// <summary>
        /// This policy has two enable keys: "EcommerceEnabled" here and the bare "Enabled" further
        /// down. They are separate stored properties and are not linked by anything in this class.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_Ecommerce_Enabled = "EcommerceEnabled";
        /// <summary>
        /// Encrypted under ECOMMERCE_POLICY but absent from SecretKeys. SecretTargets makes it the
        /// companion of ApiTransactionKey.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_ApiLoginID = "ApiLoginID";
        /// <summary>
        /// Encrypted and in SecretKeys. SecretTargets binds it to ApiLoginID alone, so
        /// "SettingsEcommercePolicy.ApiTransactionKey" maps to { "ApiLoginID" }.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_ApiTransactionKey = "ApiTransactionKey";
        /// <summary>
        /// Test login ID. It is encrypted, is not in SecretKeys, and is the companion of the test
        /// transaction key.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_ApiLoginID_For_Test = "ApiLoginIDForTest";
        //Bank card data
        public static readonly string ECOMMERCE_POLICY_ApiTransactionKey_For_Test = "ApiTransactionKeyForTest";
        /// <summary>
        /// Bare "Enabled". The same text recurs under EC_CREDIT_LIMIT_POLICY, the Key Vault policy,
        /// the VerifiedID config and the deep-dive policy, and only the policy name separates them.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_Enabled = "Enabled";
        public static readonly string ECOMMERCE_POLICY_AllowExistingProfileImport = "AllowExistingProfileImport";
        /// <summary>
        /// Bare "Environment". The WFG group keeps its own environment key, so the two gateways are
        /// switched separately.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_Environment = "Environment";
        /// <summary>
        /// Overdue-payment days and days over the credit limit are two keys. The credit limit
        /// itself sits under EC_CREDIT_LIMIT_POLICY, a different policy name.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_NumberOfOverduePaymentDays = "NumberOfOverduePaymentDays";
        public static readonly string ECOMMERCE_POLICY_SameBillingDates = "SameBillingDates";
        public static readonly string ECOMMERCE_POLICY_NumberOfDaysExceedingCreditLimit = "NumberOfDaysExceedingCreditLimit";
        /// <summary>
        /// The credit card and bank account enable flags are separate keys, so either payment type
        /// can be on without the other.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_CreditCardEnabled = "CreditCardEnabled";

        //Subscription
        public static readonly string ECOMMERCE_POLICY_BankAccountEnabled = "BankAccountEnabled";
        /// <summary>
        /// This text embeds its own "Ec." prefix, so any "Policy.Property" string built from it
        /// contains two dots, for example
        /// "SettingsEcommercePolicy.Ec.SubscriptionsImmediateCancelAllowed".
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_ALLOW_CANCEL_IMMEDIATELY = "Ec.SubscriptionsImmediateCancelAllowed";
        /// <summary>
        /// Uses the same "Ec."-prefixed form as the cancel key above.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_PRE_BILL_DAYS = "Ec.SubscriptionsPreBillDays";

        //WellsFargo
        public static readonly string ECOMMERCE_POLICY_WFG_ApiConsumerKey = "WellsFargoApiConsumerKey";
        /// <summary>
        /// Encrypted and in SecretKeys. Its only companion is the consumer key, so
        /// "SettingsEcommercePolicy.WellsFargoApiConsumerSecret" maps to that one key.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_WFG_ApiConsumerSecret = "WellsFargoApiConsumerSecret";
        /// <summary>
        /// Test consumer key. It is encrypted and is the companion of the test secret.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_WFG_ApiConsumerKey_ForTest = "WellsFargoApiConsumerKeyForTest";
        /// <summary>
        /// Test secret. It is encrypted, is in SecretKeys, and is bound to the test consumer key.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_WFG_ApiConsumerSecret_ForTest = "WellsFargoApiConsumerSecretForTest";
        /// <summary>
        /// The API enable flag, the environment and the gateway company ID are plain keys that have
        /// no part in the secret collections.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_WFG_API_Enabled = "WellsFargoApiEnabled";
        public static readonly string ECOMMERCE_POLICY_WFG_ApiEnvironment = "WellsFargoEnvironment";
        public static readonly string ECOMMERCE_POLICY_WFG_CompanyId = "WellsFargoGatewayCompanyId";
        /// <summary>
        /// Both certificate thumbprints are encrypted under ECOMMERCE_POLICY. Neither is in
        /// SecretKeys, and neither is a companion of any secret.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_WFG_ProductionCertificateThumbprint = "WellsFargoProductionCertificateThumbprint";
        public static readonly string ECOMMERCE_POLICY_WFG_ValidationCertificateThumbprint = "WellsFargoValidationCertificateThumbprint";
        /// <summary>
        /// Nine payee bank keys follow: name, address, city, country, state, postal code, ID,
        /// account number and account type. None of them appears in EncryptedProperties.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_WFG_BankName = "WellsFargoPayeeBankName";
        public static readonly string ECOMMERCE_POLICY_WFG_BankAddress = "WellsFargoPayeeBankAddress";
        public static readonly string ECOMMERCE_POLICY_WFG_BankCity = "WellsFargoPayeeBankCity";
        public static readonly string ECOMMERCE_POLICY_WFG_BankCountry = "WellsFargoPayeeBankCountry";
        public static readonly string ECOMMERCE_POLICY_WFG_BankState = "WellsFargoPayeeBankState";
        public static readonly string ECOMMERCE_POLICY_WFG_BankPostalCode = "WellsFargoPayeeBankPostalCode";
        public static readonly string ECOMMERCE_POLICY_WFG_BankId = "WellsFargoPayeeBankId";
        public static readonly string ECOMMERCE_POLICY_WFG_BankAccountNumber = "WellsFargoPayeeBankAccountNumber";
        public static readonly string ECOMMERCE_POLICY_WFG_BankAccountType = "WellsFargoPayeeBankAccountType";
        /// <summary>
        /// The payment format and the check-testing payment ID close the WFG group. Both are plain.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_WFG_PaymentFormat = "WellsFargoPaymentFormat";
        public static readonly string ECOMMERCE_POLICY_WFG_PaymentIdForCheckTesting = "WellsFargoPaymentIdForCheckTesting";

        //TAXJAR
        public static readonly string ECOMMERCE_POLICY_TAXJAR_Enabled = "TaxJarEnabled";
        /// <summary>
        /// Encrypted under ECOMMERCE_POLICY rather than under a policy of its own, and listed in
        /// SecretKeys. It has no SecretTargets entry.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_TAXJAR_ApiToken = "TaxJarApiToken";
        /// <summary>
        /// Five from-address keys, street through zip. They are stored plainly and are not
        /// companions of the token.
        /// </summary>
        public static readonly string ECOMMERCE_POLICY_TAXJAR_FromStreet = "TaxJarFromStreet";
        public static readonly string ECOMMERCE_POLICY_TAXJAR_FromCity = "TaxJarFromCity";
        public static readonly string ECOMMERCE_POLICY_TAXJAR_FromState = "TaxJarFromState";
        public static readonly string ECOMMERCE_POLICY_TAXJAR_FromCountry = "TaxJarFromCountry";
        public static readonly string ECOMMERCE_POLICY_TAXJAR_FromZip = "TaxJarFromZip";
        /// <summary>
        /// A policy name of its own. Its "Enabled" sub-key has the same text as
        /// ECOMMERCE_POLICY_Enabled and differs only by this prefix.
        /// </summary>
        public static readonly string EC_CREDIT_LIMIT_POLICY = "SettingsEcCreditLimitPolicy";
        public static readonly string EC_CREDIT_LIMIT_POLICY_Enabled = "Enabled";
        /// <summary>
        /// The subscriptions credit limit and the Azure credit interval are separate keys, so each
        /// can be set alone.
        /// </summary>
        public static readonly string EC_CREDIT_LIMIT_POLICY_SubscriptionsCreditLimit = "SubscriptionsCreditLimit";
        public static readonly string EC_CREDIT_LIMIT_POLICY_AzureCreditInterval = "AzureCreditInterval";
        public static readonly string EC_CREDIT_LIMIT_POLICY_AutomaticallySuspendSubscriptions = "AutomaticallySuspendSubscriptions";
        public static readonly string EC_CREDIT_LIMIT_POLICY_InvoiceTerms = "InvoiceTerms";
        /// <summary>
        /// Stored as "UseTestEnvironmentForAuthorize", which is more specific than the constant
        /// name.
        /// </summary>
        public static readonly string EC_CREDIT_LIMIT_POLICY_UseTestEnvironment = "UseTestEnvironmentForAuthorize";
        /// <summary>
        /// Registrar test-mode flag named with the credit-limit group. It is separate from the
        /// registrar's own _Test and _Prod credential keys.
        /// </summary>
        public static readonly string EC_CREDIT_LIMIT_POLICY_DomainRegistrarInTestMode = "DomainRegistrarInTestMode";
        /// <summary>
        /// First of the three GDAP properties encrypted under AZURE_GDAP_POLICY. It is not in
        /// SecretKeys.
        /// </summary>
        public static readonly string AZURE_GDAP_ROLE_DEFINITIONS_IDS = "RoleDefinitionsIds";
        /// <summary>
        /// Second encrypted GDAP property. EncryptedProperties refers to it through this constant,
        /// so its text "AccessAssignments" is the part that gets qualified.
        /// </summary>
        public static readonly string AZURE_GDAP_ACCESS_ASSIGNMEENTS = "AccessAssignments";
        /// <summary>
        /// Relationship duration, admin agents group ID and partner name are the plain GDAP keys.
        /// </summary>
        public static readonly string AZURE_GDAP_RELATIONSHIP_DURATION = "RelationshipDuration";
        public static readonly string AZURE_GDAP_ADMIN_AGENTS_GROUP_ID = "AdminAgentsGroupId";
        public static readonly string AZURE_GDAP_PARTNER_NAME = "GdapPartnerName";
        /// <summary>
        /// Third encrypted GDAP property, stored as "AzureGdapPolicyValue".
        /// </summary>
        public static readonly string AZURE_GDAP_POLICY_VALUE = "AzureGdapPolicyValue";

        /// <summary>
        /// The encryption list joins this with AZURE_POLICY, not with a separate authorize policy,
        /// giving "AzurePolicy.TalleRexApplicationClientSecret". It is in SecretKeys, and
        /// SecretTargets names the application client ID as its only companion.
        /// </summary>
        public static readonly string AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_SECRET = "TalleRexApplicationClientSecret";
        /// <summary>
        /// Stored as "MsolApplicationDisplayName". It sits with the application client ID and
        /// secret but is neither encrypted nor a companion.
        /// </summary>
        public static readonly string AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_NAME = "MsolApplicationDisplayName";
        /// <summary>
        /// Stored as "ApiAuthRefreshToken". It is encrypted under AZURE_POLICY and listed in
        /// SecretKeys, with no SecretTargets entry.
        /// </summary>
        public static readonly string AZURE_AUTHORIZE_POLICY_PARTNER_CENTER_REFRESH_TOKEN = "ApiAuthRefreshToken";
        /// <summary>
        /// Partner ID key "CSPartnerId"; plain.
        /// </summary>
        public static readonly string AZURE_AUTHORIZE_POLICY_PARTNER_ID = "CSPartnerId";
        /// <summary>
        /// Day count before credentials expire. It is plain and has no default in this class.
        /// </summary>
        public static readonly string AZURE_AUTHORIZE_POLICY_DAYS_BEFORE_CREDENTIALS_EXPIRE = "DaysBeforeTenatsCertificateExpire";
        //RBAC AU policy for AAD users and admins
        public static readonly string AZURE_SYNC_ADMINISTRATIVE_UNITS = "SyncAdministrativeUnits";

        // Agentic Identity Protection(AIP) Setup
        public static readonly string AIP_TENANT_ID = "AipTenantId";
        /// <summary>
        /// The AIP keys have no policy-name constant, so none of them is joined into a
        /// "Policy.Property" entry. The app client ID is not encrypted.
        /// </summary>
        public static readonly string AIP_APP_CLIENT_ID = "AipAppClientId";
        public static readonly string AIP_ACCOUNT_NAME = "AipAccountName";
        public static readonly string AIP_APP_DISPLAY_NAME = "AipAppDisplayName";
        /// <summary>
        /// Stored as "AipEnabled", distinct from the bare "Enabled" keys used elsewhere.
        /// </summary>
        public static readonly string AIP_ENABLED = "AipEnabled";

        // CYNEDEX Bot Settings
        public static readonly string BOT_POLICY = "BotPolicy";
        /// <summary>
        /// Encrypted under BOT_POLICY and in SecretKeys, but without companions. By contrast, the
        /// history and search keys have endpoints that travel with them.
        /// </summary>
        public static readonly string BOT_POLICY_API_KEY = "BotPolicyApiKey";
        /// <summary>
        /// Listed in EncryptedProperties under BOT_POLICY, but absent from SecretKeys and from
        /// every companion list.
        /// </summary>
        public static readonly string BOT_POLICY_ENABLED = "BotPolicyEnabled";
        #region Mcp
        /// <summary>
        /// A policy name of its own inside the bot block. Of its keys, only the servers list is
        /// encrypted.
        /// </summary>
        public static readonly string MCP_SERVER_POLICY = "McpServerPolicy";
        /// <summary>
        /// Stored as "McpServerPolicyEnabled"; plain.
        /// </summary>
        public static readonly string MCP_SERVER_POLICY_ENABLED = "McpServerPolicyEnabled";
        /// <summary>
        /// One value holds the whole server list. It is encrypted and in SecretKeys, where the
        /// comment says it carries bearer tokens, and it has no companions.
        /// </summary>
        public static readonly string MCP_SERVER_POLICY_SERVERS = "McpServerPolicyServers";
        #endregion
        /// <summary>
        /// Model keys recur for each bot feature (function agent, classification, diagnostics,
        /// prioritizing, summary rewrite and others). Each has its own text, so each feature can
        /// name a different model.
        /// </summary>
        public static readonly string BOT_POLICY_FUNCTION_AGENT_MODEL = "BotPolicyFunctionAgentModel";
        /// <summary>
        /// Encrypted and in SecretKeys. SecretTargets binds "BotPolicy.BotPolicyGetHistoryApiKey"
        /// to BotPolicyGetHistoryApiEndpoint.
        /// </summary>
        public static readonly string BOT_POLICY_GET_HISTORY_API_KEY = "BotPolicyGetHistoryApiKey";
        /// <summary>
        /// Plain, but the required companion of the history API key.
        /// </summary>
        public static readonly string BOT_POLICY_GET_HISTORY_API_ENDPOINT = "BotPolicyGetHistoryApiEndpoint";
        /// <summary>
        /// Encrypted and in SecretKeys, bound to BotPolicyAzureSearchEndpoint.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_SEARCH_API_KEY = "BotPolicyAzureSearchApiKey";
        /// <summary>
        /// Plain companion of the primary search key.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_SEARCH_ENDPOINT = "BotPolicyAzureSearchEndpoint";
        /// <summary>
        /// The ticket names for both search services are plain and are not companions of either
        /// key.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_SEARCH_TICKET_NAME = "BotPolicyAzureSearchTicketName";
        /// <summary>
        /// Alt search key. It is encrypted, is in SecretKeys, and is bound to the alt endpoint.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_ALT_SEARCH_API_KEY = "BotPolicyAzureAltSearchApiKey";
        /// <summary>
        /// Plain companion of the alt search key.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_ALT_SEARCH_ENDPOINT = "BotPolicyAzureAltSearchEndpoint";
        public static readonly string BOT_POLICY_AZURE_ALT_SEARCH_TICKET_NAME = "BotPolicyAzureAltSearchTicketName";
        /// <summary>
        /// Encrypted and in SecretKeys, with no companion. The queue names below are plain.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_BUS_CONNECTION_STRING = "BotPolicyAzureBusConnectionString";
        /// <summary>
        /// Stored as "BotPolicyAzureBusQueue", without the word Primary.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_BUS_PRIMARY_QUEUE = "BotPolicyAzureBusQueue";
        /// <summary>
        /// The secondary and security queues are separate keys, so each can name its own queue.
        /// </summary>
        public static readonly string BOT_POLICY_AZURE_BUS_SECONDARY_QUEUE = "BotPolicyAzureBusSecondaryQueue";
        public static readonly string BOT_POLICY_AZURE_BUS_SECURITY_QUEUE = "BotPolicyAzureBusSecurityQueue";
        /// <summary>
        /// Classification model key. The board, chat and action keys for classification come after
        /// the diagnostics group.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_AGENT_MODEL = "BotPolicyTicketClassificationAgentModel";
        // Diagnostics agent (BundleRequest processor)
        public static readonly string BOT_POLICY_DIAGNOSTICS_AGENT_MODEL = "BotPolicyDiagnosticsAgentModel";
        /// <summary>
        /// Aggregation minimum count for the diagnostics agent. No default is declared here.
        /// </summary>
        public static readonly string BOT_POLICY_DIAGNOSTICS_AGGREGATION_MIN_COUNT = "BotPolicyDiagnosticsAggregationMinCount";
        /// <summary>
        /// Managed products, agent product name and process pattern are three diagnostics keys. Any
        /// pattern syntax is left to the reader of the value.
        /// </summary>
        public static readonly string BOT_POLICY_DIAGNOSTICS_MANAGED_PRODUCTS = "BotPolicyDiagnosticsManagedProducts";
        public static readonly string BOT_POLICY_DIAGNOSTICS_AGENT_PRODUCT_NAME = "BotPolicyDiagnosticsAgentProductName";
        public static readonly string BOT_POLICY_DIAGNOSTICS_AGENT_PROCESS_PATTERN = "BotPolicyDiagnosticsAgentProcessPattern";
        // Absolute path (on the bot-server host) to cdb.exe. Required for crash-dump analysis.
        public static readonly string BOT_POLICY_DIAGNOSTICS_CDB_PATH = "BotPolicyDiagnosticsCdbPath";
        /// <summary>
        /// Classification settings resume here with the board and Teams chat, followed by the
        /// fallback type, subtype and item.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_BOARD = "BotPolicyTicketClassificationBoard";
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_TEAMS_CHAT = "BotPolicyTicketClassificationTeamsChat";
        /// <summary>
        /// Three fallback keys for unclassified tickets, one per level of the type, subtype and
        /// item hierarchy.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_UNCLASSIFIED_TYPE = "BotPolicyTicketClassificationUnclassifiedType";
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_UNCLASSIFIED_SUBTYPE = "BotPolicyTicketClassificationUnclassifiedSubType";
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_UNCLASSIFIED_ITEM = "BotPolicyTicketClassificationUnclassifiedItem";
        /// <summary>
        /// Action flags for classification: change type, add note and send message. The change,
        /// add-note and send-message trio recurs for prioritizing, summary rewrite, after-hours and
        /// planner, each with its own text.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_CHANGE_TYPE = "BotPolicyTicketClassificationChangeType";
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_ADD_NOTE = "BotPolicyTicketClassificationAddNote";
        public static readonly string BOT_POLICY_TICKET_CLASSIFICATION_SEND_MESSAGE = "BotPolicyTicketClassificationSendMessage";
        /// <summary>
        /// Prioritizing group: board, ignored statuses, model, Teams chat and ebox, followed by the
        /// change-priority, note and message flags.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_BOARD = "BotPolicyTicketPrioritizingBoard";
        /// <summary>
        /// Statuses to skip, held in one stored value.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_IGNORE_STATUSES = "BotPolicyTicketPrioritizingIgnoreStatuses";
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_AGENT_MODEL = "BotPolicyTicketPrioritizingAgentModel";
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_TEAMS_CHAT = "BotPolicyTicketPrioritizingTeamsChat";
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_EBOX = "BotPolicyTicketPrioritizingEbox";
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_CHANGE_PRIORITY = "BotPolicyTicketPrioritizingChangePriority";
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_ADD_NOTE = "BotPolicyTicketPrioritizingAddNote";
        public static readonly string BOT_POLICY_TICKET_PRIORITIZING_SEND_MESSAGE = "BotPolicyTicketPrioritizingSendMessage";
        /// <summary>
        /// Summary-rewrite group. "BotPolicyTicketSummaryRewrite" is its feature flag, and the keys
        /// after it share that stem.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE_AGENT_MODEL = "BotPolicyTicketSummaryRewriteAgentModel";
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE = "BotPolicyTicketSummaryRewrite";
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE_BOARD = "BotPolicyTicketSummaryRewriteBoard";
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE_TEAMS_CHAT = "BotPolicyTicketSummaryRewriteTeamsChat";
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE_EBOX = "BotPolicyTicketSummaryRewriteEbox";
        /// <summary>
        /// Whether the old summary is changed. This is a flag separate from the note and message
        /// flags.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE_CHANGE_OLD_SUMMARY = "BotPolicyTicketSummaryRewriteChangeOldSummary";
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE_ADD_NOTE = "BotPolicyTicketSummaryRewriteAddNote";
        public static readonly string BOT_POLICY_TICKET_SUMMARY_REWRITE_SEND_MESSAGE = "BotPolicyTicketSummaryRewriteSendMessage";
        /// <summary>
        /// The duplicate-detection keys drop the "BotPolicy" prefix, both in the constant names and
        /// in the stored text, unlike the bot keys around them.
        /// </summary>
        public static readonly string TICKET_DUPLICATE_DETECTION_AGENT_MODEL = "TicketDuplicateDetectionAgentModel";
        public static readonly string TICKET_DUPLICATE_DETECTION = "TicketDuplicateDetection";
        public static readonly string TICKET_DUPLICATE_DETECTION_BOARD = "TicketDuplicateDetectionBoard";
        public static readonly string TICKET_DUPLICATE_DETECTION_TEAMS_CHAT = "TicketDuplicateDetectionTeamsChat";
        /// <summary>
        /// Stored as "TicketMergeDupForSameContact".
        /// </summary>
        public static readonly string TICKET_MERGE_DUPLICATES_FOR_SAME_CONTACT = "TicketMergeDupForSameContact";
        /// <summary>
        /// Parent-child linking for the same customer, a flag separate from merging.
        /// </summary>
        public static readonly string TICKET_PARENT_CHILD_LINK_SAME_CUSTOMER = "TicketParentChildLinkSameCustomer";
        /// <summary>
        /// The outage threshold and the outage-detection flag are two keys. The threshold's text
        /// says minutes.
        /// </summary>
        public static readonly string TICKET_DETECT_POTENTIAL_SERVICE_OUTAGE_THRESHOLD_IN_MIN = "TicketDetectPotentialServiceOutageThresholdInMin";
        public static readonly string TICKET_DETECT_POTENTIAL_SERVICE_OUTAGE = "TicketDetectPotentialServiceOutage";
        public static readonly string TICKET_DUPLICATE_DETECTION_ADD_NOTE = "TicketDuplicateDetectionAddNote";
        public static readonly string TICKET_DUPLICATE_DETECTION_SEND_MESSAGE = "TicketDuplicateDetectionSendMessage";
        /// <summary>
        /// Templates to ignore and companies to ignore are separate keys.
        /// </summary>
        public static readonly string TICKET_DUPLICATE_DETECTION_IGNORE_TEMPLATES = "TicketDuplicateDetectionIgnoreTemplates";
        public static readonly string TICKET_DUPLICATE_DETECTION_IGNORE_COMPANIES = "TicketDuplicateDetectionIgnoreCompanies";
        /// <summary>
        /// After-hours group: model, board, chat, status, priorities and business hours, followed
        /// by the change-status, note and message flags.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_AGENT_MODEL = "BotPolicyTicketAfterHoursAgentModel";
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_BOARD = "BotPolicyTicketAfterHoursBoard";
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_TEAMS_CHAT = "BotPolicyTicketAfterHoursTeamsChat";
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_STATUS = "BotPolicyTicketAfterHoursStatus";
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_PRIORITIES = "BotPolicyTicketAfterHoursPriorities";
        /// <summary>
        /// Business hours held as one stored value. Its format is not set by this class.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_BUSINESS_HOURS = "BotPolicyTicketAfterHoursBusinessHours";
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_CHANGE_STATUS = "BotPolicyTicketAfterHoursChangeStatus";
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_ADD_NOTE = "BotPolicyTicketAfterHoursAddNote";
        public static readonly string BOT_POLICY_TICKET_AFTERHOURS_SEND_MESSAGE = "BotPolicyTicketAfterHoursSendMessage";
        /// <summary>
        /// Security ticket flag. The keys that follow configure the security agent.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY = "BotPolicyTicketSecurity";
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENT_MODEL = "BotPolicyTicketSecurityAgentModel";
        public static readonly string BOT_POLICY_TICKET_SECURITY_TEAMS_CHAT = "BotPolicyTicketSecurityTeamsChat";
        /// <summary>
        /// A second Teams chat for the full feed, separate from BotPolicyTicketSecurityTeamsChat.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_FULL_FEED_TEAMS_CHAT = "BotPolicyTicketSecurityFullFeedTeamsChat";
        /// <summary>
        /// SOC boards, held in one stored value.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_SOC_BOARDS = "BotPolicyTicketSecuritySocBoards";
        /// <summary>
        /// Processing and processed statuses are two keys, one for tickets in progress and one for
        /// finished tickets.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_PROCESSING_STATUS = "BotPolicyTicketSecurityProcessingStatus";
        public static readonly string BOT_POLICY_TICKET_SECURITY_PROCESSED_STATUS = "BotPolicyTicketSecurityProcessedStatus";
        public static readonly string BOT_POLICY_TICKET_SECURITY_SYNC_USER = "BotPolicyTicketSecuritySyncUser";
        public static readonly string BOT_POLICY_TICKET_SECURITY_ADD_NOTE = "BotPolicyTicketSecurityAddNote";
        /// <summary>
        /// The discussion-note and remediation-task flags are separate from the plain add-note
        /// flag.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_ADD_DISCUSSION_NOTE = "BotPolicyTicketSecurityAddDiscussionNote";
        public static readonly string BOT_POLICY_TICKET_SECURITY_ADD_REMEDIATION_TASKS = "BotPolicyTicketSecurityAddRemediationTasks";
        public static readonly string BOT_POLICY_TICKET_SECURITY_SEND_MESSAGE = "BotPolicyTicketSecuritySendMessage";
        /// <summary>
        /// Priorities for security tickets, held in one stored value.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_PRIORITIES = "BotPolicyTicketSecurityPriorities";
        // When true + priority is High/Critical + classifier said 'compromise',
        // synthesize an alert envelope and escalate to enterprise.
        public static readonly string BOT_POLICY_TICKET_SECURITY_ALERT_ON_COMPROMISE_SUSPECTED = "BotPolicyTicketSecurityAlertOnCompromiseSuspected";
        // Evidence/model confidence floors below which the agent flags the ticket
        // rather than acting on its own interpretation.
        public static readonly string BOT_POLICY_TICKET_SECURITY_EVIDENCE_SCORE_MIN = "BotPolicyTicketSecurityEvidenceScoreMin";
        /// <summary>
        /// A second floor beside the evidence score. The two are separate keys, so each can be
        /// tuned alone.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_MODEL_CONFIDENCE_MIN = "BotPolicyTicketSecurityModelConfidenceMin";
        // Agentic tool-use analysis for security tickets.
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_ANALYSIS = "BotPolicyTicketSecurityAgenticAnalysis";
        // Shadow mode: run agentic analysis without writing to the ticket.
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_ANALYSIS_SHADOW_MODE = "BotPolicyTicketSecurityAgenticAnalysisShadowMode";
        /// <summary>
        /// Per-run limits for the security agent: iterations, tool calls, timeout minutes, total
        /// tokens and output tokens. The general pipeline further down has its own caps with
        /// different text.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_ITERATIONS = "BotPolicyTicketSecurityAgenticMaxIterations";
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_TOOL_CALLS = "BotPolicyTicketSecurityAgenticMaxToolCalls";
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_TIMEOUT_MINUTES = "BotPolicyTicketSecurityAgenticTimeoutMinutes";
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_TOTAL_TOKENS = "BotPolicyTicketSecurityAgenticMaxTotalTokens";
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_OUTPUT_TOKENS = "BotPolicyTicketSecurityAgenticMaxOutputTokens";
        /// <summary>
        /// Whether shadow results are posted to Teams. The agentic Teams chat key that follows
        /// names where they go.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_POST_SHADOW_TO_TEAMS = "BotPolicyTicketSecurityAgenticPostShadowToTeams";
        public static readonly string BOT_POLICY_TICKET_SECURITY_AGENTIC_TEAMS_CHAT = "BotPolicyTicketSecurityAgenticTeamsChat";
        // Generalized ticket pipeline agentic mode.
        // Distinct from BOT_POLICY_TICKET_SECURITY_AGENTIC_*; applies to every ticket
        // type the bot processes.
        public static readonly string BOT_POLICY_TICKET_PIPELINE_AGENTIC = "BotPolicyTicketPipelineAgentic";
        /// <summary>
        /// Shadow flag for the general pipeline, separate from the security agent's shadow flag.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_PIPELINE_AGENTIC_SHADOW_MODE = "BotPolicyTicketPipelineAgenticShadowMode";
        /// <summary>
        /// Orchestrator model and chat keys for the general pipeline.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_ORCHESTRATOR_AGENT_MODEL = "BotPolicyTicketOrchestratorAgentModel";
        public static readonly string BOT_POLICY_TICKET_ORCHESTRATOR_TEAMS_CHAT = "BotPolicyTicketOrchestratorTeamsChat";
        // Per-RUN caps (one ticket -> one orchestrator activation).
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_ITERATIONS_PER_RUN = "BotPolicyTicketAgenticMaxIterationsPerRun";
        /// <summary>
        /// Tool calls, minutes and tokens per run follow the iterations cap, making five run-level
        /// limits that are each separate keys.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_TOOL_CALLS_PER_RUN = "BotPolicyTicketAgenticMaxToolCallsPerRun";
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_MINUTES_PER_RUN = "BotPolicyTicketAgenticMaxMinutesPerRun";
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_TOKENS_PER_RUN = "BotPolicyTicketAgenticMaxTokensPerRun";
        /// <summary>
        /// Output tokens are limited per turn, a finer unit than the per-run caps above.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_OUTPUT_TOKENS_PER_TURN = "BotPolicyTicketAgenticMaxOutputTokensPerTurn";
        // Per-TICKET budget (one ticket may be re-evaluated many times over its
        // lifetime).
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_TOKENS_PER_TICKET = "BotPolicyTicketAgenticMaxTokensPerTicket";
        /// <summary>
        /// Per-ticket tool calls and minutes join the per-ticket token budget. These limits span
        /// every run on one ticket.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_TOOL_CALLS_PER_TICKET = "BotPolicyTicketAgenticMaxToolCallsPerTicket";
        public static readonly string BOT_POLICY_TICKET_AGENTIC_MAX_MINUTES_PER_TICKET = "BotPolicyTicketAgenticMaxMinutesPerTicket";
        /// <summary>
        /// After-hours escalation flag, chat and delay. The delay is stored as
        /// "BotPolicyAfterHoursEscalationMinBefore".
        /// </summary>
        public static readonly string BOT_POLICY_AFTERHOURS_ESCALATION = "BotPolicyAfterHoursEscalation";
        public static readonly string BOT_POLICY_AFTERHOURS_ESCALATION_TEAMS_CHAT = "BotPolicyAfterHoursEscalationTeamsChat";
        public static readonly string BOT_POLICY_AFTERHOURS_ESCALATION_MINUTES_BEFORE_ESCALATION = "BotPolicyAfterHoursEscalationMinBefore";
        /// <summary>
        /// Planner group: board, model and chat, then task, budget, status, note and message flags,
        /// then the template scopes.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_PLANNER_BOARD = "BotPolicyTicketPlannerBoard";
        public static readonly string BOT_POLICY_TICKET_PLANNER_AGENT_MODEL = "BotPolicyTicketPlannerAgentModel";
        public static readonly string BOT_POLICY_TICKET_PLANNER_TEAMS_CHAT = "BotPolicyTicketPlannerTeamsChat";
        public static readonly string BOT_POLICY_TICKET_PLANNER_ADD_TASK = "BotPolicyTicketPlannerAddTask";
        public static readonly string BOT_POLICY_TICKET_PLANNER_ADD_BUDGET = "BotPolicyTicketPlannerAddBudget";
        public static readonly string BOT_POLICY_TICKET_PLANNER_CHANGE_STATUS = "BotPolicyTicketPlannerChangeStatus";
        public static readonly string BOT_POLICY_TICKET_PLANNER_ADD_NOTE = "BotPolicyTicketPlannerAddNote";
        public static readonly string BOT_POLICY_TICKET_PLANNER_SEND_MESSAGE = "BotPolicyTicketPlannerSendMessage";
        /// <summary>
        /// The stored text adds "Allow" ("BotPolicyTicketPlannerAllowCompanyTemplates"), which the
        /// constant omits. The global templates key follows the same pattern.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_PLANNER_COMPANY_TEMPLATES = "BotPolicyTicketPlannerAllowCompanyTemplates";
        public static readonly string BOT_POLICY_TICKET_PLANNER_GLOBAL_TEMPLATES = "BotPolicyTicketPlannerAllowGlobalTemplates";
        /// <summary>
        /// Templates across all boards, a flag separate from the company and global template flags.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_PLANNER_TEMPLATES_ALL_BOARDS = "BotPolicyTicketPlannerTemplatesAllBoards";
        /// <summary>
        /// QA group: the board, model, chat and completed status come first.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_QA_BOARD = "BotPolicyTicketQaBoard";
        public static readonly string BOT_POLICY_TICKET_QA_AGENT_MODEL = "BotPolicyTicketQaAgentModel";
        public static readonly string BOT_POLICY_TICKET_QA_TEAMS_CHAT = "BotPolicyTicketQaTeamsChat";
        public static readonly string BOT_POLICY_TICKET_QA_COMPLETED_STATUS = "BotPolicyTicketQaCompletedStatus";
        /// <summary>
        /// Closed and cycle-back each pair a change flag with a target-status key.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_QA_CLOSED_STATUS_CHANGE = "BotPolicyTicketQaClosedStatusChange";
        public static readonly string BOT_POLICY_TICKET_QA_CLOSED_STATUS = "BotPolicyTicketQaClosedStatus";
        public static readonly string BOT_POLICY_TICKET_QA_CYCLEBACK_STATUS_CHANGE = "BotPolicyTicketQaCycleBackStatusChange";
        public static readonly string BOT_POLICY_TICKET_QA_CYCLEBACK_STATUS = "BotPolicyTicketQaCycleBackStatus";
        /// <summary>
        /// Eight QA check flags follow: tasks, times, work, user, sensitive, other, VIP status and
        /// client called tech.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_TASKS = "BotPolicyTicketQaReviewTasks";
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_TIMES = "BotPolicyTicketQaReviewTimes";
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_WORK = "BotPolicyTicketQaReviewWork";
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_USER = "BotPolicyTicketQaReviewUser";
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_SENSITIVE = "BotPolicyTicketQaReviewSensitive";
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_OTHER = "BotPolicyTicketQaReviewOther";
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_VIP_STATUS = "BotPolicyTicketQaReviewVipStatus";
        public static readonly string BOT_POLICY_TICKET_QA_REVIEW_CLIENT_CALLED_TECH = "BotPolicyTicketQaReviewClientCalledTech";
        public static readonly string BOT_POLICY_TICKET_QA_ADD_NOTE = "BotPolicyTicketQaAddNote";
        public static readonly string BOT_POLICY_TICKET_QA_SEND_MESSAGE = "BotPolicyTicketQaSendMessage";
        public static readonly string BOT_POLICY_TICKET_QA_REMOVE_UPCOMING_SCHEDULES = "BotPolicyTicketQaRemoveUpcomingSchedules";
        /// <summary>
        /// Add-on QA keys: enable flag, status, note flag and Teams chat, each with its own text.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_ENABLED = "BotPolicyTicketQaAddOnReviewEnabled";
        public static readonly string BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_STATUS = "BotPolicyTicketQaAddOnReviewStatus";
        public static readonly string BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_ADD_NOTE = "BotPolicyTicketQaAddOnReviewAddNote";
        public static readonly string BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_TEAMS_CHAT = "BotPolicyTicketQaAddOnReviewTeamsChat";
        /// <summary>
        /// Sales group: status-change flag, model, status and stage, followed by the feature flag,
        /// board and action flags.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SALES_STATUS_CHANGE = "BotPolicyTicketSalesStatusChange";
        public static readonly string BOT_POLICY_TICKET_SALES_AGENT_MODEL = "BotPolicyTicketSalesAgentModel";
        public static readonly string BOT_POLICY_TICKET_SALES_STATUS = "BotPolicyTicketSalesStatus";
        public static readonly string BOT_POLICY_TICKET_SALES_STAGE = "BotPolicyTicketSalesStage";
        /// <summary>
        /// Stored as "BotPolicyTicketReviewSales".
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SALES = "BotPolicyTicketReviewSales";
        public static readonly string BOT_POLICY_TICKET_SALES_BOARD = "BotPolicyTicketSalesBoard";
        public static readonly string BOT_POLICY_TICKET_SALES_ADD_NOTE = "BotPolicyTicketSalesAddNote";
        /// <summary>
        /// Adding an opportunity is an action flag that only the sales group has.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SALES_ADD_OPPORTUNITY = "BotPolicyTicketSalesAddOpportunity";
        public static readonly string BOT_POLICY_TICKET_SALES_SEND_MESSAGE = "BotPolicyTicketSalesSendMessage";
        public static readonly string BOT_POLICY_TICKET_SALES_TEAMS_CHAT = "BotPolicyTicketSalesTeamsChat";
        /// <summary>
        /// Scheduling group: enable flag, model, skill-based owner assignment, test mode with its
        /// own chat, and org scope.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SCHEDULING_GROUP_ENABLED = "BotPolicyTicketSchedulingGroupEnabled";
        /// <summary>
        /// The stored text includes "Group" ("BotPolicyTicketSchedulingGroupAgentModel"), which the
        /// constant name omits.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SCHEDULING_AGENT_MODEL = "BotPolicyTicketSchedulingGroupAgentModel";
        public static readonly string BOT_POLICY_TICKET_SCHEDULING_SKILL_BASED_OWNER_ASSIGNMENT = "BotPolicyTicketSchedulingSkillBasedOwnerAssignment";
        public static readonly string BOT_POLICY_TICKET_SCHEDULING_GROUP_TEST_MODE = "BotPolicyTicketSchedulingGroupTestMode";
        public static readonly string BOT_POLICY_TICKET_SCHEDULING_GROUP_TEST_MODE_TEAMS_CHAT = "BotPolicyTicketSchedulingGroupTestModeTeamsChat";
        /// <summary>
        /// An all-orgs flag and an org list, two keys that together set the scope.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SCHEDULING_GROUP_ALL_ORGS = "BotPolicyTicketSchedulingGroupAllOrgs";
        public static readonly string BOT_POLICY_TICKET_SCHEDULING_GROUP_ORGS = "BotPolicyTicketSchedulingGroupOrgs";
        /// <summary>
        /// Stale-ticket group: enable flag, boards, statuses, chat, Teams and assignee notification
        /// flags, and days.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_STALE_ENABLED = "BotPolicyTicketStaleEnabled";
        public static readonly string BOT_POLICY_TICKET_STALE_BOARDS = "BotPolicyTicketStaleBoards";
        public static readonly string BOT_POLICY_TICKET_STALE_STATUSES_TO_PROCESS = "BotPolicyTicketStaleStatusesToProcess";
        public static readonly string BOT_POLICY_TICKET_STALE_TEAMS_CHAT = "BotPolicyTicketStaleTeamsChat";
        public static readonly string BOT_POLICY_TICKET_STALE_SEND_NOTIFICATION_TEAMS = "BotPolicyTicketStaleSendNotificationTeams";
        public static readonly string BOT_POLICY_TICKET_STALE_SEND_MESSAGE_ASSIGNEE = "BotPolicyTicketStaleSendMessageAssignee";
        public static readonly string BOT_POLICY_TICKET_STALE_DAYS = "BotPolicyTicketStaleDays";
        /// <summary>
        /// Sentiment model and board, followed by the negative-sentiment notification flag,
        /// threshold and chat.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SENTIMENT_AGENT_MODEL = "BotPolicyTicketSentimentAgentModel";
        public static readonly string BOT_POLICY_TICKET_SENTIMENT_BOARD = "BotPolicyTicketSentimentBoard";
        public static readonly string BOT_POLICY_SEND_NEGATIVE_SENTIMENT_NOTIFICATION = "BotPolicySendNegativeSentimentNotification";
        /// <summary>
        /// Threshold key. Its scale is not set by this class.
        /// </summary>
        public static readonly string BOT_POLICY_NEGATIVE_SENTIMENT_THRESHOLD = "BotPolicyNegativeSentimentThreshold";
        public static readonly string BOT_POLICY_NEGATIVE_SENTIMENT_TEAMS_CHAT = "BotPolicyNegativeSentimentTeamsChat";
        public static readonly string BOT_POLICY_TICKET_ERROR_TEAMS_CHAT = "BotPolicyTicketErrorTeamsChat";
        public static readonly string BOT_POLICY_TICKET_ERROR_SEND_MESSAGE = "BotPolicyTicketErrorSendMessage";
        public static readonly string BOT_POLICY_TICKET_CREATION_MODIFICATION_AUDIT_TRAIL = "BotPolicyTicketCreationModificationAuditTrail";
        /// <summary>
        /// App manifest file name, ID, _VERSION and data, stored as four keys.
        /// </summary>
        public static readonly string BOT_POLICY_APP_MANIFEST_FILE_NAME = "BotPolicyAppManifestFileName";
        public static readonly string BOT_POLICY_APP_MANIFEST_ID = "BotPolicyAppManifestId";
        public static readonly string BOT_POLICY_APP_MANIFEST_VERSION = "BotPolicyAppManifestVersion";
        public static readonly string BOT_POLICY_APP_MANIFEST_DATA = "BotPolicyAppManifestData";
        /// <summary>
        /// Board-selector group: model, feature flag, update-board flag, chat, statuses, and note
        /// and message flags.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_AGENT_MODEL = "BotPolicyTicketServiceBoardSelectorAgentModel";
        public static readonly string BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR = "BotPolicyTicketServiceBoardSelector";
        public static readonly string BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_UPDATE_BOARD = "BotPolicyTicketServiceBoardSelectorUpdateBoard";
        public static readonly string BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_TEAMS_CHAT = "BotPolicyTicketServiceBoardSelectorTeamsChat";
        public static readonly string BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_STATUSES = "BotPolicyTicketServiceBoardSelectorStatuses";
        public static readonly string BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_ADD_NOTE = "BotPolicyTicketServiceBoardSelectorAddNote";
        public static readonly string BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_SEND_MESSAGE = "BotPolicyTicketServiceBoardSelectorSendMessage";
        /// <summary>
        /// Catch-all group: enable flag, an ID and an exclude ID, boards, chat, a flag for sending
        /// to that chat, and a note flag.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_CATCHALL_ENABLED = "BotPolicyTicketCatchAllEnabled";
        public static readonly string BOT_POLICY_TICKET_CATCHALL_ID = "BotPolicyTicketCatchAllId";
        public static readonly string BOT_POLICY_TICKET_CATCHALL_EXCLUDE_ID = "BotPolicyTicketCatchAllExcludeId";
        public static readonly string BOT_POLICY_TICKET_CATCHALL_BOARDS = "BotPolicyTicketCatchAllBoards";
        public static readonly string BOT_POLICY_TICKET_CATCHALL_TEAMS_CHAT = "BotPolicyTicketCatchAllTeamsChat";
        public static readonly string BOT_POLICY_TICKET_CATCHALL_SEND_TEAMS_CHAT = "BotPolicyTicketCatchAllSendTeamsChat";
        public static readonly string BOT_POLICY_TICKET_CATCHALL_ADD_NOTE = "BotPolicyTicketCatchAllAddNote";
        /// <summary>
        /// Metrics tagging: enable flag, boards, and two status lists, one for missed appointments
        /// and one for escalations.
        /// </summary>
        public static readonly string BOT_POLICY_TICKET_METRICS_TAGGING_ENABLED = "BotPolicyTicketMetricsTaggingEnabled";
        public static readonly string BOT_POLICY_TICKET_METRICS_TAGGING_BOARDS = "BotPolicyTicketMetricsTaggingBoards";
        public static readonly string BOT_POLICY_TICKET_METRICS_TAGGING_MISSED_APPOINTMENT_STATUSES = "BotPolicyTicketMetricsTaggingMissedAppointmentStatuses";
        public static readonly string BOT_POLICY_TICKET_METRICS_TAGGING_ESCALATION_STATUSES = "BotPolicyTicketMetricsTaggingEscalationStatuses";
        /// <summary>
        /// New-hire listener: enable flag, chat mappings and model.
        /// </summary>
        public static readonly string BOT_POLICY_NEW_HIRE_LISTENER_ENABLED = "BotPolicyNewHireListenerEnabled";
        public static readonly string BOT_POLICY_NEW_HIRE_LISTENER_CHAT_MAPPINGS = "BotPolicyNewHireListenerChatMappings";
        public static readonly string BOT_POLICY_NEW_HIRE_AGENT_MODEL = "BotPolicyNewHireAgentModel";

        // Mail Template Settings
        public static readonly string MAIL_TEMPLATE_ENABLED = "EnableLetter";

        // Mailchimp Policy
        public static readonly string MAILCHIMP_POLICY = "MailchimpPolicy";
        /// <summary>
        /// Encrypted under MAILCHIMP_POLICY and in SecretKeys. The list keys below are plain.
        /// </summary>
        public static readonly string MAILCHIMP_POLICY_API_KEY = "MailchimpPolicyApiKey";
        /// <summary>
        /// Three list slots, each with Id, Name and Use keys and the slot number inside the text. A
        /// fourth slot would need three more constants in this same pattern.
        /// </summary>
        public static readonly string MAILCHIMP_POLICY_LIST1_ID = "MailchimpPolicyList1Id";
        public static readonly string MAILCHIMP_POLICY_LIST1_NAME = "MailchimpPolicyList1Name";
        public static readonly string MAILCHIMP_POLICY_LIST1_USE = "MailchimpPolicyList1Use";
        public static readonly string MAILCHIMP_POLICY_LIST2_ID = "MailchimpPolicyList2Id";
        public static readonly string MAILCHIMP_POLICY_LIST2_NAME = "MailchimpPolicyList2Name";
        public static readonly string MAILCHIMP_POLICY_LIST2_USE = "MailchimpPolicyList2Use";
        public static readonly string MAILCHIMP_POLICY_LIST3_ID = "MailchimpPolicyList3Id";
        public static readonly string MAILCHIMP_POLICY_LIST3_NAME = "MailchimpPolicyList3Name";
        public static readonly string MAILCHIMP_POLICY_LIST3_USE = "MailchimpPolicyList3Use";

        // Products, Offers and Service Levels
        public static readonly string MICROSOFT_PRODUCTS = "MicrosoftProducts";
        /// <summary>
        /// Offers key, stored as "O365Offers".
        /// </summary>
        public static readonly string OFFICE365_OFFERS = "O365Offers";
        /// <summary>
        /// Same text "NotesPolicy" as DOCUMENTATION_NOTES_POLICY further down, so both constants
        /// name one stored policy.
        /// </summary>
        public static readonly string NOTES_POLICY = "NotesPolicy";
        /// <summary>
        /// The Windows agent and service levels entries are top-level keys with no sub-keys
        /// declared here.
        /// </summary>
        public static readonly string WINDOWS_AGENT_POLICY = "WindowsAgentPolicy";
        public static readonly string SERVICE_LEVELS = "ServiceLevels";

        // Web Policy
        public static readonly string WEB_POLICY = "WebPolicy";
        /// <summary>
        /// Stored as "LetsEncryptEmail" under the web policy. The portal certificate policy further
        /// down uses its own bare "Email".
        /// </summary>
        public static readonly string WEB_POLICY_LETS_ENCRYPT_EMAIL = "LetsEncryptEmail";
        /// <summary>
        /// The WORDPRESS rewrite-rules key is separate from the general "UrlRewriteRules" key
        /// further down.
        /// </summary>
        public static readonly string WEB_POLICY_WORDPRESS_URL_REWRITE_RULES = "WordpressUrlRewriteRules";
        /// <summary>
        /// Parking settings: add-page flag, token flag, page name and page content.
        /// </summary>
        public static readonly string WEB_POLICY_PARKING_ADD_PARKING_PAGE = "AddParkingPage";
        public static readonly string WEB_POLICY_PARKING_ENABLE_PARKING_TOKENS = "EnableParkingPageTokens";
        public static readonly string WEB_POLICY_PARKING_PAGE_NAME = "ParkingPageName";
        public static readonly string WEB_POLICY_PARKING_PAGE_CONTENT = "ParkingPageContent";
        public static readonly string WEB_POLICY_PUBLISHING_PROFILE = "PublishingProfile";
        public static readonly string WEB_POLICY_DEFAULTS_HOSTNAME = "HostName";
        public static readonly string WEB_POLICY_DEFAULTS_DOCUMENTS = "DefaultDocuments";
        /// <summary>
        /// General web flags, from write permissions through send-errors-to-browser. Each is one
        /// key, and none has a default here.
        /// </summary>
        public static readonly string WEB_POLICY_GENERAL_ENABLE_WRITE_PERMISSIONS = "EnableWritePermissions";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_DIRECTORY_BROWSING = "EnableDirectoryBrowsing";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_PARENT_PATHS = "EnableParentPaths";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_DEDICATED_POOL = "EnableDedicatedPool";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_ANONYMOUS_ACCESS = "EnableAnonymousAccess";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_WINDOWS_AUTH = "EnableWindowsAuthentication";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_BASIC_AUTH = "EnableBasicAuthentication";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_STATIC_COMPRESSION = "EnableStaticCompression";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_DYNAMIC_COMPRESSION = "EnableDynamicCompression";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_CPU_THROTTLING = "EnableCpuThrottling";
        public static readonly string WEB_POLICY_GENERAL_ENABLE_SEND_ERRORS_TO_BROWSER = "EnableSendErrorsToBrowser";
        public static readonly string WEB_POLICY_GENERAL_INCLUDE_ZONE_TEMPLATE_BY_DEFAULT = "IncludeZoneTemplateByDefault";
        /// <summary>
        /// Four installed flags, for ASP, Perl, Python and cgi-bin.
        /// </summary>
        public static readonly string WEB_POLICY_EXTENSIONS_IS_ASP_INSTALLED = "AspInstalled";
        public static readonly string WEB_POLICY_EXTENSIONS_IS_PERL_INSTALLED = "PerlInstalled";
        public static readonly string WEB_POLICY_EXTENSIONS_IS_PYTHON_INSTALLED = "PythonInstalled";
        public static readonly string WEB_POLICY_EXTENSIONS_IS_CGIBIN_INSTALLED = "CgiBinInstalled";
        /// <summary>
        /// The ASP.NET and PHP keys hold what their constants call an installed version. They are
        /// stored as "AspNetInstalled" and "PhpInstalled".
        /// </summary>
        public static readonly string WEB_POLICY_EXTENSIONS_ASPNET_INSTALLED_VERSION = "AspNetInstalled";
        public static readonly string WEB_POLICY_EXTENSIONS_PHP_INSTALLED_VERSION = "PhpInstalled";
        /// <summary>
        /// Policy keys for the anonymous account, the virtual directory name, and the secured
        /// folder's user, password and group.
        /// </summary>
        public static readonly string WEB_POLICY_POLICIES_ANONYMOUS_ACCOUNT_NAME = "AnonymousAccountPolicy";
        public static readonly string WEB_POLICY_POLICIES_VIRTUAL_DIR_NAME = "VirtDirNamePolicy";
        /// <summary>
        /// The stored text "SecuredUserNamePolicy" differs from the SEC_FOLDER wording of the
        /// constant name.
        /// </summary>
        public static readonly string WEB_POLICY_POLICIES_SEC_FOLDER_NAME = "SecuredUserNamePolicy";
        public static readonly string WEB_POLICY_POLICIES_SEC_FOLDER_PASSWORD = "SecuredUserPasswordPolicy";
        public static readonly string WEB_POLICY_POLICIES_SEC_FOLDER_GROUP_NAME = "SecuredGroupNamePolicy";
        /// <summary>
        /// Root folder key, stored as "BelneTiaFolder".
        /// </summary>
        public static readonly string WEB_POLICY_FOLDERS_ROOT = "BelneTiaFolder";
        /// <summary>
        /// The logs, data and PHP folders are separate keys.
        /// </summary>
        public static readonly string WEB_POLICY_FOLDERS_LOGS = "WebLogsFolder";
        public static readonly string WEB_POLICY_FOLDERS_DATA = "WebDataFolder";
        public static readonly string WEB_POLICY_FOLDERS_PHP = "WebPHPLogsAndSessionsFolder";
        public static readonly string WEB_POLICY_FOLDERS_RANDOMIZE_DOMAIN_STRING = "AddRandomDomainString";
        /// <summary>
        /// Custom headers, common headers and URL rewrite rules are three keys.
        /// </summary>
        public static readonly string WEB_POLICY_CUSTOM_HEADERS = "CustomHeaders";
        public static readonly string WEB_POLICY_COMMON_HEADERS = "CommonHeaders";
        public static readonly string WEB_POLICY_URL_REWRITE_RULES = "UrlRewriteRules";
        /// <summary>
        /// The deploy publishing and remote management password policies are separate keys.
        /// </summary>
        public static readonly string WEB_POLICY_DEPLOY_PUBLISHING_PASSWORD = "DeployPublishingPasswordPolicy";
        public static readonly string WEB_POLICY_REMOTE_MANAGEMENT_PASSWORD = "RemoteManagementPasswordPolicy";
        /// <summary>
        /// File manager editable extensions and an IIS request-filtering flag.
        /// </summary>
        public static readonly string WEB_POLICY_FILE_MANAGER_EDITABLE_EXTENSIONS = "FileManagerEditableExtensions";
        public static readonly string WEB_POLICY_FILE_MANAGER_DISABLE_IIS_REQUEST_FILTERING = "FileManagerDisableIISRequestFiltering";

        // Chat Beacon
        public static readonly string CHAT_BEACON_POLICY = "ChatBeaconPolicy";
        /// <summary>
        /// Stored as "ChatBeaconPolicyWebDavPortal".
        /// </summary>
        public static readonly string CHAT_BEACON_POLICY_WEB_DAV_PORTAL = "ChatBeaconPolicyWebDavPortal";
        /// <summary>
        /// Chat enable flag, integration script tag, and the pre-chat and post-chat survey skip
        /// flags.
        /// </summary>
        public static readonly string CHAT_BEACON_POLICY_CHAT_ENABLED = "ChatEnabled";
        public static readonly string CHAT_BEACON_POLICY_INTEGRATION_SCRIPT_TAG = "IntegrationScriptTag";
        public static readonly string CHAT_BEACON_POLICY_SKIP_PRE_CHAT_SURVEY = "SkipPreChatSurvey";
        public static readonly string CHAT_BEACON_POLICY_SKIP_POST_CHAT_SURVEY = "SkipPostChatSurvey";
        //beacon variables
        public static readonly string CHAT_BEACON_POLICY_SITE_VARIABLE_USERNAME = "SiteVariableUsername";
        /// <summary>
        /// Site variable keys for email, full name, phone, login name, display name and account
        /// name, following the username key.
        /// </summary>
        public static readonly string CHAT_BEACON_POLICY_SITE_VARIABLE_EMAIL = "SiteVariableEmail";
        public static readonly string CHAT_BEACON_POLICY_SITE_VARIABLE_FULL_NAME = "SiteVariableFullName";
        public static readonly string CHAT_BEACON_POLICY_SITE_VARIABLE_PHONE = "SiteVariablePhone";
        public static readonly string CHAT_BEACON_POLICY_SITE_VARIABLE_LOGIN_NAME = "SiteVariableLoginName";
        public static readonly string CHAT_BEACON_POLICY_SITE_VARIABLE_DISPLAY_NAME = "SiteVariableDisplayName";
        public static readonly string CHAT_BEACON_POLICY_SITE_VARIABLE_ACCOUNT_NAME = "SiteVariableAccountName";
        /// <summary>
        /// Lower-case texts named as URL parameters, unlike the PascalCase survey-skip keys above.
        /// </summary>
        public static readonly string ChatBeaconPolicy_UrlParam_SkipPreChat = "skipprechat";
        public static readonly string ChatBeaconPolicy_UrlParam_SkipPostChat = "skippostchat";

        // Widget Settings
        public static readonly string WIDGET_SETTINGS = "WidgetSettings";
        /// <summary>
        /// Accounts widget flags for the count, the statuses, the roles and the by-type options.
        /// </summary>
        public static readonly string WIDGET_ACCOUNTS_SHOW_NUMBER_OF_ACCOUNTS = "AccountsShowNumberOfAccounts";
        public static readonly string WIDGET_ACCOUNTS_SHOW_ACTIVE_STATUS = "AccountsShowActiveStatus";
        public static readonly string WIDGET_ACCOUNTS_SHOW_SUSPENDED_STATUS = "AccountsShowSuspendedStatus";
        public static readonly string WIDGET_ACCOUNTS_SHOW_CANCELLED_STATUS = "AccountsShowCancelledStatus";
        public static readonly string WIDGET_ACCOUNTS_SHOW_CUSTOMER_ROLE = "AccountsShowCustomerRole";
        public static readonly string WIDGET_ACCOUNTS_SHOW_RESELLER_ROLE = "AccountsShowResellerRole";
        public static readonly string WIDGET_ACCOUNTS_SHOW_BY_TYPE_OPTIONS = "AccountsShowByTypeOptions";

        /// <summary>
        /// Single-account widget flags, one per section shown.
        /// </summary>
        public static readonly string WIDGET_ACCOUNT_SHOW_SUBSCRIPTIONS = "AccountShowSubscriptions";
        public static readonly string WIDGET_ACCOUNT_SHOW_HOSTING_SPACES = "AccountShowHostingSpaces";
        public static readonly string WIDGET_ACCOUNT_SHOW_SPACE_STATISTICS = "AccountShowSpaceStatistics";
        public static readonly string WIDGET_ACCOUNT_SHOW_SPACE_ADDONS = "AccountShowSpaceAddons";
        public static readonly string WIDGET_ACCOUNT_SHOW_PEERS = "AccountShowPeers";
        public static readonly string WIDGET_ACCOUNT_SHOW_PEER_ROLES = "AccountShowPeerRoles";
        public static readonly string WIDGET_ACCOUNT_SHOW_PEER_INVITATIONS = "AccountShowPeerInvitations";
        public static readonly string WIDGET_ACCOUNT_SHOW_SCHEDULED_TASKS = "AccountShowScheduledTasks";
        public static readonly string WIDGET_ACCOUNT_SHOW_RUNNING_TASKS = "AccountShowRunningTasks";
        public static readonly string WIDGET_ACCOUNT_SHOW_EMAIL_ROUTES = "AccountShowEmailRoutes";
        public static readonly string WIDGET_ACCOUNT_SHOW_AUDIT_LOG = "AccountShowAuditLog";
        /// <summary>
        /// Stored as "AccountShowTelrivan".
        /// </summary>
        public static readonly string WIDGET_ACCOUNT_SHOW_TELRIVAN = "AccountShowTelrivan";
        public static readonly string WIDGET_ACCOUNT_SHOW_DOMAINS = "AccountShowDomains";

        /// <summary>
        /// Page sizes for top customers, top tickets by type and employees. No defaults are
        /// declared here.
        /// </summary>
        public static readonly string WIDGET_TICKETS_TOP_CUSTOMERS_PAGE_SIZE = "TopCustomersByTicketsPageSize";
        public static readonly string WIDGET_TICKETS_TOP_TICKETS_BY_TYPE_PAGE_SIZE = "TopTicketsByTypePageSize";
        public static readonly string WIDGET_TICKETS_EMPLOYEE_PAGE_SIZE = "EmployeePageSize";
        /// <summary>
        /// Two refresh-time keys, one general and one for customers.
        /// </summary>
        public static readonly string WIDGET_TICKETS_REFRESH_TIME = "TicketsRefreshTime";
        public static readonly string WIDGET_TICKETS_REFRESH_TIME_CUSTOMERS = "TicketsRefreshTimeCustomers";
        /// <summary>
        /// Follow-up threshold and old-ticket age in days for the service watch widget.
        /// </summary>
        public static readonly string WIDGET_SERVICE_WATCH_FOLLOW_UP_THRESHOLD = "ServiceWatchFollowUpThreshold";
        public static readonly string WIDGET_SERVICE_WATCH_OLD_TICKET_AGE_DAYS = "ServiceWatchOldTicketAgeDays";

        /// <summary>
        /// Two grid settings keys, one for each number in the text, 12 and 24.
        /// </summary>
        public static readonly string WIDGET_GRID_SETTINGS_12 = "GridSettings12";
        public static readonly string WIDGET_GRID_SETTINGS_24 = "GridSettings24";

        /// <summary>
        /// Display flags, one per widget, from account information through service watch.
        /// </summary>
        public static readonly string WIDGET_DISPLAY_ACCOUNT_INFORMATION = "DisplayAccountInformation";
        public static readonly string WIDGET_DISPLAY_ACCOUNTS = "DisplayAccounts";
        public static readonly string WIDGET_DISPLAY_ACCOUNT = "DisplayAccount";
        public static readonly string WIDGET_DISPLAY_HOSTING_SPACES = "DisplayHostingSpaces";
        public static readonly string WIDGET_DISPLAY_TICKETS = "DisplayTickets";
        public static readonly string WIDGET_DISPLAY_MICROSOFT_LINKS = "DisplayMicrosoftLinks";
        public static readonly string WIDGET_DISPLAY_TOP_CUSTOMERS_BY_TICKETS = "DisplayTopCustomersByTickets";
        public static readonly string WIDGET_DISPLAY_TOP_TICKETS_BY_TYPE = "DisplayTopTicketsByType";
        public static readonly string WIDGET_DISPLAY_SLA = "DisplaySla";
        public static readonly string WIDGET_DISPLAY_EMPLOYEES = "DisplayEmployees";
        public static readonly string WIDGET_DISPLAY_EMPLOYEES_TIMECARD = "DisplayEmployeesTimecard";
        public static readonly string WIDGET_DISPLAY_DOCUMENTATION = "DisplayDocumentation";
        public static readonly string WIDGET_DISPLAY_SMILE_BACK = "DisplaySmileBack";
        public static readonly string WIDGET_DISPLAY_HYPERV = "DisplayHyperV";
        public static readonly string WIDGET_DISPLAY_ORGANIZATIONS = "DisplayOrganizations";
        public static readonly string WIDGET_DISPLAY_SCHEDULED_TASKS = "DisplayScheduledTasks";
        public static readonly string WIDGET_DISPLAY_WEB = "DisplayWeb";
        public static readonly string WIDGET_DISPLAY_DATABASES = "DisplayDatabases";
        public static readonly string WIDGET_DISPLAY_MAIL = "DisplayMail";
        public static readonly string WIDGET_DISPLAY_DOMAINS = "DisplayDomains";
        public static readonly string WIDGET_DISPLAY_ONBOARDING = "DisplayOnBoarding";
        public static readonly string WIDGET_DISPLAY_SENTIMENT_GRADING = "DisplaySentimentGrading";
        public static readonly string WIDGET_DISPLAY_SERVICE_WATCH = "DisplayServiceWatch";

        public static readonly string WIDGET_ACCOUNT_INFORMATION_SHOW_ACCOUNT_DATA = "AccountInformationShowAccountData";

        /// <summary>
        /// Documentation widget flags: assets, authorizer settings, certificates, notes, photos,
        /// passwords, PAM and PAM history.
        /// </summary>
        public static readonly string WIDGET_DOCUMENTATION_SHOW_ASSETS = "DocumentationShowAssets";
        public static readonly string WIDGET_DOCUMENTATION_SHOW_AUTHORIZER_SETTINGS = "DocumentationShowAuthorizerSettings";
        public static readonly string WIDGET_DOCUMENTATION_SHOW_CERTIFICATES = "DocumentationShowCertificates";
        public static readonly string WIDGET_DOCUMENTATION_SHOW_NOTES = "DocumentationShowNotes";
        public static readonly string WIDGET_DOCUMENTATION_SHOW_PHOTOS = "DocumentationShowPhotos";
        public static readonly string WIDGET_DOCUMENTATION_SHOW_PASSWORDS = "DocumentationShowPasswords";
        public static readonly string WIDGET_DOCUMENTATION_SHOW_PAM = "DocumentationShowPAM";
        public static readonly string WIDGET_DOCUMENTATION_SHOW_PAM_HISTORY = "DocumentationShowPAMHistory";

        /// <summary>
        /// Three SMILE_BACK widget flags: net CSAT score, the SHOW_REVIEWS list and survey response
        /// rate.
        /// </summary>
        public static readonly string WIDGET_SMILE_BACK_SHOW_NET_CSAT_SCORE = "SmileBackShowNetCSATScore";
        public static readonly string WIDGET_SMILE_BACK_SHOW_REVIEWS = "SmileBackShowReviews";
        public static readonly string WIDGET_SMILE_BACK_SHOW_SURVEY_RESPONSE_RATE = "SmileBackShowSurveyResponseRate";

        /// <summary>
        /// Hyper-V widget flags for VPS, RAM, HDD, CPU, virtual machines, virtual network and audit
        /// logs.
        /// </summary>
        public static readonly string WIDGET_HYPER_V_SHOW_VPS = "HyperVShowVPS";
        public static readonly string WIDGET_HYPER_V_SHOW_RAM = "HyperVShowRAM";
        public static readonly string WIDGET_HYPER_V_SHOW_HDD = "HyperVShowHDD";
        public static readonly string WIDGET_HYPER_V_SHOW_CPU = "HyperVShowCPU";
        public static readonly string WIDGET_HYPER_V_SHOW_VIRTUAL_MACHINES = "HyperVShowVirtualMachines";
        public static readonly string WIDGET_HYPER_V_SHOW_VIRTUAL_NETWORK = "HyperVShowVirtualNetwork";
        public static readonly string WIDGET_HYPER_V_SHOW_AUDIT_LOGS = "HyperVShowAuditLogs";

        /// <summary>
        /// Scheduled task counters (total, failed, running, completed) and a diagram flag.
        /// </summary>
        public static readonly string WIDGET_SCHEDULED_TASKS_TOTAL = "ScheduledTasksTotal";
        public static readonly string WIDGET_SCHEDULED_TASKS_FAILED = "ScheduledTasksFailed";
        public static readonly string WIDGET_SCHEDULED_TASKS_RUNNING = "ScheduledTasksRunning";
        public static readonly string WIDGET_SCHEDULED_TASKS_COMPLETED = "ScheduledTasksCompleted";
        public static readonly string WIDGET_SCHEDULED_TASKS_DIAGRAM = "ScheduledTasksDiagram";

        /// <summary>
        /// Web widget flags for websites, IP addresses, FTP accounts and the file manager.
        /// </summary>
        public static readonly string WIDGET_WEB_SHOW_WEBSITES = "WebShowWebsites";
        public static readonly string WIDGET_WEB_SHOW_IP_ADDRESSES = "WebShowIpAddresses";
        public static readonly string WIDGET_WEB_SHOW_FTP_ACCOUNTS = "WebShowFtpAccounts";
        public static readonly string WIDGET_WEB_SHOW_FILE_MANAGER = "WebShowFileManager";

        /// <summary>
        /// Database widget flags per engine and platform, plus one for ODBC DSNs.
        /// </summary>
        public static readonly string WIDGET_DATABASES_SHOW_SQL_SERVER = "DatabasesShowSqlServer";
        public static readonly string WIDGET_DATABASES_SHOW_SQL_SERVER_LINUX = "DatabasesShowSqlServerLinux";
        public static readonly string WIDGET_DATABASES_SHOW_MY_SQL = "DatabasesShowMySql";
        public static readonly string WIDGET_DATABASES_SHOW_MY_SQL_LINUX = "DatabasesShowMySqlLinux";
        /// <summary>
        /// Stored as "DatabasesShowOdbcDsn".
        /// </summary>
        public static readonly string WIDGET_DATABASES_SHOW_ODBC_DSNS = "DatabasesShowOdbcDsn";

        /// <summary>
        /// Mail widget flags for accounts, aliases, groups, lists and domains.
        /// </summary>
        public static readonly string WIDGET_MAIL_SHOW_ACCOUNTS = "MailShowAccounts";
        public static readonly string WIDGET_MAIL_SHOW_MAIL_ALIASES = "MailShowMailAliases";
        public static readonly string WIDGET_MAIL_SHOW_GROUPS = "MailShowGroups";
        public static readonly string WIDGET_MAIL_SHOW_LISTS = "MailShowLists";
        public static readonly string WIDGET_MAIL_SHOW_DOMAINS = "MailShowDomains";

        /// <summary>
        /// Domain widget flags, including the expiring and invalid-DNS lists.
        /// </summary>
        public static readonly string WIDGET_DOMAINS_SHOW_DOMAINS = "DomainsShowDomains";
        public static readonly string WIDGET_DOMAINS_SHOW_SUB_DOMAINS = "DomainsShowSubDomains";
        public static readonly string WIDGET_DOMAINS_SHOW_EXPIRING_DOMAINS = "DomainsShowExpiringDomains";
        public static readonly string WIDGET_DOMAINS_SHOW_DOMAINS_WITH_INVALID_DNS = "DomainsShowDomainsWithInvalidDns";

        // ------ # CYNEDEX Policies - Space / Hosting Settings / BRILALIN Controls ###########################################
        public static readonly string TalleRex_POLICY = "TalleRexPolicy";
        /// <summary>
        /// Self-created users flag under TalleRex_POLICY. Like the session auth limit after it, it
        /// has no default here.
        /// </summary>
        public static readonly string TalleRex_POLICY_SELF_CREATED_USERS_ENABLED = "SelfCreatedUsersEnabled";
        public static readonly string TalleRex_POLICY_SESSION_AUTH_LIMIT = "SessionAuthLimit";
        /// <summary>
        /// Encrypted and in SecretKeys. The encryption list joins it with TalleRex_POLICY, giving
        /// "TalleRexPolicy.ConnectionStringToPwnedPasswordsDatabase", even though this constant's
        /// own prefix is spelled TALLEREX_.
        /// </summary>
        public static readonly string TALLEREX_POLICY_PWNED_DB_CONNECTION_STRING = "ConnectionStringToPwnedPasswordsDatabase";
        /// <summary>
        /// The reminder cap comes as two keys, an enable flag and a count.
        /// </summary>
        public static readonly string TALLEREX_POLICY_MAXIMUM_NUMBER_OF_PASSWORD_RESET_REMINDERS_ENABLED = "MaximumNumberOfPasswordResetRemindersEnabled";
        public static readonly string TALLEREX_POLICY_MAXIMUM_NUMBER_OF_PASSWORD_RESET_REMINDERS = "MaximumNumberOfPasswordResetReminders";
        /// <summary>
        /// Password policy key. The hosted organization and mail groups declare their own password
        /// policy keys.
        /// </summary>
        public static readonly string TALLEREX_POLICY_PASSWORD_POLICY = "PasswordPolicy";
        public static readonly string TALLEREX_POLICY_SHOW_AUDIT_LOG_ARCHIVE_PAGE = "ShowAuditLogArchivePage";
        public static readonly string TALLEREX_POLICY_ALLOW_ONLY_ONE_ORG_PER_SPACE = "AllowOnlyOneOrgPerSpace";

        // Account Profile Policy
        public static readonly string TALLEREX_CUSTOMER_ACCOUNT_PROFILE_POLICY = "CustomerAccountProfilePolicy";
        /// <summary>
        /// Reseller account profile policy, beside the customer one.
        /// </summary>
        public static readonly string TALLEREX_RESELLER_ACCOUNT_PROFILE_POLICY = "ResellerAccountProfilePolicy";

        // Reseller Policy
        public static readonly string TALLEREX_RESELLER_POLICY_HIDE_PEER_ROLES_FOR_RESELLERS = "HidePeerRolesForResellers";
        /// <summary>
        /// Reseller hide flags: peer roles, hosting plans, policies menu, hosting add-ons and the
        /// space add-on quota override.
        /// </summary>
        public static readonly string TALLEREX_RESELLER_POLICY_HIDE_HOSTING_PLANS_FOR_RESELLERS = "HideHostingPlansForResellers";
        public static readonly string TALLEREX_RESELLER_POLICY_HIDE_POLICIES_MENU_FOR_RESELLERS = "HidePoliciesMenuForResellers";

        public static readonly string TALLEREX_RESELLER_POLICY_HIDE_HOSTING_ADDONS_FOR_RESELLERS = "HideHostingAddOnsForResellers";
        public static readonly string TALLEREX_RESELLER_POLICY_HIDE_SPACE_ADDONS_QUOTA_OVERRIDE_FOR_RESELLERS = "HideSpaceAddOnsQuotaOverrideForResellers";

        /// <summary>
        /// Reseller allow flags for template editing, custom plans and customer creation.
        /// </summary>
        public static readonly string TALLEREX_RESELLER_POLICY_ALLOW_RESELLER_TO_EDIT_TEMPLATE = "AllowResellerToEditTemplate";
        public static readonly string TALLEREX_RESELLER_POLICY_ALLOW_RESELLER_TO_CREATE_CUSTOM_PLANS = "AllowResellerToCreateCustomPlans";
        public static readonly string TALLEREX_RESELLER_POLICY_ALLOW_CUSTOMER_CREATION = "AllowCustomerCreation";
        /// <summary>
        /// Flag for listing child customers in parent customer lists.
        /// </summary>
        public static readonly string TALLEREX_RESELLER_POLICY_LIST_CHILD_CUSTOMERS_IN_PARENT_CUSTOMER_LISTS = "ListChildCustomersInParentCustomerLists";

        // Peer Account Policies
        public static readonly string TALLEREX_PEER_ACCOUNT_PROFILE_POLICY = "PeerAccountProfilePolicy";
        /// <summary>
        /// Stored as "HideBuildInCustomerAdminPeerRole".
        /// </summary>
        public static readonly string TALLEREX_ACCOUNT_PROFILE_HIDE_BUILDIN_CUSTOMER_ADMIN_PEER_ROLE = "HideBuildInCustomerAdminPeerRole";

        // Account Profile Policies
        public static readonly string TALLEREX_ACCOUNT_PROFILE_FIRST_NAME_REQUIRED = "FirstNameRequired";
        /// <summary>
        /// Required-field flags for the account profile, one per field, from last name through fax.
        /// </summary>
        public static readonly string TALLEREX_ACCOUNT_PROFILE_LAST_NAME_REQUIRED = "LastNameRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_COMPANY_NAME_REQUIRED = "CompanyNameRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_SUBSCRIBER_NUMBER_REQUIRED = "SubscriberNumberRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_SECONDARY_EMAIL_REQUIRED = "SecondaryEmailRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_ADDRESS_REQUIRED = "AddressRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_CITY_REQUIRED = "CityRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_COUNTRY_REQUIRED = "CountryRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_STATE_REQUIRED = "StateRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_ZIP_REQUIRED = "ZipRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_PRIMARY_PHONE_REQUIRED = "PrimaryPhoneRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_MOBILE_PHONE_REQUIRED = "MobilePhoneRequired";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_FAX_REQUIRED = "FaxRequired";
        /// <summary>
        /// Default keys for mail format, status, login status, summary letter, two-factor provider
        /// and country. Each key's value is the default itself.
        /// </summary>
        public static readonly string TALLEREX_ACCOUNT_PROFILE_DEFAULT_MAIL_FORMAT = "DefaultMailFormat";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_DEFAULT_STATUS = "DefaultStatus";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_DEFAULT_USER_LOGIN_STATUS = "DefaultUserLoginStatus";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_DEFAULT_SEND_ACCOUNT_SUMMARY_LETTER = "DefaultSendAccountSummaryLetter";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_DEFAULT_TWO_FACTOR_PROVIDER = "DefaultTwoFactorProvider";
        public static readonly string TALLEREX_ACCOUNT_PROFILE_DEFAULT_COUNTRY = "DefaultCountry";

        // Scheduled Tasks Parameters
        public static readonly string SCHEDULED_TASKS_PARAMETERS_POLICY = "ScheduledTasksParametersPolicy";
        /// <summary>
        /// Per-task parameter keys under SCHEDULED_TASKS_PARAMETERS_POLICY, one per named task.
        /// </summary>
        public static readonly string SCHEDULED_TASKS_PARAMETERS_AAD_USERS_SYNC_TASK = "AadUsersSyncTask";
        public static readonly string SCHEDULED_TASKS_PARAMETERS_REPAIR_ONEDRIVE_SHORTCUTS_TASK = "RepairOnedriveShortcutsTask";
        public static readonly string SCHEDULED_TASKS_PARAMETERS_INTUNE_SYNC_TASK = "IntuneSyncTask";
        public static readonly string SCHEDULED_TASKS_PARAMETERS_MANAGED_DEVICES_SYNC_TASK = "ManagedDevicesSyncTask";
        public static readonly string SCHEDULED_TASKS_PARAMETERS_ACTIVE_USER_ROLES_COMPLIANCE_CHECK_TASK = "ActiveUserRolesComplianceCheckTask";

        // Space Addons
        public static readonly string TALLEREX_SPACE_ADDONS_POLICY = "SpaceAddonsPolicy";
        /// <summary>
        /// Ticket number enforcement flag for space add-ons.
        /// </summary>
        public static readonly string TALLEREX_SPACE_ADDONS_POLICY_ENFORCE_TICKET_NUMBER = "EnforceTicketNumber";

        // Ip Addresses Synchronization
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY = "IpAddressesSyncPolicy";
        /// <summary>
        /// Enable flag, stored as "IpBanEnabled".
        /// </summary>
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_ENABLED = "IpBanEnabled";
        /// <summary>
        /// Sync flags for unallocated and allocated IP addresses.
        /// </summary>
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_UNALLOCATEDIP = "SyncUnallocatedIp";
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_ALOOCATEDIP = "SyncAllocatedIp";
        /// <summary>
        /// The server address and username are the companions that SecretTargets binds to the
        /// IP-ban password. Neither is encrypted.
        /// </summary>
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_SERVER_ADDRESS = "IpBanServerAddress";
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_USERNAME = "IpBanUsername";
        /// <summary>
        /// Password, encrypted under TALLEREX_IPADDRESSES_SYNC_POLICY and listed in SecretKeys.
        /// </summary>
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_PASSWORD = "IpBanPassword";
        /// <summary>
        /// Stored as "SendNewDeviceIpAddressesToIpBanRealtime".
        /// </summary>
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_NEW_DEVICER_REALTIME = "SendNewDeviceIpAddressesToIpBanRealtime";
        /// <summary>
        /// Expiration flag and days to expire. The day count has no default here.
        /// </summary>
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_ADDRESS_EXPIRATION_ENABLED = "IpAddressExpirationEnabled";
        public static readonly string TALLEREX_IPADDRESSES_SYNC_POLICY_DAYS_TO_EXPIRE = "DaysToExpire";

        //LetsEncrypt
        public static readonly string PORTAL_LETS_ENCRYPT_POLICY = "PortalLetsEncryptPolicy";
        /// <summary>
        /// Bare "Email", told apart from other Email keys only by PORTAL_LETS_ENCRYPT_POLICY.
        /// </summary>
        public static readonly string PORTAL_LETS_ENCRYPT_EMAIL = "Email";

        //Portal
        public static readonly string PORTAL_LETS_ENCRYPT_PORTAL_ENABLED = "PortalEnabled";
        /// <summary>
        /// Portal site keys: name override, HTTPS port and acknowledged flag, following the enable
        /// flag.
        /// </summary>
        public static readonly string PORTAL_LETS_ENCRYPT_PORTAL_SITE_NAME_OVERRIDE = "PortalSiteNameOverride";
        public static readonly string PORTAL_LETS_ENCRYPT_PORTAL_HTTPS_PORT = "PortalHttpsPort";
        public static readonly string PORTAL_LETS_ENCRYPT_PORTAL_ACKNOWLEDGED = "PortalAcknowledged";

        //webdav
        public static readonly string PORTAL_LETS_ENCRYPT_WEBDAV_ENABLED = "WebDavEnabled";
        /// <summary>
        /// WebDAV mirror of the portal keys.
        /// </summary>
        public static readonly string PORTAL_LETS_ENCRYPT_WEBDAV_SITE_NAME_OVERRIDE = "WebDavSiteNameOverride";
        public static readonly string PORTAL_LETS_ENCRYPT_WEBDAV_HTTPS_PORT = "WebDavHttpsPort";
        public static readonly string PORTAL_LETS_ENCRYPT_WEBDAV_ACKNOWLEDGED = "WebDavAcknowledged";

        //coreWebdav https
        public static readonly string PORTAL_LETS_ENCRYPT_CORE_WEBDAV_ENABLED = "CoreWebDavEnabled";
        /// <summary>
        /// Core WebDAV mirror of the portal keys, with each text starting "CoreWebDav".
        /// </summary>
        public static readonly string PORTAL_LETS_ENCRYPT_CORE_WEBDAV_SITE_NAME_OVERRIDE = "CoreWebDavSiteNameOverride";
        public static readonly string PORTAL_LETS_ENCRYPT_CORE_WEBDAV_HTTPS_PORT = "CoreWebDavHttpsPort";
        public static readonly string PORTAL_LETS_ENCRYPT_CORE_WEBDAV_ACKNOWLEDGED = "CoreWebDavAcknowledged";

        // Branding
        public static readonly string BRANDING_POLICY = "BrandingPolicy";
        /// <summary>
        /// Portal and WebDAV portal URLs.
        /// </summary>
        public static readonly string BRANDING_POLICY_PORTAL_URL = "PortalUrl";
        public static readonly string BRANDING_POLICY_WEBDAV_PORTAL_URL = "WebdavPortalUrl";
        /// <summary>
        /// Logo image data for the portal and WebDAV, favicon data, background color and background
        /// image.
        /// </summary>
        public static readonly string BRANDING_POLICY_LOGO_IMAGEDATA = "LogotypeImageData";
        public static readonly string BRANDING_POLICY_LOGO_IMAGEDATA_WEBDAV = "LogotypeImageDataWebDav";
        public static readonly string BRANDING_POLICY_FAVICON_IMAGEDATA = "FaviconImageData";
        public static readonly string BRANDING_POLICY_BACKGROUND_COLOR = "BackgroundColor";
        public static readonly string BRANDING_POLICY_BACKGROUND_IMAGE = "BackgroundImage";

        //Generated Favicons
        public static readonly string BRANDING_POLICY_FAVICON_MAIN_IMAGE_URL = "FaviconMainImageUrl";
        /// <summary>
        /// Generated favicon URLs. The pixel size is part of each key's text.
        /// </summary>
        public static readonly string BRANDING_POLICY_FAVICON_16_IMAGE_URL = "Favicon16ImageUrl";
        public static readonly string BRANDING_POLICY_FAVICON_32_IMAGE_URL = "Favicon32ImageUrl";
        public static readonly string BRANDING_POLICY_FAVICON_96_IMAGE_URL = "Favicon96ImageUrl";
        public static readonly string BRANDING_POLICY_FAVICON_194_IMAGE_URL = "Favicon194ImageUrl";

        /// <summary>
        /// Icon URLs for the APPLE_ sizes, one key per size.
        /// </summary>
        public static readonly string BRANDING_POLICY_APPLE_MAIN_IMAGE_URL = "AppleMainImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_PRECOMPOSED_IMAGE_URL = "ApplePrecomposedImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_57_IMAGE_URL = "Apple57ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_60_IMAGE_URL = "Apple60ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_72_IMAGE_URL = "Apple72ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_76_IMAGE_URL = "Apple76ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_114_IMAGE_URL = "Apple114ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_120_IMAGE_URL = "Apple120ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_144_IMAGE_URL = "Apple144ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_152_IMAGE_URL = "Apple152ImageUrl";
        public static readonly string BRANDING_POLICY_APPLE_180_IMAGE_URL = "Apple180ImageUrl";

        /// <summary>
        /// ANDROID_ icon URLs, one key per size.
        /// </summary>
        public static readonly string BRANDING_POLICY_ANDROID_36_IMAGE_URL = "Android36ImageUrl";
        public static readonly string BRANDING_POLICY_ANDROID_48_IMAGE_URL = "Android48ImageUrl";
        public static readonly string BRANDING_POLICY_ANDROID_72_IMAGE_URL = "Android72ImageUrl";
        public static readonly string BRANDING_POLICY_ANDROID_96_IMAGE_URL = "Android96ImageUrl";
        public static readonly string BRANDING_POLICY_ANDROID_144_IMAGE_URL = "Android144ImageUrl";
        public static readonly string BRANDING_POLICY_ANDROID_192_IMAGE_URL = "Android192ImageUrl";

        /// <summary>
        /// MSTILE_ image URLs. The sizes are part of each key's text.
        /// </summary>
        public static readonly string BRANDING_POLICY_MSTILE_70_IMAGE_URL = "Mstile70ImageUrl";
        public static readonly string BRANDING_POLICY_MSTILE_144_IMAGE_URL = "Mstile144ImageUrl";
        public static readonly string BRANDING_POLICY_MSTILE_150_IMAGE_URL = "Mstile150ImageUrl";
        /// <summary>
        /// Stored as "Mstile310150ImageUrl", with both dimensions run together.
        /// </summary>
        public static readonly string BRANDING_POLICY_MSTILE_310_150_IMAGE_URL = "Mstile310150ImageUrl";
        public static readonly string BRANDING_POLICY_MSTILE_310_IMAGE_URL = "Mstile310ImageUrl";

        /// <summary>
        /// Focus images for the normal screen and the reset-password screen.
        /// </summary>
        public static readonly string BRANDING_POLICY_FOCUS_IMAGE = "FocusImage";
        public static readonly string BRANDING_POLICY_FOCUS_IMAGE_RESET_PASSWORD = "FocusImageResetPassword";

        public static readonly string BRANDING_POLICY_FOCUS_IMAGE_WEBDAV = "FocusImageWebDav";
        public static readonly string BRANDING_POLICY_FOCUS_IMAGE_RESET_PASSWORD_WEBDAV = "FocusImageResetPasswordWebDav";

        /// <summary>
        /// Touch icon image data for the portal and WebDAV.
        /// </summary>
        public static readonly string BRANDING_POLICY_APPLE_TOUCH_ICON_IMAGEDATA = "AppleTouchIconImageData";
        public static readonly string BRANDING_POLICY_APPLE_TOUCH_ICON_IMAGEDATA_WEBDAV = "AppleTouchIconImageDataWebDav";

        /// <summary>
        /// Error page, stored as "ErrorFileHtml".
        /// </summary>
        public static readonly string BRANDING_POLICY_ERROR_FILEDATA = "ErrorFileHtml";
        public static readonly string BRANDING_POLICY_POWERED_BY_TEXT = "PoweredBy";
        public static readonly string BRANDING_POLICY_POWERED_BY_LINK = "PoweredByLink";
        public static readonly string BRANDING_POLICY_GUESTS_REDIRECT_PAGE = "GuestsRedirectPage";
        /// <summary>
        /// Branding address keys: address lines, city, company, country, fax, phone, state and zip.
        /// Bare texts such as "City" count only when joined with BRANDING_POLICY.
        /// </summary>
        public static readonly string BRANDING_POLICY_ADDRESS_1 = "Address1";
        public static readonly string BRANDING_POLICY_ADDRESS_2 = "Address2";
        public static readonly string BRANDING_POLICY_CITY = "City";
        public static readonly string BRANDING_POLICY_COMPANY_NAME = "CompanyName";
        public static readonly string BRANDING_POLICY_COUNTRY = "Country";
        public static readonly string BRANDING_POLICY_FAX = "Fax";
        public static readonly string BRANDING_POLICY_PHONE = "Phone";
        public static readonly string BRANDING_POLICY_STATE = "State";
        public static readonly string BRANDING_POLICY_ZIPCODE = "Zipcode";

        // Stealth mode
        public static readonly string BRANDING_POLICY_VIEW_MODE_IS_VW = "ViewModeIsVw";
        /// <summary>
        /// View mode theme, skin and font size, following the IsVw flag.
        /// </summary>
        public static readonly string BRANDING_POLICY_VIEW_MODE_THEME = "ViewModeTheme";
        public static readonly string BRANDING_POLICY_VIEW_MODE_SKIN = "ViewModeSkin";
        public static readonly string BRANDING_POLICY_VIEW_MODE_FONT_SIZE = "ViewModeFontSize";

        // VPS Settings
        public static readonly string VPS_SCVMM_POLICY = "VpsSCVMMPolicy";
        public static readonly string SCVMM = "SCVMM";

        // User Display Preferences
        public static readonly string DISPLAY_PREFS = "DisplayPreferences";
        public static readonly string GRID_ITEMS = "GridItems";
        /// <summary>
        /// Int default of 10 items per page, declared beside DISPLAY_PREFS and GRID_ITEMS.
        /// </summary>
        public static readonly int ITEMS_PER_PAGE_DEFAULT = 10;

        // Cloud Agreement Policy
        public static readonly string CLOUD_AGREEMENT_POLICY = "CloudAgreementPolicy";
        /// <summary>
        /// The agreement PDF file name and the PDF data are separate keys.
        /// </summary>
        public static readonly string CLOUD_AGREEMENT_POLICY_AGREEMENT_PDF_FILE_NAME = "AgreementPdfFileName";
        public static readonly string CLOUD_AGREEMENT_POLICY_AGREEMENT_PDF = "AgreementPdfData";
        public static readonly string CLOUD_AGREEMENT_POLICY_AGREEMENT_MESSAGE = "AgreementMessage";
        public static readonly string CLOUD_AGREEMENT_POLICY_AGREEMENT_THANKYOU = "AgreementThankYou";
        public static readonly string CLOUD_AGREEMENT_POLICY_SEND_ACCEPTANCE_TO_ADMIN = "SendAcceptanceToAdmin";
        /// <summary>
        /// Show-count and show-time limits for the cloud agreement.
        /// </summary>
        public static readonly string CLOUD_AGREEMENT_LIMIT_OF_SHOW = "LimitOfShowCloudAgreement";
        public static readonly string CLOUD_AGREEMENT_LIMIT_OF_SHOWTIME = "LimitOfShowTimeCloudAgreement";
        public static readonly string CLOUD_AGREEMENT_MINIMUM_SIGNATURES_DATE = "MinimumSignaturesDate";

        // Self created customers policy
        public static readonly string SELF_CREATED_CUSTOMERS_POLICY = "SelfCreatedCustomersPolicy";
        /// <summary>
        /// Thank-you and title texts for self-created customers.
        /// </summary>
        public static readonly string SELF_CREATED_CUSTOMERS_POLICY_THANKYOU = "SelfCreatedCustomersThankYou";
        public static readonly string SELF_CREATED_CUSTOMERS_POLICY_TITLE = "SelfCreatedCustomersTitle";

        // Default Mailbox Plans
        public static readonly string DEFAULT_MAILBOXPLANS = "DefaultMailboxPlans";

        // Hosted Organization Settings
        public static readonly string RDS_POLICY = "RdsPolicy";  // Microsoft Exchange: RDS Security Groups Settings
        public static readonly string RDS_PROFILE_DISKS = "RdsProfileDisks";    // Microsoft Exchange: Remote PowerShell Disks

        /// <summary>
        /// Same text "MailboxPasswordPolicy" as Exchange_Policy_Mailbox_Password_Policy further
        /// down, so both constants name one stored policy.
        /// </summary>
        public static readonly string HOSTED_ORGANIZATION_PASSWORD_POLICY = "MailboxPasswordPolicy";    // Organization User password policies
        public static readonly string RDS_DEFAULTS = "RdsDefaults";  // Hosted RDS defaults

        // Organization Users Archives
        public static readonly string ORG_USERS_ARCHIVES_POLICY = "OrgUsersArchivesPolicy";
        /// <summary>
        /// EDiscovery policy, with link expiration hours and result folder name keys.
        /// </summary>
        public static readonly string EDISCOVERY_POLICY = "EDiscoveryPolicy";
        public static readonly string EDISCOVERY_POLICY_LINK_EXPIRATION_HOURS = "LinkExpirationHours";
        public static readonly string EDISCOVERY_POLICY_RESULT_FOLDER_NAME = "ResultFolderName";

        // Organization Assets Security Scans
        public static readonly string DEVICES_SETTINGS = "DevicesSettings";
        public static readonly string WEBSITE_INFECTED = "WebSiteInfectedLetter";

        public static readonly string PASSWORD_NEVER_EXPIRES = "PasswordNeverExpires";

        // Organization / Employee Settings
        public static readonly string SHOW_ON_EMPLOYEE_SLA_REPORT = "ShowOnEmployeeSLAReports";
        /// <summary>
        /// Employee-level keys: check-in reports, service watch, manager-notification exclusion,
        /// skillset self-assessment, utilization rate and rate type.
        /// </summary>
        public static readonly string SHOW_ON_EMPLOYEE_CHECK_IN_REPORT = "ShowOnEmployeeCheckInReports";
        public static readonly string SHOW_ON_SERVICE_WATCH = "ShowOnServiceWatch";
        public static readonly string EXCLUDE_FROM_MANAGER_NOTIFICATION_FOR_MISSED_CHECK_IN = "ExcludeFromManagerNotificationForMissedCheckIn";
        public static readonly string INCLUDE_IN_SKILLSET_SELF_ASSESSMENT = "IncludeInSkillsetSelfAssessment";
        public static readonly string CALCULATE_CHECK_IN_UTILIZATION_RATE = "CalculateCheckInUtilizationRate";
        public static readonly string RATE_TYPE = "RateType";

        // Employee metadata
        public static readonly string PEER_SET_TEMP_PASSWORD = "PeerSetTempPassword";
        public static readonly string USER_INVITATON_SENT = "UserInvitatioinSent";
        public static readonly string UPDATE_DASHBOARD = "UpdateDashboard";

        // Documentation
        public static readonly string DOCUMENTATION_NOTES_POLICY = "NotesPolicy";  // Documentation notes settings
        public static readonly string DOCUMENTATION_AUTHORIZER_AVAILABLE_HOURS = "DocumentationAuthorizerAvailableHours"; // Documentation Authorizer Available Hours
        public static readonly string DOCUMENTATION_ENABLE_NOTES = "DocumentationEnableNotes"; // Documentation Enable Notes
        public static readonly string DOCUMENTATION_AUTHORIZER_PEER = "DocumentationAuthorizerPeer"; // Documentation Default Authorizer Peer
        public static readonly string DOCUMENTATION_ENABLE_AUTHORIZER_SETTINGS = "DocumentationEnableAuthorizerSettings"; // Override Authorizer Settings
        public static readonly string DOCUMENTATION_ENABLE_OVERRIDE_AUTHORIZER_PEER_FOR_ORG = "DocumentationEnableOverrideAuthorizerPeer"; // Override Authorizer peers on the organization level
        /// <summary>
        /// Same text as AZURE_BLOB_CONNECTION_POLICY. EncryptedProperties uses that other constant,
        /// and both produce "AzureBlobConnectionPolicy.DocumentationAzureBlobConnection".
        /// </summary>
        public static readonly string DOCUMENTATION_AZURE_BLOB_POLICY = "AzureBlobConnectionPolicy"; // Documentation Azure Blob Policy
        /// <summary>
        /// Encrypted and in SecretKeys, with no companions.
        /// </summary>
        public static readonly string DOCUMENTATION_AZURE_BLOB_CONNECTION = "DocumentationAzureBlobConnection"; // Documentation Azure Blob Key
        public static readonly string DOCUMENTATION_ENABLE_PHOTOS = "DocumentationEnablePhotos"; // Documentation Photos Enable
        public static readonly string DOCUMENTATION_ENABLE_CERTIFICATES = "DocumentationEnableCertificates"; // Documentation Certificates Enable
        public static readonly string DOCUMENTATION_PHOTOS_AVAILABLE_HOURS = "DocumentationPhotosAvailableHours"; // Documentation photos available hours
        /// <summary>
        /// The stored text ends "...SendingAuthorizationMes", and that exact text is the key.
        /// </summary>
        public static readonly string DOCUMENTATION_ALLOW_TO_DISABLE_SENDING_AUTHORIZATION_MESSAGE = "DocumentationAllowToDisableSendingAuthorizationMes";
        /// <summary>
        /// Disable flag, next to the allow flag above it.
        /// </summary>
        public static readonly string DOCUMENTATION_DISABLE_SENDING_AUTHORIZATION_MESSAGE = "DocumentationDisableSendingAuthorizationMessage";

        // Azure Key Vault Settings
        public static readonly string AZURE_KEY_VAULT_POLICY = "AzureKeyVaultPolicy";
        /// <summary>
        /// Bare "Enabled" under the Key Vault policy.
        /// </summary>
        public static readonly string AZURE_KEY_VAULT_ENABLED = "Enabled";
        /// <summary>
        /// Stored as "AzureKeyVaultTenantId" rather than bare like the client ID. It is a companion
        /// of the client secret.
        /// </summary>
        public static readonly string AZURE_KEY_VAULT_TENANT_ID = "AzureKeyVaultTenantId";
        /// <summary>
        /// Bare "ClientId". It is encrypted under the Key Vault policy and is a companion of its
        /// secret.
        /// </summary>
        public static readonly string AZURE_KEY_VAULT_CLIENT_ID = "ClientId";
        /// <summary>
        /// Bare "ClientSecret", encrypted here. The single SecretKeys entry "ClientSecret" also
        /// matches the VerifiedID and SMILE_BACK secrets.
        /// </summary>
        public static readonly string AZURE_KEY_VAULT_CLIENT_SECRET = "ClientSecret";
        /// <summary>
        /// Base URL. It is plain and is the third companion of the client secret.
        /// </summary>
        public static readonly string AZURE_KEY_VAULT_BASE_URL = "BaseUrl";

        /// <summary>
        /// Authorization flags, one for sending passwords and one for new tenant admin passwords.
        /// </summary>
        public static readonly string PASSWORD_MANAGER_REQUIRE_AUTHORIZATION_FOR_SENDING_PASSWORDS = "RequireAuthorizationForSendingPasswords";
        public static readonly string PASSWORD_MANAGER_REQUIRE_AUTHORIZATION_FOR_NEW_TENANT_ADMIN_PASSWORDS = "RequireAuthorizationForNewTenantAdminPasswords";
        /// <summary>
        /// Link lifetime key. Its default is in the next field.
        /// </summary>
        public static readonly string AZURE_KEY_VAULT_EXPIRATION_OF_PASSWORDS_LIST_VIEW_LINK_IN_HOURS = "ExpirationOfPasswordsListViewLinkInHours";
        /// <summary>
        /// Default of 8 hours for the list-view link. This field's name lacks the _DefaultValue
        /// suffix used elsewhere.
        /// </summary>
        public static readonly int AzureKeyVaultPolicy_ExpirationOfPasswordsListViewLinkInHours = 8;
        /// <summary>
        /// Key for the generated password length. Its default of 20 is in the next field.
        /// </summary>
        public static readonly string PASSWORD_MANAGER_GENERATE_PASSWORD_DEFAULT_LENGTH = "GeneratePasswordDefaultLength";
        public static readonly int PasswordManagerPolicy_GeneratePasswordDefaultLength = 20;

        // AI Blob Connection Settings
        public static readonly string AZURE_BLOB_CONNECTION_POLICY = "AzureBlobConnectionPolicy";
        public static readonly string PHOTOS_SYSTEM_ALBUMS = "PhotosSystemAlbums";
        /// <summary>
        /// AI reporting policy, with its enable flag and blob connection string.
        /// </summary>
        public static readonly string AI_REPORTING_POLICY = "AiReportingPolicy";
        public static readonly string AI_REPORTING_ENABLED = "AiReportingEnabled";
        /// <summary>
        /// Encrypted under AI_REPORTING_POLICY and in SecretKeys, with no companions.
        /// </summary>
        public static readonly string AI_REPORTING_BLOB_CONNECTION_STRING = "AiReportingBlobConnectionString";
        /// <summary>
        /// Name prefix ending in an underscore. Appending "Team" to it gives
        /// "DocumentationSystemAlbum_Team".
        /// </summary>
        public static readonly string PHOTOS_SYSTEM_ALBUMS_PREFIX = "DocumentationSystemAlbum_";

        // External Login
        public static readonly string EXTERNAL_LOGIN_PORTAL = "ExternalLogin_Portal";
        /// <summary>
        /// There are three external-login policies (portal, WebDAV, core portal), and the Ms* keys
        /// below are joined to each.
        /// </summary>
        public static readonly string EXTERNAL_LOGIN_WEBDAV = "ExternalLogin_Webdav";
        public static readonly string EXTERNAL_LOGIN_CORE_PORTAL = "ExternalLogin_CorePortal";
        // Microsoft
        public static readonly string EXTERNAL_LOGIN_MS_ENABLED = "MsEnabled";
        /// <summary>
        /// Companion, together with MsTenantId, of the client secret in all three external-login
        /// policies. It is not encrypted itself.
        /// </summary>
        public static readonly string EXTERNAL_LOGIN_MS_CLIENT_ID = "MsClientId";
        public static readonly string EXTERNAL_LOGIN_MS_TENANT_ID = "MsTenantId";
        /// <summary>
        /// The redirect URL is not a companion of the secret.
        /// </summary>
        public static readonly string EXTERNAL_LOGIN_MS_REDIRECT_URL = "MsRedirectUrl";
        /// <summary>
        /// Encrypted under each of the three policy names, for example
        /// "ExternalLogin_Portal.MsClientSecret". The one SecretKeys entry "MsClientSecret" covers
        /// all three.
        /// </summary>
        public static readonly string EXTERNAL_LOGIN_MS_CLIENT_SECRET = "MsClientSecret";
        /// <summary>
        /// The auth context ID and the SSO flag are plain.
        /// </summary>
        public static readonly string EXTERNAL_LOGIN_MS_AUTH_CONTEXT_ID = "MsAuthContextId";
        public static readonly string EXTERNAL_LOGIN_MS_USE_SSO_LOGIN = "MsUseSsoLogin";

        // Entra VerifiedID Settings Policy
        public static readonly string VERIFIED_ID_CONFIG = "VerifiedId_Config";
        // Controls whether VerifiedID issuance/verification is enabled and whether configuration should be persisted.
        public static readonly string VERIFIED_ID_ENABLED = "Enabled";
        // Microsoft Entra tenant that owns/authenticates the VerifiedID application.
        public static readonly string VERIFIED_ID_TENANT_ID = "TenantId";
        // Application (client) ID of the Azure App Registration used for VerifiedID.
        // Required together with the client secret for client-credentials authentication.
        public static readonly string VERIFIED_ID_CLIENT_ID = "ClientId";
        // Client secret generated from the Azure App Registration used for VerifiedID.
        // Stored encrypted like other secrets and never returned back to the client.
        public static readonly string VERIFIED_ID_CLIENT_SECRET = "ClientSecret";
        // Decentralized Identifier (DID) of the organization authorized to issue verifiable credentials.
        // In many VerifiedID configurations this is a did:web value (for example did:web:yourdomain.example).
        public static readonly string VERIFIED_ID_ISSUER_DID = "IssuerDid";
        // Credential type contained in the VerifiedID manifest/rules configuration.
        // Must match the contract expected by the consuming application (for example SyteraCustomerVerification).
        public static readonly string VERIFIED_ID_CREDENTIAL_TYPE = "CredentialType";
        // URL pointing to the public Entra VerifiedID manifest document.
        // Identifies claims, display formatting and credential behavior.
        public static readonly string VERIFIED_ID_MANIFEST_URL = "ManifestUrl";
        // Public HTTPS base URL used by Entra/Microsoft Authenticator when sending issuance and verification callbacks.
        // This value is used only for callback/challenge generation and does not replace Azure authentication audience requirements.
        public static readonly string VERIFIED_ID_CALLBACK_BASE_URL = "CallbackBaseUrl";

        // Disables face check
        public static readonly string VERIFIED_ID_DISABLE_FACE_CHECK = "DisableFaceCheck";

        // Domain Registrar Expiration Settings
        public static readonly string DOMAIN_EXPIRATION_SETTINGS = "DomainExpirationSettings";
        /// <summary>
        /// Thank-you texts for the auto-renew, let-it-expire and expired links.
        /// </summary>
        public static readonly string LINK_DOMAIN_IS_ON_AUTO_RENEW_THANK_YOU_MESSAGE = "LinkDomainIsOnAutoRenewThankYouMessage";
        public static readonly string LINK_NO_LONGER_AUTO_RENEW_LET_IT_EXPIRE_THANK_YOU_MESSAGE = "LinkNoLongerAutoRenewLetItExpireThankYouMessage";
        public static readonly string LINK_EXPIRED_THANK_YOU_MESSAGE = "LinkExpiredMessage";

        // Reseller domains settings
        public static readonly string DOMAIN_POLICY = "DomainPolicy";
        /// <summary>
        /// Encrypted under DOMAIN_POLICY and in SecretKeys, with no companions.
        /// </summary>
        public static readonly string DOMAIN_POLICY_WHOIS_XML_API_KEY = "WhoisXMLAPIKey";
        public static readonly string DOMAIN_POLICY_USE_WHOIS_XML_API = "UseWhoisXMLAPI";
        /// <summary>
        /// Refresh interval key. Its default of 7 is in the next field.
        /// </summary>
        public static readonly string DOMAIN_POLICY_NUMBER_OF_DAYS_BETWEEN_DOMAIN_REFRESH = "NumberOfDaysBetweenDomainRefresh";
        /// <summary>
        /// Default of 7 days between domain refreshes, the same value as the IP refresh default.
        /// </summary>
        public static readonly int DomainPolicy_NumberOfDaysBetweenDomainRefreshDefaultValue = 7;
        /// <summary>
        /// Create-website and instant-alias flags.
        /// </summary>
        public static readonly string DOMAIN_POLICY_CREATE_NEW_WEBSITE = "CreateNewWebsite";
        public static readonly string DOMAIN_POLICY_CREATE_INSTANT_ALIAS = "CreateInstantAlias";
        /// <summary>
        /// Expiring threshold for the domains widget. Its default of 30 is in the next field.
        /// </summary>
        public static readonly string DOMAIN_POLICY_WIDGET_SETTINGS_DOMAINS_EXPIRING_THRESHOLD = "WidgetSettingsDomainsExpiringThreshold";
        public static readonly int DomainPolicy_WidgetSettingsDomainsExpiringThresholdDefaultValue = 30;

        // Direct WHOIS lookup settings.
        public static readonly string DOMAIN_POLICY_WHOIS_QUERY_PORT = "WhoisQueryPort";
        /// <summary>
        /// Default WHOIS query port, 43.
        /// </summary>
        public static readonly int DomainPolicy_WhoisQueryPortDefaultValue = 43;
        public static readonly string DOMAIN_POLICY_WHOIS_QUERY_TIMEOUT_MS = "WhoisQueryTimeoutMs";
        /// <summary>
        /// Default of 600 for the query timeout.
        /// </summary>
        public static readonly int DomainPolicy_WhoisQueryTimeoutMsDefaultValue = 600;
        public static readonly string DOMAIN_POLICY_WHOIS_QUERY_RETRIES = "WhoisQueryRetries";
        /// <summary>
        /// Default of 10 retries. If all ten tries took the full 600 ms, that would be 6000 ms,
        /// still under the 10000 ms direct TCP default.
        /// </summary>
        public static readonly int DomainPolicy_WhoisQueryRetriesDefaultValue = 10;
        /// <summary>
        /// Direct TCP timeout key, separate from the query timeout.
        /// </summary>
        public static readonly string DOMAIN_POLICY_WHOIS_DIRECT_TCP_TIMEOUT_MS = "WhoisDirectTcpTimeoutMs";
        /// <summary>
        /// Default of 10000 ms.
        /// </summary>
        public static readonly int DomainPolicy_WhoisDirectTcpTimeoutMsDefaultValue = 10000;
        public static readonly string DOMAIN_POLICY_EXTERNAL_DNS_RESOLVERS = "ExternalDnsResolvers";
        /// <summary>
        /// Three addresses in one string, separated by semicolons. Splitting on ';' gives three
        /// entries and no empty one, since there is no trailing separator.
        /// </summary>
        public static readonly string DomainPolicy_ExternalDnsResolversDefaultValue = "8.8.8.8;8.8.4.4;1.1.1.1";
        public static readonly string DOMAIN_POLICY_EXTERNAL_DNS_TIMEOUT_MS = "ExternalDnsTimeoutMs";
        /// <summary>
        /// Default of 3000 ms for the external DNS timeout.
        /// </summary>
        public static readonly int DomainPolicy_ExternalDnsTimeoutMsDefaultValue = 3000;
        public static readonly string DOMAIN_POLICY_EXTERNAL_DNS_RETRIES = "ExternalDnsRetries";
        /// <summary>
        /// Default of 1 retry.
        /// </summary>
        public static readonly int DomainPolicy_ExternalDnsRetriesDefaultValue = 1;
        // Days since creation for which a registrar change is still reported as NewlyRegistered
        // rather than RecentlyTransferred.
        public static readonly string DOMAIN_POLICY_NEWLY_REGISTERED_DOMAIN_DAYS = "NewlyRegisteredDomainDays";
        /// <summary>
        /// With the default of 30, a domain created 10 days before a registrar change counts as
        /// NewlyRegistered, and one created 45 days before counts as RecentlyTransferred. How day
        /// 30 itself is treated depends on the comparison in the reader.
        /// </summary>
        public static readonly int DomainPolicy_NewlyRegisteredDomainDaysDefaultValue = 30;

        // Public Suffix List (https://publicsuffix.org/list/public_suffix_list.dat) settings.
        public static readonly string DOMAIN_POLICY_PUBLIC_SUFFIX_INCLUDE_PRIVATE = "PublicSuffixIncludePrivate";
        /// <summary>
        /// Default true for the PublicSuffixIncludePrivate key.
        /// </summary>
        public static readonly bool DomainPolicy_PublicSuffixIncludePrivateDefaultValue = true;
        // Pipe/newline/comma separated list of extra TLDs or multi-label suffixes to treat as
        // public suffixes locally, without overriding the upstream PSL.
        public static readonly string DOMAIN_POLICY_PUBLIC_SUFFIX_LOCAL_ADDITIONS = "PublicSuffixLocalAdditions";
        /// <summary>
        /// Auto-sync key. Its default of false is in the next field.
        /// </summary>
        public static readonly string DOMAIN_POLICY_PUBLIC_SUFFIX_AUTO_SYNC = "PublicSuffixAutoSync";
        public static readonly bool DomainPolicy_PublicSuffixAutoSyncDefaultValue = false;

        // IPGeolocation Settings
        public static readonly string IP_GEOLOCATION_POLICY = "IPGeolocationPolicy";
        /// <summary>
        /// Encrypted under IP_GEOLOCATION_POLICY and in SecretKeys, with no companions.
        /// </summary>
        public static readonly string IP_GEOLOCATION_POLICY_API_KEY = "IPGeolocationAPIKey";
        public static readonly string IP_GEOLOCATION_POLICY_ENABLE_API = "EnableIPGeolocationPolicy";
        /// <summary>
        /// Its default of 7 is declared a few lines below as
        /// IpGeolocationPolicy_NumberOfDaysBetweenIpRefreshDefaultValue, matching the 7-day domain
        /// refresh default.
        /// </summary>
        public static readonly string IP_GEOLOCATION_POLICY_NUMBER_OF_DAYS_BETWEEN_IP_REFRESH = "NumberOfDaysBetweenIpRefresh";

        // Azure Maps geolocation provider
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_API_KEY = "AzureMapsAPIKey";
        /// <summary>
        /// The SAS tenant ID and client ID are plain companions of the SAS client secret.
        /// </summary>
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_TENANT_ID = "AzureMapsSasTenantId";
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_ID = "AzureMapsSasClientId";
        /// <summary>
        /// Encrypted and in SecretKeys, bound to the SAS tenant and client IDs.
        /// </summary>
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_SECRET = "AzureMapsSasClientSecret";
        /// <summary>
        /// Subscription, resource group, account name and managed identity principal ID are plain
        /// keys.
        /// </summary>
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_SUBSCRIPTION_ID = "AzureMapsSubscriptionId";
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_RESOURCE_GROUP = "AzureMapsResourceGroup";
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_ACCOUNT_NAME = "AzureMapsAccountName";
        public static readonly string IP_GEOLOCATION_POLICY_AZURE_MAPS_MANAGED_IDENTITY_PRINCIPAL_ID = "AzureMapsManagedIdentityPrincipalId";

        // Hard-coded default for IpGeolocationPolicy_NumberOfDaysBetweenIpRefresh.
        public static readonly int IpGeolocationPolicy_NumberOfDaysBetweenIpRefreshDefaultValue = 7;

        // Organization Assets
        public static readonly string ASSETS_POLICY = "AssetsPolicy";
        public static readonly string ENABLE_ASSETS = "EnableAssets";

        // ---- Document Indexing (Azure AI Search) ----
        public static readonly string DOCUMENT_INDEXING_POLICY = "DocumentIndexingPolicy";
        /// <summary>
        /// Document indexing keys: enable flag, max file size, file types and index name.
        /// </summary>
        public static readonly string DOCUMENT_INDEXING_ENABLED = "DocumentIndexingEnabled";
        /// <summary>
        /// Max file size. Its default of 50 is declared below.
        /// </summary>
        public static readonly string DOCUMENT_INDEXING_MAX_FILE_SIZE_MB = "DocumentIndexingMaxFileSizeMb";
        public static readonly string DOCUMENT_INDEXING_INCLUDE_FILE_TYPES = "DocumentIndexingIncludeFileTypes";
        public static readonly string DOCUMENT_INDEXING_AZURE_SEARCH_DOCUMENT_INDEX_NAME = "DocumentIndexingDocumentIndexName";

        // Hard-coded defaults for the document indexing policy.
        public static readonly int DocumentIndexingPolicy_MaxFileSizeMb_DefaultValue = 50;                 // Reject files larger than this.
        /// <summary>
        /// Comma-separated list of eight extensions, each with a leading dot. Splitting on ','
        /// gives ".pdf" first and ".html" last.
        /// </summary>
        public static readonly string DocumentIndexingPolicy_IncludeFileTypes_DefaultValue = ".pdf,.doc,.docx,.xls,.xlsx,.txt,.md,.html";

        // Organization Documents
        public static readonly string DOCUMENTS_POLICY = "DocumentsPolicy";
        public static readonly string DOCUMENTS_POLICY_DOCUMENTS_ENABLED = "DocumentsEnabled";
        /// <summary>
        /// New team permission type, hide-from-address-lists flag, name prefix and channel name.
        /// </summary>
        public static readonly string DOCUMENTS_POLICY_NEW_TEAM_TYPE_PERMISSION = "NewTeamTypePermission";
        public static readonly string DOCUMENTS_POLICY_HIDE_NEW_TEAM_FROM_ADDRESS_LISTS = "HideNewTeamFromAddressLists";
        public static readonly string DOCUMENTS_POLICY_NEW_TEAM_NAME_PREFIX = "NewTeamNamePrefix";
        public static readonly string DOCUMENTS_POLICY_NEW_TEAM_CHANNEL_NAME = "NewTeamChannelName";
        /// <summary>
        /// Server admin variants of the permission type, name prefix and channel name, each with a
        /// ServerAdmin suffix.
        /// </summary>
        public static readonly string DOCUMENTS_POLICY_NEW_TEAM_TYPE_PERMISSION_SERVERADMIN = "NewTeamTypePermissionServerAdmin";
        public static readonly string DOCUMENTS_POLICY_NEW_TEAM_NAME_PREFIX_SERVERADMIN = "NewTeamNamePrefixServerAdmin";
        public static readonly string DOCUMENTS_POLICY_NEW_TEAM_CHANNEL_NAME_SERVERADMIN = "NewTeamChannelNameServerAdmin";

        //Documents User Settings
        public static readonly string DOCUMENTS_USER_SETTINGS = "DocumentsUserSettings";
        /// <summary>
        /// Bare keys for the user's team, channel, drive and folder under DOCUMENTS_USER_SETTINGS.
        /// </summary>
        public static readonly string DOCUMENTS_USER_TEAM_ID = "TeamId";
        public static readonly string DOCUMENTS_USER_TEAM_DISPLAY_NAME = "TeamDisplayName";
        public static readonly string DOCUMENTS_USER_TEAM_WEB_URL = "TeamWebUrl";
        public static readonly string DOCUMENTS_USER_CHANNEL_ID = "ChannelId";
        public static readonly string DOCUMENTS_USER_CHANNEL_DISPLAY_NAME = "ChannelDisplayName";
        public static readonly string DOCUMENTS_USER_CHANNEL_WEB_URL = "ChannelWebUrl";
        public static readonly string DOCUMENTS_USER_DRIVE_ID = "DriveId";
        public static readonly string DOCUMENTS_USER_FOLDER_ID = "FolderId";

        //General Access Tokens
        public static readonly string GENERAL_ACCESS_TOKEN_SETTINGS = "GeneralAccessTokensSettings";
        /// <summary>
        /// Message text shown for an expired list-view link.
        /// </summary>
        public static readonly string PASSWORDS_LIST_VIEW_LINK_EXPIRED_MESSAGE = "PasswordsListViewLinkExpiredMessage";

        // Microsoft Exchange: Empty Distribution Groups Policy
        public static readonly string EXCHANGE_POLICY_SEND_EMPTY_DISTRIBUTION_LIST_NOTIFICATION_TO_CUSTOMER_AT_DAY_OF_WEEK_KEY = "SendEmptyDistributionListsToCustomerDay";
        public static readonly int ExchangePolicy_SendEmptyDistributionListsNotificationToCustomerAtDayOfWeek_DefaultValue = 1; // By default send report to customer on the first day of the week Monday
        /// <summary>
        /// Group manager day key. Its default of 1 is in the next field.
        /// </summary>
        public static readonly string EXCHANGE_POLICY_SEND_EMPTY_DISTRIBUTION_LIST_NOTIFICATION_TO_GROUP_MANAGER_AT_DAY_OF_WEEK_KEY = "SendEmptyDistributionListsToGroupManagerDay";
        public static readonly int ExchangePolicy_SendEmptyDistributionListsNotificationToGroupMaangerAtDayOfWeek_DefaultValue = 1; // By default send report to groupmanager on the first day of the week Monday

        // Microsoft Exchange: MAILBOX PASSWORD POLICY
        public static readonly string Exchange_Policy_Mailbox_Password_Policy = "MailboxPasswordPolicy";

        // Microsoft Exchange: ORG POLICY
        public static readonly string Exchange_Policy_Org_Policy = "OrgPolicy";

        // Microsoft Exchange: ORG PHOTOS POLICY
        public static readonly string Exchange_Policy_Org_Id_Policy = "OrgIdPolicy";
        public static readonly string Exchange_Policy_Migration_Policy = "MigrationPolicy";

        /// <summary>
        /// Flag for adding a manager as member of an empty distribution group.
        /// </summary>
        public static readonly string Exchange_Policy_AddManagerAsMember = "AddManagerAsMemberForEmptyDistributionGroup";

        // Authorizer Policy
        public static readonly string AUTHORIZER_POLICY = "AuthorizerPolicy";

        // Skillset Update Policy
        public static readonly string SKILLSET_UPDATE_POLICY = "SkillsetUpdatePolicy";
        /// <summary>
        /// Authorizer peer and reassessment window for skillset updates.
        /// </summary>
        public static readonly string SKILLSET_UPDATE_AUTHORIZER_PEER = "SkillsetUpdateAuthorizerPeer";
        public static readonly string SKILLSET_UPDATE_REASSESSMENT_WINDOW_DAYS = "ReassessmentWindowDays";

        // Privileged Access Management Policy
        public static readonly string PRIVILEGED_ACCESS_MANAGEMENT_AUTHORIZERS = "PrivilegedAccessManagementAuthorizers";
        /// <summary>
        /// PAM auto-approved users, one list global and one per organization.
        /// </summary>
        public static readonly string PRIVILEGED_ACCESS_MANAGEMENT_AUTO_APPROVED_USERS = "PrivilegedAccessManagementAutoApprovedUsers";
        public static readonly string PRIVILEGED_ACCESS_MANAGEMENT_ORG_AUTO_APPROVED_USERS = "PrivilegedAccessManagementOrgAutoApprovedUsers";
        /// <summary>
        /// Default time to live, in hours.
        /// </summary>
        public static readonly string PRIVILEGED_ACCESS_MANAGEMENT_DEFAULT_TIME_TO_LIVE_HOURS = "PrivilegedAccessManagementDefaultTimeToLiveHours";
        public static readonly string PAM_SEND_AUTHORIZATION_REQUESTS_FOR_AUTHORIZERS = "PAMSendAuthorizationRequestsForAuthorizers";
        /// <summary>
        /// Link expiration key. Its default of 12 is declared below.
        /// </summary>
        public static readonly string PAM_REQUEST_CONFIRMATION_LINK_EXPIRATION_IN_HOURS = "PAMRequestConfirmationLinkExpirationInHours";

        // Hard-coded default for PAM_REQUEST_CONFIRMATION_LINK_EXPIRATION_IN_HOURS
        public static readonly int AuthorizerPolicy_PAMRequestConfirmationLinkExpirationInHours_DefaultValue = 12;

        /// <summary>
        /// Documentation request link expiration. Its default of 12 is declared below.
        /// </summary>
        public static readonly string DOCUMENTATION_REQUEST_CONFIRMATION_LINK_EXPIRATION_IN_HOURS = "DocRequestConfirmationLinkExpirationInHours";

        // Hard-coded default for DOCUMENTATION_REQUEST_CONFIRMATION_LINK_EXPIRATION_IN_HOURS
        public static readonly int AuthorizerPolicy_DocumentationRequestConfirmationLinkExpirationInHours_DefaultValue = 12;

        // ConnectWise Policy
        public static readonly string CONNECT_WISE_POLICY = "ConnectWisePolicy";
        /// <summary>
        /// Integration flag for the CONNECT_WISE policy.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_INTEGRATION_ENABLED = "IntegrationEnabled";
        /// <summary>
        /// API URL. It is plain, but it is the first companion of the private key.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_API_URL = "ApiUrl";
        /// <summary>
        /// Company ID. It is encrypted and is a companion of the private key, but it is not in
        /// SecretKeys.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_COMPANY_ID = "CompanyId";
        /// <summary>
        /// Bare "ClientId". It is encrypted here and is a companion of the private key; it has the
        /// same text as the other ClientId keys.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_CLIENT_ID = "ClientId";
        /// <summary>
        /// Encrypted and in SecretKeys. It is bound to the API URL, company ID, client ID and
        /// public key.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_PRIVATE_KEY = "PrivateKey";
        /// <summary>
        /// Public key. It is encrypted and is a companion, but it is not in SecretKeys.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_PUBLIC_KEY = "PublicKey";
        /// <summary>
        /// Default ticket board, type, subtype and budget hours. This quartet recurs for each
        /// ticket category below.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_BOARD_NAME = "TicketBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_TYPE_NAME = "TicketTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SUBTYPE_NAME = "TicketSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BUDGET_HOURS = "TicketBudgetHours";
        /// <summary>
        /// Priority names per incident severity, from informational to emergency.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_INFORMATIONAL = "TicketIncidentPriorityInformational";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_LOW = "TicketIncidentPriorityLow";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_MEDIUM = "TicketIncidentPriorityMedium";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_HIGH = "TicketIncidentPriorityHigh";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INCIDENT_PRIORITY_EMERGENCY = "TicketIncidentPriorityEmergency";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INCIDENT_AUTOCLOSE_ENABLED = "TicketIncidentAutoCloseEnabled";
        /// <summary>
        /// Mailbox space report tickets: board, type, subtype, budget, status, priority, and the
        /// auto-close flag and status.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_BOARD_NAME = "TicketMailboxesSpaceReportBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_TYPE_NAME = "TicketMailboxesSpaceReportTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_SUBTYPE_NAME = "TicketMailboxesSpaceReportSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_BUDGET_HOURS = "TicketMailboxesSpaceReportBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_STATUS_NAME = "TicketMailboxesSpaceReportStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_PRIORITY = "TicketMailboxesSpaceReportPriority";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_AUTO_CLOSE_ENABLED = "TicketMailboxesSpaceReportAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_AUTO_CLOSE_STATUS_NAME = "TicketMailboxesSpaceReportAutoCloseStatusName";
        /// <summary>
        /// Recommendation tickets: board, type, subtype and budget.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_BOARD_NAME = "TicketRecommendationBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_TYPE_NAME = "TicketRecommendationTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_SUBTYPE_NAME = "TicketRecommendationSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_BUDGET_HOURS = "TicketRecommendationBudgetHours";
        /// <summary>
        /// Contact settings: inactive status, portal security level, VIP custom field and retired
        /// type.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_INACTIVE_CONTACT_TICKET_STATUS_NAME = "InactiveContactTicketStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_CONTACT_PORTAL_SECURITY_LEVEL_NAME = "ContactPortalSecurityLevelName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_CONTACT_VIP_CUSTOM_FIELD_NAME = "ContactVipCustomFieldName";
        public static readonly string CONNECT_WISE_POLICY_RETIRED_CONTACT_TYPE_NAME = "RetiredContactTypeName";
        /// <summary>
        /// Expiring certificate tickets for the APPLE_CERTIFICATE group, with auto-close keys.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_BOARD_NAME = "TicketExpiringAppleCertificateBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_TYPE_NAME = "TicketExpiringAppleCertificateTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_SUBTYPE_NAME = "TicketExpiringAppleCertificateSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_BUDGET_HOURS = "TicketExpiringAppleCertificateBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_AUTO_CLOSE_ENABLED = "TicketExpiringAppleCertificateAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_AUTO_CLOSE_STATUS_NAME = "TicketExpiringAppleCertificateAutoCloseStatusName";
        /// <summary>
        /// VPP token tickets, with the same shape.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_BOARD_NAME = "TicketExpiringAppleVppTokenBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_TYPE_NAME = "TicketExpiringAppleVppTokenTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_SUBTYPE_NAME = "TicketExpiringAppleVppTokenSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_BUDGET_HOURS = "TicketExpiringAppleVppTokenBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_AUTO_CLOSE_ENABLED = "TicketExpiringAppleVppTokenAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_AUTO_CLOSE_STATUS_NAME = "TicketExpiringAppleVppTokenAutoCloseStatusName";
        /// <summary>
        /// Windows Update end-of-servicing tickets. This group adds a move-to-dispatcher flag, its
        /// day count and a dispatcher status.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_BOARD_NAME = "TicketWindowsUpdateEndOfServicingBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_TYPE_NAME = "TicketWindowsUpdateEndOfServicingTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_SUBTYPE_NAME = "TicketWindowsUpdateEndOfServicingSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_BUDGET_HOURS = "TicketWindowsUpdateEndOfServicingBudgetHours";
        /// <summary>
        /// The enable flag and the day count are separate keys.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_WINDOWS_UPDATE_END_OF_SERVICING_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED = "WindowsUpdateEndOfServicingMoveToDispatcherAfterXDaysEnabled";
        public static readonly string CONNECT_WISE_POLICY_WINDOWS_UPDATE_END_OF_SERVICING_MOVE_TO_DISPATCHER_AFTER_X_DAYS = "WindowsUpdateEndOfServicingMoveToDispatcherAfterXDays";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_DISPATCHER_STATUS_NAME = "TicketWindowsUpdateEndOfServicingDispatcherStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_AUTO_CLOSE_ENABLED = "TicketWindowsUpdateEndOfServicingAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_AUTO_CLOSE_STATUS_NAME = "TicketWindowsUpdateEndOfServicingAutoCloseStatusName";
        /// <summary>
        /// SLA-not-met tickets, with the same shape as end-of-servicing.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_BOARD_NAME = "TicketWindowsUpdateSlaNotMetBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_TYPE_NAME = "TicketWindowsUpdateSlaNotMetTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_SUBTYPE_NAME = "TicketWindowsUpdateSlaNotMetSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_BUDGET_HOURS = "TicketWindowsUpdateSlaNotMetBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_WINDOWS_UPDATE_SLA_NOT_MET_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED = "WindowsUpdateSlaNotMetMoveToDispatcherAfterXDaysEnabled";
        public static readonly string CONNECT_WISE_POLICY_WINDOWS_UPDATE_SLA_NOT_MET_MOVE_TO_DISPATCHER_AFTER_X_DAYS = "WindowsUpdateSlaNotMetMoveToDispatcherAfterXDays";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_DISPATCHER_STATUS_NAME = "TicketWindowsUpdateSlaNotMetDispatcherStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_AUTO_CLOSE_ENABLED = "TicketWindowsUpdateSlaNotMetAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_AUTO_CLOSE_STATUS_NAME = "TicketWindowsUpdateSlaNotMetAutoCloseStatusName";
        /// <summary>
        /// Windows-not-activated tickets, with the same shape.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_BOARD_NAME = "TicketWindowsUpdateWindowsIsntActivatedBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_TYPE_NAME = "TicketWindowsUpdateWindowsIsntActivatedTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_SUBTYPE_NAME = "TicketWindowsUpdateWindowsIsntActivatedSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_BUDGET_HOURS = "TicketWindowsUpdateWindowsIsntActivatedBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED = "WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDaysEnabled";
        public static readonly string CONNECT_WISE_POLICY_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_MOVE_TO_DISPATCHER_AFTER_X_DAYS = "WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDays";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_DISPATCHER_STATUS_NAME = "TicketWindowsUpdateWindowsIsntActivatedDispatcherStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_AUTO_CLOSE_ENABLED = "TicketWindowsUpdateWindowsIsntActivatedAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_AUTO_CLOSE_STATUS_NAME = "TicketWindowsUpdateWindowsIsntActivatedAutoCloseStatusName";
        /// <summary>
        /// App consent approval tickets, including a priority key.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_BOARD_NAME = "TicketAppConsentApprovalBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_TYPE_NAME = "TicketAppConsentApprovalTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_SUBTYPE_NAME = "TicketAppConsentApprovalSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_BUDGET_HOURS = "TicketAppConsentApprovalBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_AUTO_CLOSE_ENABLED = "TicketAppConsentApprovalAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_AUTO_CLOSE_STATUS_NAME = "TicketAppConsentApprovalAutoCloseStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_PRIORITY_NAME = "TicketAppConsentApprovalPriorityName";
        /// <summary>
        /// Expiring Azure apps tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_BOARD_NAME = "TicketExpiringAzureAppsBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_TYPE_NAME = "TicketExpiringAzureAppsTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_SUBTYPE_NAME = "TicketExpiringAzureAppsSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_BUDGET_HOURS = "TicketExpiringAzureAppsBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_AUTO_CLOSE_ENABLED = "TicketExpiringAzureAppsAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_AUTO_CLOSE_STATUS_NAME = "TicketExpiringAzureAppsAutoCloseStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_PRIORITY_NAME = "TicketExpiringAzureAppsPriorityName";
        /// <summary>
        /// MISSING_O365_USERS tickets, with status and priority keys.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_BOARD_NAME = "TicketMissingO365UsersBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_TYPE_NAME = "TicketMissingO365UsersTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_SUBTYPE_NAME = "TicketMissingO365UsersSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_STATUS_NAME = "TicketMissingO365UsersStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_BUDGET_HOURS = "TicketMissingO365UsersBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_PRIORITY_NAME = "TicketMissingO365UsersPriorityName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_AUTO_CLOSE_ENABLED = "TicketMissingO365UsersAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_AUTO_CLOSE_STATUS_NAME = "TicketMissingO365UsersAutoCloseStatusName";
        /// <summary>
        /// UKG_TERMINATED_USER tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_BOARD_NAME = "TicketUkgTerminatedUserBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_TYPE_NAME = "TicketUkgTerminatedUserTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_SUBTYPE_NAME = "TicketUkgTerminatedUserSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_BUDGET_HOURS = "TicketUkgTerminatedUserBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_AUTO_CLOSE_ENABLED = "TicketUkgTerminatedUserAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_AUTO_CLOSE_STATUS_NAME = "TicketUkgTerminatedUserAutoCloseStatusName";
        /// <summary>
        /// Expiring GDAP tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_BOARD_NAME = "TicketExpiringGdapBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_TYPE_NAME = "TicketExpiringGdapTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_SUBTYPE_NAME = "TicketExpiringGdapSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_STATUS_NAME = "TicketExpiringGdapStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_BUDGET_HOURS = "TicketExpiringGdapBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_AUTO_CLOSE_ENABLED = "TicketExpiringGdapAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_AUTO_CLOSE_STATUS_NAME = "TicketExpiringGdapAutoCloseStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_PRIORITY_NAME = "TicketExpiringGdapPriorityName";
        /// <summary>
        /// Backup failure tickets, including a priority key.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_BOARD_NAME = "TicketBackupFailureBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_TYPE_NAME = "TicketBackupFailureTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_SUBTYPE_NAME = "TicketBackupFailureSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_PRIORITY_NAME = "TicketBackupFailurePriorityName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_BUDGET_HOURS = "TicketBackupFailureBudgetHours";
        /// <summary>
        /// Device diagnosis tickets, starting with an enable flag.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_ENABLED = "TicketDeviceDiagnosisEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_BOARD_NAME = "TicketDeviceDiagnosisBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_TYPE_NAME = "TicketDeviceDiagnosisTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_SUBTYPE_NAME = "TicketDeviceDiagnosisSubTypeName";
        /// <summary>
        /// Three priority keys: now, soon and monitor.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_PRIORITY_NOW = "TicketDeviceDiagnosisPriorityNow";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_PRIORITY_SOON = "TicketDeviceDiagnosisPrioritySoon";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_PRIORITY_MONITOR = "TicketDeviceDiagnosisPriorityMonitor";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_BUDGET_HOURS = "TicketDeviceDiagnosisBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_APPEND_AS_INTERNAL_NOTE = "TicketDeviceDiagnosisAppendAsInternalNote";
        /// <summary>
        /// Max attachment size key.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_MAX_ATTACHMENT_MB = "TicketDeviceDiagnosisMaxAttachmentMb";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_ATTACH_BUNDLE_ON_APPEND = "TicketDeviceDiagnosisAttachBundleOnAppend";
        /// <summary>
        /// Connector auth failure tickets, including a priority key.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_BOARD_NAME = "TicketConnectorAuthFailureBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_TYPE_NAME = "TicketConnectorAuthFailureTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_SUBTYPE_NAME = "TicketConnectorAuthFailureSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_PRIORITY_NAME = "TicketConnectorAuthFailurePriorityName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_BUDGET_HOURS = "TicketConnectorAuthFailureBudgetHours";
        /// <summary>
        /// Risk detection tickets, with lookback days, close status and auto-close keys.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_BOARD_NAME = "TicketRiskDetectionBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_TYPE_NAME = "TicketRiskDetectionTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_SUBTYPE_NAME = "TicketRiskDetectionSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_BUDGET_HOURS = "TicketRiskDetectionBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_GET_DATA_WITHIN_X_DAYS = "TicketRiskDetectionGetDataWithinLastXDays";
        public static readonly string CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_CLOSE_STATUS_NAME = "TicketRiskDetectionCloseStatusName";
        /// <summary>
        /// Stored as "TicketRiskDetectionAutoCloseEnabled", without the _NAME ending of the
        /// constant.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_AUTOCLOSE_ENABLED_NAME = "TicketRiskDetectionAutoCloseEnabled";
        /// <summary>
        /// O365 subscription opportunity defaults and the won and lost status values.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_SALES_REP_DEFAULT = "O365SubscriptionOpportunitySalesRepDefault";
        public static readonly string CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_STATUS_DEFAULT = "O365SubscriptionOpportunityStatusDefault";
        public static readonly string CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_STAGE_DEFAULT = "O365SubscriptionOpportunityStageDefault";
        public static readonly string CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_WON_STATUS_VALUE = "O365SubscriptionOpportunityWonStatusValue";
        public static readonly string CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_LOST_STATUS_VALUE = "O365SubscriptionOpportunityLostStatusValue";
        /// <summary>
        /// Mailbox maintenance opportunity defaults.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_MAILBOX_MAINTENANCE_OPPORTUNITY_SALES_REP_DEFAULT = "MailboxMaintenanceOpportunitySalesRepDefault";
        public static readonly string CONNECT_WISE_POLICY_MAILBOX_MAINTENANCE_OPPORTUNITY_WON_STATUS_VALUE = "MailboxMaintenanceOpportunityWonStatusValue";
        public static readonly string CONNECT_WISE_POLICY_MAILBOX_MAINTENANCE_OPPORTUNITY_LOST_STATUS_VALUE = "MailboxMaintenanceOpportunityLostStatusValue";
        /// <summary>
        /// SharePoint Online storage tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_BOARD_NAME = "TicketSharePointOnlineStorageBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_TYPE_NAME = "TicketSharePointOnlineStorageTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_SUBTYPE_NAME = "TicketSharePointOnlineStorageSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_STATUS_NAME = "TicketSharePointOnlineStorageStatusName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_BUDGET_HOURS = "TicketSharePointOnlineStorageBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_PRIORITY_NAME = "TicketSharePointOnlineStoragePriorityName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_AUTO_CLOSE_ENABLED = "TicketSharePointOnlineStorageAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_AUTO_CLOSE_STATUS_NAME = "TicketSharePointOnlineStorageAutoCloseStatusName";
        /// <summary>
        /// SharePoint storage opportunity defaults.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_SHAREPOINT_ONLINE_STORAGE_OPPORTUNITY_SALES_REP_DEFAULT = "SharePointOnlineStorageOpportunitySalesRepDefault";
        public static readonly string CONNECT_WISE_POLICY_SHAREPOINT_ONLINE_STORAGE_OPPORTUNITY_WON_STATUS_VALUE = "SharePointOnlineStorageOpportunityWonStatusValue";
        public static readonly string CONNECT_WISE_POLICY_SHAREPOINT_ONLINE_STORAGE_OPPORTUNITY_LOST_STATUS_VALUE = "SharePointOnlineStorageOpportunityLostStatusValue";
        /// <summary>
        /// Default auto-ticket flags, one per source.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_INCIDENTS_ENABLED = "DefaultAutoTicketCreationForIncidentsEnabled";
        /// <summary>
        /// The stored text shortens "Recommendations" to "Recs".
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_RECOMMENDATIONS_HIGH_ENABLED = "DefaultAutoTicketCreationForRecsHighEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_RECOMMENDATIONS_MEDIUM_ENABLED = "DefaultAutoTicketCreationForRecsMediumEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_RECOMMENDATIONS_LOW_ENABLED = "DefaultAutoTicketCreationForRecsLowEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_RISKY_USERS_ENABLED = "DefaultAutoTicketCreationForRiskyUsersEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_RISKY_SIGN_INS_ENABLED = "DefaultAutoTicketCreationForRiskySignInsEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_RISK_DETECTIONS_ENABLED = "DefaultAutoTicketCreationForRiskDetectionsEnabled";
        /// <summary>
        /// The stored text drops "Auto": "DefaultTicketCreationForExpiringAppleCertsEnabled".
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_EXPIRING_APPLE_CERTIFICATES_ENABLED = "DefaultTicketCreationForExpiringAppleCertsEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_EXPIRING_APPLE_VPP_TOKENS_ENABLED = "DefaultTicketCreationForExpiringAppleVppTokensEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_GLOBAL_ADMINS_WITHOUT_MFA_ENABLED = "DefaultTicketCreationForGlobalAdminsWithoutMfaEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_SECURITY_COMPLIANCE_BASELINE_POLICY_ENABLED = "DefaultTicketCreationSecurityBaselinePolicyEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_BASELINE_USER_CONSENT_SETTINGS_ENABLED = "DefaultTicketCreationBaselineUserConsentEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_BASELINE_STANDARD_PROTECTION_ENABLED = "DefaultTicketCreationBaseStdProtectionEnabled";
        /// <summary>
        /// Default contact sync flag, placed among the auto-ticket flags.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_SYNC_CONTACTS_ENABLED = "DefaultSyncContactsEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_EMAIL_SECURITY_ALERTS_ENABLED = "DefaultTicketCreationEmailSecurityAlertsEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_DOMAINS_DKIM_SIGNATURE_ENABLED = "DefaultTicketCreationDomainsDkimSignatureEnabled";
        public static readonly string CONNECT_WISE_POLICY_DEFAULT_AUTO_TICKET_CREATION_FOR_INTUNE_SETTINGS_ENABLED = "DefaultTicketCreationIntuneSettingsEnabled";
        /// <summary>
        /// Security baseline policy tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_BOARD_NAME = "TicketSecurityComplianceBaselinePolicyBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_TYPE_NAME = "TicketSecurityComplianceBaselinePolicyTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_SUBTYPE_NAME = "TicketSecurityComplianceBaselinePolicySubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_BUDGET_HOURS = "TicketSecurityComplianceBaselinePolicyBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_AUTO_CLOSE_STATUS_NAME = "TicketSecurityBaselinePolicyAutoCloseStatusName";
        /// <summary>
        /// Intune MDM user scope tickets: board, type and subtype.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_BOARD_NAME = "TicketSecurityIntuneMdmUserScopeBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_TYPE_NAME = "TicketSecurityIntuneMdmUserScopeTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_SUBTYPE_NAME = "TicketSecurityIntuneMdmUserScopeSubTypeName";
        /// <summary>
        /// Email security alert tickets, with lookback days.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_BOARD_NAME = "TicketEmailSecurityAlertBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_TYPE_NAME = "TicketEmailSecurityAlertTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_SUBTYPE_NAME = "TicketEmailSecurityAlertSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_BUDGET_HOURS = "TicketEmailSecurityAlertBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_GET_DATA_WITHIN_X_DAYS = "TicketEmailSecurityAlertGetDataWithinLastXDays";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_AUTO_CLOSE_ENABLED = "TicketEmailSecurityAlertAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_AUTO_CLOSE_STATUS_NAME = "TicketEmailSecurityAlertAutoCloseStatusName";
        /// <summary>
        /// Intune settings tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_BOARD_NAME = "TicketIntuneSettingsBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_TYPE_NAME = "TicketIntuneSettingsTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_SUBTYPE_NAME = "TicketIntuneSettingsSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_BUDGET_HOURS = "TicketIntuneSettingsBudgetHours";
        /// <summary>
        /// Stored as "TicketIntuneSettingsCloseEnabled", without "Auto".
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_AUTO_CLOSE_ENABLED = "TicketIntuneSettingsCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_AUTO_CLOSE_STATUS_NAME = "TicketIntuneSettingsAutoCloseStatusName";
        /// <summary>
        /// Encrypted and in SecretKeys, without companions.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_DB_CONNECTION_STRING = "ConnectWiseDbConnectionString";
        /// <summary>
        /// Closed statuses, current ticket count board, target SLA rate, and the missed-appointment
        /// and follow-up statuses.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES = "ConnectWiseClosedTicketStatuses";
        public static readonly string CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD = "ConnectWiseCurrentTicketCountBoard";
        public static readonly string CONNECT_WISE_POLICY_TARGET_SLA_COMPLIANCE_RATE = "ConnectWiseTargetSLAComplianceRate";
        public static readonly string CONNECT_WISE_POLICY_MISSED_APPOINTMENT_STATUSES = "ConnectWiseMissedAppointmentStatuses";
        public static readonly string CONNECT_WISE_POLICY_FOLLOW_UP_STATUSES = "ConnectWiseFollowUpStatuses";
        /// <summary>
        /// Incorrect DNS servers tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_BOARD_NAME = "TicketDomainIncorrectDnsServersBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_TYPE_NAME = "TicketDomainIncorrectDnsServersTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_SUBTYPE_NAME = "TicketDomainIncorrectDnsServersSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_BUDGET_HOURS = "TicketDomainIncorrectDnsServersBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_PRIORITY_NAME = "TicketDomainIncorrectDnsServersPriorityName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_AUTO_CLOSE_ENABLED = "TicketDomainIncorrectDnsServersAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_AUTO_CLOSE_STATUS_NAME = "TicketDomainIncorrectDnsServersAutoCloseStatusName";
        /// <summary>
        /// Schedule buffer and interval minutes.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_SCHEDULE_BUFFER_MINUTES = "ScheduleBufferMinutes";
        public static readonly string CONNECT_WISE_POLICY_SCHEDULE_INTERVAL_MINUTES = "ScheduleIntervalMinutes";
        /// <summary>
        /// DNS-records-do-not-exist tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_BOARD_NAME = "TicketDomainRecordsDoesNotExistBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_TYPE_NAME = "TicketDomainRecordsDoesNotExistTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_SUBTYPE_NAME = "TicketDomainRecordsDoesNotExistSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_BUDGET_HOURS = "TicketDomainRecordsDoesNotExistBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_PRIORITY_NAME = "TicketDomainRecordsDoesNotExistPriorityName";
        /// <summary>
        /// The flag is stored as "AutoCloseNocCompliantDmarcTicket", while its status partner is
        /// "AutoCloseNonCompliantDmarcTicketStatusName". Each constant carries its own exact text.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_AUTO_CLOSE_NON_COMPLIANT_DMARC_TICKET = "AutoCloseNocCompliantDmarcTicket";
        public static readonly string CONNECT_WISE_POLICY_AUTO_CLOSE_NON_COMPLIANT_DMARC_TICKET_STATUS_NAME = "AutoCloseNonCompliantDmarcTicketStatusName";
        /// <summary>
        /// Email security configuration tickets, with an auto-close flag and status.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_BOARD_NAME = "TicketEmailSecurityConfigurationBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_TYPE_NAME = "TicketEmailSecurityConfigurationTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_SUBTYPE_NAME = "TicketEmailSecurityConfigurationSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_BUDGET_HOURS = "TicketEmailSecurityConfigurationBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_PRIORITY_NAME = "TicketEmailSecurityConfigurationPriorityName";
        public static readonly string CONNECT_WISE_POLICY_AUTO_CLOSE_EMAIL_SECURITY_CONFIGURATION_TICKET = "AutoCloseEmailSecurityConfigurationTicket";
        public static readonly string CONNECT_WISE_POLICY_AUTO_CLOSE_EMAIL_SECURITY_CONFIGURATION_TICKET_STATUS_NAME = "AutoCloseEmailSecurityConfigurationTicketStatusName";
        /// <summary>
        /// User consent settings baseline tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_BOARD_NAME = "TicketBaselineUserConsentSettingsBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_TYPE_NAME = "TicketBaselineUserConsentSettingsTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_SUBTYPE_NAME = "TicketBaselineUserConsentSettingsSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_BUDGET_HOURS = "TicketBaselineUserConsentSettingsBudgetHours";
        /// <summary>
        /// Standard protection baseline tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_BOARD_NAME = "TicketBaselineStandardProtectionBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_TYPE_NAME = "TicketBaselineStandardProtectionTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_SUBTYPE_NAME = "TicketBaselineStandardProtectionSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_BUDGET_HOURS = "TicketBaselineStandardProtectionBudgetHours";
        /// <summary>
        /// Global admin without MFA tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_BOARD_NAME = "TicketGlobalAdminWithoutMfaBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_TYPE_NAME = "TicketGlobalAdminWithoutMfaTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_SUBTYPE_NAME = "TicketGlobalAdminWithoutMfaSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_BUDGET_HOURS = "TicketGlobalAdminWithoutMfaBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_AUTO_CLOSE_ENABLED = "TicketGlobalAdminWithoutMfaAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_AUTO_CLOSE_STATUS_NAME = "TicketGlobalAdminWithoutMfaAutoCloseStatusName";
        /// <summary>
        /// User automation request tickets.
        /// </summary>
        public static readonly string CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_BOARD_NAME = "TicketUserAutomationRequestBoardName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_TYPE_NAME = "TicketUserAutomationRequestTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_SUBTYPE_NAME = "TicketUserAutomationRequestSubTypeName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_PRIORITY_NAME = "TicketUserAutomationRequestPriorityName";
        public static readonly string CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_BUDGET_HOURS = "TicketUserAutomationRequestBudgetHours";
        public static readonly string CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_AUTO_CLOSE_ENABLED = "TicketUserAutomationRequestAutoCloseEnabled";
        public static readonly string CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_AUTO_CLOSE_STATUS_NAME = "TicketUserAutomationRequestAutoCloseStatusName";

        // ServerApp Widgets Settings Policy
        public static readonly string DASHBOARD_WIDGET_SETTINGS_POLICY = "DashboardWidgetSettingsPolicy";
        /// <summary>
        /// Stored as "DashboardWidgetBaseTicketsUrl".
        /// </summary>
        public static readonly string DASHBOARD_WIDGET_SETTINGS_POLICY_BASE_URL = "DashboardWidgetBaseTicketsUrl";
        public static readonly string DASHBOARD_WIDGET_SETTINGS_POLICY_EMPLOYEES_DEFAULT_DATE_RANGE = "DashboardWidgetEmployeesDefaultDateRange";

        // SmileBack
        public static readonly string SMILE_BACK_POLICY = "SmileBackPolicy";
        /// <summary>
        /// Integration flag for the SMILE_BACK policy.
        /// </summary>
        public static readonly string SMILE_BACK_POLICY_INTEGRATION_ENABLED = "IntegrationEnabled";
        /// <summary>
        /// Bare "ClientId". It is plain and is the companion of both the client secret and the
        /// password.
        /// </summary>
        public static readonly string SMILE_BACK_POLICY_CLIENT_ID = "ClientId";
        /// <summary>
        /// Encrypted, and matched in SecretKeys by the shared "ClientSecret" entry. It is bound to
        /// ClientId.
        /// </summary>
        public static readonly string SMILE_BACK_POLICY_CLIENT_SECRET = "ClientSecret";
        /// <summary>
        /// User name. It is plain and is the companion of the password.
        /// </summary>
        public static readonly string SMILE_BACK_POLICY_USER_NAME = "UserName";
        /// <summary>
        /// Encrypted and in SecretKeys, bound to UserName and ClientId.
        /// </summary>
        public static readonly string SMILE_BACK_POLICY_PASSWORD = "Password";

        //Microsoft Exchange: Global Exchange Online Security Policy
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY = "GlobalExchangeOnlineSecurityPolicy";
        /// <summary>
        /// Safe Links URL rewrite flag, the first of the Exchange Online security keys.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_SAFE_LINKS_DO_NOT_REWRITE_URLS = "SafeLinksDoNotRewriteUrls";
        /// <summary>
        /// Anti-malware keys: ZAP, file filter, file types and action, and quarantine tag.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_ZAP_ENABLED = "AntiMalwareZapEnabled";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_ENABLE_FILE_FILTER = "AntiMalwareEnableFileFilter";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_FILE_TYPES = "AntiMalwareFileTypes";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_FILE_TYPE_ACTION = "AntiMalwareFileTypeAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_QUARANTINE_TAG = "AntiMalwareQuarantineTag";
        /// <summary>
        /// Admin notification flags with their addresses, for internal and external senders.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_ENABLE_INTERNAL_SENDER_ADMIN_NOTIFICATIONS = "AntiMalwareEnableInternalSenderAdminNotifications";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_INTERNAL_SENDER_ADMIN_ADDRESS = "AntiMalwareInternalSenderAdminAddress";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_ENABLE_EXTERNAL_SENDER_ADMIN_NOTIFICATIONS = "AntiMalwareEnableExternalSenderAdminNotifications";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_EXTERNAL_SENDER_ADMIN_ADDRESS = "AntiMalwareExternalSenderAdminAddress";
        /// <summary>
        /// Custom notification flag, from name and address, and the internal and external subjects
        /// and bodies.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_CUSTOM_NOTIFICATIONS = "AntiMalwareCustomNotifications";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_CUSTOM_FROM_NAME = "AntiMalwareCustomFromName";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_CUSTOM_FROM_ADDRESS = "AntiMalwareCustomFromAddress";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_CUSTOM_INTERNAL_SUBJECT = "AntiMalwareCustomInternalSubject";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_CUSTOM_INTERNAL_BODY = "AntiMalwareCustomInternalBody";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_CUSTOM_EXTERNAL_SUBJECT = "AntiMalwareCustomExternalSubject";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_MALWARE_CUSTOM_EXTERNAL_BODY = "AntiMalwareCustomExternalBody";
        /// <summary>
        /// Anti-phish keys: threshold, actions and quarantine tags, followed by the enable flags.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_PHISH_THRESHOLD_LEVEL = "AntiPhishPhishThresholdLevel";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_AUTHENTICATION_FAIL_ACTION = "AntiPhishAuthenticationFailAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_DMARC_QUARANTINE_ACTION = "AntiPhishDmarcQuarantineAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_DMARC_REJECT_ACTION = "AntiPhishDmarcRejectAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_IMPERSONATION_PROTECTION_STATE = "AntiPhishImpersonationProtectionState";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_MAILBOX_INTELLIGENCE_PROTECTION_ACTION = "AntiPhishMailboxIntelligenceProtectionAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_TARGETED_DOMAIN_PROTECTION_ACTION = "AntiPhishTargetedDomainProtectionAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_TARGETED_USER_PROTECTION_ACTION = "AntiPhishTargetedUserProtectionAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_MAILBOX_INTELLIGENCE_QUARANTINE_TAG = "AntiPhishMailboxIntelligenceQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_SPOOF_QUARANTINE_TAG = "AntiPhishSpoofQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_TARGETED_DOMAIN_QUARANTINE_TAG = "AntiPhishTargetedDomainQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_TARGETED_USER_QUARANTINE_TAG = "AntiPhishTargetedUserQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_FIRST_CONTACT_SAFETY_TIPS = "AntiPhishEnableFirstContactSafetyTips";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_MAILBOX_INTELLIGENCE = "AntiPhishEnableMailboxIntelligence";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_MAILBOX_INTELLIGENCE_PROTECTION = "AntiPhishEnableMailboxIntelligenceProtection";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_ORGANIZATION_DOMAINS_PROTECTION = "AntiPhishEnableOrganizationDomainsProtection";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_SIMILAR_DOMAINS_SAFETY_TIPS = "AntiPhishEnableSimilarDomainsSafetyTips";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_SIMILAR_USERS_SAFETY_TIPS = "AntiPhishEnableSimilarUsersSafetyTips";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_SPOOF_INTELLIGENCE = "AntiPhishEnableSpoofIntelligence";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_TARGETED_DOMAINS_PROTECTION = "AntiPhishEnableTargetedDomainsProtection";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_TARGETED_USER_PROTECTION = "AntiPhishEnableTargetedUserProtection";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_UNAUTHENTICATED_SENDER = "AntiPhishEnableUnauthenticatedSender";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_UNUSUAL_CHARACTERS_SAFETY_TIPS = "AntiPhishEnableUnusualCharactersSafetyTips";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_ENABLE_VIA_TAG = "AntiPhishEnableViaTag";
        /// <summary>
        /// Honor DMARC policy flag.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_PHISH_HONOR_DMARC_POLICY = "AntiPhishHonorDmarcPolicy";
        /// <summary>
        /// Anti-spam bulk threshold and quarantine retention.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_BULK_THRESHOLD = "AntiSpamBulkThreshold";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_QUARANTINE_RETENTION_PERIOD = "AntiSpamQuarantineRetentionPeriod";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_SPAM_ZAP_ENABLED = "AntiSpamSpamZapEnabled";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_PHISH_ZAP_ENABLED = "AntiSpamPhishZapEnabled";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_INLINE_SAFETY_TIPS_ENABLED = "AntiSpamInlineSafetyTipsEnabled";
        /// <summary>
        /// Actions per verdict.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_SPAM_ACTION = "AntiSpamSpamAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_HIGH_CONFIDENCE_SPAM_ACTION = "AntiSpamHighConfidenceSpamAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_PHISH_SPAM_ACTION = "AntiSpamPhishSpamAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_BULK_SPAM_ACTION = "AntiSpamBulkSpamAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_HIGH_CONFIDENCE_PHISH_ACTION = "AntiSpamHighConfidencePhishAction";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_TEST_MODE_ACTION = "AntiSpamTestModeAction";
        /// <summary>
        /// Quarantine tags per verdict.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_SPAM_QUARANTINE_TAG = "AntiSpamSpamQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_HIGH_CONFIDENCE_SPAM_QUARANTINE_TAG = "AntiSpamHighConfidenceSpamQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_PHISH_QUARANTINE_TAG = "AntiSpamPhishQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_HIGH_CONFIDENCE_PHISH_QUARANTINE_TAG = "AntiSpamHighConfidencePhishQuarantineTag";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_BULK_QUARANTINE_TAG = "AntiSpamBulkQuarantineTag";
        /// <summary>
        /// Flags that increase the spam score.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_INCREASE_SCORE_WITH_BIZ_OR_INFO_URLS = "AntiSpamIncreaseScoreWithBizOrInfoUrls";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_INCREASE_SCORE_WITH_IMAGE_LINKS = "AntiSpamIncreaseScoreWithImageLinks";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_INCREASE_SCORE_WITH_NUMERIC_IPS = "AntiSpamIncreaseScoreWithNumericIps";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_INCREASE_SCORE_WITH_REDIRECT_TO_OTHER_PORT = "AntiSpamIncreaseScoreWithRedirectToOtherPort";
        /// <summary>
        /// Mark-as-spam flags.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_BULK_MAIL = "AntiSpamMarkAsSpamBulkMail";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_EMBED_TAGS_IN_HTML = "AntiSpamMarkAsSpamEmbedTagsInHtml";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_EMPTY_MESSAGES = "AntiSpamMarkAsSpamEmptyMessages";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_FORM_TAGS_IN_HTML = "AntiSpamMarkAsSpamFormTagsInHtml";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_FRAMES_IN_HTML = "AntiSpamMarkAsSpamFramesInHtml";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_FROM_ADDRESS_AUTH_FAIL = "AntiSpamMarkAsSpamFromAddressAuthFail";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_JAVA_SCRIPT_IN_HTML = "AntiSpamMarkAsSpamJavaScriptInHtml";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_NDR_BACKSCATTER = "AntiSpamMarkAsSpamNdrBackscatter";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_OBJECT_TAGS_IN_HTML = "AntiSpamMarkAsSpamObjectTagsInHtml";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_SENSITIVE_WORD_LIST = "AntiSpamMarkAsSpamSensitiveWordList";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_SPF_RECORD_HARD_FAIL = "AntiSpamMarkAsSpamSpfRecordHardFail";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MARK_AS_SPAM_WEB_BUGS_IN_HTML = "AntiSpamMarkAsSpamWebBugsInHtml";
        /// <summary>
        /// X header and subject values, plus the redirect and BCC recipients.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_ADD_X_HEADER_VALUE = "AntiSpamAddXHeaderValue";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_MODIFY_SUBJECT_VALUE = "AntiSpamModifySubjectValue";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_REDIRECT_TO_RECIPIENTS = "AntiSpamRedirectToRecipients";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_TEST_MODE_BCC_TO_RECIPIENTS = "AntiSpamTestModeBccToRecipients";
        /// <summary>
        /// Language and region block flags, and the block lists themselves.
        /// </summary>
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_ENABLE_LANGUAGE_BLOCK_LIST = "AntiSpamEnableLanguageBlockList";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_ENABLE_REGION_BLOCK_LIST = "AntiSpamEnableRegionBlockList";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_LANGUAGE_BLOCK_LIST = "AntiSpamLanguageBlockList";
        public static readonly string GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY_ANTI_SPAM_REGION_BLOCK_LIST = "AntiSpamRegionBlockList";
        //END of Microsoft Exchange: Global Exchange Online Security Policy

        // SCVMM Settings Policy
        public static readonly string VPS_POLICY = "VpsPolicy";
        public static readonly string VPS_POLICY_ADMINISTRATOR_PASSWORD = "AdministratorPasswordPolicy";
        /// <summary>
        /// CPU limit, reserve and weight.
        /// </summary>
        public static readonly string VPS_POLICY_CPU_LIMIT = "CpuLimit";
        public static readonly string VPS_POLICY_CPU_RESERVE = "CpuReserve";
        public static readonly string VPS_POLICY_CPU_WEIGHT = "CpuWeight";
        public static readonly string VPS_POLICY_OS_TEMPLATES_PATH = "OsTemplatesPath";
        public static readonly string VPS_POLICY_OS_TEMPLATES = "OsTemplates";
        public static readonly string VPS_POLICY_VIRTUAL_DISK_TYPE = "VirtualDiskType";
        public static readonly string VPS_POLICY_HOSTNAME_PATTERN = "HostnamePattern";
        public static readonly string VPS_POLICY_START_ACTION = "StartAction";
        public static readonly string VPS_POLICY_STARTUP_DELAY = "StartupDelay";
        public static readonly string VPS_POLICY_STOP_ACTION = "StopAction";
        /// <summary>
        /// DVD library path, the library, and the SCVMM library.
        /// </summary>
        public static readonly string VPS_POLICY_DVD_LIBRARY_PATH = "DvdLibraryPath";
        public static readonly string VPS_POLICY_DVD_LIBRARY = "DvdLibrary";
        public static readonly string VPS_POLICY_SCVMM_DVD_LIBRARY = "DvdLibrarySCVMM";

        // ManageEngine SDP Settings Policy
        public static readonly string MANAGE_ENGINE_SDP_POLICY = "ManageEngineSdpPolicy";
        /// <summary>
        /// Integration flag, API domain URL and accounts server URL.
        /// </summary>
        public static readonly string MANAGE_ENGINE_SDP_POLICY_INTEGRATION_ENABLED = "IntegrationEnabled";
        public static readonly string MANAGE_ENGINE_SDP_POLICY_API_DOMAIN_URL = "ApiDomainUrl";
        public static readonly string MANAGE_ENGINE_SDP_POLICY_ACCCOUNTS_SERVER_URL = "AccountsServerUrl";

        // Check In Policy
        public static readonly string CHECK_IN_POLICY = "CheckInPolicy";
        /// <summary>
        /// Check-in enable flag and max time per day.
        /// </summary>
        public static readonly string CHECK_IN_POLICY_ENABLED = "CheckInPolicyEnabled";
        public static readonly string CHECK_IN_POLICY_MAX_TIME_PER_DAY = "CheckInPolicyMaxTimePerDay";
        public static readonly string CHECK_IN_POLICY_LUNCH_SCHEDULE_TYPE = "CheckInPolicyLunchScheduleType";
        public static readonly string CHECK_IN_POLICY_VACATION_SCHEDULE_TYPE = "CheckInPolicyVacationScheduleType";
        public static readonly string CHECK_IN_POLICY_PERSONAL_TIME_CHARGE_CODE = "CheckInPolicyPersonalTimeChargeCode";
        public static readonly string CHECK_IN_POLICY_PERSONAL_TIME_WORK_TYPE = "CheckInPolicyPersonalTimeWorkType";
        public static readonly string CHECK_IN_POLICY_MIN_UTILIZATION_RATE = "CheckInPolicyMinimumUtilizationRate";
        /// <summary>
        /// Notification recipients, administrators, authorizers and PTO authorizers.
        /// </summary>
        public static readonly string CHECK_IN_POLICY_NOTIFICATION_RECIPIENTS = "CheckInPolicyNotificationRecipients";
        public static readonly string CHECK_IN_POLICY_ADMINISTRATORS = "CheckInPolicyAdministrators";
        public static readonly string CHECK_IN_POLICY_AUTHORIZERS = "CheckInPolicyAuthorizers";
        public static readonly string CHECK_IN_POLICY_PTO_AUTHORIZERS = "CheckInPolicyPtoAuthorizers";
        /// <summary>
        /// Work week start day and start time.
        /// </summary>
        public static readonly string CHECK_IN_POLICY_WORK_WEEK_STARTS_ON = "CheckInPolicyWorkWeekStartsOn";
        public static readonly string CHECK_IN_POLICY_WORK_WEEK_START_TIME = "CheckInPolicyWorkWeekStartTime";
        public static readonly string CHECK_IN_POLICY_ENABLE_CHECKOUT_REMINDER = "CheckInPolicyEnableCheckOutReminder";
        public static readonly string CHECK_IN_POLICY_ALLOW_EMOJI_REACTION_AS_RESPONSE = "CheckInPolicyAllowEmojiReactionAsResponse";
        public static readonly string CHECK_IN_POLICY_ENABLE_MISSED_CHECK_IN_NOTIFICATION = "CheckInPolicyEnableMissedCheckInNotification";
        /// <summary>
        /// Reminder response wait and escalation delay, in minutes.
        /// </summary>
        public static readonly string CHECK_IN_POLICY_CHECK_IN_REMINDER_RESPONSE_WAIT_TIME_MINUTES = "CheckInPolicyCheckInReminderResponseWaitTimeMinutes";
        public static readonly string CHECK_IN_POLICY_ESCALATION_DELAY_MINUTES = "CheckInPolicyEscalationDelayMinutes";
        /// <summary>
        /// Stored as "CheckInPolicyTelriVanEscalationAuthorizers".
        /// </summary>
        public static readonly string CHECK_IN_POLICY_TELRIVAN_ESCALATION_AUTHORIZERS = "CheckInPolicyTelriVanEscalationAuthorizers";

        // Server API JWT Auth Policy
        public static readonly string JWT_AUTH_POLICY = "JwtAuthPolicy";
        public static readonly string JWT_AUTH_POLICY_ENABLED = "JwtAuthPolicyEnabled";
        /// <summary>
        /// Encrypted under JWT_AUTH_POLICY and in SecretKeys. The issuer and audience are not
        /// companions.
        /// </summary>
        public static readonly string JWT_AUTH_POLICY_SECRET_KEY = "JwtAuthPolicySecretKey";
        public static readonly string JWT_AUTH_POLICY_ISSUER = "JwtAuthPolicyIssuer";
        public static readonly string JWT_AUTH_POLICY_AUDIENCE = "JwtAuthPolicyAudience";
        /// <summary>
        /// Access token minutes and refresh token days.
        /// </summary>
        public static readonly string JWT_AUTH_POLICY_ACCESS_TOKEN_EXPIRATION_MINUTES = "JwtAuthPolicyAccessTokenExpirationMinutes";
        public static readonly string JWT_AUTH_POLICY_REFRESH_TOKEN_EXPIRATION_DAYS = "JwtAuthPolicyRefreshTokenExpirationDays";

        // User Automation Integration Policy (feature-level master switch)
        public static readonly string USER_AUTOMATION_INTEGRATION_POLICY = "UserAutomationIntegrationPolicy";
        public static readonly string USER_AUTOMATION_INTEGRATION_POLICY_AUTHORIZERS = "UserAutomationIntegrationPolicyAuthorizers";
        /// <summary>
        /// Auto-approve flags for create, update and disable.
        /// </summary>
        public static readonly string USER_AUTOMATION_INTEGRATION_POLICY_AUTO_APPROVE_CREATE_USER = "UserAutomationIntegrationPolicyAutoApproveCreateUser";
        public static readonly string USER_AUTOMATION_INTEGRATION_POLICY_AUTO_APPROVE_UPDATE_USER = "UserAutomationIntegrationPolicyAutoApproveUpdateUser";
        /// <summary>
        /// The stored text ends "AutoApproveDeleteUser", while the constant says DISABLE.
        /// </summary>
        public static readonly string USER_AUTOMATION_INTEGRATION_POLICY_AUTO_APPROVE_DISABLE_USER = "UserAutomationIntegrationPolicyAutoApproveDeleteUser";
        public static readonly string USER_AUTOMATION_INTEGRATION_POLICY_REQUIRED_FIELDS = "UserAutomationIntegrationPolicyRequiredFields";
        /// <summary>
        /// Flag that disables automatic ticket creation in CONNECT_WISE.
        /// </summary>
        public static readonly string USER_AUTOMATION_INTEGRATION_POLICY_DISABLE_AUTO_CREATE_CONNECTWISE_TICKET = "UserAutomationIntegrationPolicyDisableAutoCreateConnectWiseTicket";

        /// <summary>
        /// Policy keys ("Policy.Property") whose values may be secrets and are stored encrypted.
        /// </summary>
        private static readonly string[] EncryptedProperties =
        {
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_ApiTransactionKey,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_ApiLoginID,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_ApiTransactionKey_For_Test,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_ApiLoginID_For_Test,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_TAXJAR_ApiToken,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ApiConsumerKey,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ApiConsumerSecret,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ApiConsumerKey_ForTest,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ApiConsumerSecret_ForTest,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ValidationCertificateThumbprint,
            ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ProductionCertificateThumbprint,
            AZURE_POLICY + "." + AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_ID,
            AZURE_POLICY + "." + AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_SECRET,
            AZURE_POLICY + "." + AZURE_AUTHORIZE_POLICY_PARTNER_CENTER_REFRESH_TOKEN,
            AZURE_KEY_VAULT_POLICY + "." + AZURE_KEY_VAULT_CLIENT_ID,
            AZURE_KEY_VAULT_POLICY + "." + AZURE_KEY_VAULT_CLIENT_SECRET,
            IP_GEOLOCATION_POLICY + "." + IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_SECRET,
            AZURE_GDAP_POLICY + "." + AZURE_GDAP_ROLE_DEFINITIONS_IDS,
            AZURE_GDAP_POLICY + "." + AZURE_GDAP_ACCESS_ASSIGNMEENTS,
            AZURE_GDAP_POLICY + "." + AZURE_GDAP_POLICY_VALUE,
            EXTERNAL_LOGIN_PORTAL + "." + EXTERNAL_LOGIN_MS_CLIENT_SECRET,
            EXTERNAL_LOGIN_CORE_PORTAL + "." + EXTERNAL_LOGIN_MS_CLIENT_SECRET,
            EXTERNAL_LOGIN_WEBDAV + "." + EXTERNAL_LOGIN_MS_CLIENT_SECRET,
            VERIFIED_ID_CONFIG + "." + VERIFIED_ID_CLIENT_SECRET,
            MAILCHIMP_POLICY + "." + MAILCHIMP_POLICY_API_KEY,
            BOT_POLICY + "." + BOT_POLICY_API_KEY,
            BOT_POLICY + "." + BOT_POLICY_GET_HISTORY_API_KEY,
            BOT_POLICY + "." + BOT_POLICY_ENABLED,
            BOT_POLICY + "." + BOT_POLICY_AZURE_SEARCH_API_KEY,
            DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_TEST,
            DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_PROD,
            CONNECT_WISE_POLICY + "." + CONNECT_WISE_POLICY_COMPANY_ID,
            CONNECT_WISE_POLICY + "." + CONNECT_WISE_POLICY_CLIENT_ID,
            CONNECT_WISE_POLICY + "." + CONNECT_WISE_POLICY_PRIVATE_KEY,
            CONNECT_WISE_POLICY + "." + CONNECT_WISE_POLICY_PUBLIC_KEY,
            CONNECT_WISE_POLICY + "." + CONNECT_WISE_POLICY_DB_CONNECTION_STRING,
            MCP_SERVER_POLICY + "." + MCP_SERVER_POLICY_SERVERS,
            // Bot/AI Azure infrastructure secrets
            BOT_POLICY + "." + BOT_POLICY_AZURE_ALT_SEARCH_API_KEY,
            BOT_POLICY + "." + BOT_POLICY_AZURE_BUS_CONNECTION_STRING,
            JWT_AUTH_POLICY + "." + JWT_AUTH_POLICY_SECRET_KEY,
            IP_GEOLOCATION_POLICY + "." + IP_GEOLOCATION_POLICY_API_KEY,
            IP_GEOLOCATION_POLICY + "." + IP_GEOLOCATION_POLICY_AZURE_MAPS_API_KEY,
            TALLEREX_IPADDRESSES_SYNC_POLICY + "." + TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_PASSWORD,
            TalleRex_POLICY + "." + TALLEREX_POLICY_PWNED_DB_CONNECTION_STRING,
            DOMAIN_POLICY + "." + DOMAIN_POLICY_WHOIS_XML_API_KEY,
            AZURE_BLOB_CONNECTION_POLICY + "." + DOCUMENTATION_AZURE_BLOB_CONNECTION,
            AI_REPORTING_POLICY + "." + AI_REPORTING_BLOB_CONNECTION_STRING,
            SMILE_BACK_POLICY + "." + SMILE_BACK_POLICY_CLIENT_SECRET,
            SMILE_BACK_POLICY + "." + SMILE_BACK_POLICY_PASSWORD,
            DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_TEST,
            DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_PROD,
            DNS_PROVIDER_POLICY + ".ApiToken",
        };

        // ----- Policy secret registry -------------------------
        // Inventory of this module's sensitive policy keys, kept separately
        // from the storage list above.

        private static readonly global::System.Collections.Generic.HashSet<string> SecretKeys =
            new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase)
            {
                // Entries are bare property names with no policy prefix, compared with
                // OrdinalIgnoreCase. So "ClientSecret" covers the Key Vault, VerifiedID and
                // SMILE_BACK properties at once, and "clientsecret" would match as well. Several
                // constants share one text, and the collection initializer calls HashSet.Add,
                // which ignores repeats instead of throwing. The set therefore ends up with fewer
                // members than names listed.
                BOT_POLICY_API_KEY, BOT_POLICY_GET_HISTORY_API_KEY, BOT_POLICY_AZURE_SEARCH_API_KEY,
                BOT_POLICY_AZURE_ALT_SEARCH_API_KEY, BOT_POLICY_AZURE_BUS_CONNECTION_STRING,
                TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_PASSWORD, TALLEREX_POLICY_PWNED_DB_CONNECTION_STRING,
                MAILCHIMP_POLICY_API_KEY,
                IP_GEOLOCATION_POLICY_API_KEY, IP_GEOLOCATION_POLICY_AZURE_MAPS_API_KEY,
                IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_SECRET, JWT_AUTH_POLICY_SECRET_KEY,
                EXTERNAL_LOGIN_MS_CLIENT_SECRET, VERIFIED_ID_CLIENT_SECRET, DOMAIN_POLICY_WHOIS_XML_API_KEY,
                DOCUMENTATION_AZURE_BLOB_CONNECTION, AI_REPORTING_BLOB_CONNECTION_STRING,
                AZURE_KEY_VAULT_CLIENT_SECRET, AZURE_AUTHORIZE_POLICY_PARTNER_CENTER_REFRESH_TOKEN,
                AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_SECRET, CONNECT_WISE_POLICY_PRIVATE_KEY,
                CONNECT_WISE_POLICY_DB_CONNECTION_STRING,
                SMILE_BACK_POLICY_CLIENT_SECRET, SMILE_BACK_POLICY_PASSWORD, "ApiToken",
                // Bank-card / billing credentials
                ECOMMERCE_POLICY_ApiTransactionKey, ECOMMERCE_POLICY_ApiTransactionKey_For_Test,
                ECOMMERCE_POLICY_TAXJAR_ApiToken,
                ECOMMERCE_POLICY_WFG_ApiConsumerSecret, ECOMMERCE_POLICY_WFG_ApiConsumerSecret_ForTest,
                // Client-credentials secrets
                DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_TEST, DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_TEST,
                DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_PROD, DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_PROD,
                // Bearer tokens for MCP tool servers
                MCP_SERVER_POLICY_SERVERS,
            };

        // Companion keys that travel with each secret, so that a client
        // echo cannot cross-swap a secret with another key's companions.
        private static readonly global::System.Collections.Generic.Dictionary<string, string[]> SecretTargets =
            new global::System.Collections.Generic.Dictionary<string, string[]>(global::System.StringComparer.OrdinalIgnoreCase)
            {
                // Bot policy endpoints travel with their keys
                [BOT_POLICY + "." + BOT_POLICY_GET_HISTORY_API_KEY] = new string[]
                    { BOT_POLICY_GET_HISTORY_API_ENDPOINT },
                [BOT_POLICY + "." + BOT_POLICY_AZURE_SEARCH_API_KEY] = new string[]
                    { BOT_POLICY_AZURE_SEARCH_ENDPOINT },
                [BOT_POLICY + "." + BOT_POLICY_AZURE_ALT_SEARCH_API_KEY] = new string[]
                    { BOT_POLICY_AZURE_ALT_SEARCH_ENDPOINT },
                [TALLEREX_IPADDRESSES_SYNC_POLICY + "." + TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_PASSWORD] = new string[] {
                    TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_SERVER_ADDRESS,
                    TALLEREX_IPADDRESSES_SYNC_POLICY_IPBAN_USERNAME
                },
                [EXTERNAL_LOGIN_PORTAL + "." + EXTERNAL_LOGIN_MS_CLIENT_SECRET] = new string[] {
                    EXTERNAL_LOGIN_MS_CLIENT_ID, EXTERNAL_LOGIN_MS_TENANT_ID
                },
                [EXTERNAL_LOGIN_WEBDAV + "." + EXTERNAL_LOGIN_MS_CLIENT_SECRET] = new string[] {
                    EXTERNAL_LOGIN_MS_CLIENT_ID, EXTERNAL_LOGIN_MS_TENANT_ID
                },
                [EXTERNAL_LOGIN_CORE_PORTAL + "." + EXTERNAL_LOGIN_MS_CLIENT_SECRET] = new string[] {
                    EXTERNAL_LOGIN_MS_CLIENT_ID, EXTERNAL_LOGIN_MS_TENANT_ID
                },
                [VERIFIED_ID_CONFIG + "." + VERIFIED_ID_CLIENT_SECRET] = new string[] {
                    VERIFIED_ID_TENANT_ID, VERIFIED_ID_CLIENT_ID
                },
                [AZURE_KEY_VAULT_POLICY + "." + AZURE_KEY_VAULT_CLIENT_SECRET] = new string[] {
                    AZURE_KEY_VAULT_TENANT_ID, AZURE_KEY_VAULT_CLIENT_ID, AZURE_KEY_VAULT_BASE_URL
                },
                [SMILE_BACK_POLICY + "." + SMILE_BACK_POLICY_CLIENT_SECRET] = new string[] { SMILE_BACK_POLICY_CLIENT_ID },
                [SMILE_BACK_POLICY + "." + SMILE_BACK_POLICY_PASSWORD] = new string[] { SMILE_BACK_POLICY_USER_NAME, SMILE_BACK_POLICY_CLIENT_ID },
                [CONNECT_WISE_POLICY + "." + CONNECT_WISE_POLICY_PRIVATE_KEY] = new string[] {
                    CONNECT_WISE_POLICY_API_URL, CONNECT_WISE_POLICY_COMPANY_ID,
                    CONNECT_WISE_POLICY_CLIENT_ID, CONNECT_WISE_POLICY_PUBLIC_KEY
                },
                [IP_GEOLOCATION_POLICY + "." + IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_SECRET] = new string[] {
                    IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_TENANT_ID, IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_ID
                },
                [AZURE_POLICY + "." + AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_SECRET] = new string[]
                    { AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_ID },
                [ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_ApiTransactionKey] = new string[]
                    { ECOMMERCE_POLICY_ApiLoginID },
                [ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_ApiTransactionKey_For_Test] = new string[]
                    { ECOMMERCE_POLICY_ApiLoginID_For_Test },
                // WFG consumer key+secret travel together
                [ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ApiConsumerSecret] = new string[]
                    { ECOMMERCE_POLICY_WFG_ApiConsumerKey },
                [ECOMMERCE_POLICY + "." + ECOMMERCE_POLICY_WFG_ApiConsumerSecret_ForTest] = new string[]
                    { ECOMMERCE_POLICY_WFG_ApiConsumerKey_ForTest },
                // Client-credentials pairs: key + secret travel only WITH their endpoint URL
                [DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_TEST] = new string[]
                    { DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_TEST },
                [DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_TEST] = new string[] {
                    DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_TEST, DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_TEST
                },
                [DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_PROD] = new string[]
                    { DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_PROD },
                [DEVICE_DOMAIN_REGISTRAR_POLICY + "." + DEVICE_DOMAIN_REGISTRAR_POLICY_API_SECRET_PROD] = new string[] {
                    DEVICE_DOMAIN_REGISTRAR_POLICY_API_URL_PROD, DEVICE_DOMAIN_REGISTRAR_POLICY_API_KEY_PROD
                },
            };
        /// <summary>
        /// Declared after EncryptedProperties, SecretKeys and SecretTargets. Those initializers run
        /// in textual order and read only fields above them, so any key they need must stay above
        /// them. A field placed here would still be null when they run, and X + "." + Y would then
        /// give ".Y".
        /// </summary>
        public static readonly string MAIL_POLICY = "MailPolicy";
        /// <summary>
        /// Mail account name and password policies, and the catch-all name.
        /// </summary>
        public static readonly string MAIL_POLICY_ACCOUNT_NAME_POLICY = "AccountNamePolicy";
        public static readonly string MAIL_POLICY_ACCOUNT_PASSWORD_POLICY = "AccountPasswordPolicy";
        public static readonly string MAIL_POLICY_CATCH_ALL_NAME = "CatchAllName";

        // Microsoft Sql Server Policy
        public static readonly string MSSQL_POLICY = "MsSqlPolicy";

        // MySql Policy
        public static readonly string MYSQL_POLICY = "MySqlPolicy";

        // Database Policies (Microsoft SQL Server and MySQL)
        public static readonly string DB_POLICY_SAVE_BACKUP_TO_DISK = "SaveBackupToDiskPolicy";
        /// <summary>
        /// Flag allowing website app pool users as database users.
        /// </summary>
        public static readonly string DB_POLICY_ALLOW_WEBSITE_APP_POOL_USERS_AS_DATABASE_USERS = "AllowWebsiteAppPoolUsersAsDatabaseUsers";
        /// <summary>
        /// Same text "UserNamePolicy" as SHAREPOINT_USER_NAME_POLICY and
        /// FTP_POLICY_ACCOUNT_NAME_POLICY. Only the policy name tells them apart.
        /// </summary>
        public static readonly string DB_POLICY_USER_NAME_POLICY = "UserNamePolicy";
        /// <summary>
        /// Same text "UserPasswordPolicy" as the SharePoint and FTP password policy keys.
        /// </summary>
        public static readonly string DB_POLICY_USER_PASSWORD_POLICY = "UserPasswordPolicy";
        public static readonly string DB_POLICY_DATABASE_NAME_POLICY = "DatabaseNamePolicy";

        // ODBC Policy
        public static readonly string OS_POLICY = "OsPolicy";
        /// <summary>
        /// Stored as "DsnNamePolicy".
        /// </summary>
        public static readonly string OS_POLICY_DNS_NAME_POLICY = "DsnNamePolicy";

        // SharePoint Policy
        public static readonly string SHAREPOINT_POLICY = "SharePointPolicy";
        /// <summary>
        /// User name, password and group name policies, sharing the first two texts with the
        /// database and FTP keys.
        /// </summary>
        public static readonly string SHAREPOINT_USER_NAME_POLICY = "UserNamePolicy";
        public static readonly string SHAREPOINT_USER_PASSWORD_POLICY = "UserPasswordPolicy";
        public static readonly string SHAREPOINT_GROUP_NAME_POLICY = "GroupNamePolicy";

        // Microsoft Exchange
        public static readonly string EXCHANGE_POLICY = "ExchangePolicy";
        /// <summary>
        /// Hosted edition, mailbox plans, retention policy and retention tag keys.
        /// </summary>
        public static readonly string EXCHANGE_HOSTED_EDITION_POLICY = "ExchangeHostedEditionPolicy";
        public static readonly string EXCHANGE_MAILBOX_PLANS_POLICY = "ExchangeMailboxPlansPolicy";
        public static readonly string EXCHANGE_RETENTION_POLICY = "RetentionPolicy";    // Microsoft Exchange Retention Policy
        public static readonly string EXCHANGE_RETENTION_POLICY_TAG = "RetentionPolicyTag";    // Microsoft Exchange Retention Policy Tags

        // Ftp Policy
        public static readonly string FTP_POLICY = "FtpPolicy";
        /// <summary>
        /// Same texts as the database and SharePoint user name and password keys.
        /// </summary>
        public static readonly string FTP_POLICY_ACCOUNT_NAME_POLICY = "UserNamePolicy";
        public static readonly string FTP_POLICY_ACCOUNT_PASSWORD_POLICY = "UserPasswordPolicy";
        /// <summary>
        /// Stored as "IsCustomerAllowedUnlockUser".
        /// </summary>
        public static readonly string FTP_POLICY_IS_CUSTOMER_ALLOWED_TO_UNLOCK_FTP_USER = "IsCustomerAllowedUnlockUser";

        public static readonly string FTP_POLICY_MAX_INACTIVE_DAYS_UNTIL_DEACTIVATION = "MaxInactiveDaysUntilDeactivation";
    }
}
