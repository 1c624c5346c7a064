/*
 * Declares the contract for Azure alert templates. It covers listing, reading, deleting, paging
 * and publishing checks of templates, separate add-or-update calls for activity-log, metric and
 * log alert templates, applying a template as alert rules, and lookups of tenants, resource types,
 * metric definitions, activity-log operations and saved searches.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer
{
    public interface IAzureAlertsController
    {
        /// <summary>
        /// Lists templates for a user; the single-template getters below take only the template id,
        /// without a userId.
        /// </summary>
        List<AlertTemplate> GetAzureAlertTemplates(int userId);

        AlertTemplate GetAzureAlertTemplate(int id);

        void DeleteAzureAlertTemplate(int userId, int id);

        /// <summary>
        /// Looks a template up by name within one user's templates, rather than by id.
        /// </summary>
        AlertTemplate GetAzureAlertTemplateByName(int userId, string name);

        ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id);

        MetricAlertTemplate GetAzureMetricAlertTemplate(int id);

        LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id);

        /// <summary>
        /// Filtering and sorting are each named by a column string, and the page is given as a
        /// start row plus a maximum row count.
        /// </summary>
        AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Returns a PublishingResult for one template in one item; onlyActiveUsers narrows which
        /// users the check considers.
        /// </summary>
        PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers);

        string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId);

        MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType);

        string[] GetAzureTenants(int userId);

        /// <summary>
        /// Each add-or-update call takes a templateId plus every field of its template kind, and
        /// returns the resulting AlertTemplate.
        /// </summary>
        AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string category, string operationName, string eventLevel, string status, string caller);

        AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, int severity, string evaluationFrequency, string windowSize, MetricCriteriaEntity[] metricCriterias);

        AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, int thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan);

        /// <summary>
        /// Takes no userId; the rules are applied to an item's resource group, with a location
        /// given for a resource group that is created new.
        /// </summary>
        void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, int alertTemplateId, string locationForNewResourceGroup);

        /// <summary>
        /// The caller passes its own open EnterpriseServerContext, so this call works inside the
        /// caller's data context.
        /// </summary>
        ActionGroupEntity GetActivityGroup(Code.Data.Common.EnterpriseServerContext db, string emailAddresses, int existingTemplateId);

        ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType);

        SavedSearch[] GetAzureSavedSearches(int userId);
    }
}
