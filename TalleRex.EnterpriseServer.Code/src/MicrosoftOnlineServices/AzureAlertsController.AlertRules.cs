/*
 * Saves metric and log alert templates and pushes alert rules to Azure. Both template methods run
 * inside a task, resolve the initiating user, action group and saved search, then either build a
 * new template entity or edit the stored one in place. After saving, an in-place edit is passed on
 * to customer templates, and unreferenced action groups and saved searches are deleted.
 * CreateOrUpdateAzureAlertRules picks the target organization from the template's import origin
 * and the given item id. Every method logs any exception through WriteErrorAndCompleteTask and
 * rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
#pragma warning disable CA2007
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

#pragma warning restore CA2007

/// <summary>
/// Contains methods that wrap AzureManagementSdk methods with defined specifics
/// </summary>
public partial class AzureAlertsController : IAzureAlertsController
{
    /// <summary>
    /// Only metricCriterias[0] is read, so the array must hold at least one element and any further
    /// criteria are ignored.
    /// </summary>
    public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel,
        string resourceType, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId,
        int severity, string evaluationFrequency, string windowSize, MetricCriteriaObject[] metricCriterias)
    {
        // The name is checked before the task starts, so an empty name fails without opening a
        // task or a database context.
        if (name.IsNullOrEmpty()) throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);

        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_MetricAlertTemplate"))
        {
            try
            {
                // The context is declared inside the try, so it is disposed before the catch block
                // logs the error.
                using var cntx = _dbContextFactory.Create();

                /* process input data */
                var initiatorUser = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                var activityGroup = GetActivityGroup(cntx, emailAddresses, templateId);
                var savedSearchEntity = GetSavedSearchEntity(cntx, savedSearchQuery, savedSearchId);

                /* add or update template in database */
                AlertsMetricAlertTemplatesEntity data;
                var needToUpdateCustomerTemplates = false;
                // Id 0 builds a new entity with one empty criteria that points back to its parent,
                // so the criteria is saved together with the template.
                if (templateId == 0) //add new (allways to the root organization/userId)
                {
                    data = new AlertsMetricAlertTemplatesEntity
                    {
                        AlertTemplate = new AlertsTemplatesEntity(),
                        AlertsMetricCriterias = new List<AlertsMetricCriteriasEntity> { new() }
                    };
                    data.AlertsMetricCriterias.First().MetricAlertTemplate = data;
                }
                else
                {
                    // Criterias, action group and saved search are eagerly loaded so the later
                    // First() and mapping see them; SingleOrDefault throws if two templates match
                    // the id.
                    data = cntx.AlertsMetricAlertTemplates
                        .Include(t => t.AlertTemplate.ActionGroupEntity)
                        .Include(t => t.AlertsMetricCriterias)
                        .Include(t => t.SavedSearchEntity)
                        .SingleOrDefault(t => t.AlertTemplate.Id == templateId);

                    if (data == null)
                        throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");

                    // A template owned by another user is never edited here; a fresh copy is built
                    // instead. For example, an organization editing a reseller's template gets its
                    // own new template, the reseller's stays unchanged, and customer templates are
                    // not updated.
                    if (data.AlertTemplate.UserId != initiatorUser.Id) //if template is not created by current org/reseller
                    {
                        data = new AlertsMetricAlertTemplatesEntity
                        {
                            AlertTemplate = new AlertsTemplatesEntity(),
                            AlertsMetricCriterias = new List<AlertsMetricCriteriasEntity> { new() }
                        };
                        data.AlertsMetricCriterias.First().MetricAlertTemplate = data;
                    }
                    else needToUpdateCustomerTemplates = true;
                }

                /* parse strings list in point of view we does not use for now the more than 1 criteria  */
                data.Severity = severity;
                data.EvaluationFrequency = evaluationFrequency;
                data.WindowSize = windowSize;

                // The saved search is looked up again in this context by id, which requires
                // GetSavedSearchEntity to return a non-null entity.
                data.SavedSearchEntity =
                    cntx.AlertsSavedSearches.FirstOrDefault(x => x.Id == savedSearchEntity.Id);

                data.AlertTemplate.Description = description;
                data.AlertTemplate.Enabled = enable;
                data.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                data.AlertTemplate.UserId = initiatorUser.Id; // Related to current organization or reseller
                data.AlertTemplate.Name = name;
                data.AlertTemplate.ResourceType = resourceType;
                // The action group is reloaded from this context with its email receivers so the
                // mapped result includes them; a null group clears the link.
                data.AlertTemplate.ActionGroupEntity = activityGroup == null ? null : cntx.AlertsActionGroups
                    .Include(g => g.AlertsEmailReceivers)
                    .FirstOrDefault(g => g.Id == activityGroup.Id);

                data.AlertTemplate.AlertType = (int)EnumAlertType.Metric;
                // The criteria collection always holds at least one item here, either created
                // above or loaded through the Include.
                var firstCriteria = data.AlertsMetricCriterias.First();
                firstCriteria.Id = 1;
                firstCriteria.MetricName = metricCriterias[0].MetricName;
                firstCriteria.MetricNameSpace = metricCriterias[0].MetricNameSpace;
                firstCriteria.Operator = metricCriterias[0].Operator;
                firstCriteria.Aggregation = metricCriterias[0].Aggregation;
                firstCriteria.Threshold = metricCriterias[0].Threshold;

                // Id 0 covers both the new-template case and the copy made for a non-owner; an
                // edited existing entity is already tracked and needs no Add.
                if (data.AlertTemplate.Id == 0)
                {
                    data.SavedSearchEntity =
                        cntx.AlertsSavedSearches.FirstOrDefault(x => x.Id == savedSearchEntity.Id);
                    cntx.AlertsMetricAlertTemplates.Add(data);
                }

                // Saving comes before the customer update and cleanup, so those calls work on this
                // template's stored state and new ids.
                cntx.SaveChanges();

                // Only an owner editing an existing template sets this flag, so new templates and
                // copies never touch customer templates.
                if (needToUpdateCustomerTemplates) UpdateCustomersMetricTemplates(cntx, data.ToMetricAlertTemplate());

                /* remove unliked action groups */
                DeleteOrphanedActionGroups(cntx);
                DeleteOrphanedSavedSearches(cntx);

                // The mapped template is returned, so the caller gets the ids assigned by
                // SaveChanges.
                return data.ToMetricAlertTemplate().AlertTemplate;
            }
            catch (Exception ex)
            {
                // The error is recorded on the running task and then rethrown with its original
                // stack trace.
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Follows the same create-or-copy-or-update flow as the metric method, but stores schedule and
    /// threshold fields and has no criteria list.
    /// </summary>
    public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable,
        bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses,
        string savedSearchQuery, string savedSearchId, string thresholdOperator, decimal thresholdValue, string customEmailSubject,
        string severity, int scheduleInterval, int scheduleQueryTimeSpan, string timeAggregation, string metricMeasureColumn,
        int numberOfEvaluationPeriods, int minFailingPeriodsToAlert)
    {
        if (name.IsNullOrEmpty()) throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);

        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_LogAlertActionTemplate"))
        {
            try
            {
                using var cntx = _dbContextFactory.Create();
                // Every log alert template gets this fixed resource type, whatever the caller
                // passes.
                const string resourceType = "Microsoft.OperationalInsights/workspaces";

                var initiatorUser = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                var activityGroup = GetActivityGroup(cntx, emailAddresses, templateId);
                var savedSearchEntity = GetSavedSearchEntity(cntx, savedSearchQuery, savedSearchId);

                AlertsLogAlertActionTemplatesEntity data;
                var needToUpdateCustomerTemplates = false;
                if (templateId == 0)
                {
                    // Log templates have no criteria collection, so only the base template is
                    // created.
                    data = new AlertsLogAlertActionTemplatesEntity { AlertTemplate = new AlertsTemplatesEntity { } };
                }
                else
                {
                    data = cntx.AlertsLogAlertActionTemplates
                        .Include(t => t.AlertTemplate.ActionGroupEntity)
                        .Include(t => t.SavedSearchEntity)
                        .SingleOrDefault(t => t.AlertTemplate.Id == templateId);

                    if (data == null)
                        throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");

                    // As in the metric method, a template owned by another user is copied and not
                    // edited in place.
                    if (data.AlertTemplate.UserId != initiatorUser.Id)
                        data = new AlertsLogAlertActionTemplatesEntity { AlertTemplate = new AlertsTemplatesEntity() };
                    else needToUpdateCustomerTemplates = true;
                }
                data.Severity = severity;
                data.Interval = scheduleInterval;
                data.QueryTimeSpan = scheduleQueryTimeSpan;
                data.ThresholdOperator = thresholdOperator;
                data.ThresholdValue = thresholdValue;
                data.Severity = severity;
                data.CustomEmailSubject = customEmailSubject;
                // An empty or null aggregation is stored as "Count".
                data.TimeAggregation = string.IsNullOrEmpty(timeAggregation) ? "Count" : timeAggregation; // default value is "Count"
                data.MetricMeasureColumn = metricMeasureColumn;
                // Values below 1 are raised to 1, so 0 or -3 periods is stored as 1; the same
                // applies to the minimum number of failing periods.
                data.NumberOfEvaluationPeriods = numberOfEvaluationPeriods < 1 ? 1 : numberOfEvaluationPeriods;
                data.MinFailingPeriodsToAlert = minFailingPeriodsToAlert < 1 ? 1 : minFailingPeriodsToAlert;

                data.SavedSearchEntity =
                    cntx.AlertsSavedSearches.FirstOrDefault(x => x.Id == savedSearchEntity.Id);

                data.AlertTemplate.Description = description;
                data.AlertTemplate.Enabled = enable;
                data.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                data.AlertTemplate.UserId = initiatorUser.Id; // Related to current organization or reseller
                data.AlertTemplate.Name = name;
                data.AlertTemplate.ResourceType = resourceType;
                data.AlertTemplate.ActionGroupEntity = activityGroup == null ? null : cntx.AlertsActionGroups
                    .Include(g => g.AlertsEmailReceivers)
                    .FirstOrDefault(g => g.Id == activityGroup.Id);

                data.AlertTemplate.AlertType = (int)EnumAlertType.Log;

                // Only unsaved entities, whether new or copied, are added; an edited owner
                // template is saved through change tracking.
                if (data.AlertTemplate.Id == 0)
                {
                    cntx.AlertsLogAlertActionTemplates.Add(data);
                }

                cntx.SaveChanges();

                // Customer templates are updated only after the owner's changes are saved.
                if (needToUpdateCustomerTemplates) UpdateCustomersLogAlertActionTemplates(cntx, data.ToLogAlertActionTemplate());

                /* remove unliked action groups */
                DeleteOrphanedActionGroups(cntx);
                DeleteOrphanedSavedSearches(cntx);

                return data.ToLogAlertActionTemplate().AlertTemplate;
            }
            catch (Exception ex)
            {
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// An item id above zero targets one organization, and any other value targets every
    /// organization with an Azure subscription, unless the template was imported.
    /// </summary>
    public void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, int alertTemplateId, string locationForNewResourceGroup)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATEORUPDATE_AZURE_AlertRule", itemId))
        {
            // The inputs are written to the task before any work, so they are logged even when the
            // push fails.
            _taskManager.WriteParameter("resourceGroup", resourceGroup);
            _taskManager.WriteParameter("alertTemplateId", alertTemplateId);

            try
            {
                using var db = _dbContextFactory.Create();
                // ImportedFromItemId is read only for a template with a non-empty AzureRuleId;
                // otherwise it is null and the template counts as not imported.
                var importedFromItemId = db.AlertsTemplates.Where(t => t.Id == alertTemplateId && t.AzureRuleId != null && t.AzureRuleId != "")
                    .Select(t => new { t.ImportedFromItemId }).FirstOrDefault()?.ImportedFromItemId;

                // An imported template can go only to the organization it came from. For example,
                // a template imported from item 42 throws for itemId 7, while itemId 0 is sent to
                // item 42.
                if (importedFromItemId != null)
                    if (itemId > 0)
                        if (itemId != importedFromItemId.Value)
                            throw new ApplicationException("This alert template was imported from another organization's Azure subscription and can only be pushed to that organization");

                // The import origin takes precedence over itemId; the single-organization calls
                // pass 0 as the user id, while the all-organizations loop passes each
                // organization's user id. All calls share one database context.
                if (importedFromItemId != null) CreateOrUpdateAzureAlertRulesForOrg(importedFromItemId.Value, resourceGroup, alertTemplateId, locationForNewResourceGroup, db, 0);
                else if (itemId > 0) CreateOrUpdateAzureAlertRulesForOrg(itemId, resourceGroup, alertTemplateId, locationForNewResourceGroup, db, 0);
                else _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrgsWithAzureSubscription(1, (orgItemId, orgUserId) => CreateOrUpdateAzureAlertRulesForOrg(
                        orgItemId, resourceGroup, alertTemplateId, locationForNewResourceGroup, db, orgUserId));
            }
            catch (Exception ex)
            {
                // As in the template methods, the error is logged on the task before it is
                // rethrown.
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }
    }

}
