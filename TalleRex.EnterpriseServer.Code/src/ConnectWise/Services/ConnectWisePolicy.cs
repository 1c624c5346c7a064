/*
 * Builds the ConnectWise integration settings from a stored policy of user settings for user id 1
 * and caches them in memory for an hour. It also checks that the required connection values are
 * present, and reads and writes the private key, public key and database connection string in a
 * key vault. GetSettings is the cached entry point; on a miss it calls GetSettingsInternal, which
 * reads the policy, stops early when the integration flag is off, swaps in vault secrets when a
 * vault is available, and maps each policy entry onto one model. IsConnectWiseIntegrationEnabled
 * reads the same flag without the cache. Text values become numbers and flags through three
 * helpers that log a warning when parsing fails.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

/// <summary>
/// Apart from the injected services, the class holds no state of its own. The only shared state is
/// the memory-cache entry that GetSettings writes under a fixed key, so any instance using the same
/// IMemoryCache sees the same cached model.
/// </summary>
public class ConnectWisePolicy : IConnectWisePolicy
{
    /// <summary>
    /// Accessed through .Value at each use rather than held directly. Both policy readers call
    /// GetUserSettingsBehalfOfUser on it.
    /// </summary>
    private readonly Defer<IUserController> userController;
    /// <summary>
    /// Used for vault access. KeyVaultAvailable decides whether secrets come from the vault, and
    /// GetValueFromVaultByKey and SaveValueToVaultByKey read and write them under the names built
    /// in the GetKeyVaultKey region.
    /// </summary>
    private readonly Defer<IPasswordsController> passwordsController;
    /// <summary>
    /// Holds the settings model under the key CONNECT_WISE_POLICY_SETTINGS for 60 minutes; nothing
    /// in this class removes that entry early.
    /// </summary>
    private readonly IMemoryCache memoryCache;
    /// <summary>
    /// Receives error, warning and parameter logs. StartTask scopes are disposed with using, and
    /// RunActionInsideTask wraps each vault read and write in a task named after the operation.
    /// </summary>
    private readonly ITaskManager taskManager;

    /// <summary>
    /// Stores the four dependencies as given; no policy or vault work happens until a method is
    /// called.
    /// </summary>
    public ConnectWisePolicy(
        Defer<IUserController> userController,
        Defer<IPasswordsController> passwordsController,
        IMemoryCache memoryCache,
        ITaskManager taskManager)
    {
        this.userController = userController;
        this.passwordsController = passwordsController;
        this.memoryCache = memoryCache;
        this.taskManager = taskManager;
    }

    /// <summary>
    /// Returns the cached model when one is present; otherwise it builds the model through
    /// GetSettingsInternal and stores it. Because the key is fixed, a change to the stored policy
    /// or to a vault secret is not seen here until the entry expires, up to 60 minutes later,
    /// unless code elsewhere removes it. The result can be null when no policy is stored, or a
    /// model with only IntegrationEnabled = false when the flag is off.
    /// </summary>
    public ConnectWisePolicySettingsModel GetSettings()
    {
        // The factory runs only on a cache miss. Concurrent misses can each run it, because
        // GetOrCreate takes no lock around the factory.
        return memoryCache.GetOrCreate("CONNECT_WISE_POLICY_SETTINGS", cache =>
        {
            // The expiration is absolute, so the entry is dropped 60 minutes after creation
            // however often it is read. Frequent reads therefore cannot keep stale settings alive.
            cache.SetAbsoluteExpiration(TimeSpan.FromMinutes(60));
            // An exception from the build is logged inside GetSettingsInternal and rethrown to the
            // caller of GetSettings.
            return GetSettingsInternal();
        });
    }

    /// <summary>
    /// Reads the policy once and maps it onto a fresh model. The order of steps matters. The
    /// enabled flag is checked before any vault call, so a disabled integration does not touch the
    /// vault. The vault overrides are applied before the model is built, so PrivateKey, PublicKey
    /// and DbConnectionString carry the vault values. Any exception is logged in its own task and
    /// rethrown.
    /// </summary>
    private ConnectWisePolicySettingsModel GetSettingsInternal()
    {
        try
        {
            // The policy is read for user id 1, the same id the vault getters below are called
            // with.
            var policy = userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.CONNECT_WISE_POLICY);
            // When no policy is stored, the method returns null rather than a disabled model.
            // VerifyConnectWiseSettings treats a null model the same as a disabled one.
            if (policy == null)
                return null;

            // The flag must be non-blank text that bool.TryParse accepts and that parses to true.
            // For example, "True" or " true " pass, while "yes", "1", blank or "false" all lead to
            // the disabled model.
            if (string.IsNullOrWhiteSpace(policy[UserSettings.CONNECT_WISE_POLICY_INTEGRATION_ENABLED]) ||
                !bool.TryParse(policy[UserSettings.CONNECT_WISE_POLICY_INTEGRATION_ENABLED], out var integrationEnabled) ||
                !integrationEnabled)
            {
                // Only IntegrationEnabled is set here, and every other property keeps its default.
                // A caller must check the flag before relying on any ticket setting.
                return new ConnectWisePolicySettingsModel {IntegrationEnabled = false};
            }

            // The policy values are read first and kept for the case where no vault is available.
            var privateKey = policy[UserSettings.CONNECT_WISE_POLICY_PRIVATE_KEY];
            var publicKey = policy[UserSettings.CONNECT_WISE_POLICY_PUBLIC_KEY];
            var dbConnectionString = policy[UserSettings.CONNECT_WISE_POLICY_DB_CONNECTION_STRING];
            // When a vault is available, all three secrets come from it, even if the vault returns
            // an empty value. The policy values are not used as a fallback in that case.
            if (passwordsController.Value.KeyVaultAvailable())
            {
                // Each getter runs inside its own named task and reads the secret stored for user
                // id 1.
                privateKey = GetConnectWisePrivateKeyFromKeyVault(1);
                publicKey = GetConnectWisePublicKeyFromKeyVault(1);
                dbConnectionString = GetConnectWiseDbConnectionStringFromKeyVault(1);
            }

            // The priorities for the five incident levels are looked up by TicketPriority from
            // this one result.
            var ticketPriorities = policy.GetTicketPriorities();
            // Most text properties copy the policy entry as it is, including null or blank.
            // Numbers and flags take two routes. The older groups use the private helpers, which
            // give null for blank budget hours or day counts and false for blank flags. The Azure
            // apps, app consent, O365 users, UKG, GDAP, backup failure, device diagnosis,
            // connector auth failure and SharePoint groups call policy extension helpers with an
            // explicit default argument, several passing true. TicketRiskDetectionCloseStatusName
            // falls back to "Closed" when the entry is null. IntegrationEnabled is always true
            // here.
            var settings = new ConnectWisePolicySettingsModel
            {
                IntegrationEnabled = integrationEnabled,
                ApiUrl = policy[UserSettings.CONNECT_WISE_POLICY_API_URL],
                CompanyId = policy[UserSettings.CONNECT_WISE_POLICY_COMPANY_ID],
                ClientId = policy[UserSettings.CONNECT_WISE_POLICY_CLIENT_ID],
                PrivateKey = privateKey,
                PublicKey = publicKey,

                // Incident
                TicketBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BOARD_NAME],
                TicketTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_TYPE_NAME],
                TicketSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SUBTYPE_NAME],
                TicketBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BUDGET_HOURS]),
                TicketIncidentPriorityInformational = ticketPriorities[TicketPriority.Info],
                TicketIncidentPriorityLow = ticketPriorities[TicketPriority.Low],
                TicketIncidentPriorityMedium = ticketPriorities[TicketPriority.Medium],
                TicketIncidentPriorityHigh = ticketPriorities[TicketPriority.High],
                TicketIncidentPriorityEmergency = ticketPriorities[TicketPriority.Emergency],
                TicketIncidentAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_INCIDENT_AUTOCLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INCIDENT_AUTOCLOSE_ENABLED]), //default false

                // Mailboxes Space Report
                TicketMailboxesSpaceReportBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_BOARD_NAME],
                TicketMailboxesSpaceReportTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_TYPE_NAME],
                TicketMailboxesSpaceReportStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_STATUS_NAME],
                TicketMailboxesSpaceReportSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_SUBTYPE_NAME],
                TicketMailboxesSpaceReportPriority = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_PRIORITY],
                TicketMailboxesSpaceReportBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_BUDGET_HOURS]),
                TicketMailboxesSpaceReportAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_AUTO_CLOSE_ENABLED]), //default false
                TicketMailboxesSpaceReportAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MAILBOXES_SPACE_REPORT_AUTO_CLOSE_STATUS_NAME],

                // Recommendation
                TicketRecommendationBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_BOARD_NAME],
                TicketRecommendationTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_TYPE_NAME],
                TicketRecommendationSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_SUBTYPE_NAME],
                TicketRecommendationBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_BUDGET_HOURS]),

                // Inactive contact/retired contact
                InactiveContactTicketStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INACTIVE_CONTACT_TICKET_STATUS_NAME],
                ContactPortalSecurityLevelName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_CONTACT_PORTAL_SECURITY_LEVEL_NAME],
                ContactVipCustomFieldName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_CONTACT_VIP_CUSTOM_FIELD_NAME],
                RetiredContactTypeName = policy[UserSettings.CONNECT_WISE_POLICY_RETIRED_CONTACT_TYPE_NAME],

                // Risk
                TicketRiskDetectionBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_BOARD_NAME],
                TicketRiskDetectionTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_TYPE_NAME],
                TicketRiskDetectionSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_SUBTYPE_NAME],
                TicketRiskDetectionBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_BUDGET_HOURS]),
                TicketRiskDetectionCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_CLOSE_STATUS_NAME] ?? "Closed",
                TicketRiskDetectionAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_AUTOCLOSE_ENABLED_NAME, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_AUTOCLOSE_ENABLED_NAME]), //default false

                // Expiring Apple Certificate
                TicketExpiringAppleCertificateBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_BOARD_NAME],
                TicketExpiringAppleCertificateTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_TYPE_NAME],
                TicketExpiringAppleCertificateSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_SUBTYPE_NAME],
                TicketExpiringAppleCertificateBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_BUDGET_HOURS]),
                TicketExpiringAppleCertificateAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_AUTO_CLOSE_ENABLED]), //default false
                TicketExpiringAppleCertificateAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_AUTO_CLOSE_STATUS_NAME],

                // Expiring Apple VPP Token
                TicketExpiringAppleVppTokenBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_BOARD_NAME],
                TicketExpiringAppleVppTokenTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_TYPE_NAME],
                TicketExpiringAppleVppTokenSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_SUBTYPE_NAME],
                TicketExpiringAppleVppTokenBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_BUDGET_HOURS]),
                TicketExpiringAppleVppTokenAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_AUTO_CLOSE_ENABLED]), //default false
                TicketExpiringAppleVppTokenAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_VPP_TOKEN_AUTO_CLOSE_STATUS_NAME],

                // Windows Update - Reports/End of Servicing
                TicketWindowsUpdateEndOfServicingBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_BOARD_NAME],
                TicketWindowsUpdateEndOfServicingTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_TYPE_NAME],
                TicketWindowsUpdateEndOfServicingSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_SUBTYPE_NAME],
                TicketWindowsUpdateEndOfServicingBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_BUDGET_HOURS]),
                WindowsUpdateEndOfServicingMoveToDispatcherAfterXDaysEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_END_OF_SERVICING_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_END_OF_SERVICING_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED]),
                WindowsUpdateEndOfServicingMoveToDispatcherAfterXDays = GetConnectWisePolicyIntValue(UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_END_OF_SERVICING_MOVE_TO_DISPATCHER_AFTER_X_DAYS, policy[UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_END_OF_SERVICING_MOVE_TO_DISPATCHER_AFTER_X_DAYS]),
                TicketWindowsUpdateEndOfServicingDispatcherStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_DISPATCHER_STATUS_NAME],
                TicketWindowsUpdateEndOfServicingAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_AUTO_CLOSE_ENABLED]),
                TicketWindowsUpdateEndOfServicingAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_END_OF_SERVICING_AUTO_CLOSE_STATUS_NAME],

                // Windows Update - Reports/SLA not met
                TicketWindowsUpdateSlaNotMetBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_BOARD_NAME],
                TicketWindowsUpdateSlaNotMetTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_TYPE_NAME],
                TicketWindowsUpdateSlaNotMetSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_SUBTYPE_NAME],
                TicketWindowsUpdateSlaNotMetBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_BUDGET_HOURS]),
                WindowsUpdateSlaNotMetMoveToDispatcherAfterXDaysEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_SLA_NOT_MET_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_SLA_NOT_MET_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED]),
                WindowsUpdateSlaNotMetMoveToDispatcherAfterXDays = GetConnectWisePolicyIntValue(UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_SLA_NOT_MET_MOVE_TO_DISPATCHER_AFTER_X_DAYS, policy[UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_SLA_NOT_MET_MOVE_TO_DISPATCHER_AFTER_X_DAYS]),
                TicketWindowsUpdateSlaNotMetDispatcherStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_DISPATCHER_STATUS_NAME],
                TicketWindowsUpdateSlaNotMetAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_AUTO_CLOSE_ENABLED]),
                TicketWindowsUpdateSlaNotMetAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_SLA_NOT_MET_AUTO_CLOSE_STATUS_NAME],

                // Windows Update - Reports/Windows Isn't Activated
                TicketWindowsUpdateWindowsIsntActivatedBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_BOARD_NAME],
                TicketWindowsUpdateWindowsIsntActivatedTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_TYPE_NAME],
                TicketWindowsUpdateWindowsIsntActivatedSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_SUBTYPE_NAME],
                TicketWindowsUpdateWindowsIsntActivatedBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_BUDGET_HOURS]),
                WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDaysEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_MOVE_TO_DISPATCHER_AFTER_X_DAYS_ENABLED]),
                WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDays = GetConnectWisePolicyIntValue(UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_MOVE_TO_DISPATCHER_AFTER_X_DAYS, policy[UserSettings.CONNECT_WISE_POLICY_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_MOVE_TO_DISPATCHER_AFTER_X_DAYS]),
                TicketWindowsUpdateWindowsIsntActivatedDispatcherStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_DISPATCHER_STATUS_NAME],
                TicketWindowsUpdateWindowsIsntActivatedAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_AUTO_CLOSE_ENABLED]),
                TicketWindowsUpdateWindowsIsntActivatedAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_WINDOWS_UPDATE_WINDOWS_ISNT_ACTIVATED_AUTO_CLOSE_STATUS_NAME],

                // Expiring Azure Apps
                TicketExpiringAzureAppsBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_BOARD_NAME],
                TicketExpiringAzureAppsTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_TYPE_NAME],
                TicketExpiringAzureAppsSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_SUBTYPE_NAME],
                TicketExpiringAzureAppsPriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_PRIORITY_NAME],
                TicketExpiringAzureAppsBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_BUDGET_HOURS, 0),
                TicketExpiringAzureAppsAutoCloseEnabled = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_AUTO_CLOSE_ENABLED, true),
                TicketExpiringAzureAppsAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_AZURE_APPS_AUTO_CLOSE_STATUS_NAME],

                // App consents approvals
                TicketAppConsentApprovalBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_BOARD_NAME],
                TicketAppConsentApprovalTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_TYPE_NAME],
                TicketAppConsentApprovalSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_SUBTYPE_NAME],
                TicketAppConsentApprovalPriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_PRIORITY_NAME],
                TicketAppConsentApprovalBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_BUDGET_HOURS, 0),
                TicketAppConsentApprovalAutoCloseEnabled = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_AUTO_CLOSE_ENABLED, true),
                TicketAppConsentApprovalAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_APP_CONSENT_APPROVAL_AUTO_CLOSE_STATUS_NAME],

                // missing O365 Users
                TicketMissingO365UsersBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_BOARD_NAME],
                TicketMissingO365UsersTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_TYPE_NAME],
                TicketMissingO365UsersSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_SUBTYPE_NAME],
                TicketMissingO365UsersStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_STATUS_NAME],
                TicketMissingO365UsersBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_BUDGET_HOURS, 0),
                TicketMissingO365UsersPriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_PRIORITY_NAME],
                TicketMissingO365UsersAutoCloseEnabled = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_AUTO_CLOSE_ENABLED, false),
                TicketMissingO365UsersAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_MISSING_O365_USERS_AUTO_CLOSE_STATUS_NAME],

                // UKG Terminated User
                TicketUkgTerminatedUserBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_BOARD_NAME],
                TicketUkgTerminatedUserTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_TYPE_NAME],
                TicketUkgTerminatedUserSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_SUBTYPE_NAME],
                TicketUkgTerminatedUserBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_BUDGET_HOURS, 0),
                TicketUkgTerminatedUserAutoCloseEnabled = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_AUTO_CLOSE_ENABLED, true),
                TicketUkgTerminatedUserAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_UKG_TERMINATED_USER_AUTO_CLOSE_STATUS_NAME],

                // expiring GDAP
                TicketExpiringGdapBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_BOARD_NAME],
                TicketExpiringGdapTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_TYPE_NAME],
                TicketExpiringGdapSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_SUBTYPE_NAME],
                TicketExpiringGdapPriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_PRIORITY_NAME],
                TicketExpiringGdapBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_BUDGET_HOURS, 0),
                TicketExpiringGdapAutoCloseEnabled = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_AUTO_CLOSE_ENABLED, true),
                TicketExpiringGdapAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_AUTO_CLOSE_STATUS_NAME],
                TicketExpiringGdapStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_GDAP_STATUS_NAME],

                // backup failure
                TicketBackupFailureBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_BOARD_NAME],
                TicketBackupFailureTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_TYPE_NAME],
                TicketBackupFailureSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_SUBTYPE_NAME],
                TicketBackupFailurePriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_PRIORITY_NAME],
                TicketBackupFailureBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_BACKUP_FAILURE_BUDGET_HOURS, 0),

                // device diagnosis
                TicketDeviceDiagnosisEnabled = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_ENABLED, false),
                TicketDeviceDiagnosisBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_BOARD_NAME],
                TicketDeviceDiagnosisTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_TYPE_NAME],
                TicketDeviceDiagnosisSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_SUBTYPE_NAME],
                TicketDeviceDiagnosisPriorityNow = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_PRIORITY_NOW],
                TicketDeviceDiagnosisPrioritySoon = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_PRIORITY_SOON],
                TicketDeviceDiagnosisPriorityMonitor = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_PRIORITY_MONITOR],
                TicketDeviceDiagnosisBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_BUDGET_HOURS, 0),
                TicketDeviceDiagnosisAppendAsInternalNote = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_APPEND_AS_INTERNAL_NOTE, true),
                TicketDeviceDiagnosisMaxAttachmentMb = policy.GetInt(UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_MAX_ATTACHMENT_MB, 50),
                TicketDeviceDiagnosisAttachBundleOnAppend = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_DEVICE_DIAGNOSIS_ATTACH_BUNDLE_ON_APPEND, false),

				// connector auth failure
				TicketConnectorAuthFailureBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_BOARD_NAME],
				TicketConnectorAuthFailureTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_TYPE_NAME],
				TicketConnectorAuthFailureSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_SUBTYPE_NAME],
				TicketConnectorAuthFailurePriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_PRIORITY_NAME],
				TicketConnectorAuthFailureBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_CONNECTOR_AUTH_FAILURE_BUDGET_HOURS, 0),

				//Expiring O365 Subscriptions
				OpportunityExpiringO365SubscriptionsSalesRepDefault = policy[UserSettings.CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_SALES_REP_DEFAULT],
                OpportunityExpiringO365SubscriptionsWonStatusValue = policy[UserSettings.CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_WON_STATUS_VALUE],
                OpportunityExpiringO365SubscriptionsLostStatusValue = policy[UserSettings.CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_LOST_STATUS_VALUE],
                OpportunityExpiringO365SubscriptionsStatusDefault = policy[UserSettings.CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_STATUS_DEFAULT],
                OpportunityExpiringO365SubscriptionsStageDefault = policy[UserSettings.CONNECT_WISE_POLICY_O365_SUBSCRIPTION_OPPORTUNITY_STAGE_DEFAULT],

                // Mailbox Maintenance
                MailboxMaintenanceOpportunitySalesRepDefault = policy[UserSettings.CONNECT_WISE_POLICY_MAILBOX_MAINTENANCE_OPPORTUNITY_SALES_REP_DEFAULT],
                MailboxMaintenanceOpportunityWonStatusValue = policy[UserSettings.CONNECT_WISE_POLICY_MAILBOX_MAINTENANCE_OPPORTUNITY_WON_STATUS_VALUE],
                MailboxMaintenanceOpportunityLostStatusValue = policy[UserSettings.CONNECT_WISE_POLICY_MAILBOX_MAINTENANCE_OPPORTUNITY_LOST_STATUS_VALUE],

				// SharePoint Online Storage
				TicketSharePointOnlineStorageBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_BOARD_NAME],
				TicketSharePointOnlineStorageTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_TYPE_NAME],
				TicketSharePointOnlineStorageSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_SUBTYPE_NAME],
				TicketSharePointOnlineStorageStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_STATUS_NAME],
				TicketSharePointOnlineStorageBudgetHours = policy.GetDoubleOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_BUDGET_HOURS, 0),
				TicketSharePointOnlineStoragePriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_PRIORITY_NAME],
				TicketSharePointOnlineStorageAutoCloseEnabled = policy.GetBoolOrDefault(UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_AUTO_CLOSE_ENABLED, false),
				TicketSharePointOnlineStorageAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SHAREPOINT_ONLINE_STORAGE_AUTO_CLOSE_STATUS_NAME],
				SharePointOnlineStorageOpportunitySalesRepDefault = policy[UserSettings.CONNECT_WISE_POLICY_SHAREPOINT_ONLINE_STORAGE_OPPORTUNITY_SALES_REP_DEFAULT],
				SharePointOnlineStorageOpportunityWonStatusValue = policy[UserSettings.CONNECT_WISE_POLICY_SHAREPOINT_ONLINE_STORAGE_OPPORTUNITY_WON_STATUS_VALUE],
				SharePointOnlineStorageOpportunityLostStatusValue = policy[UserSettings.CONNECT_WISE_POLICY_SHAREPOINT_ONLINE_STORAGE_OPPORTUNITY_LOST_STATUS_VALUE],

                // Security Compliance - Baseline Policy and Intune MDM User Scope
                TicketSecurityComplianceBaselinePolicyBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_BOARD_NAME],
                TicketSecurityComplianceBaselinePolicyTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_TYPE_NAME],
                TicketSecurityComplianceBaselinePolicySubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_SUBTYPE_NAME],
                TicketSecurityComplianceIntuneMdmUserScopeBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_BOARD_NAME],
                TicketSecurityComplianceIntuneMdmUserScopeTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_TYPE_NAME],
                TicketSecurityComplianceIntuneMdmUserScopeSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_SUBTYPE_NAME],
                TicketSecurityComplianceBaselinePolicyBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_BUDGET_HOURS]),
                TicketSecurityComplianceBaselinePolicyAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_AUTO_CLOSE_STATUS_NAME],

                // Email Security Alert
                TicketEmailSecurityAlertBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_BOARD_NAME],
                TicketEmailSecurityAlertTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_TYPE_NAME],
                TicketEmailSecurityAlertSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_SUBTYPE_NAME],
                TicketEmailSecurityAlertBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_BUDGET_HOURS]),
                TicketEmailSecurityAlertGetDataWithinLastXDays = GetConnectWisePolicyIntValue(UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_GET_DATA_WITHIN_X_DAYS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_GET_DATA_WITHIN_X_DAYS]),
                TicketEmailSecurityAlertAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_AUTO_CLOSE_ENABLED]), // default false
                TicketEmailSecurityAlertAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_AUTO_CLOSE_STATUS_NAME],

                // Intune settings
                IntuneSettingsAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_AUTO_CLOSE_ENABLED]),
                IntuneSettingsBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_BOARD_NAME],
                IntuneSettingsBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_BUDGET_HOURS]),
                IntuneSettingsSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_SUBTYPE_NAME],
                IntuneSettingsAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_AUTO_CLOSE_STATUS_NAME],
                IntuneSettingsTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_INTUNE_SETTINGS_TYPE_NAME],

                //Connect Wise DB
                DbConnectionString = dbConnectionString,

                //Closed ticket statuses
                ConnectWiseClosedTicketStatuses = policy[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES],

                // Domain incorrect or non-existent DNS servers
                TicketDomainIncorrectDnsServersBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_BOARD_NAME],
                TicketDomainIncorrectDnsServersTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_TYPE_NAME],
                TicketDomainIncorrectDnsServersSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_SUBTYPE_NAME],
                TicketDomainIncorrectDnsServersBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_BUDGET_HOURS]),
                TicketDomainIncorrectDnsServersPriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_PRIORITY_NAME],
                TicketDomainIncorrectDnsServersAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_AUTO_CLOSE_ENABLED]),
                TicketDomainIncorrectDnsServersAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_INCORRECT_DNS_SERVERS_AUTO_CLOSE_STATUS_NAME],

                // Domain DMARC/DKIM/SPF tickets
                TicketDomainRecordsDoesNotExistBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_BOARD_NAME],
                TicketDomainRecordsDoesNotExistTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_TYPE_NAME],
                TicketDomainRecordsDoesNotExistSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_SUBTYPE_NAME],
                TicketDomainRecordsDoesNotExistBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_BUDGET_HOURS]),
                TicketDomainRecordsDoesNotExistPriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_PRIORITY_NAME],

                // DMARC NON COMPLIANT POLICY TICKET SETTINGS
                AutoCloseNonCompliantDmarcTicket = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_AUTO_CLOSE_NON_COMPLIANT_DMARC_TICKET, policy[UserSettings.CONNECT_WISE_POLICY_AUTO_CLOSE_NON_COMPLIANT_DMARC_TICKET]),
                AutoCloseNonCompliantDmarcTicketStatusName = policy[UserSettings.CONNECT_WISE_POLICY_AUTO_CLOSE_NON_COMPLIANT_DMARC_TICKET_STATUS_NAME],

                TicketBaselineUserConsentSettingsBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_BOARD_NAME],
                TicketBaselineUserConsentSettingsTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_TYPE_NAME],
                TicketBaselineUserConsentSettingsSubTypeName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_SUBTYPE_NAME],
                TicketBaselineUserConsentSettingsBudgetHours = GetConnectWisePolicyDoubleValue(
                    UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_BUDGET_HOURS,
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_USER_CONSENT_SETTINGS_BUDGET_HOURS]),

                TicketBaselineStandardProtectionBoardName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_BOARD_NAME],
                TicketBaselineStandardProtectionTypeName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_TYPE_NAME],
                TicketBaselineStandardProtectionSubTypeName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_SUBTYPE_NAME],
                TicketBaselineStandardProtectionBudgetHours = GetConnectWisePolicyDoubleValue(
                    UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_BUDGET_HOURS,
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_BASELINE_STANDARD_PROTECTION_BUDGET_HOURS]),

                TicketEmailSecurityConfigurationBoardName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_BOARD_NAME],
                TicketEmailSecurityConfigurationTypeName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_TYPE_NAME],
                TicketEmailSecurityConfigurationSubTypeName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_SUBTYPE_NAME],
                TicketEmailSecurityConfigurationPriorityName =
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_PRIORITY_NAME],
                TicketEmailSecurityConfigurationBudgetHours = GetConnectWisePolicyDoubleValue(
                    UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_BUDGET_HOURS,
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_CONFIGURATION_BUDGET_HOURS]),

                TicketEmailSecurityConfigurationAutoCloseEnabled = GetConnectWisePolicyBoolValue(
                    UserSettings.CONNECT_WISE_POLICY_AUTO_CLOSE_EMAIL_SECURITY_CONFIGURATION_TICKET,
                    policy[UserSettings.CONNECT_WISE_POLICY_AUTO_CLOSE_EMAIL_SECURITY_CONFIGURATION_TICKET]),
                TicketEmailSecurityConfigurationAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_AUTO_CLOSE_EMAIL_SECURITY_CONFIGURATION_TICKET_STATUS_NAME],

                // Global Admin Without MFA tickets
                TicketGlobalAdminWithoutMfaBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_BOARD_NAME],
                TicketGlobalAdminWithoutMfaTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_TYPE_NAME],
                TicketGlobalAdminWithoutMfaSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_SUBTYPE_NAME],
                TicketGlobalAdminWithoutMfaBudgetHours = GetConnectWisePolicyDoubleValue(UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_BUDGET_HOURS, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_BUDGET_HOURS]),
                TicketGlobalAdminWithoutMfaAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_AUTO_CLOSE_ENABLED]),
                TicketGlobalAdminWithoutMfaAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_GLOBAL_ADMIN_WITHOUT_MFA_AUTO_CLOSE_STATUS_NAME],

                // User automation request ticket
                TicketUserAutomationRequestBoardName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_BOARD_NAME],
                TicketUserAutomationRequestTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_TYPE_NAME],
                TicketUserAutomationRequestSubTypeName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_SUBTYPE_NAME],
                TicketUserAutomationRequestPriorityName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_PRIORITY_NAME],
                TicketUserAutomationRequestBudgetHours = GetConnectWisePolicyDoubleValue(
                    UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_BUDGET_HOURS,
                    policy[UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_BUDGET_HOURS]),
                TicketUserAutomationRequestAutoCloseEnabled = GetConnectWisePolicyBoolValue(UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_AUTO_CLOSE_ENABLED, policy[UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_AUTO_CLOSE_ENABLED]),
                TicketUserAutomationRequestAutoCloseStatusName = policy[UserSettings.CONNECT_WISE_POLICY_TICKET_USER_AUTOMATION_REQUEST_AUTO_CLOSE_STATUS_NAME]
            };
            // The model is returned without validation; VerifyConnectWiseSettings checks the
            // required connection fields separately.
            return settings;
        }
        catch (Exception ex)
        {
            // Opens a task only to log the failure. The using block disposes it before the
            // exception leaves the method.
            using (taskManager.StartTask("CONNECT_WISE", "GET_POLICY_SETTINGS"))
            {
                // Written inside the task opened above, so the error is filed under
                // GET_POLICY_SETTINGS.
                taskManager.WriteError(ex);
                // Rethrows with the original stack trace, so callers of GetSettings still see the
                // failure. IsConnectWiseIntegrationEnabled, by contrast, swallows its errors.
                throw;
            }
        }
    }

    /// <summary>
    /// Reads the integration flag straight from the stored policy on every call and bypasses the
    /// 60-minute cache. Its answer can therefore differ from GetSettings().IntegrationEnabled until
    /// the cached entry expires. No stored policy, blank or unparseable text, and an exception from
    /// the read all give false.
    /// </summary>
    public bool IsConnectWiseIntegrationEnabled()
    {
        try
        {
            var policy = userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.CONNECT_WISE_POLICY);
            // All three conditions must hold before the parsed value is returned. Short-circuiting
            // means TryParse runs only on non-blank text from an existing policy.
            if (policy != null &&
                !string.IsNullOrWhiteSpace(policy[UserSettings.CONNECT_WISE_POLICY_INTEGRATION_ENABLED]) &&
                bool.TryParse(policy[UserSettings.CONNECT_WISE_POLICY_INTEGRATION_ENABLED], out var result))
            {
                // The parsed value is returned directly, so a stored "False" also gives false by
                // this route.
                return result;
            }

            //Return default
            return false;
        }
        catch (Exception ex)
        {
            // The error is logged in its own task and then swallowed, and execution falls through
            // to the final return false.
            using (taskManager.StartTask("CONNECT_WISE", "IS_INTEGRATION_ENABLED"))
            {
                taskManager.WriteError(ex);
            }
        }

        // Reached only after a caught exception.
        return false;
    }

    /// <summary>
    /// Returns true only when the model exists, is enabled, and has non-blank ApiUrl, CompanyId,
    /// ClientId, PrivateKey and PublicKey. Other settings, including DbConnectionString and the
    /// ticket board names, are not checked. A disabled model writes an informational line and an
    /// incomplete one writes a warning; both return false.
    /// </summary>
    public bool VerifyConnectWiseSettings(ConnectWisePolicySettingsModel connectWisePolicySettings)
    {
        try
        {
            // A null model covers the case where GetSettings found no stored policy.
            if (connectWisePolicySettings == null || !connectWisePolicySettings.IntegrationEnabled)
            {
                taskManager.Write("ConnectWise integration disabled.");
                return false;
            }

            // Whitespace-only text counts as empty, so a key stored as "   " fails the check.
            if (string.IsNullOrWhiteSpace(connectWisePolicySettings.ApiUrl) ||
                string.IsNullOrWhiteSpace(connectWisePolicySettings.CompanyId) ||
                string.IsNullOrWhiteSpace(connectWisePolicySettings.ClientId) ||
                string.IsNullOrWhiteSpace(connectWisePolicySettings.PrivateKey) ||
                string.IsNullOrWhiteSpace(connectWisePolicySettings.PublicKey))
            {
                // The warning does not say which of the five values is blank.
                taskManager.WriteWarning("One of required settings are empty: Api Url, Company Id, Client Id, Private Key " +
                                         "or Public Key.");
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            // Logs the error with a context message and rethrows, so a failure here is not turned
            // into a false result.
            taskManager.WriteError(ex, "Error on verify ConnectWise settings.");
            throw;
        }
    }

    #region privateKey

    /// <summary>
    /// Reads the private key stored for userId from the vault. result starts as string.Empty, and
    /// that is what is returned if the action does not assign it.
    /// </summary>
    private string GetConnectWisePrivateKeyFromKeyVault(int userId)
    {
        var result = string.Empty;
        // The lambda assigns the captured result, which is read right after RunActionInsideTask
        // returns.
        taskManager.RunActionInsideTask("CONNECT_WISE", "GET_PRIVATE_KEY_FROM_KEY_VAULT", () =>
        {
            // Logs the user id as a task parameter before the vault read.
            taskManager.WriteParameter(nameof(userId), userId);

            // For userId 1 the vault name is "ConnectWise-PrivateKey-1".
            var privateKeyKey = GetVaultKey_ConnectWisePrivateKey(userId);
            result = passwordsController.Value.GetValueFromVaultByKey(privateKeyKey);
        });
        return result;
    }

    /// <summary>
    /// Follows the same pattern as the private-key getter, using the public-key vault name. For
    /// userId 1 that name is "ConnectWise-PublicKey-1".
    /// </summary>
    private string GetConnectWisePublicKeyFromKeyVault(int userId)
    {
        var result = string.Empty;
        taskManager.RunActionInsideTask("CONNECT_WISE", "GET_PUBLIC_KEY_FROM_KEY_VAULT", () =>
        {
            taskManager.WriteParameter(nameof(userId), userId);

            var publicKeyKey = GetVaultKey_ConnectWisePublicKey(userId);
            result = passwordsController.Value.GetValueFromVaultByKey(publicKeyKey);
        });
        return result;
    }

    /// <summary>
    /// Follows the same pattern for the database connection string, read from
    /// "ConnectWise-DbConnectionString-{userId}".
    /// </summary>
    private string GetConnectWiseDbConnectionStringFromKeyVault(int userId)
    {
        var result = string.Empty;
        taskManager.RunActionInsideTask("CONNECT_WISE", "GET_DB_CONNECTION_STRING_TO_KEY_VAULT", () =>
        {
            taskManager.WriteParameter(nameof(userId), userId);
            // The vault name comes from the same helper the saver uses, so the saved and read
            // names match for a given userId.
            result = passwordsController.Value.GetValueFromVaultByKey(GetVaultKey_ConnectWiseDbConnectionString(userId));
        });
        return result;
    }

    #endregion

    #region GetKeyVaultKey

    /// <summary>
    /// Save connect wise private key to key vault.
    /// </summary>
    /// <param name="userId">User Id.</param>
    /// <param name="privateKey">Private key.</param>
    public void SaveConnectWisePrivateKeyToKeyVault(int userId, string privateKey)
    {
        // Writes under the same name the getter reads, so a key saved for userId 1 is the one
        // GetSettingsInternal picks up. The cached model from GetSettings is not refreshed here.
        // The new key appears there only after the cache entry expires or is removed.
        taskManager.RunActionInsideTask("CONNECT_WISE", "SAVE_PRIVATE_KEY_TO_KEY_VAULT", () =>
        {
            taskManager.WriteParameter(nameof(userId), userId);

            // For example, userId 7 stores under "ConnectWise-PrivateKey-7", which
            // GetSettingsInternal does not read, because it asks for userId 1.
            var privateKeyKey = GetVaultKey_ConnectWisePrivateKey(userId);
            passwordsController.Value.SaveValueToVaultByKey(privateKeyKey, privateKey);
        });
    }

    /// <summary>
    /// Save connect wise public key to key vault.
    /// </summary>
    /// <param name="userId">User Id.</param>
    /// <param name="privateKey">Public key.</param>
    public void SaveConnectWisePublicKeyToKeyVault(int userId, string privateKey)
    {
        // The value passed as privateKey is stored under the public-key vault name.
        taskManager.RunActionInsideTask("CONNECT_WISE", "SAVE_PUBLIC_KEY_TO_KEY_VAULT", () =>
        {
            taskManager.WriteParameter(nameof(userId), userId);

            // For example, userId 1 gives "ConnectWise-PublicKey-1", the name that
            // GetConnectWisePublicKeyFromKeyVault(1) reads.
            var privateKeyKey = GetVaultKey_ConnectWisePublicKey(userId);
            passwordsController.Value.SaveValueToVaultByKey(privateKeyKey, privateKey);
        });
    }

    /// <summary>
    /// Save connect wise db connection string to key vault.
    /// </summary>
    /// <param name="userId">User Id.</param>
    /// <param name="privateKey">Db connection string.</param>
    public void SaveConnectWiseDbConnectionStringToKeyVault(int userId, string privateKey)
    {
        // The value passed as privateKey is stored under the connection-string vault name.
        taskManager.RunActionInsideTask("CONNECT_WISE", "SAVE_DB_CONNECTION_STRING_TO_KEY_VAULT", () =>
        {
            taskManager.WriteParameter(nameof(userId), userId);
            // Uses the same helper as the getter, so saving for userId 1 targets
            // "ConnectWise-DbConnectionString-1".
            passwordsController.Value.SaveValueToVaultByKey(GetVaultKey_ConnectWiseDbConnectionString(userId), privateKey);
        });
    }

    /// <summary>
    /// Returns private key for connect wise key vault.
    /// </summary>
    /// <param name="userId">User id.</param>
    /// <returns>Formatted key vault key.</returns>
    private string GetVaultKey_ConnectWisePrivateKey(int userId)
    {
        // The user id is appended as decimal text. Changing this format would leave secrets
        // already saved under the old name unreachable by the getters.
        return $"ConnectWise-PrivateKey-{userId}";
    }

    /// <summary>
    /// Both the save path and the read path call this helper, so its format must stay the same for
    /// both.
    /// </summary>
    private string GetVaultKey_ConnectWisePublicKey(int userId)
    {
        return $"ConnectWise-PublicKey-{userId}";
    }

    /// <summary>
    /// For example, userId 12 gives "ConnectWise-DbConnectionString-12".
    /// </summary>
    private string GetVaultKey_ConnectWiseDbConnectionString(int userId)
    {
        return $"ConnectWise-DbConnectionString-{userId}";
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Get Connect Wise Policy value as double value or null - if value is null or empty.
    /// </summary>
    /// <param name="settingName">Setting name to parse.</param>
    /// <param name="value">Value parse as double.</param>
    /// <returns>Double or null value.</returns>
    private double? GetConnectWisePolicyDoubleValue(string settingName, string value)
    {
        // Blank input gives null, which lets the model tell an unset budget apart from zero.
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        // Commas become dots and parsing uses the invariant culture, so "1,5" and "1.5" both give
        // 1.5 whatever the server culture. NumberStyles.Float allows a sign, surrounding spaces
        // and an exponent but no group separators. So "1,000.5" becomes "1.000.5" and fails.
        if (!double.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
        {
            // Only a warning is logged, and the method carries on.
            taskManager.WriteWarning($"Setting with name '{settingName}' cannot be parsed to double. Make sure you setup it " +
                                     $"correctly at Policy.");
        }

        // After a failed parse, TryParse has set result to 0, so unparseable text yields 0 rather
        // than null.
        return result;
    }

    /// <summary>
    /// Get Connect Wise Policy value as int value or null - if value is null or empty.
    /// </summary>
    /// <param name="settingName">Setting name to parse.</param>
    /// <param name="value">Value parse as int.</param>
    /// <returns>Int or null value.</returns>
    private int? GetConnectWisePolicyIntValue(string settingName, string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        // Parses with the current culture and integer style only, so "2.5", "3 days" or a value
        // beyond int range such as "3000000000" all fail.
        if (!int.TryParse(value, out var result))
        {
            taskManager.WriteWarning($"Setting with name '{settingName}' cannot be parsed to int. Make sure you setup it " +
                                     $"correctly at Policy.");
        }

        // A failed parse leaves result at 0, so the day count becomes 0 after the warning.
        return result;
    }

    /// <summary>
    /// Get Connect Wise Policy value as bool value.
    /// </summary>
    /// <param name="settingName">Setting name to parse.</param>
    /// <param name="value">Value parse as bool.</param>
    /// <returns>bool value, false if value is null or empty.</returns>
    private bool GetConnectWisePolicyBoolValue(string settingName, string value)
    {
        // Blank input gives false without a warning, matching the "default false" notes on the
        // mapped flags.
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        // bool.TryParse accepts "true" or "false" in any letter case, with surrounding whitespace
        // allowed. Values such as "1", "yes" or "on" fail.
        if (!bool.TryParse(value, out var result))
        {
            taskManager.WriteWarning($"Setting with name '{settingName}' cannot be parsed as bool. Make sure you setup it " +
                                     $"correctly at Policy.");
        }

        // A failed parse leaves result false, so bad text behaves like an unset flag apart from
        // the warning.
        return result;
    }

    #endregion
}
