/*
 * Declares management of Azure alert templates and the rules built from them. Templates are read
 * by id, by name per user, paged per item, or through typed getters for the activity log, metric
 * and log action kinds. Three add-or-update methods write templates, and further calls list
 * tenants, resource types, metric definitions, activity log operations and saved searches to fill
 * the template fields. Separate calls check publishing, create or update rules in a resource
 * group, and sync rules back from Azure for an item.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzurePlanSubscriptions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IAzureAlertsController
    {
        List<AlertTemplate> GetAzureAlertTemplates(int userId);
        /// <summary>
        /// This getter and the three typed getters below take only a template id and no user id,
        /// unlike the list, delete and by-name calls.
        /// </summary>
        AlertTemplate GetAzureAlertTemplate(int id);
        void DeleteAzureAlertTemplate(int userId, int id);
        AlertTemplate GetAzureAlertTemplateByName(int userId, string name);
        ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id);
        MetricAlertTemplate GetAzureMetricAlertTemplate(int id);
        LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id);
        /// <summary>
        /// Filtering uses one column and value pair and sorting one column. The window is given as
        /// startRow followed by maximumRows.
        /// </summary>
        AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        /// <summary>
        /// Takes the user, item and template ids and an onlyActiveUsers flag, and returns a
        /// PublishingResult rather than throwing or returning a bool.
        /// </summary>
        PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers);
        string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId);
        /// <summary>
        /// Metric definitions are looked up for one resource type string, such as a value returned
        /// by GetAllAzureResourcesTypesOfTenants.
        /// </summary>
        MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType);
        string[] GetAzureTenants(int userId);
        /// <summary>
        /// The three AddOrUpdate methods share a leading run of parameters in the same order:
        /// userId, templateId, enable, disablingAlertOnCustomerLevel, then name, description,
        /// emailAddresses, savedSearchQuery and savedSearchId. This activity log variant and the
        /// metric variant also take resourceType before name. After the shared run each method adds
        /// its own fields, and all return the base AlertTemplate.
        /// </summary>
        AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string category, string operationName, string eventLevel, string status, string caller);
        /// <summary>
        /// The metric variant takes severity as an int and the evaluation frequency and window size
        /// as strings. Its criteria arrive as a MetricCriteriaObject array.
        /// </summary>
        AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, int severity, string evaluationFrequency, string windowSize, MetricCriteriaObject[] metricCriterias);
        /// <summary>
        /// The log action variant has no resourceType parameter. It takes severity as a string, a
        /// decimal threshold with its operator, int schedule interval and time span values, and the
        /// evaluation period counts.
        /// </summary>
        AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, decimal thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan, string timeAggregation, string metricMeasureColumn, int numberOfEvaluationPeriods, int minFailingPeriodsToAlert);
        /// <summary>
        /// Works on one alert template id per call. A location is passed for the case where a new
        /// resource group is needed.
        /// </summary>
        void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, int alertTemplateId, string locationForNewResourceGroup);
        /// <summary>
        /// The caller supplies the EnterpriseServerContext, so this call uses the caller's database
        /// context. It also takes the email address string and an existing template id.
        /// </summary>
        ActionGroupObject GetActivityGroup(EnterpriseServerContext db, string emailAddresses, int existingTemplateId);
        ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType);
        SavedSearch[] GetAzureSavedSearches(int userId);
        AzureAlertRulesSyncResult SyncAlertRulesFromAzure(int itemId);
    }
}
