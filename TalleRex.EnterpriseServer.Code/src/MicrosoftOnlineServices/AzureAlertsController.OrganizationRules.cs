/*
 * Pushes stored alert templates to Azure as one action group plus one alert rule per matching
 * resource in an organization, and keeps the template rows in the database in step.
 * CreateOrUpdateAzureAlertRulesForOrg resolves which template row applies to the organization,
 * loads the type-specific row for activity-log, metric or log-search alerts, creates the action
 * group and then the rules, and finally saves the resource group used back to that row. Templates
 * with an AzureRuleId are handed to a separate imported-template path and skip the rest.
 * DeleteOrphanedActionGroups removes action groups that no template references, and
 * UpdateCustomersActivityLogTemplates copies an activity-log template's settings onto other
 * non-imported templates with the same name.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureAlertsController : IAzureAlertsController
    {
        /// <summary>
        /// Builds and pushes the Azure action group + alert rules for one organization × one alert template,
        /// then persists the per-organization ResourceGroup override back to the template entity.
        ///
        /// When <paramref name="userIdForEachNextOrg"/> &gt; 0 the method re-loads the matching template
        /// row for that org (matched by name + AzureRuleId == null): a no-Azure-linked org that doesn't
        /// have a matching template becomes a per-org no-op.
        /// </summary>
        private void CreateOrUpdateAzureAlertRulesForOrg(int itemId, string resourceGroup, int alertTemplateId,
            string locationForNewResourceGroup, EnterpriseServerContext db, int userIdForEachNextOrg)
        {
            // The organization must exist before anything else runs; a missing one fails the call
            // even in a run across many organizations.
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new ApplicationException("Organization not found");
            }

            // Records the organization item id as a parameter of the running task before any Azure
            // call is made.
            _taskManager.WriteParameter("orgItemId", itemId);

            // The service is resolved from the organization's package, and the same o365Settings
            // object is passed to every later call on mos.
            var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, itemId);

            // The include loads the action group and its email receivers, which the action group
            // push further down reads through the mapped template.
            var alertTemplateEntity = db.AlertsTemplates.Include(t => t.ActionGroupEntity.AlertsEmailReceivers).SingleOrDefault(t => t.Id == alertTemplateId);
            var alertTemplate = alertTemplateEntity.ToAlertTemplate();

            // With no template the method does nothing, including no resource-group save.
            if (alertTemplate != null)
            {
                // A non-empty AzureRuleId marks a template imported from Azure; it goes down its
                // own path and the call ends there.
                if (!string.IsNullOrEmpty(alertTemplate.AzureRuleId))
                {
                    // The rule listing is passed as a function, so the Azure query runs only if
                    // and when ImportedTemplateBelongsTo invokes it.
                    if (!ImportedTemplateBelongsTo(alertTemplate, itemId, o365Settings,
                        () => mos.GetAzureAlertRules(o365Settings).Select(r => r.ResourceId)))
                    {
                        // In a run across organizations a template that belongs elsewhere is
                        // skipped for this organization; a single-organization call throws
                        // instead.
                        if (userIdForEachNextOrg > 0)
                        {
                            return;
                        }
                        throw new ApplicationException(
                            $"Alert template '{alertTemplate.Name}' was imported from another organization's " +
                            $"Azure subscription and cannot be pushed to organization '{organization.Name}'");
                    }
                    // The imported path does its own push, so none of the resource-group handling
                    // or rule building below applies to it.
                    CreateOrUpdateImportedAzureAlertRule(alertTemplate, alertTemplateId, locationForNewResourceGroup,
                        db, mos, o365Settings);
                    return;
                }

                // Per-org we load that org's own template row by matching name + user + AzureRuleId == null.
                if (userIdForEachNextOrg > 0)
                {
                    var templateName = alertTemplate.Name;
                    // Null and empty AzureRuleId both count as not imported, matching the
                    // IsNullOrEmpty test above; SingleOrDefault throws if this user has more than
                    // one such row with the name.
                    alertTemplateEntity = db.AlertsTemplates
                        .Include(t => t.ActionGroupEntity.AlertsEmailReceivers)
                        .SingleOrDefault(t => t.Name == templateName
                            && t.UserId == userIdForEachNextOrg
                            && (t.AzureRuleId == null || t.AzureRuleId == ""));
                    var perOrgTemplate = alertTemplateEntity.ToAlertTemplate();
                    if (perOrgTemplate == null)
                    {
                        // No matching template for this organization — skip silently.
                        return;
                    }
                    // The organization's own row keeps its stored resource group and the parameter
                    // only fills an empty one: a row holding "rg-a" with parameter "rg-b" uses
                    // "rg-a", while an empty row uses "rg-b".
                    if (string.IsNullOrEmpty(perOrgTemplate.ResourceGroup))
                    {
                        perOrgTemplate.ResourceGroup = resourceGroup;
                    }
                    alertTemplate = perOrgTemplate;
                }
                else
                {
                    // Per-template: use the row that triggered this call.
                    if (!string.IsNullOrEmpty(resourceGroup))
                    {
                        alertTemplate.ResourceGroup = resourceGroup;
                    }
                }

                // Checked before any Azure call, so a template with no recipients stops the call
                // before an action group or rule is created.
                if (string.IsNullOrEmpty(alertTemplate.EmailAddresses))
                {
                    throw new ApplicationException(
                        $"Email addresses is empty for Organization '{organization.Name}'");
                }

                // Only one of the three typed templates is loaded; the rule loop below picks its
                // branch by which one is non-null, and category stays 0 unless the activity-log
                // branch sets it.
                ActivityLogAlertTemplate activityLogAlertTemplate = null;
                AlertCategory category = 0;
                AlertEventLevel[] levels = null;
                AlertStatus[] statuses = null;
                MetricAlertTemplate metricAlertTemplate = null;
                AlertsLogAlertActionTemplatesEntity logAlertTemplate = null;
                // Assigned in every branch that does not return, so it is always set by the time
                // the warning below reads it.
                bool savedSearchCanBeFetched;

                if (alertTemplate.AlertType == AlertType.ActivityLog)
                {
                    // The type-specific row is keyed by the resolved template's id, the
                    // organization's own row in a run across organizations. A missing row ends
                    // the call without creating anything.
                    activityLogAlertTemplate = db.AlertsActivityLogAlertTemplates
                        .Include(t => t.SavedSearchEntity)
                        .Include(t => t.AlertTemplate)
                        .FirstOrDefault(t => t.AlertTemplate.Id == alertTemplate.Id).ToActivityLogAlertTemplate();

                    if (activityLogAlertTemplate == null)
                    {
                        return;
                    }

                    // Turns the stored template into the category, levels and statuses that every
                    // activity-log rule created below receives.
                    PrepareActivityLogForPublish(alertTemplate.Name, activityLogAlertTemplate, out category, out levels,
                        out statuses);
                    savedSearchCanBeFetched = activityLogAlertTemplate.SavedSearchEntity != null;
                }
                else if (alertTemplate.AlertType == AlertType.Metric)
                {
                    metricAlertTemplate = db.AlertsMetricAlertTemplates
                        .Include(t => t.AlertTemplate)
                        .Include(t => t.AlertsMetricCriterias)
                        .Include(t => t.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplate.Id == alertTemplate.Id).ToMetricAlertTemplate();

                    if (metricAlertTemplate == null)
                    {
                        return;
                    }

                    // A metric row with no criteria throws, whereas a missing metric row just ends
                    // the call.
                    if (metricAlertTemplate.Criterias == null || metricAlertTemplate.Criterias.Count == 0)
                    {
                        throw new ApplicationException(
                            "Metric alert template '" + alertTemplate.Name + "' has no criteria, so the Azure rule cannot be created");
                    }

                    savedSearchCanBeFetched = metricAlertTemplate.SavedSearchEntity != null;
                }
                else if (alertTemplate.AlertType == AlertType.LogSearch)
                {
                    // This row is used as the entity itself, without a mapping step, and its
                    // fields feed the log alert request below.
                    logAlertTemplate = db.AlertsLogAlertActionTemplates
                        .Include(t => t.SavedSearchEntity)
                        .Include(t => t.AlertTemplate)
                        .FirstOrDefault(t => t.AlertTemplate.Id == alertTemplate.Id);

                    if (logAlertTemplate == null)
                    {
                        return;
                    }

                    savedSearchCanBeFetched = logAlertTemplate.SavedSearchEntity != null;
                }
                else
                {
                    // Any other alert type ends the call with nothing created and nothing saved.
                    return;
                }

                // Rule targets are the organization's Azure resources whose Type equals the
                // template's ResourceType, compared ignoring case; each match gets its own rule.
                var workspaces = mos.GetAzureResources(o365Settings)
                    .Where(r => r.Type.Equals(alertTemplate.ResourceType, StringComparison.OrdinalIgnoreCase)).ToArray();
                if (workspaces.Length == 0)
                {
                    // No rule target exists in this organization, so there is nothing to create.
                    return;
                }

                // A missing saved search only produces a warning; the rules are still created.
                WarnIfSavedSearchMissing(savedSearchCanBeFetched, alertTemplate.Name, organization.Name);

                // One action group is created or updated per call, before any rule, and its
                // resource id is shared by every rule in the loop.
                var actionGroupObject = mos.CreateOrUpdateAzureEmailActionGroup(o365Settings, alertTemplate.ResourceGroup,
                    locationForNewResourceGroup, alertTemplate.ActionGroupEntity);

                // Without a resource id no rule could point at the action group, so the call fails
                // before the loop.
                if (actionGroupObject == null || string.IsNullOrEmpty(actionGroupObject.ResourceId))
                {
                    throw new ApplicationException(
                        $"Azure returned no action group for alert template '{alertTemplate.Name}' in " +
                        $"organization '{organization.Name}' (resource group '{alertTemplate.ResourceGroup}'), " +
                        "so the alert rule cannot be created");
                }

                foreach (var log in workspaces)
                {
                    // For template "HighCpu" and a resource whose NameNormalized is "ws1" the rule
                    // is "HighCpu-ws1"; the same pair yields the same name on every run, and that
                    // name is what the CreateOrUpdate calls receive.
                    var alertRuleName = alertTemplate.Name + "-" + log.NameNormalized;
                    // Reaching the final else means logAlertTemplate is the one loaded, since the
                    // other typed templates are null.
                    if (activityLogAlertTemplate != null)
                    {
                        mos.CreateOrUpdateAzureActivityLogAlert(o365Settings, alertTemplate.ResourceGroup,
                            locationForNewResourceGroup,
                            alertRuleName, alertTemplate.Description, log.Id, category,
                            activityLogAlertTemplate.OperationName, activityLogAlertTemplate.SavedSearchEntity?.Id,
                            activityLogAlertTemplate.SavedSearchEntity?.Query, levels, statuses,
                            activityLogAlertTemplate.Caller, actionGroupObject.ResourceId, alertTemplate.Enabled);
                    }
                    else if (metricAlertTemplate != null)
                    {
                        // Only the first stored criterion is sent, whatever the count, and it
                        // always goes with an empty dimension list.
                        var criteria = metricAlertTemplate.Criterias[0];
                        mos.CreateOrUpdateAzureMetricAlert(o365Settings, alertTemplate.ResourceGroup,
                            locationForNewResourceGroup, alertRuleName, alertTemplate.Description,
                            log.Id, actionGroupObject.ResourceId, alertTemplate.Enabled,
                            metricAlertTemplate.Severity, metricAlertTemplate.SavedSearchEntity?.Id,
                            metricAlertTemplate.SavedSearchEntity?.Query,
                            metricAlertTemplate.EvaluationFrequency, metricAlertTemplate.WindowSize,
                            new[]
                            {
                                new MetricCriteria
                                {
                                    Name = criteria.Name,
                                    MetricName = criteria.MetricName,
                                    MetricNamespace = criteria.MetricNameSpace,
                                    Operator = criteria.Operator,
                                    Threshold = criteria.Threshold,
                                    TimeAggregation = criteria.Aggregation,
                                    Dimensions = new MetricDimension[0]
                                }
                            });
                    }
                    else
                    {
                        // The log alert takes its location from the workspace rather than
                        // locationForNewResourceGroup. Enabled is read from the resolved template.
                        mos.CreateOrUpdateAzureLogAlertAction(o365Settings, new LogAlertRuleRequest
                        {
                            WorkspaceResourceId = log.Id,
                            WorkspaceLocation = log.Location,
                            Name = alertRuleName,
                            Description = alertTemplate.Description,
                            ThresholdOperator = logAlertTemplate.ThresholdOperator,
                            ThresholdValue = logAlertTemplate.ThresholdValue,
                            TimeAggregation = logAlertTemplate.TimeAggregation,
                            MetricMeasureColumn = logAlertTemplate.MetricMeasureColumn,
                            ActionGroupId = actionGroupObject.ResourceId,
                            CustomEmailSubject = logAlertTemplate.CustomEmailSubject,
                            Severity = logAlertTemplate.Severity,
                            SavedSearchName = logAlertTemplate.SavedSearchEntity?.Id,
                            SavedSearchQuery = logAlertTemplate.SavedSearchEntity?.Query,
                            ScheduleInterval = logAlertTemplate.Interval,
                            ScheduleQueryTimeSpan = logAlertTemplate.QueryTimeSpan,
                            NumberOfEvaluationPeriods = logAlertTemplate.NumberOfEvaluationPeriods,
                            MinFailingPeriodsToAlert = logAlertTemplate.MinFailingPeriodsToAlert,
                            Enabled = alertTemplate.Enabled
                        });
                    }
                }

                // Runs after all rules are pushed; in a run across organizations
                // alertTemplateEntity was reassigned to the organization's own row, so the
                // resource group is saved there. No early return reaches this line.
                PersistResourceGroup(db, alertTemplateEntity, alertTemplate.ResourceGroup);
            }
        }

        /// <summary>
        /// Removes every action group that no alert template references, along with its receiver
        /// links, and saves at once.
        /// </summary>
        private void DeleteOrphanedActionGroups(EnterpriseServerContext db)
        {
            // deleting action groups
            var actionGroups = db.AlertsActionGroups.Where(grp => db.AlertsTemplates.All(t => t.ActionGroupEntity.Id != grp.Id)).Include(g => g.AlertsEmailReceivers);
            foreach (var actionGroup in actionGroups)
            {
                // Clearing each group's receiver collection lets EF Core record the removal of
                // those links in the same SaveChanges as the group deletion.
                actionGroup.AlertsEmailReceivers.Clear();
            }
            db.AlertsActionGroups.RemoveRange(actionGroups);
            db.SaveChanges();
        }

        /// <summary>
        /// Copies the settings of one activity-log template onto every other non-imported
        /// activity-log template that has the same template name.
        /// </summary>
        private void UpdateCustomersActivityLogTemplates(EnterpriseServerContext db, AlertsActivityLogAlertTemplatesEntity activityLogAlertTemplate)
        {
            if (!string.IsNullOrEmpty(activityLogAlertTemplate.AlertTemplate.AzureRuleId))
            {
                // We don't update imported templates with respective templates of other non-Azure-linked organizations
                return;
            }

            // Matches by template name only, leaving out the source row itself and any imported
            // template, so each other user's copy with that name is updated.
            var customersActivityLogAlertTemplates = db.AlertsActivityLogAlertTemplates
                .Include(t => t.AlertTemplate.ActionGroupEntity)
                .Where(t => t.AlertTemplate.Name == activityLogAlertTemplate.AlertTemplate.Name
                    && t.AlertTemplate.Id != activityLogAlertTemplate.AlertTemplate.Id
                    // Excluding imported templates
                    && (t.AlertTemplate.AzureRuleId == null || t.AlertTemplate.AzureRuleId == ""));

            bool found = false;
            foreach(var customersActivityLogAlertTemplate in customersActivityLogAlertTemplates)
            {
                // Category, operation, level, status, caller, description, the customer-level
                // disabling flag, Enabled and ResourceType are copied; resource group, action
                // group and saved search of each copy stay as they were.
                customersActivityLogAlertTemplate.Category = activityLogAlertTemplate.Category;
                customersActivityLogAlertTemplate.OperationName = activityLogAlertTemplate.OperationName;
                customersActivityLogAlertTemplate.Level = activityLogAlertTemplate.Level;
                customersActivityLogAlertTemplate.Status = activityLogAlertTemplate.Status;
                customersActivityLogAlertTemplate.Caller = activityLogAlertTemplate.Caller;
                customersActivityLogAlertTemplate.AlertTemplate.Description = activityLogAlertTemplate.AlertTemplate.Description;
                customersActivityLogAlertTemplate.AlertTemplate.DisablingOnCustomerLevel
                    = activityLogAlertTemplate.AlertTemplate.DisablingOnCustomerLevel;
                // If customer has overriden Disabling state then don't update Disabling state
                if (!customersActivityLogAlertTemplate.AlertTemplate.DisablingOnCustomerLevel)
                {
                    customersActivityLogAlertTemplate.AlertTemplate.Enabled = activityLogAlertTemplate.AlertTemplate.Enabled;
                }
                customersActivityLogAlertTemplate.AlertTemplate.ResourceType = activityLogAlertTemplate.AlertTemplate.ResourceType;
                found = true;
            }

            // SaveChanges runs only when at least one copy matched; with none, nothing is saved
            // here, including any pending change to the source.
            if (found)
            {
                db.SaveChanges();
            }
        }
    }
}
