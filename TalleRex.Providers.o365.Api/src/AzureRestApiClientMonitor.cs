/*
 * Wraps Azure Resource Manager REST calls for Azure Monitor: diagnostic settings, Log Analytics
 * saved searches with their schedules and alert actions, action groups, activity log and metric
 * alerts, event categories, provider operations and metric definitions. Each method gets headers
 * from GetRequiredHeaders, builds a path from the inherited SubscriptionId plus its arguments, and
 * blocks on an async RequestManager call through Task.Run(...).Result.
 * CreateOrUpdateLogAlertAction chains the saved-search upsert, the schedule lookup or creation,
 * and the action lookup before its own PUT. The subscription-wide variants list Log Analytics
 * workspaces through GetResources and take each workspace's resource group from its resource ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts;
using TalleRex.Providers.o365.Api.Http;
using ActionGroupListResult = TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ActionGroupListResult;
using AlertCategory = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertCategory;
using AlertEventLevel = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertEventLevel;
using AlertStatus = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertStatus;

namespace TalleRex.Providers.o365.Api
{
    // ReSharper disable FieldCanBeMadeReadOnly.Local
    // ReSharper disable EmptyConstructor
    // ReSharper disable StringLiteralTypo
    // ReSharper disable UnusedMember.Local

    /// <summary>
    ///     Azure Monitor ARM API Client.
    /// </summary>
    public class AzureRestApiClientMonitor : AzureRestApiClientBase
    {
        /// <summary>
        /// API version used by the Log Analytics workspace endpoints: saved-search reads and
        /// deletes, schedules, actions and GeneralWorkspacesApiRequest. The other endpoints put
        /// their own version in the URI, and the saved-search PUT uses a different one.
        /// </summary>
        private const string ApiVersionMonitor = "2015-03-20";
        private const string MicrosoftAuthorizationProviderNameSpace = "Microsoft.Authorization";

        /// <summary>
        /// Passes every credential and the refresh-token choice straight to the base class; this
        /// class keeps no state of its own.
        /// </summary>
        public AzureRestApiClientMonitor(string clientId,
            string clientSecret,
            string partnerUserName,
            string partnerPassword,
            string tenantId,
            string subscriptionId,
            string cspApplicationId,
            string cspApplicationSecret,
            string refreshToken,
            bool useRefreshToken) : base(clientId, clientSecret, partnerUserName, partnerPassword, tenantId,
            subscriptionId, cspApplicationId, cspApplicationSecret, refreshToken, useRefreshToken)
        {
        }

        /// <summary>
        /// resourceUri is used exactly as given and the appended path begins with '/', so an
        /// argument ending in '/' gives a double slash. The response is returned untyped, as the
        /// RequestManager deserializes it.
        /// </summary>
        public object GetDiagnosticSettings(string resourceUri)
        {
            var headerParameters = GetRequiredHeaders();

            // Task.Run starts the request on the thread pool and Result blocks until it finishes,
            // so the request's continuations avoid any synchronization context the caller holds.
            // Any failure reaches the caller wrapped in an AggregateException. Every other method
            // in the class uses the same pattern.
            var result = Task.Run(async () => await RequestManager.Get<object>(
                resourceUri + "/providers/microsoft.insights/diagnosticSettings?api-version=2017-05-01-preview",
                "application/json", headerParameters)).Result;

            return result;
        }

        /// <summary>
        /// Only SubscriptionId varies in this URI. The resource group, the alert rule name (which
        /// contains a space) and the API version are literal text in the path.
        /// </summary>
        public object GetAlertRuleIncindents()
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<object>(
                "subscriptions/" + SubscriptionId +
                "/resourcegroups/devel/providers/microsoft.insights/alertrules/Backup success/incidents?api-version=2015-03-20",
                "application/json", headerParameters)).Result;

            return result;
        }

        /// <summary>
        /// request becomes the path segment after the workspace name, and "?api-version=" follows
        /// it, so request must not carry its own query string. For example, "savedSearches"
        /// produces the same URI as GetSavedSearches, but the result is untyped.
        /// </summary>
        public object GeneralWorkspacesApiRequest(string workspaceResourceGroup, string workspaceName, string request)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<object>(
                "subscriptions/" + SubscriptionId + "/resourcegroups/" + workspaceResourceGroup +
                "/providers/Microsoft.OperationalInsights/workspaces/" + workspaceName + "/" + request +
                "?api-version=" + ApiVersionMonitor,
                "application/json", headerParameters)).Result;

            return result;
        }

        /// <summary>
        /// Returns only the SavedSearches array of the list wrapper. Nothing is caught here, so a
        /// failed request or a null wrapper reaches the caller. GetLogAlertActions() with no
        /// arguments depends on this method for every workspace.
        /// </summary>
        public SavedSearch[] GetSavedSearches(string workspaceResourceGroup, string workspaceName)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<SavedSearchesList>(
                "subscriptions/" + SubscriptionId + "/resourcegroups/" + workspaceResourceGroup +
                "/providers/Microsoft.OperationalInsights/workspaces/" + workspaceName + "/savedSearches?api-version=" +
                ApiVersionMonitor,
                "application/json", headerParameters)).Result.SavedSearches;

            return result;
        }

        /// <summary>
        /// CreateOrUpdateSavedSearch calls this method as an existence probe and treats any
        /// exception from it as "not found".
        /// </summary>
        public SavedSearch GetSavedSearch(string workspaceResourceGroup, string workspaceName, string name)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<SavedSearch>(
                "subscriptions/" + SubscriptionId + "/resourcegroups/" + workspaceResourceGroup +
                "/providers/Microsoft.OperationalInsights/workspaces/" + workspaceName + "/savedSearches/" + name +
                "?api-version=" + ApiVersionMonitor,
                "application/json", headerParameters)).Result;

            return result;
        }

        /// <summary>
        /// Creates or updates a saved search. It first tries to read the current one so that an
        /// update can carry its id and etag, then PUTs the body under the resolved name. The
        /// deserialized response is returned, and its Name is the path segment used by later
        /// schedule and action calls.
        /// </summary>
        public SavedSearch CreateOrUpdateSavedSearch(string workspaceResourceGroup, string workspaceName,
            string savedSearchName, string displayName, string query)
        {
            object savedSearch;

            var headerParameters = GetRequiredHeaders();

            // When the search exists, the body keeps its id, etag, category and version and
            // replaces only the query and displayName.
            try
            {
                var savedSearchUpdate = GetSavedSearch(workspaceResourceGroup, workspaceName, savedSearchName);

                savedSearch = new
                {
                    id = savedSearchUpdate.Id,
                    etag = savedSearchUpdate.Etag,

                    properties = new
                    {
                        category = savedSearchUpdate.Properties.Category,
                        query,
                        displayName,
                        version = savedSearchUpdate.Properties.Version
                    },

                    name = savedSearchName
                };
            }
            catch
            {
                // Any failure of the lookup lands here, not just a missing search, and produces a
                // new-search body with category "AlertIbiza" and version 2. GetLogAlertActions()
                // with no arguments only walks searches with exactly this category, so a different
                // value hides them from it.
                savedSearch = new
                {
                    properties = new
                    {
                        category = "AlertIbiza",
                        displayName,
                        query,
                        version = 2
                    }
                };
            }

            // A null or empty savedSearchName gets a fresh lowercase GUID as the resource name.
            // Each such call therefore creates a separate search rather than updating one.
            var queryName = !string.IsNullOrEmpty(savedSearchName)
                ? savedSearchName
                : Guid.NewGuid().ToString().ToLower();

            // This PUT carries its own preview API version instead of ApiVersionMonitor.
            var result = Task.Run(async () => await RequestManager.Put<SavedSearch>(
                "subscriptions/" + SubscriptionId + "/resourceGroups/" + workspaceResourceGroup +
                "/providers/Microsoft.OperationalInsights/workspaces/" + workspaceName + "/savedSearches/" + queryName +
                "?api-version=2017-04-26-preview",
                "application/json", headerParameters, savedSearch)).Result;

            return result;
        }

        /// <summary>
        /// Returns the HTTP status code of the DELETE response as an int, for example 200 for
        /// HttpStatusCode.OK.
        /// </summary>
        public int DeleteSavedSearch(string workspaceResourceGroup, string workspaceName, string savedSearchName)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Delete("subscriptions/" + SubscriptionId +
                                                                          "/resourceGroups/" +
                                                                          workspaceResourceGroup +
                                                                          "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                          workspaceName + "/savedSearches/" +
                                                                          savedSearchName + "?api-version=" +
                                                                          ApiVersionMonitor, headerParameters)).Result.StatusCode;

            return (int) result;
        }

        /// <summary>
        /// Any exception, whether a missing saved search, a network error or a bad response,
        /// becomes an empty array, so callers cannot tell "no schedules" from "request failed".
        /// CreateOrUpdateLogAlertAction relies on the empty result to create a new schedule.
        /// </summary>
        public Schedule[] GetSchedules(string workspaceResourceGroup, string workspaceName, string savedSearchName)
        {
            Schedule[] schedules;

            try
            {
                var headerParameters = GetRequiredHeaders();

                schedules =
                    Task.Run(async () => await RequestManager.Get<SchedulesList>("subscriptions/" + SubscriptionId +
                                                                                 "/resourcegroups/" +
                                                                                 workspaceResourceGroup +
                                                                                 "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                                 workspaceName + "/savedSearches/" +
                                                                                 savedSearchName + "/schedules?api-version=" +
                                                                                 ApiVersionMonitor,
                        "application/json", headerParameters)).Result.Schedules;
            }
            catch
            {
                schedules = new Schedule[0];
            }

            return schedules;
        }

        /// <summary>
        /// Searches every Log Analytics workspace in the subscription for schedules of a saved
        /// search with this name. Headers are fetched once and reused for every request in the
        /// loop. Workspaces that fail at either step are skipped silently.
        /// </summary>
        public Schedule[] GetSchedules(string savedSearchName)
        {
            var headerParameters = GetRequiredHeaders();

            var resources =
                GetResources("resourceType eq 'Microsoft.OperationalInsights/workspaces'");

            var scheduleList = new List<Schedule>();
            foreach (var workspace in resources)
            {
                string resourceGroup;

                try
                {
                    // ARM IDs look like "/subscriptions/abc/resourceGroups/rg1/providers/...".
                    // Splitting on '/' gives ["", "subscriptions", "abc", "resourceGroups", "rg1",
                    // ...], so index 4 is "rg1". A shorter or null Id throws, and the workspace is
                    // skipped.
                    resourceGroup = workspace.Id.Split('/')[4];
                }
                catch
                {
                    continue;
                }

                // A workspace without this saved search, or one whose request fails, contributes
                // nothing instead of aborting the scan.
                try
                {
                    var schedules =
                        Task.Run(async () => await RequestManager.Get<SchedulesList>(
                            "subscriptions/" + SubscriptionId + "/resourcegroups/" + resourceGroup +
                            "/providers/Microsoft.OperationalInsights/workspaces/" + workspace.Name +
                            "/savedSearches/" + savedSearchName + "/schedules?api-version=" + ApiVersionMonitor,
                            "application/json", headerParameters)).Result;

                    scheduleList.AddRange(schedules.Schedules);
                }
                catch
                {
                    // ignored
                }
            }

            // Schedules are concatenated in workspace enumeration order; duplicates are not
            // removed.
            return scheduleList.ToArray();
        }

        /// <summary>
        /// interval and queryTimeSpan are sent unchanged inside a properties object. The schedule
        /// is named on the client side, so the caller learns its id without parsing the response.
        /// </summary>
        public string CreateSchedule(string workspaceResourceGroup, string workspaceName, string savedSearchName,
            int interval, int queryTimeSpan, bool enabled = true)
        {
            var headerParameters = GetRequiredHeaders();

            var schedule = new
            {
                properties = new
                {
                    interval,
                    queryTimeSpan,
                    enabled
                }
            };

            // The lowercase GUID is both the resource name in the PUT path and the return value,
            // and later action paths use it. The deserialized response is discarded.
            var scheduleName = Guid.NewGuid().ToString().ToLower();

            // ReSharper disable once UnusedVariable
            var result = Task.Run(async () => await RequestManager.Put<Schedule>("subscriptions/" + SubscriptionId +
                                                                                 "/resourceGroups/" +
                                                                                 workspaceResourceGroup +
                                                                                 "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                                 workspaceName + "/savedSearches/" +
                                                                                 savedSearchName + "/schedules/" +
                                                                                 scheduleName + "?api-version=" +
                                                                                 ApiVersionMonitor,
                "application/json", headerParameters, schedule)).Result;

            return scheduleName;
        }

        /// <summary>
        /// scheduleId is the schedule's name segment, such as the GUID returned by CreateSchedule.
        /// The result is the numeric HTTP status of the DELETE.
        /// </summary>
        public int DeleteSchedule(string workspaceResourceGroup, string workspaceName, string savedSearchName,
            string scheduleId)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Delete("subscriptions/" + SubscriptionId +
                                                                          "/resourceGroups/" +
                                                                          workspaceResourceGroup +
                                                                          "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                          workspaceName + "/savedSearches/" +
                                                                          savedSearchName + "/schedules/" + scheduleId +
                                                                          "?api-version=" + ApiVersionMonitor,
                headerParameters)).Result.StatusCode;

            return (int)result;
        }

        /// <summary>
        /// A null or empty resourceGroup lists action groups for the whole subscription
        /// ("subscriptions/{id}/providers/..."). Otherwise the list is scoped to
        /// "subscriptions/{id}/resourcegroups/{rg}/providers/...". Only the ActionGroups array of
        /// the wrapper is returned.
        /// </summary>
        public Entities.AzureRestApi.Monitor.ActionGroup[] GetActionGroups(string resourceGroup = null)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<ActionGroupListResult>(
                "subscriptions/" + SubscriptionId + "/" +
                (string.IsNullOrEmpty(resourceGroup) ? "" : "resourcegroups/" + resourceGroup + "/") +
                "providers/Microsoft.Insights/actionGroups?api-version=2017-04-01",
                "application/json", headerParameters)).Result.ActionGroups;

            return result;
        }

        /// <summary>
        /// Mutates the passed actionGroup by setting ShortName and LocationName before sending it,
        /// so the caller's object shows those values afterwards. The resource name comes only from
        /// actionGroup.Id, so repeated calls with the same Id update one resource. With an Id of 7,
        /// the name is "EmailActionGroup7" and the short name is "eag7".
        /// </summary>
        public Entities.AzureRestApi.Monitor.ActionGroup CreateOrUpdateEmailActionGroup(string resourceGroup,
            Entities.AzureRestApi.Monitor.ActionGroup actionGroup)
        {
            var headerParameters = GetRequiredHeaders();

            var actionGroupName = GetActionGroupName(actionGroup);

            actionGroup.Properties.ShortName = $"eag{actionGroup.Id}";

            actionGroup.LocationName = "global";

            var result = Task.Run(async () => await RequestManager.Put<Entities.AzureRestApi.Monitor.ActionGroup>(
                "subscriptions/" + SubscriptionId + "/resourceGroups/" + resourceGroup +
                "/providers/Microsoft.Insights/actionGroups/" +
                actionGroupName + "?api-version=2017-04-01",
                "application/json", headerParameters, actionGroup)).Result;

            return result;
        }

        /// <summary>
        /// Static so callers can work out an action group's resource name without a client
        /// instance. CreateOrUpdateEmailActionGroup uses it for its PUT path, so both always agree.
        /// </summary>
        public static string GetActionGroupName(Entities.AzureRestApi.Monitor.ActionGroup actionGroup)
        {
            return $"EmailActionGroup{actionGroup.Id}";
        }

        /// <summary>
        /// Lists the actions of one schedule and returns only the LogAlertActions array of the
        /// wrapper; failures are not caught.
        /// </summary>
        public LogAlertAction[] GetLogAlertActions(string workspaceResourceGroup, string workspaceName,
            string savedSearchName, string scheduleId)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<LogAlertActionsList>("subscriptions/" +
                                                                                             SubscriptionId +
                                                                                             "/resourcegroups/" +
                                                                                             workspaceResourceGroup +
                                                                                             "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                                             workspaceName +
                                                                                             "/savedSearches/" +
                                                                                             savedSearchName +
                                                                                             "/schedules/" +
                                                                                             scheduleId +
                                                                                             "/actions?api-version=" +
                                                                                             ApiVersionMonitor,
                "application/json", headerParameters)).Result.LogAlertActions;

            return result;
        }

        /// <summary>
        /// Walks workspaces, then the saved searches with category "AlertIbiza", then their
        /// schedules, issuing one actions request per schedule. For W workspaces this costs one
        /// resource query, W saved-search lists, one schedule list per matching search and one
        /// actions request per schedule. Only schedule-list failures are absorbed, by the
        /// GetSchedules overload. A bad workspace ID or a failing saved-search or actions request
        /// ends the whole call with an exception.
        /// </summary>
        public LogAlertAction[] GetLogAlertActions()
        {
            var headerParameters = GetRequiredHeaders();

            var logAlertActionList = new List<LogAlertAction>();

            var analyticsWorkspaces = GetResources("resourceType eq 'Microsoft.OperationalInsights/workspaces'");

            foreach(var analyticsWorkspace in analyticsWorkspaces)
            {
                // Takes the resource group from index 4 of the split ARM ID, as in
                // GetSchedules(savedSearchName). Here there is no try/catch, so an ID with fewer
                // than five segments throws out of the method.
                var resourceGroup = analyticsWorkspace.Id.Split('/')[4];
                {
                    // The category comparison uses ==, which is ordinal and case-sensitive, so
                    // "alertibiza" would not match.
                    foreach (var savedSearch in from savedSearch in GetSavedSearches(resourceGroup, analyticsWorkspace.Name)
                                                where savedSearch.Properties.Category == "AlertIbiza"
                                                select savedSearch)
                    {
                        foreach (var schedule in GetSchedules(resourceGroup, analyticsWorkspace.Name, savedSearch.Name))
                        {
                            // Builds the same URI as GetLogAlertActions with four arguments.
                            // resourceGroup is followed by an explicit "/" because the next
                            // literal does not start with one.
                            var rules = Task.Run(async () => await RequestManager.Get<LogAlertActionsList>("subscriptions/" +
                                                                                                           SubscriptionId +
                                                                                                           "/resourcegroups/" +
                                                                                                           resourceGroup + "/" +
                                                                                                           "providers/Microsoft.OperationalInsights/workspaces/" +
                                                                                                           analyticsWorkspace.Name +
                                                                                                           "/savedSearches/" +
                                                                                                           savedSearch.Name +
                                                                                                           "/schedules/" +
                                                                                                           schedule.ScheduleId +
                                                                                                           "/actions?api-version=" +
                                                                                                           ApiVersionMonitor,
                                "application/json", headerParameters)).Result
                                .LogAlertActions;

                            // Actions from all schedules are appended into one flat list; nothing
                            // records which workspace or schedule each came from, apart from the
                            // data in the action itself.
                            logAlertActionList.AddRange(rules);
                        }
                    }
                }
            }

            return logAlertActionList.ToArray();
        }

        /// <summary>
        /// Uses the same URI as the typed GetLogAlertActions overload but returns the raw
        /// deserialized object, including fields the typed wrapper does not map.
        /// </summary>
        public object GetLogAlertActionsGeneric(string workspaceResourceGroup, string workspaceName,
            string savedSearchName, string scheduleId)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<object>("subscriptions/" + SubscriptionId +
                                                                                "/resourcegroups/" +
                                                                                workspaceResourceGroup +
                                                                                "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                                workspaceName + "/savedSearches/" +
                                                                                savedSearchName + "/schedules/" +
                                                                                scheduleId + "/actions?api-version=" +
                                                                                ApiVersionMonitor,
                "application/json", headerParameters)).Result;

            return result;
        }

        /// <summary>
        /// actionId is the action's name segment, such as the GUID chosen by
        /// CreateOrUpdateLogAlertAction. The return value is the numeric HTTP status of the DELETE.
        /// </summary>
        public int DeleteLogAlertActions(string workspaceResourceGroup, string workspaceName, string savedSearchName,
            string scheduleId, string actionId)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Delete("subscriptions/" + SubscriptionId +
                                                                          "/resourcegroups/" +
                                                                          workspaceResourceGroup +
                                                                          "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                          workspaceName + "/savedSearches/" +
                                                                          savedSearchName + "/schedules/" +
                                                                          scheduleId + "/actions/" + actionId +
                                                                          "?api-version=" + ApiVersionMonitor, headerParameters))
                .Result.StatusCode;

            return (int) result;
        }

        /// <summary>
        /// Performs four dependent steps in order: upsert the saved search, reuse or create a
        /// schedule, find an existing action by name, then PUT the action. Each path after the
        /// first uses savedSearch.Name from the upsert response, not the savedSearchName argument.
        /// This way a GUID generated for an empty name reaches the schedule and action paths.
        /// </summary>
        public LogAlertAction CreateOrUpdateLogAlertAction(string workspaceResourceGroup, string workspaceName,
            string name, string description, string thresholdOperator, int thresholdValue, string actionGroupId,
            string customEmailSubject, string severity, string savedSearchName, string query, int scheduleInterval,
            int scheduleQueryTimeSpan, bool enabled = true)
        {
            // Assigned one of two anonymous shapes below, so it is typed as object.
            object action;

            var headerParameters = GetRequiredHeaders();

            // Create saved search.
            var savedSearch = CreateOrUpdateSavedSearch(workspaceResourceGroup, workspaceName, savedSearchName, name,
                query);

            // Check if schedule already exists and retrieve it, otherwise create a new one.
            var existingSchedule = GetSchedules(workspaceResourceGroup, workspaceName, savedSearch.Name).FirstOrDefault(
                s => s.Properties.Interval == scheduleInterval && s.Properties.QueryTimeSpan == scheduleQueryTimeSpan);

            // Reuses the first existing schedule whose Interval and QueryTimeSpan both match. Such
            // a schedule is kept even if its enabled state differs from the argument; enabled only
            // affects a newly created schedule. Because GetSchedules returns an empty array on
            // failure, a failed lookup also leads to a new schedule.
            var scheduleId = existingSchedule?.ScheduleId ??
                             CreateSchedule(workspaceResourceGroup, workspaceName, savedSearch.Name, scheduleInterval,
                                 scheduleQueryTimeSpan, enabled);

            // Check if alert rule already exits and retrieve it, otherwise create a new one.
            var existingAlertAction = GetLogAlertActions(workspaceResourceGroup, workspaceName, savedSearch.Name,
                scheduleId).FirstOrDefault(a => a.Properties.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            // Shared properties body for both create and update. The action is matched above by
            // case-insensitive name. @operator is a verbatim identifier because operator is a C#
            // keyword, and the member is still called "operator". The notification targets exactly
            // one action group. An empty subject falls back to description, so a subject of ""
            // with description "CPU high" sends "CPU high".
            var actionProperties = new
            {
                type = "Alert",
                name,
                description,

                threshold = new
                {
                    @operator = thresholdOperator,
                    value = thresholdValue
                },

                aznsNotification = new
                {
                    groupIds = new[] {actionGroupId},
                    customEmailSubject = string.IsNullOrEmpty(customEmailSubject) ? description : customEmailSubject
                },

                severity,
                version = 1
            };

            // A new action sends only properties. An existing one also sends its id and etag, so
            // the update refers to the version that was read.
            if (existingAlertAction == null)
            {
                action = new
                {
                    properties = actionProperties
                };
            }
            else
            {
                action = new
                {
                    id = existingAlertAction.Id,
                    etag = existingAlertAction.Etag,
                    properties = actionProperties
                };
            }

            // An existing action keeps its LogAlertActionId, so the PUT overwrites the same
            // resource. A new action is named with a fresh lowercase GUID.
            var actionId = existingAlertAction == null
                ? Guid.NewGuid().ToString().ToLower()
                : existingAlertAction.LogAlertActionId;

            // PUTs under the schedule resolved above and returns the service's deserialized
            // action.
            var result = Task.Run(async () => await RequestManager.Put<LogAlertAction>("subscriptions/" + SubscriptionId +
                                                                                       "/resourceGroups/" +
                                                                                       workspaceResourceGroup +
                                                                                       "/providers/Microsoft.OperationalInsights/workspaces/" +
                                                                                       workspaceName +
                                                                                       "/savedSearches/" +
                                                                                       savedSearch.Name + "/schedules/" +
                                                                                       scheduleId + "/actions/" +
                                                                                       actionId + "?api-version=" +
                                                                                       ApiVersionMonitor,
                "application/json", headerParameters, action)).Result;

            return result;
        }

        /// <summary>
        /// Subscription-wide list of activity log alerts; only the ActivityLogAlertResources array
        /// of the wrapper is returned.
        /// </summary>
        public ActivityLogAlertResource[] GetActivityLogAlerts()
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<ActivityLogAlertList>(
                "subscriptions/" + SubscriptionId +
                "/providers/Microsoft.Insights/activityLogAlerts?api-version=2017-04-01",
                "application/json", headerParameters)).Result.ActivityLogAlertResources;

            return result;
        }

        /// <summary>
        /// Subscription-wide list of metric alerts, using the metric-alert API version, which
        /// differs from the activity-log one.
        /// </summary>
        public MetricAlertResource[] GetMetricAlerts()
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<MetricAlertResourceCollection>(
                "subscriptions/" + SubscriptionId + "/providers/Microsoft.Insights/metricAlerts?api-version=2018-03-01",
                "application/json", headerParameters)).Result.MetricAlertResources;

            return result;
        }

        /// <summary>
        /// Returns null instead of throwing when the alert cannot be fetched. A status probe runs
        /// first, and the typed GET is sent only if that probe returns 200.
        /// </summary>
        public ActivityLogAlertResource GetActivityLogAlert(string resourceGroup, string name)
        {
            var headerParameters = GetRequiredHeaders();

            var uriRequest = "subscriptions/" + SubscriptionId + "/resourceGroups/" + resourceGroup +
                             "/providers/Microsoft.Insights/activityLogAlerts/" + name + "?api-version=2017-04-01";

            // Both requests reuse uriRequest, so the probe and the fetch address the same
            // resource. Any status other than OK, for example 404, makes the method return null.
            var statusCode = Task.Run(async () => await RequestManager.GetStatusCode(uriRequest, headerParameters))
                .Result;

            if (statusCode != HttpStatusCode.OK)
                return null;

            var result =
                Task.Run(
                    async () =>
                        await RequestManager.Get<ActivityLogAlertResource>(uriRequest,
                            "application/json", headerParameters)).Result;

            return result;
        }

        /// <summary>
        /// Builds an activity log alert whose conditions must all match (allOf), with one action
        /// group and the whole subscription as scope. The alert is sent with a PUT, so an existing
        /// alert with the same name in the resource group is replaced.
        /// </summary>
        public ActivityLogAlertResource CreateOrUpdateActivityLogAlert(string resourceGroup, string name,
            string description, string resourceId, AlertCategory category, string operationName,
            AlertEventLevel eventLevel, AlertStatus status, string caller, string actionGroupId, bool enabled)
        {
            var headerParameters = GetRequiredHeaders();

            // These four conditions are always present. The enum values are sent as their member
            // names through ToString(), and resourceId is included even when it is null or empty.
            var converditions = new List<ActivityLogAlertLeafCondition>
            {
                new ActivityLogAlertLeafCondition
                {
                    // Condition field names are sent exactly as written here; the alert only
                    // matches events whose fields equal the given values.
                    Field = "category",
                    EqualsTo = category.ToString()
                },

                new ActivityLogAlertLeafCondition
                {
                    Field = "level",
                    EqualsTo = eventLevel.ToString()
                },

                new ActivityLogAlertLeafCondition
                {
                    Field = "status",
                    EqualsTo = status.ToString()
                },

                new ActivityLogAlertLeafCondition
                {
                    Field = "resourceId",
                    EqualsTo = resourceId
                }
            };

            // operationName and caller add conditions only when non-empty. With operationName ""
            // and caller "user1", the list has five conditions, and with both set it has six.
            if (!string.IsNullOrEmpty(operationName))
                converditions.Add(new ActivityLogAlertLeafCondition
                {
                    Field = "operationName",
                    EqualsTo = operationName
                });

            if (!string.IsNullOrEmpty(caller))
                converditions.Add(new ActivityLogAlertLeafCondition
                {
                    Field = "caller",
                    EqualsTo = caller
                });

            // Location is "global", and the scope starts with "/subscriptions/". That is the full
            // ARM scope form, unlike the request paths in this class, which have no leading slash.
            var activityLogAlertResource = new ActivityLogAlertResource
            {
                Name = name,
                LocationName = "global",
                Properties = new ActivityLogAlertProperties
                {
                    Enabled = enabled,
                    Description = description,
                    Actions = new ActivityLogAlertActionsList
                    {
                        ActionGroups = new[]
                        {
                            new ActivityLogAlertActionGroup
                            {
                                // Exactly one action group is attached; there is no way to pass
                                // several.
                                ActionGroupId = actionGroupId
                            }
                        }
                    },
                    Conditions = new ActivityLogAlertAllOfCondition
                    {
                        AllOf = converditions.ToArray()
                    },
                    Scopes = new[] {"/subscriptions/" + SubscriptionId }
                }
            };

            // The PUT path takes its name from activityLogAlertResource.Name, which is the name
            // argument, so the body and the path always agree.
            var result = Task.Run(async () => await RequestManager.Put<ActivityLogAlertResource>(
                "subscriptions/" + SubscriptionId +
                "/resourceGroups/" + resourceGroup + "/providers/microsoft.insights/activityLogAlerts/" +
                activityLogAlertResource.Name + "?api-version=2017-04-01", "application/json", headerParameters,
                activityLogAlertResource)).Result;

            return result;
        }

        /// <summary>
        /// Blocks until the DELETE completes and discards the response, so the caller gets no
        /// status code, unlike the saved-search and schedule deletes. The path has a "/" before the
        /// query string.
        /// </summary>
        public void DeleteActivityLogAlert(string resourceGroup, string name)
        {
            var headerParameters = GetRequiredHeaders();

            Task.Run(async () => await RequestManager.Delete(
                "subscriptions/" + SubscriptionId +
                "/resourceGroups/" + resourceGroup + "/providers/Microsoft.insights/activityLogAlerts/" +
                name + "/?api-version=2017-04-01", headerParameters)).Wait();
        }

        /// <summary>
        /// The body is an anonymous object with location "global". Here severity is an int, while
        /// log alert actions take a string. evaluationFrequency and windowSize are passed through
        /// as strings without checks. The criteria array goes into the AllOff property of
        /// MetricAlertSingleResourceMultipleMetricCriteria.
        /// </summary>
        public MetricAlertResource CreateOrUpdateMetricAlert(string resourceGroup, string name, string description,
            string resourceId, string actionGroupId, bool enabled, int severity, string evaluationFrequency,
            string windowSize, MetricCriteria[] metricCriterias)
        {
            var headerParameters = GetRequiredHeaders();

            var metricAlertResource = new
            {
                location = "global",
                properties = new
                {
                    enabled,
                    description,
                    actions = new[]
                    {
                        new
                        {
                            // Each action object has one property, named after the variable, so
                            // the body holds a single entry {"actionGroupId": ...}.
                            actionGroupId
                        }
                    },
                    scopes = new[]
                    {
                        resourceId ?? ""
                    },
                    criteria = new MetricAlertSingleResourceMultipleMetricCriteria
                    {
                        AllOff = metricCriterias
                    },
                    evaluationFrequency,
                    windowSize,
                    severity
                }
            };

            var result = Task.Run(async () => await RequestManager.Put<MetricAlertResource>(
                "subscriptions/" + SubscriptionId +
                "/resourceGroups/" + resourceGroup + "/providers/Microsoft.Insights/metricAlerts/" +
                name + "?api-version=2018-03-01", "application/json", headerParameters,
                metricAlertResource)).Result;

            return result;
        }

        /// <summary>
        /// Blocks until the DELETE completes and discards the response. It mirrors
        /// DeleteActivityLogAlert but uses the metric-alert path and API version.
        /// </summary>
        public void DeleteMetricAlert(string resourceGroup, string name)
        {
            var headerParameters = GetRequiredHeaders();

            Task.Run(async () => await RequestManager.Delete(
                "subscriptions/" + SubscriptionId +
                "/resourceGroups/" + resourceGroup + "/providers/Microsoft.Insights/metricAlerts/" +
                name + "/?api-version=2018-03-01", headerParameters)).Wait();
        }

        /// <summary>
        /// The path has no subscription segment, so the result does not depend on SubscriptionId.
        /// The interpolated string has no placeholders. Only the EventCategories array is returned.
        /// </summary>
        public LocalizableString[] GetEventCategories()
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<EventCategoryCollection>(
                $"providers/Microsoft.Insights/eventcategories?api-version=2015-04-01",
                "application/json", headerParameters)).Result.EventCategories;

            return result;
        }

        /// <summary>
        /// Lists provider operations that act directly on a resource type. Operations belonging to
        /// child resource types, or nested more than two segments below the type, are left out. The
        /// operations API version is read from the provider's own metadata instead of a constant.
        /// </summary>
        public ProviderOperation[] GetOperationsForResourceType(string resourceType)
        {
            var headerParameters = GetRequiredHeaders();

            // The namespace is the text before the first '/': "Microsoft.Compute/virtualMachines"
            // gives "Microsoft.Compute". Input without a '/' is used whole.
            var nameSpace = resourceType.Split('/')[0];

            // The provider's "operations" resource type supplies LastApiVersion. If no such type
            // exists, the version is an empty string and the query ends with "api-version=" and no
            // value.
            var resourceProvider = GetResourceProvider(nameSpace);

            // ReSharper disable once RedundantTypeArgumentsOfMethod
            var operationsApiVersion = resourceProvider.ResourceTypes.FirstOrDefault<ResourceType>(
                t => t.Type.Equals("operations", StringComparison.OrdinalIgnoreCase))?.LastApiVersion ?? "";

            // Full names of every type the provider declares, for example
            // "Microsoft.Compute/virtualMachines/extensions". The filter below uses them to
            // recognise child resource types.
            var resourceTypesInNameSpace =
                resourceProvider.ResourceTypes.Select(type => resourceProvider.NameSpace + "/" + type.Type).ToList();

            // ReSharper disable once RedundantAssignment
            var result = Task.Run(async () => await RequestManager.Get<OperationListResult>(
                $"providers/{nameSpace}/operations?api-version=" + operationsApiVersion,
                "application/json", headerParameters)).Result;

            // Trace with resourceType "Microsoft.Compute/virtualMachines". For
            // "…/virtualMachines/start/action", the remainder "start/action" begins with "start",
            // which is not a declared type, and has two segments, so the operation is kept. For
            // "…/virtualMachines/extensions/read", "extensions" forms a declared type, so it is
            // dropped. Any remainder with three or more segments fails the second Where.
            return result.OperationsList
                .Where(operation => operation.Name.StartsWith(resourceType + "/",
                                        StringComparison.OrdinalIgnoreCase) &&
                                    resourceTypesInNameSpace.All(t =>
                                        t != resourceType + "/" +
                                        operation.Name.Replace(resourceType + "/", "").Split('/')[0]))
                .Where(operation => operation.Name.Replace(resourceType + "/", "").Split('/').Length <= 2)
                .ToArray();
        }

        /// <summary>
        /// resourceUri is prefixed as given, as in GetDiagnosticSettings, so it must not end in
        /// '/'. Only the Value array of the collection is returned.
        /// </summary>
        public MetricDefinition[] GetMetricDefinitions(string resourceUri)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () => await RequestManager.Get<MetricDefinitionCollection>(
                resourceUri + $"/providers/Microsoft.Insights/metricDefinitions?api-version=2018-01-01",
                "application/json", headerParameters)).Result.Value;

            return result;
        }
    }
}
