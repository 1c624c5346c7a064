/*
 * Exposes tenant-level Microsoft online operations for one organization item: conditional access
 * policies, service principal consent, Azure diagnostic settings, security defaults, user object
 * id lookup, Sentinel watchlists, and Azure subscriptions and workspaces, plus a private helper
 * that sends a templated report email. Most public methods resolve a proxy and the organization's
 * O365 settings from the item id through _microsoftOnlineServiceUtils, then pass those settings to
 * the matching proxy call. Work runs inside a named _taskManager task, either through
 * RunActionInsideTask with a captured result variable or through StartTask in a using block, so
 * log writes land in that task. Error handling differs per method: some log and return a default,
 * some rethrow, and some return negative codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Builds and sends one templated notification to a user, with an optional attachment.
        /// Nothing is returned and nothing is thrown, so callers cannot tell whether the mail went
        /// out; they can only read the task log.
        /// </summary>
        private void SendEmail(int userId, BackupReportNotificationSettings notificationSettings, string settingsName, TemplateHashtable hashTable, Attachment attachment)
        {
            // Every exception in the steps below is caught and written as a warning. This includes
            // the one raised for a negative send result.
            try
            {
                // When notifications are disabled, the method writes a log line and returns before
                // it loads the user or the template.
                if (!notificationSettings.Enabled)
                {
                    _taskManager.Write($"Notification is disabled for UserId={userId}...");

                    return;
                }

                var user = _userController.Value.GetUser(userId);
                // The template is looked up by settingsName for this user. It supplies the
                // subject, both bodies, the sender, the priority and the label id passed to the
                // mailer.
                var tempalte = _userController.Value.GetMailTemplate(userId, settingsName);

                var subject = tempalte.Subject;
                // The user's HtmlMail flag controls three things: which body is used, whether the
                // AI summary is converted, and the HTML flag given to SendMessage.
                var isHtmlMessage = user.HtmlMail;
                var body = isHtmlMessage
                    ? tempalte.HtmlBody
                    : tempalte.TextBody;

                var fromEmail = tempalte.From;
                // An explicit address in the settings overrides the user's own. For example, an
                // empty settings Email sends to user.Email, while a non-empty one sends there
                // instead.
                var mailAddress = string.IsNullOrEmpty(notificationSettings.Email)
                    ? user.Email
                    : notificationSettings.Email;

                var mailPriority = tempalte.Priority;

                _taskManager.Write($"Sending a report to user {user.UserName} ({mailAddress})...");

                // A UserName the caller already supplied is kept. Only when the key is missing is
                // the user's first name added to the passed table.
                if (!hashTable.ContainsKey("UserName"))
                {
                    hashTable.Add("UserName", user.FirstName);
                }

                // The AI summary is converted only for HTML mail, and only when the entry holds a
                // string. The converted value replaces the original entry in the same table, so
                // afterwards the table holds the HTML form.
                if (isHtmlMessage)
                {
                    // Format the AI summary as HTML for HTML messages
                    var aiSummary = hashTable["AiSummary"] as string;
                    if (aiSummary != null)
                    {
                        hashTable["AiSummary"] = AiSummaryHtmlFormatter.ToHtml(aiSummary);
                    }
                }

                // Evaluate subject and body
                subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
                // Both templates are evaluated after the table changes above, so placeholders see
                // the added UserName and the formatted summary. Moving these calls earlier would
                // render the unadjusted values.
                body = _packageController.Value.EvaluateTemplate(body, hashTable);

                // A missing attachment becomes a null array rather than a one-element array
                // holding null.
                var attachments = attachment == null ? null : new[] { attachment };

                var result = _mailHelper.Value.SendMessage(
                    fromEmail,
                    mailAddress,
                    null,
                    subject,
                    body,
                    _userController.Value.GetUserGlobalMailCSSSettings(userId),
                    mailPriority,
                    isHtmlMessage,
                    attachments,
                    tempalte.AipLabelId);

                // A negative mailer result is turned into a business exception, which the catch
                // below only logs.
                if (result < 0)
                {
                    throw BusinessErrorCodes.Exception(result);
                }
            }
            catch (Exception ex)
            {
                // The whole exception, including its stack trace, goes into the warning text.
                _taskManager.WriteWarning($"SendEmail Error [UserId={userId}]: {ex}");
            }
        }

        /// <summary>
        /// The result starts as an empty list and is replaced only when a proxy is resolved.
        /// suppressErrorLog is handed to the task runner unchanged.
        /// </summary>
        public List<AadConditionalAccessPolicy> GetAllConditionalAccessPolicies(int itemId, bool suppressErrorLog = false)
        {
            var result = new List<AadConditionalAccessPolicy>();
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_ALL_CONDITIONAL_ACCESS_POLICIES",
                () =>
                {
                    // The out parameter supplies the organization settings that every proxy call
                    // below needs alongside the proxy.
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetAllConditionalAccessPolicies(orgConfigDetails).ToList();
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Does nothing when no proxy is resolved. Error logging is never suppressed here because
        /// false is passed.
        /// </summary>
        public void AddConditionalAccessPolicy(int itemId, AadConditionalAccessPolicy policy)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "ADD_CONDITIONAL_ACCESS_POLICIES", () =>
            {
                MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                if (proxy != null)
                {
                    proxy.AddConditionalAccessPolicy(orgConfigDetails, policy);
                }
            }, false);
        }

        /// <summary>
        /// Removes the policy with the given id. It follows the same pattern and has the same
        /// no-proxy behaviour as the add method above.
        /// </summary>
        public void DeleteConditionalAccessPolicy(int itemId, string policyId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "DELETE_CONDITIONAL_ACCESS_POLICIES", () =>
            {
                MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                if (proxy != null)
                {
                    proxy.DeleteConditionalAccessPolicy(orgConfigDetails, policyId);
                }
            }, false);
        }

        /// <summary>
        /// Forwards the policy id and the user's directory object id to the proxy. Nothing is
        /// reported back to the caller.
        /// </summary>
        public void ExcludeUserFromConditionalAccessPolicy(int itemId, string policyId, string userObjectId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "EXCLUDE_USER_FROM_CONDITIONAL_ACCESS_POLICY", () =>
            {
                MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                if (proxy != null)
                {
                    proxy.ExcludeUserFromConditionalAccessPolicy(orgConfigDetails, policyId, userObjectId);
                }
            }, false);
        }

        /// <summary>
        /// Returns false when no proxy is resolved, so that case looks the same as "not consented"
        /// to callers.
        /// </summary>
        public bool IsServicePrincipalConsented(int itemId, string appId)
        {
            bool result = false;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "IS_SERVICE_PRINCIPAL_CONSENTED",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        result = proxy.IsServicePrincipalConsented(orgConfigDetails, appId);
                    }
                }, false);

            return result;
        }

        /// <summary>
        /// Asks the proxy to provision the bulk enrollment consent for the organization. It is a
        /// no-op when no proxy is available.
        /// </summary>
        public void ProvisionWcdBulkEnrollmentConsent(int itemId)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "PROVISION_WCD_BULK_ENROLLMENT_CONSENT", () =>
            {
                MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                if (proxy != null)
                {
                    proxy.ProvisionWcdBulkEnrollmentConsent(orgConfigDetails);
                }
            }, false);
        }

        /// <summary>
        /// Returns null, not an empty array, when no proxy is resolved.
        /// </summary>
        public DiagnosticSettingsModel[] GetDiagnosticSettings(int itemId, string workspaceId)
        {
            DiagnosticSettingsModel[] result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_DIAGNOSTIC_SETTINGS",
                () =>
                {
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetDiagnosticSettings(orgConfigDetails, workspaceId);
                    }
                }, false);

            return result;
        }

        /// <summary>
        /// Returns null when no proxy is resolved, or when the proxy finds no setting with that
        /// name. Callers may pass suppressErrorLog to quiet the task runner's error logging.
        /// </summary>
        public DiagnosticSettingsModel GetDiagnosticSettingByName(int itemId, string workspaceId, string diagnosticSettingName, bool suppressErrorLog = false)
        {
            DiagnosticSettingsModel result = null;
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_DIAGNOSTIC_SETTINGS_BY_NAME", () =>
            {
                MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                if (proxy != null)
                {
                    result = proxy.GetDiagnosticSettingsByName(orgConfigDetails, workspaceId, diagnosticSettingName);
                }
            }, suppressErrorLog);
            return result;
        }

        /// <summary>
        /// Return codes: 0 on success, -5105 when the API answers Conflict, and -5102 for any other
        /// API error or any exception. The proxy is not null-checked here, so a missing proxy
        /// surfaces as an exception and yields -5102.
        /// </summary>
        public int CreateDiagnosticSetting(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "CREATE_DIAGNOSTIC_SETTINGS"))
            {
                _taskManager.WriteParameter("DIAGNOSTIC_SETTING_NAME", data.DiagnosticSettingName);

                try
                {
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, data.ItemId);

                    // Every request asks for all logs and all metrics, built by the two helpers
                    // below. The caller chooses only the name and the workspace.
                    CreateOrUpdateDiagnosticSettingsRequest request = new()
                    {
                        Name = data.DiagnosticSettingName,
                        WorkspaceId = data.WorkspaceId,
                        Logs = PrepareAzureDiagnosticSettingsItemPropertyLogs(),
                        Metrics = PrepareAzureDiagnosticSettingsItemPropertyMetrics()
                    };

                    DiagnosticSettingsModel apiResult = proxy.CreateOrUpdateDiagnosticSettings(orgConfigDetails, request);

                    if (apiResult.HasErrors)
                    {
                        // The warning records the numeric HTTP status and the raw error body from
                        // the API response.
                        _taskManager.WriteWarning($"Error on execute api call for Organization Id:'{data.ItemId}'. " +
                            $"Status Code: '{(int)apiResult.ErrorStatusCode}'. Error Content: '{apiResult.ErrorResponseContent}'.");

                        if (apiResult.ErrorStatusCode == global::System.Net.HttpStatusCode.Conflict)
                        {
                            return -5105;
                        }

                        return -5102;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);

                    return -5102;
                }

                return 0;
            }
        }

        /// <summary>
        /// Return codes: -5100 when the named setting is not found, -5105 on Conflict, -5102 on
        /// other API errors, -5101 on any exception, and 0 on success.
        /// </summary>
        public int UpdateDiagnosticSetting(CreateOrUpdateOfDiagnosticSettingsDataModel data)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_DIAGNOSTIC_SETTINGS"))
            {
                _taskManager.WriteParameter("DIAGNOSTIC_SETTING_NAME", data.DiagnosticSettingName);

                try
                {
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, data.ItemId);

                    // Checking for the setting first means a missing name gets -5100 here instead
                    // of the create-or-update call making a new setting.
                    var diagnosticSettings = proxy.GetDiagnosticSettingsByName(orgConfigDetails, data.WorkspaceId, data.DiagnosticSettingName);
                    if (diagnosticSettings == null)
                    {
                        _taskManager.WriteWarning("Diagnostic setting with name '" + data.DiagnosticSettingName + "' doesn't exist anymore.");
                        return -5100;
                    }

                    CreateOrUpdateDiagnosticSettingsRequest request = new()
                    {
                        Name = data.DiagnosticSettingName,
                        WorkspaceId = data.WorkspaceId,
                        Logs = PrepareAzureDiagnosticSettingsItemPropertyLogs(),
                        Metrics = PrepareAzureDiagnosticSettingsItemPropertyMetrics()
                    };

                    DiagnosticSettingsModel apiResult = proxy.CreateOrUpdateDiagnosticSettings(orgConfigDetails, request);

                    if (apiResult.HasErrors)
                    {
                        // Unlike the create path, this warning also includes the API URL that
                        // failed.
                        _taskManager.WriteWarning($"Error on execute api call: '{apiResult.ApiUrl}' for Organization Id:'{data.ItemId}'. " +
                            $"Status Code: '{(int)apiResult.ErrorStatusCode}'. Error Content: '{apiResult.ErrorResponseContent}'.");

                        if (apiResult.ErrorStatusCode == HttpStatusCode.Conflict)
                        {
                            return -5105;
                        }

                        return -5102;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);

                    return -5101;
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns a new one-element array that enables the allLogs category group.
        /// </summary>
        private static DiagnosticSettingsModelLog[] PrepareAzureDiagnosticSettingsItemPropertyLogs()
        {
            var diagnosticLogs = new DiagnosticSettingsModelLog[] {
                new DiagnosticSettingsModelLog() { CategoryGroup = DiagnosticSettingsCategoryGroup.allLogs.ToString(), Enabled = true },
            };

            return diagnosticLogs;
        }

        /// <summary>
        /// Returns a new one-element array that enables the AllMetrics category.
        /// </summary>
        private static DiagnosticSettingsModelMetric[] PrepareAzureDiagnosticSettingsItemPropertyMetrics()
        {
            DiagnosticSettingsModelMetric aLLMetricsRequest = new()
            {
                Category = DiagnosticSettingsCategory.AllMetrics.ToString(),
                Enabled = true
            };
            var diagnosticMetrics = new DiagnosticSettingsModelMetric[] {
                aLLMetricsRequest,
            };

            return diagnosticMetrics;
        }

        /// <summary>
        /// Returns false when the policy is null, carries errors, or cannot be read. The task is
        /// started only inside the catch, so that a failure is logged under its own task name.
        /// </summary>
        public bool SecurityDefaultsEnabled(int itemId, bool suppressErrorLog = false)
        {
            var result = false;
            try
            {
                var securityDefaultsPolicy = GetSecurityDefaultsPolicy(itemId, suppressErrorLog);

                if (securityDefaultsPolicy != null && !securityDefaultsPolicy.HasErrors)
                {
                    result = securityDefaultsPolicy.IsEnabled;
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "SECURITY_DEFAULTS_ENABLED"))
                {
                    // With suppressErrorLog set, the failure is written as a warning instead of an
                    // error.
                    if (!suppressErrorLog)
                    {
                        _taskManager.WriteError(ex, "Error on SecurityDefaultsEnabled");
                    }
                    else
                    {
                        _taskManager.WriteWarning($"Warning: SecurityDefaultsEnabled. Details: {ex}");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sends a policy that carries only the IsEnabled value. On failure it logs in a freshly
        /// started task and then rethrows.
        /// </summary>
        public void UpdateSecurityDefaultsEnabled(int itemId, bool isEnabled)
        {
            try
            {
                UpdateSecurityDefaultsPolicy(itemId, new SecurityDefaultsPolicy { IsEnabled = isEnabled });
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_SECURITY_DEFAULTS_ENABLED"))
                {
                    _taskManager.WriteError(ex);
                    // The rethrow leaves the using block, so the task is disposed before the
                    // exception reaches the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns null unless a proxy exists and the organization's O365 settings are set up.
        /// Exceptions are logged together with the user principal name and the item id, then null
        /// is returned.
        /// </summary>
        public string GetO365UserAzureObjectId(int itemId, string userPrincipalName)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_O365_USER_AZURE_OBJECT_ID", itemId))
            {
                string result = null;

                try
                {
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);
                    if (proxy != null && _organizationController.Value.IsO365SettingsSetUp(orgConfigDetails))
                    {
                        result = proxy.GetO365UserAzureObjectId(orgConfigDetails, userPrincipalName);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on get azure object id for username: '{userPrincipalName}'. Org Id: '{itemId}'.");
                }

                return result;
            }
        }

        /// <summary>
        /// Unlike the other Sentinel methods, this one logs and then rethrows. It returns null when
        /// no proxy is resolved or when the proxy returns null.
        /// </summary>
        public List<SentinelWatchlist> GetSentinelWatchLists(int itemId, GetSentinelWatchlistsRequest request)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_SENTINEL_WATCHLISTS"))
            {
                List<SentinelWatchlist> result = null;

                try
                {
                    MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);
                    if (proxy != null)
                    {
                        result = proxy.GetSentinelWatchLists(orgConfigDetails, request)?.ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }

                return result;
            }
        }

        /// <summary>
        /// The watchlist name is recorded as a task parameter before the call. Failures are logged
        /// and null is returned.
        /// </summary>
        public SentinelWatchlist CreateOrUpdateSentinelWatchList(int itemId, CreateOrUpdateSentinelWatchlistRequest request)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "CREATE_OR_UPDATE_SENTINEL_WATCHLIST"))
            {
                _taskManager.WriteParameter("WATCHLIST_NAME", request.WatchlistName);

                SentinelWatchlist result = null;

                try
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        result = proxy.CreateOrUpdateSentinelWatchList(orgConfigDetails, request);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// The parameter is named WATCHLIST_NAME but records the watchlist alias. Failures are only
        /// logged, so the caller gets no signal that the delete did not happen.
        /// </summary>
        public void DeleteSentinelWatchList(int itemId, DeleteSentinelWatchlistRequest request)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_SENTINEL_WATCHLIST"))
            {
                _taskManager.WriteParameter("WATCHLIST_NAME", request.WatchlistAlias);
                try
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        proxy.DeleteSentinelWatchList(orgConfigDetails, request);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no proxy, when the proxy returns null, or when an exception
        /// is logged.
        /// </summary>
        public List<SentinelWatchlistItem> GetSentinelWatchListItems(int itemId, GetSentinelWatchlistItemsRequest request)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_SENTINEL_WATCHLIST_ITEMS"))
            {
                _taskManager.WriteParameter("WATCHLIST_NAME", request.WatchlistAlias);

                List<SentinelWatchlistItem> result = null;

                try
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetSentinelWatchListItems(orgConfigDetails, request)?.ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Both the alias and the item id are written as task parameters before the delete.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        public void DeleteSentinelWatchListItem(int itemId, DeleteSentinelWatchlistItemRequest request)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_SENTINEL_WATCHLIST_ITEM"))
            {
                _taskManager.WriteParameter("WATCHLIST_NAME", request.WatchlistAlias);
                _taskManager.WriteParameter("WATCHLIST_ITEM_ID", request.WatchlistItemId);
                try
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        proxy.DeleteSentinelWatchListItem(orgConfigDetails, request);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no proxy, when the proxy returns null, or when a call fails;
        /// failures are logged.
        /// </summary>
        public List<AzureSubscriptionModel> GetAzureSubscriptions(int itemId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_AZURE_SUBSCRIPTIONS"))
            {
                _taskManager.WriteParameter("ItemId", itemId);

                List<AzureSubscriptionModel> result = null;
                try
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetAzureSubscriptions(orgConfigDetails)?.ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// This overload has no try/catch, so exceptions propagate to the caller after the task is
        /// disposed. It queries only when the separately loaded settings carry a non-empty
        /// AzurePlanId, and then it uses that configuration's first subscription id.
        /// </summary>
        public AzureOMSWorkspace[] GetAzureWorkspacesSimplify(int itemId)
        {
            AzureOMSWorkspace[] result = null;
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_AZURE_WORKSPACES_SIMPLIFY"))
            {
                MicrosoftOnlineServicesProxy proxy =
                    _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                if (proxy != null)
                {
                    OrganizationO365Settings o365Config = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    if (!string.IsNullOrEmpty(o365Config?.OrganizationAzureSettings?.AzurePlanId))
                    {
                        var subscriptionId = o365Config.OrganizationAzureSettings.FirstSubscriptionId;

                        result = proxy.GetAzureWorkspacesSimplify(orgConfigDetails, subscriptionId)?.ToArray();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The result starts empty and stays empty when there is no proxy or an exception is
        /// logged. It becomes null if the proxy returns null, because of the null-conditional
        /// ToList.
        /// </summary>
        public List<AzureOMSWorkspace> GetAzureWorkspacesSimplify(int itemId, string subscriptionId)
        {
            using (_taskManager.StartTask(MicrosoftOnlineServices, "GET_AZURE_WORKSPACES_SIMPLIFY"))
            {
                _taskManager.WriteParameter("ItemId", itemId);
                _taskManager.WriteParameter("SubscriptionId", subscriptionId);

                List<AzureOMSWorkspace> result = new();

                try
                {
                    MicrosoftOnlineServicesProxy proxy =
                        _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings orgConfigDetails, itemId);

                    if (proxy != null)
                    {
                        result = proxy.GetAzureWorkspacesSimplify(orgConfigDetails, subscriptionId)?.ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }
    }
}
