/*
 * Compares, creates, updates and removes alert templates that mirror Azure alert rules, keeping
 * the template row and its per-type detail row (activity log, metric or log) in the database in
 * step with the imported rule. The comparison re-reads the stored template and detail row by id
 * and checks them field by field against the rule, treating any missing row as a difference.
 * Updates look up the detail row id and pass it to AddOrUpdateImportedTemplate. Inserts pass 0 to
 * create a new template, then set the Azure link in a second step that undoes the whole insert if
 * it throws. Each method opens its own short-lived context from _dbContextFactory, so entities are
 * never carried between methods, only ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureAlertsController : IAzureAlertsController
    {
        // True when the alert template stored in the database no longer matches the rule
        // that was imported from Azure
        private bool ImportedTemplateDiffersFromAzure(
            AlertsTemplatesEntity template,
            AzureAlertRuleDetails azureRule)
        {
            using EnterpriseServerContext db = _dbContextFactory.Create();

            // Only Id is taken from the passed template; the comparison uses this fresh row,
            // loaded with its action group and email receivers so they are available to
            // EsMapper.ToAlertTemplate.
            AlertsTemplatesEntity existingTemplate = db.AlertsTemplates
                .Include(t => t.ActionGroupEntity.AlertsEmailReceivers)
                .FirstOrDefault(t => t.Id == template.Id);

            // A template deleted since the caller read it counts as differing.
            if (existingTemplate is null)
                return true;

            AlertTemplate existing = EsMapper.ToAlertTemplate(existingTemplate);
            AlertTemplate imported = azureRule.AlertTemplate;

            // The rule's AlertTemplate may be null; its fields are then compared as disabled and
            // empty. SameValue already treats null and empty as equal, so the string defaults do
            // not change any result.
            if (existing.Enabled != (imported?.Enabled ?? false))
                return true;

            if (!SameValue(existing.Description, imported?.Description ?? string.Empty))
                return true;

            // The resource type is taken from GetImportedResourceType(azureRule), not from the
            // imported template's own field.
            if (!SameValue(existing.ResourceType, GetImportedResourceType(azureRule)))
                return true;

            if (!SameValue(existing.ResourceGroup, imported?.ResourceGroup))
                return true;

            if (!SameValue(existing.AzureTargetResourceId, imported?.AzureTargetResourceId))
                return true;

            if (!SameValue(existing.EmailAddresses, imported?.EmailAddresses ?? string.Empty))
                return true;

            // The saved search query is compared only for log alerts, and it is read through this
            // same context.
            if (azureRule.AlertType == AlertType.Log &&
                !SameValue(
                    GetStoredQuery(db, template.Id, azureRule.AlertType),
                    azureRule.SavedSearchEntity?.Query ?? string.Empty))
                return true;

            // Any alert type other than these three is reported as differing.
            switch (azureRule.AlertType)
            {
                case AlertType.ActivityLog:
                    AlertsActivityLogAlertTemplatesEntity storedNwActivity = db.AlertsActivityLogAlertTemplates
                        .FirstOrDefault(t => t.AlertTemplateId == template.Id);
                    ActivityLogAlertTemplate importedActivity = azureRule.ActivityLogAlert;

                    // A stored or imported detail part that is missing on either side counts as a
                    // difference.
                    if (storedNwActivity is null || importedActivity is null)
                        return true;

                    // Category is normalized on both sides before the ordinal compare. The
                    // imported Level and Status lists pass through DefaultIfEmpty with None before
                    // being matched against the stored values.
                    return !SameValue(
                               ActivityLogAlertTemplate.NormalizeCategory(storedNwActivity.Category),
                               ActivityLogAlertTemplate.NormalizeCategory(importedActivity.Category) ?? string.Empty) ||
                           !SameValue(storedNwActivity.OperationName, importedActivity.OperationName) ||
                           !SameLevelList(storedNwActivity.Level,
                               DefaultIfEmpty(importedActivity.Level, AlertEventLevel.None)) ||
                           !SameStatusList(storedNwActivity.Status,
                               DefaultIfEmpty(importedActivity.Status, AlertStatus.None)) ||
                           !SameValue(storedNwActivity.Caller, importedActivity.Caller);

                case AlertType.Metric:
                    AlertsMetricAlertTemplatesEntity storedMetric = db.AlertsMetricAlertTemplates
                        .Include(t => t.AlertsMetricCriterias)
                        .FirstOrDefault(t => t.AlertTemplateId == template.Id);
                    MetricAlertTemplate importedMetric = azureRule.MetricAlert;

                    if (storedMetric is null || importedMetric is null)
                        return true;

                    if (storedMetric.Severity != importedMetric.Severity ||
                        !SameValue(storedMetric.EvaluationFrequency, importedMetric.EvaluationFrequency ?? string.Empty) ||
                        !SameValue(storedMetric.WindowSize, importedMetric.WindowSize ?? string.Empty))
                        return true;

                    // Only the first stored criterion and the first built imported criterion are
                    // compared, so differences in any further criteria go unnoticed. A stored
                    // metric row with no criteria counts as differing.
                    AlertsMetricCriteriasEntity storedCriteria = storedMetric.AlertsMetricCriterias.FirstOrDefault();
                    MetricCriteriaObject importedCriteria = BuildImportedCriterias(importedMetric)[0];

                    return storedCriteria is null ||
                           !SameValue(storedCriteria.MetricName, importedCriteria.MetricName) ||
                           !SameValue(storedCriteria.MetricNameSpace, importedCriteria.MetricNameSpace) ||
                           !SameValue(storedCriteria.Operator, importedCriteria.Operator) ||
                           !SameValue(storedCriteria.Aggregation, importedCriteria.Aggregation) ||
                           storedCriteria.Threshold != importedCriteria.Threshold;

                case AlertType.Log:
                    AlertsLogAlertActionTemplatesEntity storedLog = db.AlertsLogAlertActionTemplates
                        .FirstOrDefault(t => t.AlertTemplateId == template.Id);
                    LogAlertActionTemplate importedLog = azureRule.LogAlert;

                    if (storedLog is null || importedLog is null)
                        return true;

                    // The imported threshold is rounded to eight decimal places before the
                    // compare. For example, 1.123456789 is compared as 1.12345679, so digits
                    // beyond the eighth place never cause a difference.
                    return storedLog.Interval != importedLog.Interval ||
                           storedLog.QueryTimeSpan != importedLog.QueryTimeSpan ||
                           storedLog.ThresholdValue != decimal.Round(importedLog.ThresholdValue, 8) ||
                           !SameValue(storedLog.ThresholdOperator, importedLog.ThresholdOperator ?? string.Empty) ||
                           !SameValue(storedLog.Severity, importedLog.Severity ?? string.Empty) ||
                           !SameValue(storedLog.CustomEmailSubject, importedLog.CustomEmailSubject ?? string.Empty) ||
                           !SameValue(storedLog.TimeAggregation, importedLog.TimeAggregation ?? string.Empty) ||
                           !SameValue(storedLog.MetricMeasureColumn, importedLog.MetricMeasureColumn) ||
                           storedLog.NumberOfEvaluationPeriods != importedLog.NumberOfEvaluationPeriods ||
                           storedLog.MinFailingPeriodsToAlert != importedLog.MinFailingPeriodsToAlert;

                default:
                    return true;
            }
        }

        // The query of the saved search linked to the detail row of an alert template
        private string GetStoredQuery(EnterpriseServerContext db, int alertTemplateId, AlertType alertType)
        {
            // Each case loads the detail row with its saved search. The result is null when there
            // is no detail row, no linked saved search, or an unknown type, and SameValue then
            // treats that null as empty.
            switch (alertType)
            {
                case AlertType.ActivityLog:
                    return db.AlertsActivityLogAlertTemplates
                        .Include(t => t.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplateId == alertTemplateId)
                        ?.SavedSearchEntity?.Query;

                case AlertType.Metric:
                    return db.AlertsMetricAlertTemplates
                        .Include(t => t.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplateId == alertTemplateId)
                        ?.SavedSearchEntity?.Query;

                case AlertType.Log:
                    return db.AlertsLogAlertActionTemplates
                        .Include(t => t.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplateId == alertTemplateId)
                        ?.SavedSearchEntity?.Query;

                default:
                    return null;
            }
        }

        private static bool SameValue(string left, string right)
        {
            // Case-sensitive ordinal compare in which null equals empty. For example, null and ""
            // match, while "Abc" and "abc" do not.
            return string.Equals(left ?? string.Empty, right ?? string.Empty, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the updated row, or null when AddOrUpdateImportedTemplate creates nothing. Any
        /// exception from linking the template to Azure is rethrown after the new template has been
        /// removed.
        /// </summary>
        private AlertsTemplatesEntity InsertImportedTemplate(
            int userId,
            int itemId,
            AzureAlertRuleDetails azureRule,
            string ruleName,
            string azureRuleId)
        {
            string templateName;

            // The name is built in its own context, which is disposed before the template is
            // created.
            using (EnterpriseServerContext db = _dbContextFactory.Create())
                templateName = BuildImportedTemplateName(db, userId, ruleName);

            // Detail id 0 asks for a new template, and there is no stored query to carry over.
            AlertTemplate created = AddOrUpdateImportedTemplate(userId, 0, templateName, azureRule, null);

            if (created is null)
                return null;

            // If setting the Azure link fails, the template that was just created is removed again
            try
            {
                // The template row that was just inserted has to be given the Azure rule id and the
                // item it was imported from
                using EnterpriseServerContext db = _dbContextFactory.Create();

                AlertsTemplatesEntity template = db.AlertsTemplates
                    .FirstOrDefault(t => t.Id == created.Id);

                // Throwing here sends control to the catch block, which removes the half-created
                // template.
                if (template is null)
                    throw new ApplicationException(
                        $"Alert template '{templateName}' was not found right after it was created");

                template.AzureRuleId = azureRuleId;
                template.AzureTargetResourceId = azureRule.AlertTemplate?.AzureTargetResourceId;
                template.ResourceGroup = azureRule.AlertTemplate?.ResourceGroup;
                // ImportedFromItemId records which item the rule was imported from;
                // SetImportedFromItemId changes the same field later.
                template.ImportedFromItemId = itemId;

                db.SaveChanges();

                return template;
            }
            catch
            {
                // throw; rethrows the original exception with its stack trace.
                // RemoveUnfinishedImport catches and logs its own errors, so it cannot replace
                // that exception.
                RemoveUnfinishedImport(created.Id);
                throw;
            }
        }

        // Removes an alert template whose import did not finish, together with its detail rows
        private void RemoveUnfinishedImport(int alertTemplateId)
        {
            // Failures are only logged, because this runs inside another method's error handling.
            try
            {
                using EnterpriseServerContext db = _dbContextFactory.Create();

                // Detail rows of every type are removed before the template row they point to, all
                // in one SaveChanges.
                db.AlertsActivityLogAlertTemplates.RemoveRange(
                    db.AlertsActivityLogAlertTemplates.Where(t => t.AlertTemplateId == alertTemplateId));

                foreach (AlertsMetricAlertTemplatesEntity metric in db.AlertsMetricAlertTemplates
                             .Include(t => t.AlertsMetricCriterias)
                             .Where(t => t.AlertTemplateId == alertTemplateId))
                {
                    // The criteria collection is cleared through the loaded navigation before the
                    // metric row itself is removed.
                    metric.AlertsMetricCriterias.Clear();
                    db.AlertsMetricAlertTemplates.Remove(metric);
                }

                db.AlertsLogAlertActionTemplates.RemoveRange(
                    db.AlertsLogAlertActionTemplates.Where(t => t.AlertTemplateId == alertTemplateId));

                db.AlertsTemplates.RemoveRange(
                    db.AlertsTemplates.Where(t => t.Id == alertTemplateId));

                db.SaveChanges();

                // The orphan cleanup runs after the save, so these helpers see the database
                // without the removed rows.
                DeleteOrphanedActionGroups(db);
                DeleteOrphanedSavedSearches(db);
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception,
                    $"Could not remove alert template {alertTemplateId} after its import failed; it has no " +
                    $"Azure rule id and must be deleted by hand");
            }
        }

        /// <summary>
        /// Writes the item id to the database row and then to the passed object. If the row no
        /// longer exists, neither is changed.
        /// </summary>
        private void SetImportedFromItemId(AlertsTemplatesEntity template, int itemId)
        {
            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                AlertsTemplatesEntity entity = db.AlertsTemplates.FirstOrDefault(t => t.Id == template.Id);

                if (entity is null)
                    return;

                entity.ImportedFromItemId = itemId;
                db.SaveChanges();
            }

            template.ImportedFromItemId = itemId;
        }

        // Joins the resource names that follow the last "providers" segment of an Azure resource id
        private static string GetResourceNameNormalized(string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
                return null;

            // Splitting with RemoveEmptyEntries drops the empty entries produced by leading,
            // trailing and doubled slashes.
            string[] parts = resourceId.Split('/', StringSplitOptions.RemoveEmptyEntries);

            // The last "providers" segment is used, so nested resource ids resolve to their
            // innermost provider. Matching ignores case.
            int providersIndex = Array.FindLastIndex(parts,
                s => s.Equals("providers", StringComparison.OrdinalIgnoreCase));

            if (providersIndex < 0)
                return null;

            List<string> names = new List<string>();

            // The provider namespace follows "providers" and names alternate with type segments
            // after it, so every second part from index+3 is taken. For example,
            // /subscriptions/s/resourceGroups/g/providers/Microsoft.Sql/servers/srv/databases/db
            // gives providersIndex 4, takes parts 7 and 9, and returns "srv-db".
            for (int i = providersIndex + 3; i < parts.Length; i += 2)
                names.Add(parts[i]);

            // Null when nothing follows the resource type, such as an id ending at the provider
            // namespace.
            return names.Count > 0 ? string.Join("-", names) : null;
        }

        /// <summary>
        /// Returns false when there is no detail row to update or AddOrUpdateImportedTemplate
        /// returns null. Otherwise it returns true, even if the template row has vanished before
        /// the final write.
        /// </summary>
        private bool UpdateImportedTemplate(int userId, AlertsTemplatesEntity template, AzureAlertRuleDetails azureRule)
        {
            int detailTemplateId = GetDetailTemplateId(
                template.Id,
                azureRule.AlertType);

            // 0 from GetDetailTemplateId means no detail row, so there is nothing to update.
            if (detailTemplateId == 0)
                return false;

            // For log alerts no stored query is passed on
            string query = null;

            if (azureRule.AlertType != AlertType.Log)
            {
                using EnterpriseServerContext db = _dbContextFactory.Create();

                // For activity log and metric alerts, the query already stored with the detail row
                // is read and passed on to the update.
                query = GetStoredQuery(db, template.Id, azureRule.AlertType);
            }

            // The existing template name is kept. The detail id selects the row to update instead
            // of creating a new one.
            AlertTemplate updated = AddOrUpdateImportedTemplate(userId, detailTemplateId, template.Name, azureRule, query);

            if (updated is null)
                return false;

            // Update the Azure target resource and resource group of the template
            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                // The template row is re-read in a fresh context after the update, and only the
                // target resource and resource group are overwritten.
                AlertsTemplatesEntity templateEntity = db.AlertsTemplates
                    .FirstOrDefault(t => t.Id == template.Id);

                if (templateEntity is not null)
                {
                    templateEntity.AzureTargetResourceId = azureRule.AlertTemplate?.AzureTargetResourceId;
                    templateEntity.ResourceGroup = azureRule.AlertTemplate?.ResourceGroup;
                    db.SaveChanges();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the id of the detail row for the template's alert type, or 0 when none exists or
        /// the type is unknown. This is the same 0 that InsertImportedTemplate passes to request a
        /// new template.
        /// </summary>
        private int GetDetailTemplateId(int alertTemplateId, AlertType alertType)
        {
            using EnterpriseServerContext db = _dbContextFactory.Create();

            switch (alertType)
            {
                case AlertType.ActivityLog:
                    AlertsActivityLogAlertTemplatesEntity nwActivityLog = db.AlertsActivityLogAlertTemplates
                        .FirstOrDefault(t => t.AlertTemplateId == alertTemplateId);
                    return nwActivityLog?.Id ?? 0;

                case AlertType.Metric:
                    AlertsMetricAlertTemplatesEntity nwMetric = db.AlertsMetricAlertTemplates
                        .FirstOrDefault(t => t.AlertTemplateId == alertTemplateId);
                    return nwMetric?.Id ?? 0;

                case AlertType.Log:
                    AlertsLogAlertActionTemplatesEntity nwAlert = db.AlertsLogAlertActionTemplates
                        .FirstOrDefault(t => t.AlertTemplateId == alertTemplateId);
                    return nwAlert?.Id ?? 0;

                default:
                    return 0;
            }
        }
    }
}
