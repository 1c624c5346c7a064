/*
 * Publishes imported alert templates to Azure as activity log, metric or log alert rules, lists
 * Azure activity log operations and saved searches for a user's organizations, and works out a
 * template's publishing state by comparing it with the live Azure rules. Publishing reads the
 * template's type-specific row from the database, then sends it through the online services proxy
 * together with an action group built from the template's receivers. The publishing-state check
 * can set a template's ResourceId and PublishingType. Organization and rule-id matching decide
 * which templates it applies to. Authorization failures are reported no more than once per
 * organization per interval, tracked in a shared per-organization timestamp map.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Core.Server.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureAlertsController : IAzureAlertsController
    {
        /// <summary>
        /// Writes one imported template to Azure as the rule type named by its AlertType; any other
        /// type writes nothing. It returns without writing anything when the type-specific template
        /// row is missing. It throws when the template has no target resource, or when a metric
        /// template has no criteria.
        /// </summary>
        private void CreateOrUpdateImportedAzureAlertRule(
            AlertTemplate alertTemplate,
            int alertTemplateId,
            string locationForNewResourceGroup,
            EnterpriseServerContext db,
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings o365Settings)
        {
            // An imported rule is written against its original target, so without that resource id
            // there is nothing to attach the rule to.
            if (string.IsNullOrEmpty(alertTemplate.AzureTargetResourceId))
                throw new ApplicationException(
                    $"Alert template '{alertTemplate.Name}' was imported without a target resource, " +
                    "so the Azure rule cannot be created");

            // A location is only looked up when the caller gave none, and only when the template's
            // resource group is not found among the tenant's groups. If the group already exists,
            // the location stays empty.
            if (string.IsNullOrEmpty(locationForNewResourceGroup))
            {
                var resourceGroups = mos.GetAzureResourceGroups(o365Settings);
                // A null group list counts as "group missing". The first Azure resource's location
                // is used, and it can still end up null when the tenant has no resources.
                if (resourceGroups == null || !resourceGroups.Any(rg => rg.Name == alertTemplate.ResourceGroup))
                    locationForNewResourceGroup = mos.GetAzureResources(o365Settings)?.FirstOrDefault()?.Location;
            }

            // The rule is written under the name taken from its Azure rule id, so an existing
            // imported rule is updated in place rather than duplicated under the template name.
            var azureRuleName = GetAzureRuleName(alertTemplate);
            // The action group the rule notifies: the template's receivers as a group in its resource group, made as
            // CreateOrUpdateAzureAlertRulesForOrg makes it, only when a rule is written.
            string tenantActionGroupId() => mos.CreateOrUpdateAzureEmailActionGroup(o365Settings, alertTemplate.ResourceGroup,
                locationForNewResourceGroup, alertTemplate.ActionGroupEntity)?.ResourceId;

            if (alertTemplate.AlertType == AlertType.ActivityLogAlert)
            {
                // Includes AlertTemplate and SavedSearchEntity so the mapper sees the owning
                // template and the saved search's id and query.
                var activityLogAlert = Mapper.EsMapper.ToActivityLogAlertTemplate(
                    db.AlertsActivityLogAlertTemplates
                        .Include(r => r.AlertTemplate)
                        .Include(r => r.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplate.Id == alertTemplateId));

                if (activityLogAlert == null)
                    return;

                // Turns the stored activity log settings into the category, event levels and
                // statuses that the Azure call expects.
                PrepareActivityLogForPublish(alertTemplate.Name, activityLogAlert, out AlertCategory alertCategory, out AlertEventLevel[] levels, out AlertStatus[] statuses);
                mos.CreateOrUpdateAzureActivityLogAlert(
                    o365Settings,
                    alertTemplate.ResourceGroup,
                    locationForNewResourceGroup,
                    azureRuleName,
                    alertTemplate.Description,
                    alertTemplate.AzureTargetResourceId,
                    alertCategory,
                    activityLogAlert.OperationName,
                    activityLogAlert.SavedSearchEntity?.Id,
                    activityLogAlert.SavedSearchEntity?.Query,
                    levels,
                    statuses,
                    activityLogAlert.Caller,
                    tenantActionGroupId(),
                    alertTemplate.Enabled);
            }
            else if (alertTemplate.AlertType == AlertType.MetricAlert)
            {
                // AlertsMetricCriterias must be included, or the mapped template would carry no
                // criteria and the check below would throw.
                var metricAlert = Mapper.EsMapper.ToMetricAlertTemplate(
                    db.AlertsMetricAlertTemplates
                        .Include(r => r.AlertTemplate)
                        .Include(r => r.AlertsMetricCriterias)
                        .Include(r => r.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplate.Id == alertTemplateId));

                if (metricAlert == null)
                    return;

                if (metricAlert.Criterias == null || metricAlert.Criterias.Count == 0)
                    throw new ApplicationException(
                        $"Metric alert template '{alertTemplate.Name}' has no criteria, so the Azure rule cannot be created");

                mos.CreateOrUpdateAzureMetricAlert(
                    o365Settings,
                    alertTemplate.ResourceGroup,
                    locationForNewResourceGroup,
                    azureRuleName,
                    alertTemplate.Description,
                    alertTemplate.AzureTargetResourceId,
                    tenantActionGroupId(),
                    alertTemplate.Enabled,
                    metricAlert.Severity,
                    metricAlert.SavedSearchEntity?.Id,
                    metricAlert.SavedSearchEntity?.Query,
                    metricAlert.EvaluationFrequency,
                    metricAlert.WindowSize,
                    new MetricCriteria[]
                    {
                        new MetricCriteria
                        {
                            // Only the first stored criterion is sent, with an empty dimension
                            // list. Any further criteria are not part of the request.
                            Name = metricAlert.Criterias[0].Name,
                            MetricName = metricAlert.Criterias[0].MetricName,
                            MetricNamespace = metricAlert.Criterias[0].MetricNameSpace,
                            Operator = metricAlert.Criterias[0].Operator,
                            Threshold = metricAlert.Criterias[0].Threshold,
                            TimeAggregation = metricAlert.Criterias[0].Aggregation,
                            Dimensions = new MetricDimension[0]
                        }
                    });
            }
            else if (alertTemplate.AlertType == AlertType.LogAlertAction)
            {
                // Unlike the other two branches, this one uses the database entity directly,
                // without the mapper. AlertTemplate is included because Enabled is read from it
                // below.
                var logAlert = db.AlertsLogAlertActionTemplates
                    .Include(r => r.AlertTemplate)
                    .Include(r => r.SavedSearchEntity)
                    .FirstOrDefault(t => t.AlertTemplate.Id == alertTemplateId);

                if (logAlert == null)
                    return;

                // The workspace is the template's target resource. No location is passed for this
                // rule type.
                mos.CreateOrUpdateAzureLogAlertAction(
                    o365Settings,
                    new LogAlertRuleRequest
                    {
                        WorkspaceResourceId = alertTemplate.AzureTargetResourceId,
                        ResourceGroup = alertTemplate.ResourceGroup,
                        Name = azureRuleName,
                        Description = alertTemplate.Description,
                        ThresholdOperator = logAlert.ThresholdOperator,
                        ThresholdValue = logAlert.ThresholdValue,
                        TimeAggregation = logAlert.TimeAggregation,
                        MetricMeasureColumn = logAlert.MetricMeasureColumn,
                        ActionGroupId = tenantActionGroupId(),
                        CustomEmailSubject = logAlert.CustomEmailSubject,
                        Severity = logAlert.Severity,
                        SavedSearchName = logAlert.SavedSearchEntity?.Id,
                        SavedSearchQuery = logAlert.SavedSearchEntity?.Query,
                        ScheduleInterval = logAlert.Interval,
                        ScheduleQueryTimeSpan = logAlert.QueryTimeSpan,
                        NumberOfEvaluationPeriods = logAlert.NumberOfEvaluationPeriods,
                        MinFailingPeriodsToAlert = logAlert.MinFailingPeriodsToAlert,
                        Enabled = logAlert.AlertTemplate.Enabled
                    });
            }
        }

        /// <summary>
        /// The Azure-side name of a published rule: the last segment of its rule id.
        /// The template's own name is only the fallback, for rules without a usable rule id.
        /// </summary>
        private static string GetAzureRuleName(AlertTemplate alertTemplate)
        {
            // Example:
            // "/subscriptions/s/resourceGroups/g/providers/p/scheduledQueryRules/cpu-high/" loses
            // its trailing slash and yields "cpu-high". An id with no slash at all, such as
            // "cpu-high", falls back to the template name.
            var resourceId = alertTemplate.AzureRuleId?.TrimEnd('/');
            if (string.IsNullOrEmpty(resourceId))
                return alertTemplate.Name;

            var lastSlash = resourceId.LastIndexOf('/');
            return lastSlash < 0 || lastSlash == resourceId.Length - 1
                ? alertTemplate.Name
                : resourceId.Substring(lastSlash + 1);
        }

        #region Azure - Subscriptions

        /// <summary>
        /// Returns the operations from the first organization, across the user's packages, that has
        /// O365 settings, a tenant id and an Azure plan id. It returns an empty array when no
        /// organization qualifies or every attempt fails.
        /// </summary>
        public ActivityLogOperation[] GetAzureActivityLogOperations(
            int userId,
            string resourceType)
        {
            try
            {
                UserInfoInternal user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                var myPackages = _packageController.Value.GetMyPackages(user.Id);
                foreach (var package in myPackages)
                {
                    var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var organization in organizations)
                    {
                        // Organizations without a tenant or an Azure plan cannot be queried, so
                        // they are skipped rather than treated as errors.
                        var orgSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                        if (orgSettings == null || !orgSettings.TenantId.HasValue ||
                            string.IsNullOrEmpty(orgSettings.OrganizationAzureSettings?.AzurePlanId))
                            continue;

                        _azureSubscriptionsController.Value
                            .CreateMicrosoftOnlineService(organization.Id, out MicrosoftOnlineServicesProxy mos);
                        // The inner catch logs the failure and moves on to the next organization,
                        // so one failing tenant does not stop the search.
                        try
                        {
                            // The first successful answer ends both loops, even if later
                            // organizations would return different operations.
                            return mos.GetAzureActivityLogOperations(orgSettings, resourceType);
                        }
                        catch (Exception ex)
                        {
                            // Each error is written under its own task, opened only for reporting,
                            // and is completed by WriteErrorAndCompleteTask.
                            using (_taskManager.StartTask(
                                   "MICROSOFT_ONLINE_SERVICES",
                                   "GET_AZURE_Resources"))
                            {
                                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside a single organization's call, such as the user or
                // package lookups, and reports them the same way.
                using (_taskManager.StartTask(
                                   "MICROSOFT_ONLINE_SERVICES",
                                   "GET_AZURE_Resources"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                }
            }
            // Reached when no organization answered. Callers get an empty array, never null.
            return new ActivityLogOperation[0];
        }

        /// <summary>
        /// Returns the saved searches of the first qualifying organization that has a Log Analytics
        /// workspace. There is no per-organization catch here, so any exception ends the whole
        /// search and yields an empty array.
        /// </summary>
        public SavedSearch[] GetAzureSavedSearches(int userId)
        {
            try
            {
                UserInfoInternal user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                var myPackages = _packageController.Value.GetMyPackages(user.Id);
                foreach (var package in myPackages)
                {
                    var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var organization in organizations)
                    {
                        var orgSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                        if (orgSettings == null || !orgSettings.TenantId.HasValue ||
                            string.IsNullOrEmpty(orgSettings.OrganizationAzureSettings?.AzurePlanId))
                            continue;

                        _azureSubscriptionsController.Value
                            .CreateMicrosoftOnlineService(organization.Id, out MicrosoftOnlineServicesProxy mos);
                        // The workspace type is compared case-insensitively, and only the first
                        // matching resource is used.
                        var workspace = mos.GetAzureResources(orgSettings).FirstOrDefault(r => r.Type.Equals(
                            @"Microsoft.OperationalInsights/workspaces",
                            StringComparison.OrdinalIgnoreCase));
                        // Organizations without a workspace are skipped and the loops continue.
                        if (workspace != null)
                            return mos.GetAzureSavedSearches(orgSettings, workspace.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask(
                   "MICROSOFT_ONLINE_SERVICES",
                   "GET_AZURE_SavedSearches"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                }
            }
            return new SavedSearch[0];
        }

        #endregion

        /// <summary>
        /// Compares the provided template with the actual template in azure and set Publishing type.
        /// If authorization fails, returns false.
        /// </summary>
        private bool CheckPublishingType(int itemId, AlertTemplate alertTemplate, bool onlyOneOrg, bool onlyActiveUsers = false)
        {
            // True means the check completed, or the template does not apply to this organization;
            // in both cases PublishingType may be left unchanged. False means only an Azure
            // authorization failure.
            try
            {
                // In this mode, a template whose name the organization's owner does not have is
                // left as it is.
                if (onlyActiveUsers)
                {
                    int userId = GetOwnerIdForOrganization(itemId);
                    using (var db = _dbContextFactory.Create())
                    {
                        if (!db.AlertsTemplates.Any(t => t.UserId == userId && t.Name == alertTemplate.Name))
                        {
                            return true;
                        }
                    }
                }

                // A template carrying an Azure rule id is an imported copy with its own rule. It
                // is checked by id, not by the fan-out naming used below.
                bool importedOwnRule = !string.IsNullOrEmpty(alertTemplate.AzureRuleId);

                if (importedOwnRule &&
                    alertTemplate.ImportedFromItemId.HasValue &&
                    alertTemplate.ImportedFromItemId.Value != itemId)
                {
                    // imported for another organization
                    return true;
                }

                // No proxy means the organization cannot be queried, so the template is left as it
                // is.
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
                if (mos == null)
                {
                    return true;
                }

                // Fetched once and used both by the ownership check and by the comparisons that
                // follow.
                var alertRules = mos.GetAzureAlertRules(o365Settings);

                if (importedOwnRule)
                {
                    // The rule-id list is passed as a deferred function, so it is only projected
                    // when the template has no ImportedFromItemId and the organization's
                    // configured subscriptions don't match.
                    if (!ImportedTemplateBelongsTo(
                            alertTemplate,
                            itemId,
                            o365Settings,
                            () => alertRules.Select(r => r.ResourceId)))
                    {
                        return true;
                    }

                    // This derived template has its own rule in Azure - check that.
                    // IMPORTANT: do not match it by name: publishing one imported template per
                    // organization gives every derived copy the same name, so a by-name match
                    // would mark every copy as In Sync whenever any one of them had its own rule.
                    CheckPublishingTypeById(alertTemplate, alertRules, onlyOneOrg);
                    // Imported templates never reach the fan-out checks below.
                    return true;
                }

                var azureResources = mos.GetAzureResources(o365Settings);

                if (onlyOneOrg)
                {
                    // views for one organization
                    alertTemplate.ResourceId = alertRules.FirstOrDefault(ar => ScheduledQueryRuleNames.IsInstanceOf(ar.Name, alertTemplate.Name))?.ResourceId;
                }

                // Only Azure resources of the template's type can carry its fan-out rules. Types
                // are compared case-insensitively.
                var resourcesOfType = azureResources
                    .Where(r => r.Type.Equals(alertTemplate.ResourceType, StringComparison.OrdinalIgnoreCase))
                    .ToList();

                // With no resource of that type there is nothing to compare, so PublishingType is
                // left as it is.
                if (!resourcesOfType.Any())
                    return true;

                // every current resource of this type has its fan-out rule
                if (resourcesOfType.All(r => alertRules.Any(ar => IsFanOutRule(ar.Name, alertTemplate.Name, r.NameNormalized))))
                {
                    // When every resource has its rule, only the two "off" states change, both to
                    // OffForOneOrg. Other states are kept.
                    if (alertTemplate.PublishingType == PublishingType.OffForAllOrgs ||
                        alertTemplate.PublishingType == PublishingType.OffForOneOrg)
                        alertTemplate.PublishingType = PublishingType.OffForOneOrg;
                }
                else if (alertTemplate.PublishingType == PublishingType.OffForAllOrgs ||
                         alertTemplate.PublishingType == PublishingType.AllOrgs)
                {
                    // Some resources lack a rule: an all-organizations or off-for-all template is
                    // reported as AllOrgs, and any other state becomes AllResources below.
                    alertTemplate.PublishingType = PublishingType.AllOrgs;
                }
                else
                {
                    // OnPerOrgAllResources
                    alertTemplate.PublishingType = PublishingType.AllResources;
                }
            }
            catch (Exception e)
            {
                // Only errors whose message contains the authorization text are absorbed. Every
                // other exception goes back to the caller.
                if (!e.Message.Contains("does not have authorization to perform action"))
                {
                    throw;
                }

                // don't let this one error break the rest of the view
                // Be defensive: a whole group of alerts is often missing the same permission on the
                // same organization, so log only one error per organization per interval instead of
                // one per (template x organization x resource).
                if (ShouldLogAccessDenied(itemId))
                {
                    // The task is opened with the organization's item id so the logged error can
                    // be traced to it.
                    using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CHECK_AZURE_AlertTemplatePublishing", itemId))
                    {
                        _taskManager.WriteError(e, $"Azure authorization failure while checking publishing state of alert template " +
                                                   $"'{alertTemplate.Name}' for organization {itemId}");
                    }
                }
                // Tells the caller that the state could not be read, as opposed to the template
                // simply not applying.
                return false;
            }

            return true;
        }

        /// <summary>Whether an access-denied error for this organization is due to be logged.</summary>
        private static bool ShouldLogAccessDenied(int itemId)
        {
            // One timestamp is taken up front, so the comparison and the stored value agree.
            var now = DateTime.UtcNow;
            var logged = false;
            // The add delegate runs for an organization with no entry, so its first denial is
            // always logged. The update delegate decides for later ones. Example with a ten-minute
            // interval: denials at 10:00, 10:04 and 10:12 log at 10:00 and 10:12; 10:04 keeps the
            // 10:00 stamp.
            AccessDeniedLoggedAt.AddOrUpdate(itemId, _ =>
            {
                logged = true;
                return now;
            }, (_, last) =>
            {
                // Keeping the old stamp means the interval counts from the last logged error, not
                // from the last denial.
                if (now - last < AccessDeniedLogInterval)
                    return last;

                logged = true;
                return now;
            });
            return logged;
        }

        /// <summary>
        /// Whether an alert template was imported for this organization.
        /// Templates imported before ImportedFromItemId existed have to be identified by their subscription.
        /// </summary>
        private static bool ImportedTemplateBelongsTo(
            AlertTemplate alertTemplate,
            int itemId,
            OrganizationO365Settings o365Settings,
            Func<IEnumerable<string>> liveRuleIds)
        {
            // A stored item id decides the question on its own, with no subscription matching.
            if (alertTemplate.ImportedFromItemId.HasValue)
                return alertTemplate.ImportedFromItemId.Value == itemId;

            // Without a subscription segment in the rule id there is nothing to match, so the
            // template is treated as belonging to another organization.
            var subscription = GetSubscriptionIdFromResourceId(alertTemplate.AzureRuleId);
            if (string.IsNullOrEmpty(subscription))
                return false;

            // Subscription ids are compared case-insensitively. A null settings chain counts as no
            // match and falls through to the live rules.
            if (o365Settings?.OrganizationAzureSettings?.SubscriptionsIds?.Contains(
                    subscription,
                    StringComparer.OrdinalIgnoreCase) == true)
                return true;

            // Otherwise the subscription has to be named by one of the organization's live rule ids.
            return liveRuleIds().Select(GetSubscriptionIdFromResourceId).Contains(subscription, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether an Azure scheduled query rule belongs to a fanned-out template: the
        /// fan-out name (template + "-" + resource) or the name built by ScheduledQueryRuleNames.
        /// </summary>
        private static bool IsFanOutRule(string azureRuleName, string templateName, string resourceName)
        {
            // Example: template "HighCpu" and resource "vm1" match a rule named "highcpu-vm1" in
            // any letter case, or the name ScheduledQueryRuleNames.Build gives for the same pair.
            return string.Equals(azureRuleName, templateName + "-" + resourceName, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(azureRuleName, ScheduledQueryRuleNames.Build(templateName, resourceName), StringComparison.OrdinalIgnoreCase);
        }
    }
}
