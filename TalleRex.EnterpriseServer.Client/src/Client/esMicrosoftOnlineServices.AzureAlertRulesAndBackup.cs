/*
 * Forwards Azure monitoring, alert-template, alert-rule and backup-report requests to enterprise
 * server endpoints under the "esMicrosoftOnlineServices/" path. Most operations come as a pair: an
 * async method that awaits SendPostRequestAsync with ConfigureAwait(false), and a blocking twin
 * that runs the same request through AsyncHelpers.RunSync. In every method the arguments go into
 * the POST body, either as an anonymous object with PascalCase properties or as a bare value, and
 * the URI comes from EnviromentHelper.GetUri. The ApiResponse is then checked: on failure the
 * exception from GetException is thrown, otherwise Data is returned. None of these methods reads
 * or writes fields, so they can be called independently and in any order.
 */
using System;
using System.Net.Http;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Users;

using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices: ServiceProxy
    {

        /// <summary>
        /// Posts the user and item ids as UserId and ItemId properties and returns the server's
        /// string array from Data without changing it.
        /// </summary>
        public async Task<string[]> GetAllAzureResourcesTypesOfTenantsAsync(int userId, int itemId)
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context, so a caller that blocks on this task does not need that context to be free.
            ApiResponse<string[]> response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllAzureResourcesTypesOfTenants"), new { UserId = userId, ItemId = itemId }).ConfigureAwait(false);

            // A failed response is never returned to the caller; it becomes an exception, and Data
            // is read only after IsSuccess is true.
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Blocking variant: the calling thread waits until the POST completes. Unlike the method
        /// above, the body here is the raw integer, not an object with a UserId property.
        /// </summary>
        public string[] GetAzureTenants(int userId)
        {            
            // The lambda hands RunSync a factory for the task, so the request is started inside
            // the helper rather than before the call.
            var response = AsyncHelpers.RunSync<ApiResponse<string[]>>(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureTenants"), userId));
            // The same success check as the async methods, so both variants fail the same way.
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Must post the same raw integer body to the same endpoint as GetAzureTenants; if one of
        /// the pair changes, the other has to change with it.
        /// </summary>
        public async Task<string[]> GetAzureTenantsAsync(int userId)
        {
            ApiResponse<string[]> response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureTenants"), userId).ConfigureAwait(false);

            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Blocking call that sends all fifteen parameters to the activity-log alert template
        /// endpoint and returns the AlertTemplate the server sends back. The method never branches
        /// on templateId; the server decides from the body whether to add or update.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string category, string operationName, string eventLevel, string status, string caller)
        {            
            // Each parameter is copied one-to-one into a PascalCase property of the anonymous
            // body. These property names make up the request the endpoint receives, so renaming
            // one here changes what the server sees.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate>>(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddOrUpdateAzureActivityLogAlertTemplate"), new { UserId = userId, TemplateId = templateId, Enable = enable, DisablingAlertOnCustomerLevel = disablingAlertOnCustomerLevel, ResourceType = resourceType, Name = name, Description = description, EmailAddresses = emailAddresses, SavedSearchQuery = savedSearchQuery, SavedSearchId = savedSearchId, Category = category, OperationName = operationName, EventLevel = eventLevel, Status = status, Caller = caller }));
            // The AlertTemplate is returned only when the response reports success.
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin of the method above. Its body must keep the same fifteen property names and
        /// values so both paths produce the same request.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> AddOrUpdateAzureActivityLogAlertTemplateAsync(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string category, string operationName, string eventLevel, string status, string caller)
        {
            ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddOrUpdateAzureActivityLogAlertTemplate"), new { UserId = userId, TemplateId = templateId, Enable = enable, DisablingAlertOnCustomerLevel = disablingAlertOnCustomerLevel, ResourceType = resourceType, Name = name, Description = description, EmailAddresses = emailAddresses, SavedSearchQuery = savedSearchQuery, SavedSearchId = savedSearchId, Category = category, OperationName = operationName, EventLevel = eventLevel, Status = status, Caller = caller }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Metric alert template variant with fourteen parameters. Severity is an int here, while
        /// the log alert action template below takes it as a string. The criteria array is sent as
        /// it stands.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string searchQuery, string savedSearchId, int severity, string evaluationFrequency, string windowSize, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject[] metricCriterias)
        {            
            // The last member is a shorthand anonymous property, so its name is taken from the
            // variable and it is sent as lowercase "metricCriterias", unlike the PascalCase names
            // around it.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate>>(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddOrUpdateAzureMetricAlertTemplate"), new { UserId = userId, TemplateId = templateId, Enable = enable, DisablingAlertOnCustomerLevel = disablingAlertOnCustomerLevel, ResourceType = resourceType, Name = name, Description = description, EmailAddresses = emailAddresses, SearchQuery = searchQuery, SavedSearchId = savedSearchId, Severity = severity, EvaluationFrequency = evaluationFrequency, WindowSize = windowSize, metricCriterias }));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Async twin; it builds the same body, including the lowercase metricCriterias member, so
        /// the two variants stay interchangeable.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> AddOrUpdateAzureMetricAlertTemplateAsync(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string searchQuery, string savedSearchId, int severity, string evaluationFrequency, string windowSize, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject[] metricCriterias)
        {
            ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddOrUpdateAzureMetricAlertTemplate"), new { UserId = userId, TemplateId = templateId, Enable = enable, DisablingAlertOnCustomerLevel = disablingAlertOnCustomerLevel, ResourceType = resourceType, Name = name, Description = description, EmailAddresses = emailAddresses, SearchQuery = searchQuery, SavedSearchId = savedSearchId, Severity = severity, EvaluationFrequency = evaluationFrequency, WindowSize = windowSize, metricCriterias }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync, whose ApiResponse carries no data. The method
        /// returns nothing, so success can only be seen as the absence of an exception.
        /// </summary>
        public void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, string locationForNewResourceGroup, int alertTemplateId)
        {            
            // The body carries the item id, the target resource group, a location field and the
            // alert template id, all under PascalCase names.
            var response = AsyncHelpers.RunSync<ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateOrUpdateAzureAlertRules"), new { ItemId = itemId, ResourceGroup = resourceGroup, LocationForNewResourceGroup = locationForNewResourceGroup, AlertTemplateId = alertTemplateId }));
            // The only result this method produces is the thrown exception when the server reports
            // failure.
            if (!response.IsSuccess) 
                throw response.GetException();
        }
        
        /// <summary>
        /// Async twin; the returned Task completes normally only when IsSuccess is true, and
        /// otherwise faults with the exception from GetException.
        /// </summary>
        public async Task CreateOrUpdateAzureAlertRulesAsync(int itemId, string resourceGroup, string locationForNewResourceGroup, int alertTemplateId)
        {
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateOrUpdateAzureAlertRules"), new { ItemId = itemId, ResourceGroup = resourceGroup, LocationForNewResourceGroup = locationForNewResourceGroup, AlertTemplateId = alertTemplateId }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
        }

        /// <summary>
        /// Posts UserId and ResourceType and returns the ActivityLogOperation array from Data.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType)
        {            
            // The return type is the full namespace-qualified AzureMonitor type, used the same way
            // in both the generic argument and the ApiResponse wrapper.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[]>>(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureActivityLogOperations"), new { UserId = userId, ResourceType = resourceType }));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin with an identical body and endpoint.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[]> GetAzureActivityLogOperationsAsync(int userId, string resourceType)
        {
            ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[]> response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureActivityLogOperations"), new { UserId = userId, ResourceType = resourceType }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Unlike GetAzureActivityLogOperations, this body also carries ItemId alongside UserId and
        /// ResourceType.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType)
        {            
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[]>>(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureMetricDefinitions"), new { UserId = userId, ItemId = itemId, ResourceType = resourceType }));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin; it sends the same three properties.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[]> GetAzureMetricDefinitionsAsync(int userId, int itemId, string resourceType)
        {
            ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[]> response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureMetricDefinitions"), new { UserId = userId, ItemId = itemId, ResourceType = resourceType }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Like GetAzureTenants, the body is the bare userId integer, not an object with a UserId
        /// property.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearch[] GetAzureSavedSearches(int userId)
        {            
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearch[]>>(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearch[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureSavedSearches"), userId));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin; it also posts the raw integer body.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearch[]> GetAzureSavedSearchesAsync(int userId)
        {
            ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearch[]> response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearch[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureSavedSearches"), userId).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Posts the bare itemId and returns a ResultObject. A successful ApiResponse only means
        /// the call went through; the ResultObject is handed back without any check, so callers
        /// must inspect it themselves.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject SyncAlertRulesFromAzure(int itemId)
        {            
            // Exceptions from the transport or API layer surface here, so they stay separate from
            // any status carried inside the returned ResultObject.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.ResultObjects.ResultObject>>(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncAlertRulesFromAzure"), itemId));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin with the same raw itemId body and the same handling of the ResultObject.
        /// </summary>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> SyncAlertRulesFromAzureAsync(int itemId)
        {
            ApiResponse<TalleRex.Providers.Base.ResultObjects.ResultObject> response = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncAlertRulesFromAzure"), itemId).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Log-alert action template call with nineteen parameters. Unlike the two other template
        /// methods it sends no ResourceType, takes severity as a string and thresholdValue as a
        /// decimal, and adds schedule and evaluation-period fields.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, decimal thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan, string timeAggregation, string metricMeasureColumn, int numberOfEvaluationPeriods, int minFailingPeriodsToAlert)
        {            
            // All nineteen values are sent as PascalCase properties. The integer schedule and
            // period fields are passed through without any range check here.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate>>(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddOrUpdateAzureLogAlertActionTemplate"), new { UserId = userId, TemplateId = templateId, Enable = enable, DisablingAlertOnCustomerLevel = disablingAlertOnCustomerLevel, Name = name, Description = description, EmailAddresses = emailAddresses, SavedSearchQuery = savedSearchQuery, SavedSearchId = savedSearchId, ThresholdOperator = thresholdOperator, ThresholdValue = thresholdValue, CustomEmailSubject = customEmailSubject, Severity = severity, ScheduleInterval = scheduleInterval, ScheduleQueryTimeSpan = scheduleQueryTimeSpan, TimeAggregation = timeAggregation, MetricMeasureColumn = metricMeasureColumn, NumberOfEvaluationPeriods = numberOfEvaluationPeriods, MinFailingPeriodsToAlert = minFailingPeriodsToAlert }));
            // Failure is turned into an exception in the same way as for the other template
            // methods.
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin; any field added to one variant must be added to the other, or the two will
        /// send different requests.
        /// </summary>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> AddOrUpdateAzureLogAlertActionTemplateAsync(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, decimal thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan, string timeAggregation, string metricMeasureColumn, int numberOfEvaluationPeriods, int minFailingPeriodsToAlert)
        {
            ApiResponse<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/AddOrUpdateAzureLogAlertActionTemplate"), new { UserId = userId, TemplateId = templateId, Enable = enable, DisablingAlertOnCustomerLevel = disablingAlertOnCustomerLevel, Name = name, Description = description, EmailAddresses = emailAddresses, SavedSearchQuery = savedSearchQuery, SavedSearchId = savedSearchId, ThresholdOperator = thresholdOperator, ThresholdValue = thresholdValue, CustomEmailSubject = customEmailSubject, Severity = severity, ScheduleInterval = scheduleInterval, ScheduleQueryTimeSpan = scheduleQueryTimeSpan, TimeAggregation = timeAggregation, MetricMeasureColumn = metricMeasureColumn, NumberOfEvaluationPeriods = numberOfEvaluationPeriods, MinFailingPeriodsToAlert = minFailingPeriodsToAlert }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Takes no arguments but still posts an empty anonymous object as the body, so the
        /// endpoint receives an empty object rather than a bare value.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Users.UserInfo[] GetAzureBackupUsers()
        {            
            // Returns the UserInfo array from Data once the response reports success.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserInfo[]>>(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserInfo[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupUsers"), new { }));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin; it posts the same empty object.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Users.UserInfo[]> GetAzureBackupUsersAsync()
        {
            ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserInfo[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserInfo[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureBackupUsers"), new { }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Posts the view type, an optional user id and a start and end time. A null userId is sent
        /// as a null UserId property. The DateTime values are passed as they are, with no
        /// conversion of their Kind.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[] GetBackupReportEvents(TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportViewType viewType, int? userId, System.DateTime start, System.DateTime end)
        {            
            // The enum viewType is placed in the body directly, so how it appears on the wire
            // depends on the serializer configured in SendPostRequestAsync.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]>>(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupReportEvents"), new { ViewType = viewType, UserId = userId, Start = start, End = end }));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin with the same four-property body.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]> GetBackupReportEventsAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportViewType viewType, int? userId, System.DateTime start, System.DateTime end)
        {
            ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetBackupReportEvents"), new { ViewType = viewType, UserId = userId, Start = start, End = end }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Sends the same body as GetBackupReportEvents plus a nullable ExcludeType, and posts it
        /// to a separate scoped endpoint.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[] GetScopedBackupReportEvents(TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportViewType viewType, int? userId, System.DateTime start, System.DateTime end, int? excludeType)
        {            
            // When excludeType is null, the ExcludeType property is still present in the body,
            // with a null value.
            var response = AsyncHelpers.RunSync<ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]>>(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetScopedBackupReportEvents"), new { ViewType = viewType, UserId = userId, Start = start, End = end, ExcludeType = excludeType }));
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
        
        /// <summary>
        /// Async twin; it sends the same five properties to the scoped endpoint and returns the
        /// BackupReportEvent array.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]> GetScopedBackupReportEventsAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportViewType viewType, int? userId, System.DateTime start, System.DateTime end, int? excludeType)
        {
            // As in every async method here, ConfigureAwait(false) is applied before the success
            // check and the return of Data.
            ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupReportEvent[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetScopedBackupReportEvents"), new { ViewType = viewType, UserId = userId, Start = start, End = end, ExcludeType = excludeType }).ConfigureAwait(false);
            
            if (!response.IsSuccess) 
                throw response.GetException();
            return response.Data;
        }
    }
}
