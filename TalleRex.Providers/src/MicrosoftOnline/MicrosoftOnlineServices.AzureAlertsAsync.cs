/*
 * Exposes Azure monitoring and resource operations for an organization as awaitable methods on the
 * provider proxy. Each method packs its parameters, in declaration order, into an object array and
 * awaits InvokeTaskAsync with a fixed operation name. Methods with a result then cast the first
 * element of the returned array to their result type. Every call sends the organization's
 * OrganizationO365Settings as its first argument. The Get methods read activity-log operations,
 * metric definitions, saved searches, resources and alert rules; the CreateOrUpdate methods return
 * the resulting template, while the Delete methods return no value.
 */
using System.Web.Services;
using System.Diagnostics;
using TalleRex.Providers.HostedSolution;
using System;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.Providers.MicrosoftOnline {
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <summary>
        /// Returns results[0] cast to ActivityLogOperation[]. A null element comes back as null, an
        /// element of another type throws InvalidCastException, and an empty result array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[]> GetAzureActivityLogOperationsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceType) {
            // The array is positional, with o365Settings first and resourceType second, so the
            // order of entries, not their names, decides what each value is sent as.
            object[] results = await this.InvokeTaskAsync("GetAzureActivityLogOperations", new object[] {
                        o365Settings,
                        resourceType});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[])(results[0]));
        }
        
        /// <summary>
        /// Makes a debugger step over this thin wrapper instead of into it; the methods below carry
        /// the same attribute.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[]> GetAzureMetricDefinitionsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceType) {
            // Same shape as the activity-log call above: the settings plus a resource type, with
            // the result taken from results[0].
            object[] results = await this.InvokeTaskAsync("GetAzureMetricDefinitions", new object[] {
                        o365Settings,
                        resourceType});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.SavedSearch[]> GetAzureSavedSearchesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string workspaceResourceId) {
            // Here the second argument is a workspace resource id rather than a resource type.
            object[] results = await this.InvokeTaskAsync("GetAzureSavedSearches", new object[] {
                        o365Settings,
                        workspaceResourceId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.SavedSearch[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource[]> GetAzureResourcesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            // Only the settings object is sent, so the request carries no type or group to narrow
            // the resources returned.
            object[] results = await this.InvokeTaskAsync("GetAzureResources", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate> CreateOrUpdateAzureActivityLogAlertAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertCategory category, string operationName, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertEventLevel eventLevel, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertStatus status, string caller, string actionGroupId, bool enabled) {
            // Thirteen values go in parameter order. The enums category, eventLevel and status and
            // the bool enabled are boxed into the object array. locationForNewResourceGroup sits
            // between resourceGroup and name, so reordering the parameters means reordering this
            // array too.
            object[] results = await this.InvokeTaskAsync("CreateOrUpdateAzureActivityLogAlert", new object[] {
                        o365Settings,
                        resourceGroup,
                        locationForNewResourceGroup,
                        name,
                        description,
                        resourceId,
                        category,
                        operationName,
                        eventLevel,
                        status,
                        caller,
                        actionGroupId,
                        enabled});
            // The returned template is the single element results[0]; a null element is returned
            // as null rather than throwing.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.LogAlertActionTemplate> CreateOrUpdateAzureLogAlertActionAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string workspaceResourceId, string name, string description, string thresholdOperator, int thresholdValue, string actionGroupId, string customEmailSubject, string severity, string savedSearchName, string savedSearchQuery, int scheduleInterval, int scheduleQueryTimeSpan, bool enabled) {
            // Fourteen values are sent. The ints thresholdValue, scheduleInterval and
            // scheduleQueryTimeSpan are boxed, and thresholdOperator and severity go as strings,
            // unlike the int severity of the metric alert method below.
            object[] results = await this.InvokeTaskAsync("CreateOrUpdateAzureLogAlertAction", new object[] {
                        o365Settings,
                        workspaceResourceId,
                        name,
                        description,
                        thresholdOperator,
                        thresholdValue,
                        actionGroupId,
                        customEmailSubject,
                        severity,
                        savedSearchName,
                        savedSearchQuery,
                        scheduleInterval,
                        scheduleQueryTimeSpan,
                        enabled});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.LogAlertActionTemplate)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate> CreateOrUpdateAzureMetricAlertAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, string actionGroupId, bool enabled, int severity, string evaluationFrequency, string windowSize, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteria[] metricCriterias) {
            // metricCriterias is placed as one element rather than spread out. For example, three
            // criteria still give a twelve-entry object array, whose last entry is the whole
            // MetricCriteria[].
            object[] results = await this.InvokeTaskAsync("CreateOrUpdateAzureMetricAlert", new object[] {
                        o365Settings,
                        resourceGroup,
                        locationForNewResourceGroup,
                        name,
                        description,
                        resourceId,
                        actionGroupId,
                        enabled,
                        severity,
                        evaluationFrequency,
                        windowSize,
                        metricCriterias});
            // Casts results[0] to MetricAlertTemplate; a mismatched type throws
            // InvalidCastException at this line.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteAzureActivityLogAlertAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType) {
            // Nothing is returned, so callers learn of failure only through the task: any
            // exception from InvokeTaskAsync propagates through this await.
            object[] results = await this.InvokeTaskAsync("DeleteAzureActivityLogAlert", new object[] {
                        o365Settings,
                        resourceGroup,
                        templateName,
                        resourceType});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteAzureMetrisAlertAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType) {
            // Takes the same four arguments in the same order as the activity-log delete above;
            // only the operation name differs.
            object[] results = await this.InvokeTaskAsync("DeleteAzureMetrisAlert", new object[] {
                        o365Settings,
                        resourceGroup,
                        templateName,
                        resourceType});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate> GetAzureActivityLogAlertAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string name) {
            // Looks up one activity-log alert by resource group and name. The result type is
            // ActivityLogAlertTemplate, the same type the create-or-update call returns.
            object[] results = await this.InvokeTaskAsync("GetAzureActivityLogAlert", new object[] {
                        o365Settings,
                        resourceGroup,
                        name});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[]> GetAzureAlertRulesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            // Takes no filter besides the settings and returns results[0] cast to AlertTemplate[].
            object[] results = await this.InvokeTaskAsync("GetAzureAlertRules", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[])(results[0]));
        }
    }
}
