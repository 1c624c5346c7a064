/*
 * Manages Azure Monitor log alerts on Log Analytics workspaces through a monitor client built from
 * the organization's O365 settings. Each public method gets that client from GetClientMonitor and
 * splits workspace resource ids into segments for the client calls. Any exception is logged and
 * rethrown unchanged. Creating or updating an alert action reads back the matching schedule and
 * action group to build the returned template. Deletion removes the alert action named after the
 * template and each workspace, then removes its schedule and saved search once no other fetched
 * action refers to them.
 */
using System;
using System.Linq;
using TalleRex.Core;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts;
using TalleRex.Providers.o365.Api.Extensions;
using ProviderOperation = TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ProviderOperation;

namespace TalleRex.Providers.MicrosoftOnline
{
    /// <summary>
    /// Provider to communicate with Exchange online Powershell and Microsoft Online (Azure)
    /// </summary>
    public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {
        private static readonly string microsoftDomainTemplate = ".onmicrosoft.com";
        private static readonly string sharepointOnlineUrlTemplate = "https://{0}.sharepoint.com";
        private static readonly string spOnlineAdminSiteTemplate = "https://{0}-admin.sharepoint.com";
        private static readonly object LockObject = new object();

        /// <summary>
        /// Maps each provider operation to an activity log operation in the same order, taking the
        /// description from the operation's display text.
        /// </summary>
        private ActivityLogOperation[] Convert(ProviderOperation[] operations)
        {
            return operations.Select(o => new ActivityLogOperation
            {
                Name = o.Name,
                Description = o.DisplayProperties.Operation
            }).ToArray();
        }

        public MetricDefinition[] GetAzureMetricDefinitions(OrganizationO365Settings o365Settings, string resourceType)
        {
            try
            {
                var clientMonitor = GetClientMonitor(o365Settings);

                // Only the first resource of the requested type is used, so definitions come from
                // a single resource even when several exist.
                var resource = clientMonitor.GetResources($"resourceType eq '{resourceType}'")
                    .FirstOrDefault();

                // No resource of that type yields null rather than an empty array.
                if (resource == null)
                    return null;

                return clientMonitor.GetMetricDefinitions(resource.Id);
            }
            catch (Exception exception)
            {
                Log.WriteError("GetAzureActivityLogOperations", exception);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        public SavedSearch[] GetAzureSavedSearches(OrganizationO365Settings o365Settings, string workspaceResourceId)
        {
            try
            {
                var clientMonitor = GetClientMonitor(o365Settings);

                // The workspace name is the last segment and the fifth segment (index 4) is passed
                // as the first argument; an id with fewer than five segments throws
                // IndexOutOfRangeException, which is logged and rethrown.
                string[] idParts = workspaceResourceId.Split('/');
                string workspaceName = idParts.Last();
                string subscription = idParts[4];

                // Saved searches whose category is exactly "AlertIbiza" are dropped; the
                // comparison is ordinal and case-sensitive.
                return clientMonitor.GetSavedSearches(subscription, workspaceName)
                    .Where(s => s.Properties.Category != "AlertIbiza")
                    .ToArray();
            }
            catch (Exception exception)
            {
                Log.WriteError("GetAzureSavedSearches", exception);
                throw;
            }
        }

        public LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(OrganizationO365Settings o365Settings, string workspaceResourceId, string name,
            string description, string thresholdOperator, int thresholdValue, string actionGroupId, string customEmailSubject,
            string severity, string savedSearchName, string savedSearchQuery, int scheduleInterval, int scheduleQueryTimeSpan,
            bool enabled)
        {
            // The finally block writes the matching end entry whether the call succeeds or throws.
            Log.WriteStart("CreateOrUpdateLogAlertAction");
            try
            {
                var clientMonitor = GetClientMonitor(o365Settings);

                string workspaceName = workspaceResourceId.Split('/').Last();
                string workspaceResourceGroup = workspaceResourceId.ResourceGroupInId();

                var logAlertAction = clientMonitor.CreateOrUpdateLogAlertAction(workspaceResourceGroup, workspaceName, name, description, thresholdOperator, thresholdValue, actionGroupId, customEmailSubject, severity, savedSearchName, savedSearchQuery, scheduleInterval, scheduleQueryTimeSpan, enabled);

                // The returned template carries the query passed in rather than a value read back
                // from the service.
                return Convert(clientMonitor, logAlertAction, workspaceResourceGroup, workspaceName, savedSearchQuery);
            }
            catch (Exception exception)
            {
                Log.WriteError(exception);
                throw;
            }
            finally
            {
                Log.WriteEnd("CreateOrUpdateLogAlertAction");
            }
        }

        /// <summary>
        /// Finds the schedule for the action's saved search whose id matches the action's
        /// ScheduleId, ignoring case. With no match, Interval and QueryTimeSpan become 0, and
        /// ConvertToAlertTemplate receives null and repeats the lookup itself.
        /// </summary>
        private LogAlertActionTemplate Convert(AzureRestApiClientMonitor client, LogAlertAction logAlertAction, string workspaceResourceGroup, string workspaceName, string query)
        {
            var schedule = client.GetSchedules(workspaceResourceGroup, workspaceName, logAlertAction.SavedSearchName).FirstOrDefault(s => s.ScheduleId.Equals(logAlertAction.ScheduleId, StringComparison.OrdinalIgnoreCase));

            return new LogAlertActionTemplate
            {
                AlertTemplate = ConvertToAlertTemplate(client, logAlertAction, schedule),
                CustomEmailSubject = logAlertAction.Properties.AzNsNotification.CustomEmailSubject,
                Interval = schedule?.Properties.Interval ?? 0,
                QueryTimeSpan = schedule?.Properties.QueryTimeSpan ?? 0,
                SavedSearchEntity = new SavedSearchEntity
                {
                    Query = query
                },
                Severity = logAlertAction.Properties.Severity,
                ThresholdOperator = logAlertAction.Properties.Threshold.Operator,
                ThresholdValue = logAlertAction.Properties.Threshold.Value
            };
        }

        /// <summary>
        /// Alert actions are fetched once before the loop. Each workspace is then checked for an
        /// action named template plus "-" plus workspace name, so template "Cpu" on workspace "ws1"
        /// looks for "Cpu-ws1", compared with EqualsCI. Workspaces without such an action are
        /// skipped.
        /// </summary>
        public void DeleteAzureAzureLogAlertAction(OrganizationO365Settings o365Settings, string templateName)
        {
            Log.WriteStart("DeleteAzureAzureLogAlertAction");
            try
            {
                var clientMonitor = GetClientMonitor(o365Settings);

                var logAlertActions = clientMonitor.GetLogAlertActions();

                var workSpaces = clientMonitor.GetResources("resourceType eq 'Microsoft.OperationalInsights/workspaces'");
                foreach (var resource in workSpaces)
                {
                    var logAlertAction = logAlertActions.FirstOrDefault(a => a.Properties.Name.EqualsCI(templateName + "-" + resource.Name));
                    if (logAlertAction == null)
                        continue;

                    // The resource group and workspace name come from the action's own id, not
                    // from the workspace resource being iterated.
                    string workspaceResourceGroup = logAlertAction.Id.ResourceGroupInId();
                    string workspaceName = logAlertAction.Id.GetValueFromId("workspaces");

                    string savedSearchName = logAlertAction.SavedSearchName;
                    string scheduleId = logAlertAction.ScheduleId;
                    string enableLogAlertActionId = logAlertAction.LogAlertActionId;

                    clientMonitor.DeleteLogAlertActions(workspaceResourceGroup, workspaceName, savedSearchName, scheduleId, enableLogAlertActionId);

                    // Counts run over the list fetched before the loop, which deletions do not
                    // update. If two actions share schedule X the count is 2 and X is kept; only a
                    // count of 1 means this action was its sole user.
                    if (logAlertActions.Count(a => a.ScheduleId.EqualsCI(scheduleId)) == 1) //we were the last user of it
                        clientMonitor.DeleteSchedule(workspaceResourceGroup, workspaceName, savedSearchName, scheduleId);

                    // The same single-user rule applies to the saved search, counted by name
                    // across all fetched actions.
                    if (logAlertActions.Count(a => a.SavedSearchName.EqualsCI(savedSearchName)) == 1) //we were the last user of it
                        clientMonitor.DeleteSavedSearch(workspaceResourceGroup, workspaceName, savedSearchName);
                }
            }
            catch (Exception exception)
            {
                Log.WriteError(exception);
                throw;
            }
            finally
            {
                Log.WriteEnd("DeleteAzureAzureLogAlertAction");
            }
        }

        /// <summary>
        /// Builds the alert template, reusing a schedule already found by the caller or looking one
        /// up by saved search name and ScheduleId when none is given.
        /// </summary>
        private AlertTemplate ConvertToAlertTemplate(AzureRestApiClientMonitor client, LogAlertAction logAlertAction, Schedule schedule = null)
        {
            schedule = schedule ?? client.GetSchedules(logAlertAction.SavedSearchName).FirstOrDefault(s => s.ScheduleId.Equals(logAlertAction.ScheduleId, StringComparison.OrdinalIgnoreCase));

            // Only the first action group id on the notification is considered.
            string actionGroupId = logAlertAction.Properties.AzNsNotification.GroupIds.FirstOrDefault();

            // Action groups are loaded with an empty filter only while the cached list is null;
            // later conversions reuse that list without refetching.
            _actionGroups = _actionGroups ?? client.GetActionGroups("");
            // A null group id matches nothing here, which leaves the group null.
            var group = _actionGroups.FirstOrDefault(g => g.ResourceId.Equals(actionGroupId, StringComparison.OrdinalIgnoreCase));

            return new AlertTemplate
            {
                Name = logAlertAction.Properties.Name,
                AlertType = AlertType.LogAlert,
                Description = logAlertAction.Properties.Description,
                Enabled = schedule?.Properties.Enabled ?? false,
                ResourceId = logAlertAction.Id,
                ResourceGroup = logAlertAction.Id.ResourceGroupInId(),
                ActionGroupEntity = new ActionGroupEntity
                {
                    EmailReceivers = group?.Properties.EmailReceivers.Select(r => new EmailReceiver
                    {
                        EmailAddress = r.EmailAddress
                    }).ToList()
                }
            };
        }
    }
}
