/*
 * Manages Azure Log Analytics workspaces and their Windows event-log data sources, maps Log
 * Analytics query results onto typed objects by reflection, grants, removes and lists Azure role
 * assignments, lists Azure resources and creates or updates email action groups. Each public
 * operation builds a fresh REST client from the organization's O365 settings via
 * GetClientParameters, passing along the instance's application client id, secret and
 * refresh-token options; the class keeps no other state between calls. Workspace methods run
 * CheckSettingCorrectness first, while the role methods check TenantId themselves. Errors are
 * logged and rethrown unchanged. Query results flow from QueryAzureActivityAlerts through
 * Convert<T> into GetColumnValue or GetColumnValues.
 */
#pragma warning disable 1591 // Пропуск предупреждения об отсутствии комментария XML для открытого видимого типа или члена
namespace TalleRex.Providers.MicrosoftOnline
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Reflection;
    using TalleRex.Core;
    using ExchangeOnlines;
    using ExchangeOnlineServices;
    using HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
    using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
    using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
    using o365.Api;
    using o365.Api.Extensions;
    using o365.Api.Entities.AzureRestApi.LogAnalytics;
    using o365.Api.Entities.AzureRestApi.Monitor;
    using Entities = o365.Api.Entities.AzureRestApi;
    using o365ApiClient = o365.Api;


    public partial class MicrosoftOnlineServices :
        ExchangeOnline,
        IMicrosoftOnlineServices,
        ISharePointOnlineService,
        IExchangeOnlineServer,
        IAzureService,
        ISkypeOnlineService,
        IAzureInformationProtectionService
    {
        /// <summary>
        /// Toggles collection of one Windows event log in a workspace so that repeated calls are
        /// harmless: with on=false a matching data source is removed, with on=true one is created
        /// only when none matches, and otherwise nothing changes.
        /// </summary>
        public void SetupAzureOmsWorkspaceEventLog(HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string eventLog, bool on)
        {
            Log.WriteStart("SetupAzureOmsWorkspaceEventLog");
            try
            {
                this.CheckSettingCorrectness(o365Settings);
                var apiClient = this.GetClientLogAnalytics(o365Settings);
                // The Microsoft.OperationalInsights provider is registered before any workspace
                // call, because the data-source requests below depend on it.
                apiClient.RegisterResourceProviderIfNotExists("Microsoft.OperationalInsights");
                var datasources = apiClient.GetDataSourcesWindowsEvent(resourceGroupName, workspaceName);
                if (!on && datasources.Any(o => o.Properties.EventLogName == eventLog))
                {
                    // Only the first data source whose EventLogName equals eventLog is deleted;
                    // the comparison is case-sensitive.
                    apiClient.DeleteDataSource(resourceGroupName, workspaceName, datasources.First(o => o.Properties.EventLogName == eventLog).Name);
                }
                if (on && datasources.All(o => o.Properties.EventLogName != eventLog))
                {
                    apiClient.CreateWindowsEventLogDataSource(resourceGroupName, workspaceName, eventLog);
                }
            }
            catch (Exception error)
            {
                Log.WriteError(error);
                throw;
            }
            finally
            {
                Log.WriteEnd("SetupAzureOmsWorkspaceEventLog");
            }
        }

        /// <summary>
        /// Creates the resource group if needed, then creates or updates the workspace, and makes
        /// its Windows event-log data sources match windowsEventLogNames exactly.
        /// </summary>
        public AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace(HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum skuName)
        {
            Log.WriteStart("CreateOrUpdateAzureOMSWorkspace");

            try
            {
                this.CheckSettingCorrectness(o365Settings);
                var apiClient = this.GetClientLogAnalytics(o365Settings);
                apiClient.RegisterResourceProviderIfNotExists("Microsoft.OperationalInsights");

                if (!apiClient.CheckResourceGroupExistence(resourceGroupName)) //resource group not exitst
                {
                    apiClient.CreateResourceGroup(resourceGroupName, azureLocation);
                }
                // The skuName argument is used only when GetWorkspaces returns nothing; otherwise
                // the first returned workspace's SKU wins, so the caller's choice can be silently
                // replaced.
                var usedSkuName = skuName;
                var workspaces = apiClient.GetWorkspaces();
                if (workspaces.Workspaces.Any())
                {
                    usedSkuName = workspaces.Workspaces.First().Properties.Sku.Name;
                }
                var workspace = apiClient.CreateOrUpdateWorkSpace(resourceGroupName, workspaceName, azureLocation, usedSkuName, retentionInDays);
                // The data-source list is read once and used by both loops. Deletions therefore do
                // not affect which names count as already present in the second loop.
                var datasources = apiClient.GetDataSourcesWindowsEvent(resourceGroupName, workspaceName);
                // Worked example: existing sources {System, Application} with requested
                // {Application, Security} deletes System here and creates Security below, leaving
                // Application untouched.
                foreach (var datasource in datasources.Where(datasource => !windowsEventLogNames.Any(o => o == datasource.Properties.EventLogName)))
                {
                    //delete old datasource
                    apiClient.DeleteDataSource(resourceGroupName, workspaceName, datasource.Name);
                }
                foreach (var eventlog in windowsEventLogNames.Where(o => datasources.All(d => d.Properties.EventLogName != o)))
                {
                    //create new eventlog datasource
                    apiClient.CreateWindowsEventLogDataSource(resourceGroupName, workspaceName, eventlog);
                }
                // WindowsEventLogs in the result is the requested array, not a fresh read back
                // from Azure.
                return Convert(workspace, windowsEventLogNames);
            }
            catch (Exception error)
            {
                Log.WriteError(error);
                throw;
            }
            finally
            {
                Log.WriteEnd("CreateOrUpdateAzureOMSWorkspace");
            }
        }

        /// <summary>
        /// Flattens the REST workspace entity into the provider's model. The SKU enum is turned
        /// into its name string, and LocationDisplayname is left for callers such as
        /// GetAzureOMSWorkspaces to fill.
        /// </summary>
        private static AzureOMSWorkspace Convert(Entities.LogAnalytics.Workspace workspace, string[] windowsEventLogs)
        {
            return new AzureOMSWorkspace()
            {
                Id = workspace.Id,
                Name = workspace.Name,
                LocationName = workspace.LocationName,
                RetentionInDays = workspace.Properties.RetentionInDays,
                SkuName = workspace.Properties.Sku.Name.ToString(),
                WindowsEventLogs = windowsEventLogs,
                GroupName = workspace.ResourceGroup,
                CustomerId = workspace.Properties.CustomerId
            };
        }

        /// <summary>
        /// Deletes the workspace by group and name. Unlike the create path, it does not register
        /// the resource provider first.
        /// </summary>
        public void RemoveAzureOMSWorkspace(HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName)
        {
            Log.WriteStart("RemoveAzureOMSWorkspace");

            try
            {
                this.CheckSettingCorrectness(o365Settings);
                var apiClient = this.GetClientLogAnalytics(o365Settings);
                apiClient.DeleteWorkspace(resourceGroupName, workspaceName);
            }
            catch (Exception error)
            {
                Log.WriteError(error);
                throw;
            }
            finally
            {
                Log.WriteEnd("RemoveAzureOMSWorkspace");
            }
        }

        /// <summary>
        /// Makes one data-source request per workspace to fill WindowsEventLogs, plus one locations
        /// request. Unlike the other workspace methods, there is no start/end logging.
        /// </summary>
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces(HostedSolution.OrganizationO365Settings o365Settings)
        {
            try
            {
                this.CheckSettingCorrectness(o365Settings);
                var apiClient = this.GetClientLogAnalytics(o365Settings);
                var workspaces = apiClient.GetWorkspaces();
                var locations = apiClient.GetAzureLocations();
                var result = workspaces.Workspaces.Select(workspace =>
                {
                    var datasources = apiClient.GetDataSourcesWindowsEvent(workspace.ResourceGroup, workspace.Name);
                    return Convert(workspace, datasources.Select(ds => ds.Properties.EventLogName).ToArray());
                }).ToArray();
                foreach (var workspace in result)
                {
                    // The display name is matched on the location's internal name; a workspace
                    // whose location is not in the list gets null.
                    workspace.LocationDisplayname = locations.FirstOrDefault(location => location.Name == workspace.LocationName)?.DisplayName;
                }
                return result;
            }
            catch (Exception error)
            {
                Log.WriteError(error);
                throw;
            }
        }

        /// <summary>
        /// Runs a Log Analytics query against the AzureActivity table for alerts. The Properties
        /// column is parsed into key/value pairs rather than copied as one string.
        /// </summary>
        public AzureActivityItem[] QueryAzureActivityAlerts(HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName)
        {
            try
            {
                this.CheckSettingCorrectness(o365Settings);
                var apiClient = this.GetClientLogAnalytics(o365Settings);
                return Convert<AzureActivityItem>(apiClient.QueryLogAnalytics(resourceGroupName, workspaceName, "AzureActivity", "Alert"), new[] { "Properties" }).ToArray();
            }
            catch (Exception error)
            {
                Log.WriteError(error);
                throw;
            }
        }

        /// <summary>
        /// Builds one T per row of the first result table only, using T's public parameterless
        /// constructor. For each public instance property, a column with the same name, ignoring
        /// case, must exist, or First throws. The parsed value must also be assignable to the
        /// property's type, or SetValue throws. Names listed in collectionProperties are parsed
        /// with GetColumnValues into List&lt;string[]&gt;.
        /// </summary>
        public static List<T> Convert<T>(LogAnanlyticQueryResult queryResult, string[] collectionProperties = null)
        {
            var result = new List<T>();
            var type = typeof(T);
            var propertyInfos = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var columns = queryResult.Tables.First().Colunns.ToList();
            foreach (var row in queryResult.Tables.First().Rows)
            {
                var item = (T)Activator.CreateInstance(type);
                result.Add(item);
                foreach (var propertyInfo in propertyInfos)
                {
                    var propName = propertyInfo.Name;
                    // A property named Table reads from the column named "$table", since a
                    // property name cannot start with $.
                    propName = propName == "Table" ? "$table" : propName;
                    var value = collectionProperties != null && collectionProperties.Any(p => p == propName)
                        ? GetColumnValues(propName, columns, row)
                        : GetColumnValue(propName, columns, row);
                    propertyInfo.SetValue(item, value, null);
                }
            }

            return result;
        }

        /// <summary>
        /// Parses a brace-wrapped block of lines into [key, value] pairs. The column must be typed
        /// "string" for the cast to work. Example: "{\r\n \"a\": \"1\",\r\n \"b\": \"x\"\r\n}"
        /// loses its braces, splits on ",\r\n" and "\r\n" into two entries, and yields ["a","1"]
        /// and ["b","x"] after trimming spaces and quotes.
        /// </summary>
        private static List<string[]> GetColumnValues(string columnName, List<Entities.LogAnalytics.ResultTableColumn> columns, string[] row)
        {
            var value = ((string)GetColumnValue(columnName, columns, row)).TrimStart('{').TrimEnd('}');
            if (!string.IsNullOrEmpty(value))
            {
                return value.Split(new[] { ",\r\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Select(s =>
                {
                    // Splitting on the first colon only, so a value such as a time "10:30" is kept
                    // whole. An entry without a colon throws
                    // on kvArray[1].
                    var kvArray = s.Trim().Split(new[] { ':' }, 2);
                    return new[] { kvArray[0].Trim().TrimStart('"').TrimEnd('"'), kvArray[1].Trim().TrimStart('"').TrimEnd('"') };
                }).ToList();
            }
            // An empty value, such as "{}" after trimming, gives an empty list rather than null.
            return new List<string[]>();
        }

        private static object GetColumnValue(string columnName, List<Entities.LogAnalytics.ResultTableColumn> columns, string[] row)
        {
            // The column lookup ignores case; IndexOf then gives that column's position in the row
            // array.
            var column = columns.First(c => c.Name.Equals(columnName, StringComparison.InvariantCultureIgnoreCase));
            var columnIndex = columns.IndexOf(column);
            var value = row[columnIndex];
            // Type names are matched exactly and in lower case. Any other type, including one
            // differing only in case, returns null, which suits only reference-typed or nullable
            // properties.
            switch (column.Type)
            {
                case "string":
                    return value;
                case "int":
                    return int.Parse(value);
                case "long":
                    return long.Parse(value);
                case "bool":
                    return bool.Parse(value);
                case "real":
                    // Both '.' and ',' become the current culture's currency decimal separator, so
                    // double.Parse reads either form. For example, "2.5" turns into "2,5" under a
                    // culture that uses a comma.
                    value = value.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                    return double.Parse(value);
                case "datetime":
                    // DateTime.Parse uses the current culture and returns whatever kind it infers
                    // from the text.
                    return DateTime.Parse(value);
            }
            return null;
        }

        /// <summary>
        /// Builds the authorization REST client from the settings, with the same parameters as the
        /// other clients here.
        /// </summary>
        private o365ApiClient.AzureRestApiClientAuthorization GetClientAuthorization(HostedSolution.OrganizationO365Settings o365Settings, string explicitSubscriptionId = null)
        {
            this.GetClientParameters(
                o365Settings,
                out string tenantGuid,
                out string subscriptionId,
                out string msolTenantId,
                out string msolUsername,
                out string msolPassword,
                out string adminApiEndpoint);

            // An explicit subscription id overrides the one derived from the settings (the last out).
            return new o365ApiClient.AzureRestApiClientAuthorization(
                tenantGuid, subscriptionId, msolTenantId, msolUsername, msolPassword, explicitSubscriptionId ?? adminApiEndpoint,
                this.TalleRexApplicationClientId,
                this.TalleRexApplicationClientSecret,
                this.ApiAuthRefreshToken,
                this.UseRefreshTokenForApiAuth);
        }

        /// <summary>
        /// Requires both TenantId and ClientId. It then gives the configured admin user Owner and
        /// the application's service principal Contributor, each only if not already assigned.
        /// </summary>
        public void AssignRequiredRolesIfNotExists(HostedSolution.OrganizationO365Settings o365Settings)
        {
            if (!o365Settings.TenantId.HasValue || !o365Settings.ClientId.HasValue)
            {
                throw new ApplicationException("Azure Tenant is not configured for Organization");
            }

            var graphApiClient = this.GetGraphApiClient(o365Settings);
            // The service principal is looked up by the application's ClientId in "D" format,
            // meaning 32 hex digits with hyphens.
            var servicePrincipal = graphApiClient.GetServicePrincipal(o365Settings.ClientId.Value.ToString("D"));
            var user = graphApiClient.GetUser(o365Settings.Username);

            var authorization = this.GetClientAuthorization(o365Settings);
            authorization.AssignRoleIfNotExists(user.ObjectId, "Owner");
            authorization.AssignRoleIfNotExists(servicePrincipal.ObjectId, "Contributor");
        }

        /// <summary>
        /// Grants roleName to a principal, resolving objectId from the user principal name only
        /// when objectId is null or empty. A supplied objectId is used as is, without checking it
        /// against userPrincipalName.
        /// </summary>
        public void AssignAzureRoleToUser(HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId)
        {
            if (!o365Settings.TenantId.HasValue)
            {
                throw new ApplicationException("Azure Tenant is not configured for Organization");
            }

            if (string.IsNullOrEmpty(objectId))
            {
                var graphApiClient = this.GetGraphApiClient(o365Settings);
                objectId = graphApiClient.GetUser(userPrincipalName).ObjectId;
            }

            // A non-null subscriptionId is passed as the override to GetClientAuthorization.
            var authorization = this.GetClientAuthorization(o365Settings, subscriptionId);
            authorization.AssignRoleIfNotExists(objectId, roleName);
        }

        /// <summary>
        /// Mirrors AssignAzureRoleToUser, resolving the object id the same way, but removes the
        /// assignment instead of adding it.
        /// </summary>
        public void DeleteAzureRoleFromUser(HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName, string subscriptionId)
        {
            if (!o365Settings.TenantId.HasValue)
            {
                throw new ApplicationException("Azure Tenant is not configured for Organization");
            }

            if (string.IsNullOrEmpty(objectId))
            {
                var graphApiClient = this.GetGraphApiClient(o365Settings);
                objectId = graphApiClient.GetUser(userPrincipalName).ObjectId;
            }

            var authorization = this.GetClientAuthorization(o365Settings, subscriptionId);
            authorization.DeleteRoleAsignment(objectId, roleName);
        }

        /// <summary>
        /// Lists role definitions for the given subscription, keeping only name and description.
        /// </summary>
        public AzureRoleDefinition[] GetAzureRoleDefinitions(HostedSolution.OrganizationO365Settings o365Settings, string subscriptionId)
        {
            if (!o365Settings.TenantId.HasValue)
            {
                throw new ApplicationException("Azure Tenant is not configured for Organization");
            }
            return this.GetClientAuthorization(o365Settings, subscriptionId).GetRoleDefinitions().Select(definition => new AzureRoleDefinition
            {
                RoleName = definition.Properties.RoleName,
                Decription = definition.Properties.Description
            }).ToArray();
        }

        /// <summary>
        /// Unlike the other role methods, this one does not check TenantId. It makes one Graph
        /// lookup per assignment; assignments whose principal does not resolve to a user are
        /// dropped.
        /// </summary>
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(HostedSolution.OrganizationO365Settings o365Settings, string subscriptionId)
        {
            var roleAsignments = this.GetClientAuthorization(o365Settings, subscriptionId).GetRoleAsignmentsAll();
            var result = new List<AzureUserRoleAssignment>();
            var graphApiClient = this.GetGraphApiClient(o365Settings);
            foreach (var roleAsignment in roleAsignments)
            {
                var user = graphApiClient.GetUserByObjectId(roleAsignment.Properties.PrincipalId, null);
                if (user != null)
                {
                    result.Add(new AzureUserRoleAssignment
                    {
                        RoleName = roleAsignment.Properties.RoleName,
                        UserPrincipalName = user.UserPrincipalName,
                        UserDisplayName = user.DisplayName,
                        Locked = user.UserPrincipalName.Equals(o365Settings.Username, StringComparison.OrdinalIgnoreCase)
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds the monitor client and registers the Microsoft.Insights provider on every call,
        /// before handing the client out.
        /// </summary>
        private o365ApiClient.AzureRestApiClientMonitor GetClientMonitor(HostedSolution.OrganizationO365Settings o365Settings)
        {
            this.GetClientParameters(
                o365Settings,
                out string tenantGuid,
                out string subscriptionId,
                out string msolTenantId,
                out string msolUsername,
                out string msolPassword,
                out string adminApiEndpoint);

            var apiClient = new TalleRex.Providers.o365.Api.AzureRestApiClientMonitor(
                tenantGuid, subscriptionId, msolTenantId, msolUsername, msolPassword, adminApiEndpoint,
                this.TalleRexApplicationClientId,
                this.TalleRexApplicationClientSecret,
                this.ApiAuthRefreshToken, this.UseRefreshTokenForApiAuth);
            apiClient.RegisterResourceProviderIfNotExists("Microsoft.Insights");
            return apiClient;
        }

        /// <summary>
        /// Lists resources except those whose type starts with microsoft.insights, ignoring case.
        /// </summary>
        public AzureResource[] GetAzureResources(HostedSolution.OrganizationO365Settings o365Settings)
        {
            var apiClient = this.GetClientMonitor(o365Settings);
            var locations = apiClient.GetAzureLocations();
            return apiClient.GetResources(null).Where(resource => !resource.Type.StartsWith("microsoft.insights", StringComparison.OrdinalIgnoreCase)).Select(resource => new AzureResource
            {
                Name = resource.Name,
                Location = resource.Location,
                GroupName = resource.Id.Split(new[] { '/' })[4],
                LocationDisplayname = locations.FirstOrDefault(location => location.Name == resource.Location)?.DisplayName,
                Type = resource.Type,
                Id = resource.Id,
                SubscriptionId = resource.Id.Split(new[] { '/' })[2]
            }).ToArray();
        }

        /// <summary>
        /// Converts the entity to the REST model and derives the group's name from it. If an action
        /// group with that name already exists, ignoring case, its resource group replaces the
        /// resourceGroup argument. The target group is created in locationForNewResourceGroup if it
        /// is missing, and the group is then created or updated there.
        /// </summary>
        public ActionGroupEntity CreateOrUpdateAzureEmailActionGroup(HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, ActionGroupEntity actionGroupEntity)
        {
            try
            {
                var actionGroup = this.Convert(actionGroupEntity);
                var actionGroupName = o365ApiClient.AzureRestApiClientMonitor.GetActionGroupName(actionGroup);

                var apiClient = this.GetClientMonitor(o365Settings);//resource group doesnt matter for get acion gorups
                var actionGroupFromAzure = apiClient.GetActionGroups().FirstOrDefault(g => g.Name.EqualsCI(actionGroupName));
                // Reusing the existing group's resource group makes the call update the existing
                // action group, not create a second one with the same name elsewhere.
                resourceGroup = actionGroupFromAzure?.ResourceId.ResourceGroupInId() ?? resourceGroup;
                if (!apiClient.CheckResourceGroupExistence(resourceGroup)) //resource group not exitst
                {
                    apiClient.CreateResourceGroup(resourceGroup, locationForNewResourceGroup);
                }
                var created = apiClient.CreateOrUpdateEmailActionGroup(resourceGroup, actionGroup);
                return this.Convert(created);
            }
            catch (Exception error)
            {
                // Only errors are logged here, under the name CreateOrUpdateEmailActionGroup, and
                // then rethrown.
                Log.WriteError("CreateOrUpdateEmailActionGroup", error);
                throw;
            }
        }
    }
}
#pragma warning restore 1591
