/*
 * Wraps Azure Resource Manager REST calls for Log Analytics workspaces: listing, creating and
 * deleting workspaces and their data sources, reading shared keys and running queries. Every
 * method first gets headers from GetRequiredHeaders, then builds a path under
 * subscriptions/{SubscriptionId}. It sends that path through RequestManager inside Task.Run and
 * blocks on Result. CreateOrUpdateWorkSpace also uses the base existence and read helpers, and
 * after a fresh create it calls CreateAzureActivityLogDataSource.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics;
using System.Threading.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.Providers.o365.Api
{
    /// <summary>
    /// SubscriptionId, RequestManager, GetRequiredHeaders, CheckResourceExistence and GetResource
    /// all come from the base class; this class keeps no mutable state of its own.
    /// </summary>
    public class AzureRestApiClientLogAnalytics : AzureRestApiClientBase
    {
        /// <summary>
        /// Only the two list methods and the existence/read helpers use this constant; the other
        /// methods repeat the same version text inline, so changing this constant alone does not
        /// move them all.
        /// </summary>
        private const string ApiVersionMonitor = "2015-11-01-preview";
        /// <summary>
        /// These two values are passed to the base existence and read helpers, which build the
        /// workspace resource address from them.
        /// </summary>
        private const string MicrosoftOperationalinsights = "Microsoft.OperationalInsights";
        private const string WorkspaceResourceType = "workspaces";

        public AzureRestApiClientLogAnalytics(string clientId, string clientSecret, string partnerUserName, string partnerPassword, string tenantId, string subscriptionId, string cspApplicationId, string cspApplicationSecret, string refreshToken, bool useRefreshToken) : base(clientId, clientSecret, partnerUserName, partnerPassword, tenantId, subscriptionId, cspApplicationId, cspApplicationSecret, refreshToken, useRefreshToken)
        {
        }



        /// <summary>
        /// Lists the workspace's data sources through an OData $filter on kind; string.Concat
        /// renders the enum by name, giving kind eq 'AzureActivityLog'. Only the DataSources array
        /// of the list result is returned.
        /// </summary>
        public DataSource[] GetDataSourcesAzureActivityLog(string resourceGroupName, string workspaceName)
        {
            var headerParameters = GetRequiredHeaders();
            // Task.Run plus Result makes the call synchronous, so the caller's thread waits for
            // the response and failures arrive wrapped in an AggregateException.
            return Task.Run(async () =>
            {
                return await RequestManager.Get<DataSourceListResult>(string.Concat("subscriptions/", SubscriptionId, "/resourcegroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/dataSources?$filter=kind eq '", DataSourceKind.AzureActivityLog, "'","&api-version=", ApiVersionMonitor), "application/json", headerParameters);
            }).Result.DataSources;
        }

        /// <summary>
        /// Same request as GetDataSourcesAzureActivityLog, but filtered on the WindowsEvent kind
        /// and deserialized into the Windows-event model.
        /// </summary>
        public DataSourceWindowsEvent[] GetDataSourcesWindowsEvent(string resourceGroupName, string workspaceName)
        {
            var headerParameters = GetRequiredHeaders();
            return Task.Run(async () =>
            {
                return await RequestManager.Get<DataSourceWindowsEventListResult>(string.Concat("subscriptions/", SubscriptionId, "/resourcegroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/dataSources?$filter=kind eq '", DataSourceKind.WindowsEvent, "'", "&api-version=", ApiVersionMonitor), "application/json", headerParameters);
            }).Result.DataSources;
        }

        /// <summary>
        /// The data source name is SubscriptionId with hyphens removed, so subscription "ab-cd"
        /// gives the name "abcd". Repeated calls for one subscription and workspace therefore PUT
        /// the same resource again instead of adding new ones.
        /// </summary>
        public DataSource CreateAzureActivityLogDataSource(string resourceGroupName, string workspaceName)
        {
            var headerParameters = GetRequiredHeaders();

            // The body is an anonymous object whose logName points at this subscription's
            // management event type, with kind taken from the enum name.
            var dataSource = new
            {
                properties = new
                {
                    logName = $"/subscriptions/{SubscriptionId}/providers/microsoft.insights/eventtypes/management"
                },
                kind = DataSourceKind.AzureActivityLog.ToString(),
            };


            return Task.Run(async () =>
            {
                return await RequestManager.Put<DataSource>(string.Concat("subscriptions/", SubscriptionId, "/resourceGroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/dataSources/", SubscriptionId.Replace("-", ""), "?", "api-version=2015-11-01-preview"), "application/json", headerParameters, dataSource);
            }).Result;
        }

        /// <summary>
        /// Subscribes the named event log at the Error, Warning and Information levels. Each call
        /// names the data source DataSource_WindowsEvent_ plus a new Guid, so repeated calls add
        /// separate data sources rather than overwriting one.
        /// </summary>
        public DataSourceWindowsEvent CreateWindowsEventLogDataSource(string resourceGroupName, string workspaceName, string eventLogName)
        {
            var headerParameters = GetRequiredHeaders();

            var dataSource = new
            {
                properties = new
                {
                    eventLogName = eventLogName,
                    eventTypes = new[] { new { eventType = "Error" }, new { eventType = "Warning" }, new { eventType = "Information" } }
                },
                kind = DataSourceKind.WindowsEvent.ToString(),
            };


            return Task.Run(async () =>
            {
                return await RequestManager.Put<DataSourceWindowsEvent>(string.Concat("subscriptions/", SubscriptionId, "/resourceGroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/", $"dataSources/DataSource_WindowsEvent_{System.Guid.NewGuid()}", "?", "api-version=2015-11-01-preview"), "application/json", headerParameters, dataSource);
            }).Result;
        }

        /// <summary>
        /// dataSourceName is the final path segment used at creation, for example the hyphenless
        /// subscription id or the DataSource_WindowsEvent_ name.
        /// </summary>
        public void DeleteDataSource(string resourceGroupName, string workspaceName, string dataSourceName)
        {
            var headerParameters = GetRequiredHeaders();

            var response = Task.Run(async () =>
            {
                return await RequestManager.Delete(string.Concat("subscriptions/", SubscriptionId, "/resourceGroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/dataSources/", dataSourceName, "?", "api-version=2015-11-01-preview"), headerParameters);
            }).Result;
        }


        /// <summary>
        /// The path has no resourcegroups segment, so the result covers workspaces in every
        /// resource group of the subscription.
        /// </summary>
        public WorkspaceListResult GetWorkspaces()
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {
                return await RequestManager.Get<WorkspaceListResult>(string.Concat("subscriptions/", SubscriptionId, "/providers/Microsoft.OperationalInsights/workspaces", "?api-version=2015-11-01-preview"), "application/json", headerParameters);
            }).Result;
        }

        /// <summary>
        /// Sends the same WindowsEvent data source query as GetDataSourcesWindowsEvent, but asks
        /// for object, so no typed model is applied to the response.
        /// </summary>
        public object GetWorkspacesData(string resourceGroupName, string workspaceName)
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {
                return await RequestManager.Get<object>(string.Concat("subscriptions/", SubscriptionId, "/resourcegroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/dataSources?$filter=kind eq 'WindowsEvent'", "&api-version=2015-11-01-preview"), "application/json", headerParameters);
            }).Result;
        }

        public WorkspaceSharedKeys GetWorkspaceSharedKeys(string resourceGroupName, string workspaceName)
        {
            var headerParameters = GetRequiredHeaders();
            return Task.Run(async () =>
            {
                // The cast gives the null body a type so the generic Post call can resolve; no
                // request body content is supplied.
                return await RequestManager.Post<WorkspaceSharedKeys>($"subscriptions/{SubscriptionId}/resourceGroups/{resourceGroupName}/providers/Microsoft.OperationalInsights/workspaces/{workspaceName}/sharedKeys?api-version=2015-11-01-preview", "application/json", headerParameters, (WorkspaceSharedKeys)null);
            }).Result;
        }

        /// <summary>
        /// Updating an existing workspace changes only its retention, so locationName and
        /// workspaceSku take effect only when the workspace is created.
        /// </summary>
        public Entities.AzureRestApi.LogAnalytics.Workspace CreateOrUpdateWorkSpace(string resourceGroupName, string workspaceName, string locationName, SkuNameEnum workspaceSku, int retentionInDays)
        {
            var headerParameters = GetRequiredHeaders();

            // Decides between the update path and the create path by checking whether the
            // workspace already exists.
            if (CheckResourceExistence(resourceGroupName, MicrosoftOperationalinsights, WorkspaceResourceType, workspaceName, ApiVersionMonitor))
            {
                
                // The current workspace is read and sent back whole, so every property except
                // RetentionInDays keeps the value the service returned.
                var workspace = GetResource<Entities.AzureRestApi.LogAnalytics.Workspace>(resourceGroupName, MicrosoftOperationalinsights, WorkspaceResourceType, workspaceName, ApiVersionMonitor);
                workspace.Properties.RetentionInDays = retentionInDays;

                return Task.Run(async () =>
                {
                    return await RequestManager.Put<Entities.AzureRestApi.LogAnalytics.Workspace>(string.Concat("subscriptions/", SubscriptionId, "/resourceGroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "?api-version=2015-11-01-preview"), "application/json", headerParameters, workspace);
                }).Result;
            }
            else
            {
                // The create body carries location, the sku name rendered from the enum name, and
                // retention.
                var workspace = new
                {
                    location = locationName,
                    properties = new
                    {
                        sku = new{
                                    name=workspaceSku.ToString()
                        },
                        retentionInDays = retentionInDays
                    }
                };

                // The workspace PUT must finish before the data source call below, because the
                // data source path points inside this workspace.
                var workspaceToReturn = Task.Run(async () =>
                {
                    return await RequestManager.Put<Entities.AzureRestApi.LogAnalytics.Workspace>(string.Concat("subscriptions/", SubscriptionId, "/resourceGroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "?api-version=2015-11-01-preview"), "application/json", headerParameters, workspace);
                }).Result;



                //CREATE DEFAULT DATA SOURCE FOR AZURE ACTIVITY LOG
                CreateAzureActivityLogDataSource(resourceGroupName, workspaceName);


                // The returned object is the workspace PUT response; it does not reflect the
                // activity log data source created afterwards.
                return workspaceToReturn;


            }


        }

        public void DeleteWorkspace(string resourceGroupName, string workspaceName)
        {
            var headerParameters = GetRequiredHeaders();

            var response = Task.Run(async () =>
            {
                return await RequestManager.Delete(string.Concat("subscriptions/", SubscriptionId, "/resourceGroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "?", "api-version=2015-11-01-preview"), headerParameters);
            }).Result;
        }

        /// <summary>
        /// Builds the query search * | where Type == '...' and adds a Category clause only when
        /// category is non-empty. It uses the query endpoint's own API version rather than
        /// ApiVersionMonitor.
        /// </summary>
        public LogAnanlyticQueryResult QueryLogAnalytics(string resourceGroupName, string workspaceName,string type,string category)
        {

            var headerParameters = GetRequiredHeaders();

            // With type O'Brien the clause becomes where Type == 'O\'Brien'; a null type escapes
            // to null, which interpolates as empty text and gives Type == ''.
            var query = $"query=search * | where Type == '{EscapeQueryValue(type)}'";
            if (!string.IsNullOrEmpty(category))
            {
                query += $" | where Category == '{EscapeQueryValue(category)}'";
            }
            return Task.Run(async () =>
            {
                return await RequestManager.Get<LogAnanlyticQueryResult>(string.Concat("subscriptions/", SubscriptionId, "/resourcegroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/query?",query,"&api-version=2017-10-01"), "application/json", headerParameters);
            }).Result;
        }


        /// <summary>
        /// The query text is inserted after query= exactly as given, with no escaping or clause
        /// building.
        /// </summary>
        public LogAnanlyticQueryResult QueryLogAnalytics(string resourceGroupName, string workspaceName, string query)
        {
            var headerParameters = GetRequiredHeaders();
            return Task.Run(async () =>
            {
                return await RequestManager.Get<LogAnanlyticQueryResult>(string.Concat("subscriptions/", SubscriptionId, "/resourcegroups/", resourceGroupName, "/providers/Microsoft.OperationalInsights/workspaces/", workspaceName, "/query?query=", query, "&api-version=2017-10-01"), "application/json", headerParameters);
            }).Result;        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so a\b'c becomes a\\b\'c. With the
        /// opposite order, the backslash added for the quote would itself be doubled, and the quote
        /// would end the string again.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        
    }
}
