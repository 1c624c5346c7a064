/*
 * Keeps alert templates in the database and turns them into Azure Monitor alert rules for the
 * organizations a user can reach. There are three kinds of template: activity-log, metric and
 * log-search alerts. Each kind has a detail row that points to a shared AlertTemplate, and that
 * row points to an action group of email receivers. The AddOrUpdate methods save a template
 * together with its action group and saved search, copy the changes to other templates of the same
 * name, and then remove groups and searches that nothing references any more.
 * CreateOrUpdateAzureAlertRules publishes one rule per matching Azure resource.
 * CheckPublishingOfAzureAlertTemplate compares those rules with the resources to work out a
 * publishing state. DeleteAzureAlertTemplate removes both the rows and the remote rules. Templates
 * owned by user id 1 are also listed for other users, and editing one of them gives the editing
 * user their own copy with the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.Providers.MicrosoftOnline;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Public methods open their own EnterpriseServerContext, while the private helpers work inside
    /// the context the caller passes in, so their SaveChanges calls commit alongside the caller's
    /// pending changes. Failures are written through a TaskManager task. Template reads and writes
    /// rethrow the error, whereas the tenant-scanning lookups swallow it and return an empty or
    /// partial result.
    /// </summary>
    public class AzureAlertsController : Singleton<AzureAlertsController>
    {
        /// <summary>
        /// Message thrown by all three AddOrUpdate methods when the template name is null or empty;
        /// the check runs before any task is started or database work is done.
        /// </summary>
        private const string TemplateNameIsRequiredParameterAndShouldBeNotEmpty =
            "'Alert Rule Name' is required parameter and should be not empty";

        /// <summary>
        /// Returns only activity-log templates owned by the resolved user, with their action group
        /// and receivers loaded. Metric and log-alert templates are not included here;
        /// GetAzureAlertTemplatesPaged returns all three kinds.
        /// </summary>
        public List<AlertTemplate> GetAzureAlertTemplates(int userId)
        {
            var user = MicrosoftOnlineServiceUtils.GetUser(userId);
            var result = new List<AlertTemplate>();

            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    // Starting the query from ActivityLogAlertTemplates and projecting to
                    // AlertTemplate is what limits the result to the activity-log kind.
                    var activityLogGroups = db.ActivityLogAlertTemplates
                        .Where(template => template.AlertTemplate.UserId == user.Id)
                        .Select(template => template.AlertTemplate)
                        .Include(template => template.ActionGroupEntity.EmailReceivers)
                        .ToList();
                    result.AddRange(activityLogGroups);
                }
            }
            catch (Exception ex)
            {
                // The task is started only inside the catch so that WriteErrorAndCompleteTask has
                // an open task to record the error on. A successful read leaves no task entry.
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Looks a template up by id alone, with no owner check, and returns null when no row
        /// matches.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplate(int id)
        {
            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var result = db.AlertTemplates.
                        Include(alertTemplate => alertTemplate.ActionGroupEntity.EmailReceivers).
                        FirstOrDefault(t => t.Id == id);
                    return result;
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplate");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the caller's template. When userId is 1, it also deletes every template with the
        /// same name, whoever owns it. For each deleted template that has a resource group, the
        /// matching Azure rules are removed in every organization the caller can reach. A template
        /// that is missing or owned by someone else makes the method return without error.
        /// </summary>
        public void DeleteAzureAlertTemplate(int userId, int id)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_AZURE_AlertTemplate");
            try
            {
                var user = MicrosoftOnlineServiceUtils.GetUser(userId);

                using (var db = new EnterpriseServerContext())
                {
                    // The first lookup is an ownership check; it also provides the name that the
                    // wider delete below matches on.
                    var singleTemplate = db.AlertTemplates.Include(alertTemplate => alertTemplate.ActionGroupEntity.EmailReceivers).
                        FirstOrDefault(t => t.Id == id && t.UserId == user.Id);

                    if (singleTemplate == null)
                        return;

                    // This tests the raw userId parameter against 1, not the resolved user.Id. For
                    // that caller the filter widens to all same-named templates. For example, user
                    // 1 deleting "Cpu" also removes "Cpu" copies owned by users 5 and 9.
                    var templatesToDelete = db.AlertTemplates.
                        Include(alertTemplate => alertTemplate.ActionGroupEntity.EmailReceivers).
                        Where(t => (t.Id == id && t.UserId == user.Id) || (userId == 1 && t.Name == singleTemplate.Name)).
                        ToList();
                    foreach (var template in templatesToDelete)
                    {
                        if (template.AlertType == AlertType.MSActivityLog)
                        {
                            // The type-specific detail row is removed before its base
                            // AlertTemplate so that both deletions go out in one SaveChanges.
                            var entity =
                                db.ActivityLogAlertTemplates.
                                    SingleOrDefault(a => a.AlertTemplate.Id == template.Id);
                            if (entity != null)
                                db.ActivityLogAlertTemplates.Remove(entity);
                            db.AlertTemplates.Remove(template);
                            // The database deletion is committed before the remote calls. If
                            // deleting an Azure rule then throws, the rows are already gone and
                            // the exception is logged and rethrown.
                            db.SaveChanges();
                            // ResourceGroup is filled in by CreateOrUpdateAzureAlertRulesForOrg
                            // the first time the template is published. An empty value therefore
                            // means no rules were created, and the Azure side is left alone.
                            if (!template.ResourceGroup.IsNullOrEmpty())
                            {
                                // The callback runs once per organization reachable by the caller
                                // and gets that organization's item id. The service and settings
                                // are resolved for that organization on each call.
                                MicrosoftOnlineServiceUtils.ProcessActionForAllOrganizations(userId, (itemId, orgUserId) =>
                                    {
                                        var service =
                                            MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                                        service.DeleteAzureActivityLogAlert(settings, template.ResourceGroup, template.Name, template.ResourceType);
                                    });
                            }
                        }
                        else if (template.AlertType == AlertType.MSMetric)
                        {
                            var entity =
                               db.MetricAlertTemplates.Include(e => e.Criterias).
                                   SingleOrDefault(a => a.AlertTemplate.Id == template.Id);
                            if (entity != null)
                            {
                                // The criteria collection is emptied before the metric row is
                                // removed, so the child criteria rows are dropped with it.
                                entity.Criterias.Clear();
                                db.MetricAlertTemplates.Remove(entity);
                            }
                            db.AlertTemplates.Remove(template);
                            db.SaveChanges();
                            if (!template.ResourceGroup.IsNullOrEmpty())
                            {
                                MicrosoftOnlineServiceUtils.ProcessActionForAllOrganizations(userId, (itemId, orgUserId) =>
                                {
                                    var service =
                                        MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                                    service.DeleteAzureMetrisAlert(settings, template.ResourceGroup, template.Name, template.ResourceType);
                                });
                            }
                        }
                        else if (template.AlertType == AlertType.MSLogAlertAction)
                        {
                            var entity =
                               db.LogAlertActionTemplates.Include(t => t.SavedSearchEntity).
                                   SingleOrDefault(a => a.AlertTemplate.Id == template.Id);
                            if (entity != null)
                                db.LogAlertActionTemplates.Remove(entity);
                            db.AlertTemplates.Remove(template);
                            db.SaveChanges();
                            // Runs after SaveChanges. Until then, the removed log-alert row would
                            // still count as a reference to its saved search.
                            DeleteOrphanedSavedSearches(db);
                            if (!template.ResourceGroup.IsNullOrEmpty())
                            {
                                MicrosoftOnlineServiceUtils.ProcessActionForAllOrganizations(userId, (itemId, orgUserId) =>
                                {
                                    var service =
                                        MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                                    // Log-alert actions are deleted by template name only, with no
                                    // resource group or resource type, unlike the other two kinds.
                                    service.DeleteAzureAzureLogAlertAction(settings, template.Name);
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Matches by exact name among templates owned by the caller or by user id 1. When both
        /// exist, FirstOrDefault has no ordering, so which one is returned is not fixed by this
        /// query.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplateByName(int userId, string name)
        {
            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var user = MicrosoftOnlineServiceUtils.GetUser(userId);
                    return db.AlertTemplates.Include(alertTemplate => alertTemplate.ActionGroupEntity.EmailReceivers).
                        FirstOrDefault(t => t.Name == name && (t.UserId == 1 || t.UserId == user.Id));
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplateByName");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// The detail getters take the base AlertTemplate id, not the detail row's own key. They
        /// return null when that template is of a different kind.
        /// </summary>
        public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id)
        {
            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var result = db.ActivityLogAlertTemplates
                            .Include(alertTemplate => alertTemplate.AlertTemplate)
                            .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return result;
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ActivityLogAlertTemplate");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// Criterias is included so that callers reading Criterias[0] find the first criterion
        /// already loaded.
        /// </summary>
        public MetricAlertTemplate GetAzureMetricAlertTemplate(int id)
        {
            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var result = db.MetricAlertTemplates
                            .Include(alertTemplate => alertTemplate.AlertTemplate)
                            .Include(t => t.Criterias)
                            .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return result;
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_MetricAlertTemplate");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// The saved search is loaded with the row because its Id and Query are needed when the
        /// rule is published.
        /// </summary>
        public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id)
        {
            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var result = db.LogAlertActionTemplates
                            .Include(alertTemplate => alertTemplate.AlertTemplate)
                            .Include(t => t.SavedSearchEntity)
                            .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return result;
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_LogAlertActionTemplate");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds one page of templates of all three kinds for the user, filters and sorts them in
        /// memory, and reports the total count before paging.
        /// </summary>
        public AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId,
            string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows)
        {
            var result = new AzureAlertTemplatesPaged();

            try
            {
                var user = MicrosoftOnlineServiceUtils.GetUser(userId);

                using (var db = new EnterpriseServerContext())
                {
                    // Each ToList runs its own query, and Union then merges the three lists in
                    // memory with default equality for AlertTemplate.
                    var alrertGroups = db.ActivityLogAlertTemplates.Where(template => template.AlertTemplate.UserId == user.Id).
                        Select(template =>
                            template.AlertTemplate).Include(template => template.ActionGroupEntity.EmailReceivers).ToList().
                        Union(db.MetricAlertTemplates.Where(template => template.AlertTemplate.UserId == user.Id).
                            Select(template =>
                                template.AlertTemplate).Include(template => template.ActionGroupEntity.EmailReceivers).ToList()).
                        Union(db.LogAlertActionTemplates.Where(template => template.AlertTemplate.UserId == user.Id).
                            Select(template =>
                                template.AlertTemplate).Include(template => template.ActionGroupEntity.EmailReceivers).ToList()).ToList();

                    // The filter runs on the in-memory list, so its string matching follows .NET
                    // rules rather than database collation.
                    var filteredTemplates = this.FilterAlertTemplated(alrertGroups, filterColumn, filterValue).ToList();

                    // For other users, filtered templates owned by user id 1 are appended unless
                    // the user already has one with the same name. A user copy "Cpu" therefore
                    // hides the user-1 "Cpu".
                    if (user.Id != 1)
                    {
                        var commonTemplates = this.FilterAlertTemplated(
                            db.ActivityLogAlertTemplates.Where(template => template.AlertTemplate.UserId == 1).
                                Select(template => template.AlertTemplate).Include(template => template.ActionGroupEntity.EmailReceivers).ToList().
                            Union(db.MetricAlertTemplates.Where(template => template.AlertTemplate.UserId == 1).
                                Select(template => template.AlertTemplate).Include(template => template.ActionGroupEntity.EmailReceivers).ToList()).
                            Union(db.LogAlertActionTemplates.Where(template => template.AlertTemplate.UserId == 1).
                                Select(template => template.AlertTemplate).Include(template => template.ActionGroupEntity.EmailReceivers).ToList()),
                            filterColumn, filterValue).ToList().
                            Where(t => filteredTemplates.All(ft => t.Name != ft.Name)).AsQueryable();
                        filteredTemplates.AddRange(commonTemplates);
                    }

                    // Skip and Take run after sorting. For example, startRow 10 and maximumRows 5
                    // give items 11 to 15 of the sorted list, or fewer near the end.
                    var pagedTemplates = this.SortAlertTemplated(filteredTemplates.AsQueryable(),
                            sortColumn).Skip(startRow).Take(maximumRows).ToArray();

                    result.AlertTemplatesPage = pagedTemplates.ToArray();
                    // RecordsCount is the number of filtered rows including the appended user-1
                    // templates, not the size of the page, so a pager can work out the page count.
                    result.RecordsCount = filteredTemplates.Count;
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Works out how far a template is deployed. With an item id it checks that one
        /// organization; with 0 it checks every organization the user reaches. The state
        /// accumulated on the loaded template is then returned along with its resource group. A
        /// missing template yields NoPublished and a null resource group.
        /// </summary>
        public PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers)
        {
            var result = new PublishingResult()
            {
                PublishingType = PublishingType.NoPublished
            };

            using (var db = new EnterpriseServerContext())
            {
                var template = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers).
                    FirstOrDefault(t => t.Id == templateId);

                if (template != null)
                {
                    // Only the single-organization path asks CheckPublishingType to fill
                    // ResourceId from an existing rule, and ResourceGroup below is derived from
                    // that value.
                    if (itemId > 0)
                    {
                        CheckPublishingType(itemId, template, true, onlyActiveUsers);
                    }
                    else
                    {
                        MicrosoftOnlineServiceUtils.ProcessActionForAllOrganizations(userId, (orgItemId, packageUserId) =>
                        {
                            CheckPublishingType(orgItemId, template, false, onlyActiveUsers);
                        });
                    }
                    result.PublishingType = template.PublishingType;
                    // Azure resource ids have the form
                    // "/subscriptions/{sub}/resourceGroups/{group}/providers/...". Splitting on
                    // '/' puts the group at index 4, because the leading slash produces an empty
                    // first element. For example
                    // "/subscriptions/s1/resourceGroups/rg1/providers/x" gives "rg1".
                    result.ResourceGroup = template.ResourceId?.Split('/')[4];
                }
            }
            return result;
        }

        /// <summary>
        /// Updates alertTemplate.PublishingType for one organization by comparing its resources of
        /// the template's type with its existing alert rules. The state builds up across calls:
        /// NoPublished, AllPublished, PartialPublished, or PublishedInMultipleAcc when
        /// organizations disagree. Rules are matched by the name "{template name}-{resource
        /// NameNormalized}".
        /// </summary>
        private static void CheckPublishingType(int itemId, AlertTemplate alertTemplate, bool onlyOneOrg, bool onlyActiveUsers = false)
        {
            try
            {
                // When onlyActiveUsers is set, an organization counts only if its package owner
                // has a template with the same name. Otherwise the organization is skipped and the
                // state is left unchanged.
                if (onlyActiveUsers)
                {
                    var userId = GetOwnerIdForOrganization(itemId);

                    using (var db = new EnterpriseServerContext())
                    {
                        if (!db.AlertTemplates.Any(t => t.UserId == userId && t.Name == alertTemplate.Name))
                        {
                            return;
                        }
                    }
                }

                var msService =
                    MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                if (msService == null)
                {
                    return;
                }
                var azureResources = msService.GetAzureResources(settings);
                var alertRules = msService.GetAzureAlertRules(settings);

                // The resource id comes from the first rule whose name starts with the template
                // name plus "-", or null if there is none.
                if (onlyOneOrg)
                {
                    alertTemplate.ResourceId = alertRules.FirstOrDefault(ar => ar.Name.StartsWith(alertTemplate.Name + "-"))?.ResourceId;
                }

                // Resource types are compared case-insensitively. An organization with no resource
                // of the type leaves the state untouched instead of counting as unpublished.
                var typeResources = azureResources.Where(r => r.Type.Equals(alertTemplate.ResourceType, StringComparison.OrdinalIgnoreCase))
                        .ToList();
                if (!typeResources.Any())
                {
                    return;
                }

                // Every resource needs a rule. For example, with template "Cpu" and resources vm1
                // and vm2, the rules "Cpu-vm1" and "Cpu-vm2" must both exist.
                if (typeResources.All(r =>
                    alertRules.Any(ar => ar.Name == alertTemplate.Name + "-" + r.NameNormalized)))
                {
                    // A full match only sets AllPublished from NoPublished or AllPublished. An
                    // earlier PartialPublished or PublishedInMultipleAcc is kept, so one fully
                    // published organization cannot hide a partial one checked before it.
                    if (alertTemplate.PublishingType == PublishingType.NoPublished ||
                        alertTemplate.PublishingType == PublishingType.AllPublished)
                    {
                        alertTemplate.PublishingType = PublishingType.AllPublished;
                    }
                }
                else
                {
                    // On a partial match, NoPublished or PartialPublished becomes
                    // PartialPublished. If an earlier organization was fully published, the mix
                    // becomes PublishedInMultipleAcc. For example, AllPublished followed by a
                    // partial organization gives PublishedInMultipleAcc.
                    if (alertTemplate.PublishingType == PublishingType.NoPublished ||
                        alertTemplate.PublishingType == PublishingType.PartialPublished)
                    {
                        alertTemplate.PublishingType = PublishingType.PartialPublished;
                    }
                    else
                    {
                        alertTemplate.PublishingType = PublishingType.PublishedInMultipleAcc;
                    }
                }
            }
            catch (Exception ex)
            {
                // An error whose message contains this authorization text is swallowed, so that
                // organization is skipped and the state is left as it was. Any other error
                // propagates to the caller.
                if (!ex.Message.Contains("does not have authorization to perform action"))
                    throw;
            }
        }

        /// <summary>
        /// Resolves the user id that owns the package the organization belongs to.
        /// </summary>
        private static int GetOwnerIdForOrganization(int itemId)
        {
            var org = OrganizationController.GetOrganization(itemId, false);
            var package = PackageController.GetPackage(org.PackageId);
            var userId = package.UserId;
            return userId;
        }

        /// <summary>
        /// sortColumnWithWay is a column name with an optional " DESC" suffix. Null, empty or
        /// unknown columns fall back to ascending by Name.
        /// </summary>
        private IQueryable<AlertTemplate> SortAlertTemplated(IQueryable<AlertTemplate> templates, string sortColumnWithWay)
        {
            if (!string.IsNullOrEmpty(sortColumnWithWay))
            {
                var sortColumn = sortColumnWithWay;
                // The EndsWith test does not need the space, but the regex removes only " DESC" at
                // the end. "NameDESC" is therefore left whole, matches no case, and sorts
                // ascending by Name.
                var isDescending = sortColumn.EndsWith("DESC");
                if (isDescending)
                    sortColumn = Regex.Replace(sortColumn, " DESC$", "");

                switch (sortColumn.ToLower())
                {
                    case "name":
                        return isDescending ? templates.OrderByDescending(t => t.Name) : templates.OrderBy(t => t.Name);
                    case "resourcetype":
                        return isDescending ? templates.OrderByDescending(t => t.ResourceType) : templates.OrderBy(t => t.ResourceType);
                    case "alerttype":
                        return isDescending ? templates.OrderByDescending(t => t.AlertType) : templates.OrderBy(t => t.AlertType);
                    default:
                        break;
                }
            }

            return templates.OrderBy(t => t.Name);
        }

        /// <summary>
        /// Returns the input unchanged when the column or the value is missing, or when the column
        /// is unknown. The matching is deferred and runs when the caller enumerates the result.
        /// </summary>
        private IEnumerable<AlertTemplate> FilterAlertTemplated(IEnumerable<AlertTemplate> templates, string filterColumn, string filterValue)
        {

            if (string.IsNullOrEmpty(filterColumn) || string.IsNullOrEmpty(filterValue))
            {
                return templates;
            }

            switch (filterColumn.ToLower())
            {
                case "name":
                    // string.Contains here is an ordinal, case-sensitive test, so filtering on
                    // "cpu" does not match "Cpu". A template with a null Name or ResourceType
                    // would throw here.
                    return templates.Where(t => t.Name.Contains(filterValue));
                case "resourcetype":
                    return templates.Where(t => t.ResourceType.Contains(filterValue));
                case "alerttype":
                    // Enum.TryParse accepts member names such as "MSMetric" and numeric strings. A
                    // value that does not parse turns off the filter rather than returning
                    // nothing.
                    if (Enum.TryParse(filterValue, out AlertType alertType))
                    {
                        return templates.Where(t => t.AlertType == alertType);
                    }
                    return templates;
                default:
                    return templates;
            }
        }

        /// <summary>
        /// Gathers the distinct Azure resource types found in the user's organizations that have a
        /// tenant and subscription id. An item id of 0 means all organizations.
        /// </summary>
        public string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId)
        {
            var resourceTypes = new List<string>();
            try
            {
                var user = MicrosoftOnlineServiceUtils.GetUser(userId);
                var packages = PackageController.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        if (itemId == 0 || org.Id == itemId)
                        {
                            var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                            var subscritionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                            // An organization is queried only if it has O365 settings, a tenant id
                            // and a non-empty Azure subscription id; any other organization is
                            // skipped without a call.
                            if (settings != null && settings.TenantId != null && !string.IsNullOrEmpty(subscritionId))
                            {
                                AzureSubscriptionsController.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices msService);
                                foreach (var resource in msService.GetAzureResources(settings))
                                {
                                    if (!resourceTypes.Contains(resource.Type))
                                    {
                                        resourceTypes.Add(resource.Type);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error is logged and ends the scan, but the method still returns the types
                // collected before the failure instead of throwing.
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ResourceTypes");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
            }
            // Sorted with the default string comparer so the caller gets a stable order.
            return resourceTypes.OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// Returns the metric definitions for the resource type from the first eligible
        /// organization whose service returns a non-null list. If there is none, or an error is
        /// logged, an empty array is returned.
        /// </summary>
        public MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType)
        {
            try
            {
                var user = MicrosoftOnlineServiceUtils.GetUser(userId);
                var packages = PackageController.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        if (itemId == 0 || org.Id == itemId)
                        {
                            var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                            var subscritionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                            if (settings != null && settings.TenantId != null && !string.IsNullOrEmpty(subscritionId))
                            {
                                AzureSubscriptionsController.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices msService);
                                var definitions = msService.GetAzureMetricDefinitions(settings, resourceType);
                                if (definitions != null)
                                {
                                    return definitions.ToArray();
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_MetricDefinitions");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
            }
            return new MetricDefinition[0];
        }

        /// <summary>
        /// Lists the user's organizations that have a tenant and subscription as "id|name" strings,
        /// for example "7|Alpha", sorted by name.
        /// </summary>
        public string[] GetAzureTenants(int userId)
        {
            var tenants = new List<string>();
            try
            {
                var user = MicrosoftOnlineServiceUtils.GetUser(userId);
                var packages = PackageController.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                        var subscritionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                        if (settings != null && settings.TenantId != null && !string.IsNullOrEmpty(subscritionId))
                        {
                            tenants.Add(string.Format("{0}|{1}", org.Id, org.Name));
                        }
                    }
                }
                // Sorting uses the segment after the first '|', so a name that itself contains '|'
                // sorts only by its part before the next '|'.
                tenants = tenants.OrderBy(s => s.Split('|')[1]).ToList();
                if (tenants.Count > 1)
                {
                    // The "0|All Tenants" entry is added only when there are two or more tenants.
                    // Its id 0 matches the itemId == 0 "all organizations" convention used by the
                    // other methods.
                    tenants.Insert(0, "0|All Tenants");
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Tenants");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
            }
            return tenants.ToArray();
        }

        /// <summary>
        /// Creates or updates an activity-log template. A templateId of 0 creates one. An existing
        /// template owned by another user is copied under the caller instead of being changed. The
        /// caller's own template is updated and its changes are copied to same-named templates. An
        /// unknown templateId throws.
        /// </summary>
        public AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, 
            string resourceType, string name, string description, string emailAddresses, string category, string operationName, 
            string eventLevel, string status, string caller)
        {
            if(name.IsNullOrEmpty())
            {
                throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);
            }

            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_ActivityLogAlertTemplate");
            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var user = MicrosoftOnlineServiceUtils.GetUser(userId);

                    // The action group is resolved and saved before the template changes. It may
                    // be an existing group shared with other templates or a new one.
                    var actionGroup = this.GetActivityGroup(db, emailAddresses, templateId);

                    ActivityLogAlertTemplate alertTemplate;
                    var updateCustomersTemplates = false;
                    if (templateId == 0)
                    {
                        alertTemplate = new ActivityLogAlertTemplate()
                        {
                            AlertTemplate = new AlertTemplate()
                        };
                    }
                    else
                    {
                        alertTemplate = db.ActivityLogAlertTemplates.
                            Include(t => t.AlertTemplate).
                            SingleOrDefault(t => t.AlertTemplate.Id == templateId);
                        if (alertTemplate == null)
                        {
                            throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");
                        }
                        else if (alertTemplate.AlertTemplate.UserId != user.Id)
                        {
                            // A new entity is built, so the other user's row stays untouched and
                            // the caller gets an own template with the given name.
                            alertTemplate = new ActivityLogAlertTemplate()
                            {
                                AlertTemplate = new AlertTemplate()
                            };
                        }
                        else
                        {
                            // Only an in-place update of the caller's own template spreads its
                            // changes to other templates of the same name.
                            updateCustomersTemplates = true;
                        }
                    }
                    alertTemplate.Category = category;
                    alertTemplate.OperationName = operationName;
                    alertTemplate.Level = eventLevel;
                    alertTemplate.Status = status;
                    alertTemplate.Caller = caller;
                    alertTemplate.AlertTemplate.Description = description;
                    alertTemplate.AlertTemplate.Enabled = enable;
                    alertTemplate.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                    alertTemplate.AlertTemplate.UserId = user.Id;
                    alertTemplate.AlertTemplate.Name = name;
                    alertTemplate.AlertTemplate.ResourceType = resourceType;
                    alertTemplate.AlertTemplate.ActionGroupEntity = actionGroup;
                    alertTemplate.AlertTemplate.AlertType = AlertType.MSActivityLog;

                    // A zero Id means the entity is new, both for templateId 0 and for the copy. A
                    // tracked existing row only needs SaveChanges.
                    if (alertTemplate.AlertTemplate.Id == 0)
                    {
                        db.ActivityLogAlertTemplates.Add(alertTemplate);
                    }
                    // The template must be saved with its action group before the orphan cleanup.
                    // Otherwise a group just created and saved by GetActivityGroup would look
                    // unreferenced and be deleted.
                    db.SaveChanges();
                    if (updateCustomersTemplates)
                    {
                        UpdateCustomersActivityLogTemplates(db, alertTemplate);
                    }
                    this.DeleteOrphanedActionGroups(db);
                    return alertTemplate.AlertTemplate;
                }
            }
            catch (Exception ex)
            {
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Metric counterpart of the activity-log method with the same create, copy and update
        /// branches. Only the first entry of metricCriterias is used, so an empty array throws
        /// IndexOutOfRangeException, which is logged and rethrown.
        /// </summary>
        public AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, 
            string resourceType, string name, string description, string emailAddresses, 
            int severity, string evaluationFrequency, string windowSize, 
            MetricCriteriaEntity[] metricCriterias)
        {
            if (name.IsNullOrEmpty())
            {
                throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);
            }

            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_MetricAlertTemplate");
            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var user = MicrosoftOnlineServiceUtils.GetUser(userId);

                    var actionGroup = this.GetActivityGroup(db, emailAddresses, templateId);

                    MetricAlertTemplate alertTemplate;
                    var updateCustomersTemplates = false;
                    if (templateId == 0)
                    {
                        alertTemplate = new MetricAlertTemplate()
                        {
                            AlertTemplate = new AlertTemplate(),
                            Criterias = new List<MetricCriteriaEntity>() { new MetricCriteriaEntity() }
                        };
                        // The new criterion points back to its template so that both rows are
                        // inserted together and linked.
                        alertTemplate.Criterias[0].MetricAlertTemplate = alertTemplate;
                    }
                    else
                    {
                        alertTemplate = db.MetricAlertTemplates.
                            Include(t => t.AlertTemplate.ActionGroupEntity).
                            Include(t => t.Criterias).
                            SingleOrDefault(t => t.AlertTemplate.Id == templateId);
                        if (alertTemplate == null)
                        {
                            throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");
                        }
                        else if (alertTemplate.AlertTemplate.UserId != user.Id)
                        {
                            alertTemplate = new MetricAlertTemplate()
                            {
                                AlertTemplate = new AlertTemplate(),
                                Criterias = new List<MetricCriteriaEntity>() { new MetricCriteriaEntity() }
                            };
                            alertTemplate.Criterias[0].MetricAlertTemplate = alertTemplate;
                        }
                        else
                        {
                            updateCustomersTemplates = true;
                        }
                    }
                    alertTemplate.Severity = severity;
                    alertTemplate.EvaluationFrequency = evaluationFrequency;
                    alertTemplate.WindowSize = windowSize;
                    alertTemplate.AlertTemplate.Description = description;
                    alertTemplate.AlertTemplate.Enabled = enable;
                    alertTemplate.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                    alertTemplate.AlertTemplate.UserId = user.Id;
                    alertTemplate.AlertTemplate.Name = name;
                    alertTemplate.AlertTemplate.ResourceType = resourceType;
                    alertTemplate.AlertTemplate.ActionGroupEntity = actionGroup;
                    alertTemplate.AlertTemplate.AlertType = AlertType.MSMetric;
                    alertTemplate.Criterias[0].Id = 1;
                    // Values are copied field by field into the existing first criterion, so an
                    // update edits that row in place instead of replacing it.
                    alertTemplate.Criterias[0].MetricName = metricCriterias[0].MetricName;
                    alertTemplate.Criterias[0].MetricNameSpace = metricCriterias[0].MetricNameSpace;
                    alertTemplate.Criterias[0].Operator = metricCriterias[0].Operator;
                    alertTemplate.Criterias[0].Aggregation = metricCriterias[0].Aggregation;
                    alertTemplate.Criterias[0].Threshold = metricCriterias[0].Threshold;

                    if (alertTemplate.AlertTemplate.Id == 0)
                    {
                        db.MetricAlertTemplates.Add(alertTemplate);
                    }
                    db.SaveChanges();
                    if (updateCustomersTemplates)
                    {
                        UpdateCustomersMetricTemplates(db, alertTemplate);
                    }
                    this.DeleteOrphanedActionGroups(db);
                    return alertTemplate.AlertTemplate;
                }
            }
            catch (Exception ex)
            {
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Log-search counterpart with the same branches. It also resolves a saved search for the
        /// query, and the resource type is fixed to Log Analytics workspaces.
        /// </summary>
        public AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable,
            bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses,
            string savedSearchQuery, string savedSearchId, string thresholdOperator, int thresholdValue,
            string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan)
        {
            if (name.IsNullOrEmpty())
            {
                throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);
            }

            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_LogAlertActionTemplate");
            try
            {
                // Log alerts always target workspaces, whatever the caller sends.
                // CreateOrUpdateAzureAlertRulesForOrg uses this type to pick the resources.
                var resourceType = "Microsoft.OperationalInsights/workspaces";

                using (var db = new EnterpriseServerContext())
                {
                    var user = MicrosoftOnlineServiceUtils.GetUser(userId);

                    var actionGroup = this.GetActivityGroup(db, emailAddresses, templateId);

                    // Resolved before the template is loaded. A changed query may edit a saved
                    // search in place or create a new one, as GetSavedSearchEntity decides.
                    var savedSearch = this.GetSavedSearchEntity(db, savedSearchQuery, savedSearchId);

                    LogAlertActionTemplate alertTemplate;
                    var updateCustomersTemplates = false;
                    if (templateId == 0)
                    {
                        alertTemplate = new LogAlertActionTemplate()
                        {
                            AlertTemplate = new AlertTemplate()
                        };
                    }
                    else
                    {
                        alertTemplate = db.LogAlertActionTemplates.
                            Include(t => t.AlertTemplate.ActionGroupEntity).
                            Include(t => t.SavedSearchEntity).
                            SingleOrDefault(t => t.AlertTemplate.Id == templateId);
                        if (alertTemplate == null)
                        {
                            throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");
                        }
                        else if (alertTemplate.AlertTemplate.UserId != user.Id)
                        {
                            alertTemplate = new LogAlertActionTemplate()
                            {
                                AlertTemplate = new AlertTemplate()
                            };
                        }
                        else
                        {
                            updateCustomersTemplates = true;
                        }
                    }

                    alertTemplate.Severity = severity;
                    alertTemplate.Interval = scheduleInterval;
                    alertTemplate.QueryTimeSpan = scheduleQueryTimeSpan;
                    alertTemplate.ThresholdOperator = thresholdOperator;
                    alertTemplate.ThresholdValue = thresholdValue;
                    alertTemplate.Severity = severity;
                    alertTemplate.CustomEmailSubject = customEmailSubject;
                    alertTemplate.SavedSearchEntity = savedSearch;

                    alertTemplate.AlertTemplate.Description = description;
                    alertTemplate.AlertTemplate.Enabled = enable;
                    alertTemplate.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                    alertTemplate.AlertTemplate.UserId = user.Id;
                    alertTemplate.AlertTemplate.Name = name;
                    alertTemplate.AlertTemplate.ResourceType = resourceType;
                    alertTemplate.AlertTemplate.ActionGroupEntity = actionGroup;
                    alertTemplate.AlertTemplate.AlertType = AlertType.MSLogAlertAction;

                    if (alertTemplate.AlertTemplate.Id == 0)
                    {
                        db.LogAlertActionTemplates.Add(alertTemplate);
                    }
                    db.SaveChanges();
                    if (updateCustomersTemplates)
                    {
                        UpdateCustomersLogAlertActionTemplates(db, alertTemplate);
                    }
                    // Both cleanups run after the template is saved, so a group or search that
                    // this template stopped using is removed, while the ones it now uses are kept.
                    this.DeleteOrphanedActionGroups(db);
                    this.DeleteOrphanedSavedSearches(db);

                    return alertTemplate.AlertTemplate;
                }
            }
            catch (Exception ex)
            {
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Deletes every saved search that no log-alert template references, and commits at once.
        /// </summary>
        private void DeleteOrphanedSavedSearches(EnterpriseServerContext db)
        {
            var entities = from g in db.SavedSearchEntities
                           where db.LogAlertActionTemplates.All(t => g.Id != t.SavedSearchEntity.Id)
                           select g;
            db.SavedSearchEntities.RemoveRange(entities);
            db.SaveChanges();

        }

        /// <summary>
        /// Picks the saved search for a query. Without an id, it reuses one whose QueryHash equals
        /// that of a fresh entity holding the query, or adds that fresh entity. With an id, it
        /// reuses the entity when the query is unchanged, edits it in place when one template uses
        /// it, or otherwise adds a new one.
        /// </summary>
        private SavedSearchEntity GetSavedSearchEntity(EnterpriseServerContext db, string query, string id)
        {
            var newSavedSearch = new SavedSearchEntity()
            {
                Query = query,
                Id = Guid.NewGuid().ToString().ToLower()
            };
            // New entities get a lowercased new GUID as id, so no caller supplies the key of a
            // created search.
            if (string.IsNullOrEmpty(id))
            {
                var existedSavedSearch = db.SavedSearchEntities.FirstOrDefault(s => s.QueryHash == newSavedSearch.QueryHash);
                if (existedSavedSearch != null)
                {
                    return existedSavedSearch;
                }
                db.SavedSearchEntities.Add(newSavedSearch);
                db.SaveChanges();

                return newSavedSearch;
            }
                
            var entity = db.SavedSearchEntities.SingleOrDefault(s => s.Id == id);
            // The query comparison ignores case, so "Heartbeat" and "heartbeat" keep the existing
            // search.
            if (entity != null && entity.Query.Equals(query, StringComparison.OrdinalIgnoreCase))
            {
                return entity;
            }
            // A search shared by several templates is not edited. For example, with id "s1" used
            // by 2 templates and a changed query, useCount is 2 and a new search is created for
            // the caller.
            var useCount = db.LogAlertActionTemplates.Include(a => a.SavedSearchEntity).Count(a => a.SavedSearchEntity.Id == id);
            if (entity != null && useCount == 1)
            {
                entity.Query = query;
                db.SaveChanges();
                return entity;
            }
                
            // This point is also reached when the id matches no entity, so an unknown id results
            // in a new search instead of an error.
            db.SavedSearchEntities.Add(newSavedSearch);
            db.SaveChanges();

            return newSavedSearch;
        }

        /// <summary>
        /// Publishes the template's rules to one organization, or with itemId 0 to every
        /// organization reachable by user id 1. One database context is shared across all of them.
        /// A failure logs and rethrows, and the organizations processed before it keep their rules.
        /// </summary>
        public void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, int alertTemplateId, string locationForNewResourceGroup)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATEORUPDATE_AZURE_AlertRule");
            TaskManager.WriteParameter("resourceGroup", resourceGroup);

            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    if (itemId > 0)
                    {
                        CreateOrUpdateAzureAlertRulesForOrg(itemId, resourceGroup, alertTemplateId, locationForNewResourceGroup, db, 0);
                    }
                    else
                    {
                        // In this path each organization gets its owning user id, so the helper
                        // publishes that user's same-named template instead of the given one.
                        MicrosoftOnlineServiceUtils.ProcessActionForAllOrganizations(1, (int orgItemId, int orgUserId) =>
                        {
                            CreateOrUpdateAzureAlertRulesForOrg(orgItemId, resourceGroup, alertTemplateId, locationForNewResourceGroup, db, orgUserId);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Publishes one organization's rules: one rule per Azure resource whose type matches the
        /// template. Each rule is named "{name}-{resource NameNormalized}", so template "Cpu" on
        /// resource "vm1" gives "Cpu-vm1". An unknown organization throws, and an unknown template
        /// id does nothing.
        /// </summary>
        private static void CreateOrUpdateAzureAlertRulesForOrg(int itemId, string resourceGroup,
            int alertTemplateId, string locationForNewResourceGroup, EnterpriseServerContext db, int userIdForEachNextOrg)
        {
            var org =
                OrganizationController.GetOrganization(itemId);
            if (org == null)
            {
                throw new ApplicationException("Organization not found");
            }
            var mosServiceId =
                MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId);
            var settings =
                OrganizationController.GetOrganizationO365Settings(itemId);
            var msService = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0);

            var alertTemplate = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers).
                SingleOrDefault(t => t.Id == alertTemplateId);
            if (alertTemplate != null)
            {
                var userAlertTemplate = alertTemplate;
                // A user with no template of that name is skipped. Organizations are matched to
                // templates by name, not by id.
                if (userIdForEachNextOrg > 0)
                {
                    var templateName = alertTemplate.Name;
                    userAlertTemplate = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers).
                        SingleOrDefault(t => t.Name == templateName && t.UserId == userIdForEachNextOrg);
                    if (userAlertTemplate == null)
                        return;
                    // The resource group is stored only the first time. After that, the saved
                    // group is used even if a different one is passed. DeleteAzureAlertTemplate
                    // relies on this field being set to decide whether remote rules exist.
                    if (string.IsNullOrEmpty(userAlertTemplate.ResourceGroup))
                    {
                        userAlertTemplate.ResourceGroup = resourceGroup;
                        db.SaveChanges();
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(alertTemplate.ResourceGroup))
                    {
                        alertTemplate.ResourceGroup = resourceGroup;
                        db.SaveChanges();
                    }
                }
                // The resource type comparison ignores case. With no matching resource nothing is
                // published, and the empty-email check below is never reached.
                var resources = msService.GetAzureResources(settings).Where(
                    r => r.Type.Equals(userAlertTemplate.ResourceType, StringComparison.OrdinalIgnoreCase))
                    .ToArray();

                foreach (var resource in resources)
                {
                    // With at least one matching resource, a template without email addresses
                    // stops the whole run with an error that names the organization.
                    if (string.IsNullOrEmpty(userAlertTemplate.EmailAddresses))
                    {
                        throw new ApplicationException("Email addresses is empty for Organization '" + org.Name + "'");
                    }
                    // The action group is created or updated in the template's resource group, and
                    // its Azure resource id is passed on to the rule so alerts go to those
                    // receivers.
                    var actionGroupEntity = msService.CreateOrUpdateAzureEmailActionGroup(settings, userAlertTemplate.ResourceGroup, 
                        locationForNewResourceGroup, userAlertTemplate.ActionGroupEntity);
                    if (userAlertTemplate.AlertType == AlertType.MSActivityLog)
                    {
                        // For all three kinds, the type-specific settings are read from the
                        // template with alertTemplateId, while name, description, enabled state
                        // and resource group come from the per-user template chosen above.
                        var entity =
                            db.ActivityLogAlertTemplates.
                                Include(t => t.AlertTemplate).
                                FirstOrDefault(t => t.AlertTemplate.Id == alertTemplateId);
                        if (entity != null)
                        {
                            msService.CreateOrUpdateAzureActivityLogAlert(settings, userAlertTemplate.ResourceGroup, locationForNewResourceGroup,
                                userAlertTemplate.Name + "-" + resource.NameNormalized, userAlertTemplate.Description, resource.Id,
                                entity.GetAlertCategory(), entity.OperationName, entity.GetAlertEventLevel(),
                                entity.GetAlertStatus(), entity.Caller, actionGroupEntity.ResourceId,
                                userAlertTemplate.Enabled);
                        }
                    }
                    else if (userAlertTemplate.AlertType == AlertType.MSMetric)
                    {
                        var entity =
                            db.MetricAlertTemplates.
                            Include(t => t.AlertTemplate).
                            Include(t => t.Criterias).
                            FirstOrDefault(t => t.AlertTemplate.Id == alertTemplateId);
                        if (entity != null)
                        {
                            // Only the first stored criterion is sent, with an empty dimension
                            // list, so the rule applies across the whole resource.
                            msService.CreateOrUpdateAzureMetricAlert(settings, userAlertTemplate.ResourceGroup, locationForNewResourceGroup,
                                userAlertTemplate.Name + "-" + resource.NameNormalized, userAlertTemplate.Description,
                                resource.Id, actionGroupEntity.ResourceId, userAlertTemplate.Enabled, entity.Severity, entity.EvaluationFrequency, entity.WindowSize,
                                new MetricCriteria[] {
                                    new MetricCriteria()
                                    {
                                        Name = entity.Criterias[0].Name,
                                        MetricName = entity.Criterias[0].MetricName,
                                        MetricNamespace = entity.Criterias[0].MetricNameSpace,
                                        Operator = entity.Criterias[0].Operator,
                                        Threshold = entity.Criterias[0].Threshold,
                                        TimeAggregation = entity.Criterias[0].Aggregation,
                                        Dimensions = new MetricDimension[]{}
                                    }
                                });
                        }
                    }
                    else if (userAlertTemplate.AlertType == AlertType.MSLogAlertAction)
                    {
                        var entity =
                            db.LogAlertActionTemplates.Include(t => t.SavedSearchEntity).
                                Include(t => t.AlertTemplate).
                                FirstOrDefault(t => t.AlertTemplate.Id == alertTemplateId);
                        if (entity != null)
                        {
                            // Log-search rules take the workspace resource id together with the
                            // saved search id and query. The query runs on the schedule set by
                            // Interval and QueryTimeSpan.
                            msService.CreateOrUpdateAzureLogAlertAction(settings, resource.Id,
                                userAlertTemplate.Name + "-" + resource.NameNormalized, userAlertTemplate.Description,
                                entity.ThresholdOperator, entity.ThresholdValue, actionGroupEntity.ResourceId, entity.CustomEmailSubject, entity.Severity,
                                entity.SavedSearchEntity.Id, entity.SavedSearchEntity.Query,
                                entity.Interval, entity.QueryTimeSpan, userAlertTemplate.Enabled);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every action group that no alert template references. The receivers are cleared
        /// first so their rows are removed too. The query is enumerated again by RemoveRange.
        /// </summary>
        private void DeleteOrphanedActionGroups(EnterpriseServerContext db)
        {
            var entities = from g in db.ActionGroups.Include(a => a.EmailReceivers)
                           where db.AlertTemplates.All(t => g.Id != t.ActionGroupEntity.Id)
                           select g;
            foreach (var entity in entities)
            {
                entity.EmailReceivers.Clear();
            }
            db.ActionGroups.RemoveRange(entities);
            db.SaveChanges();
        }

        /// <summary>
        /// Turns a list of email addresses into an action group. It returns null for an empty
        /// string. It reuses any group with exactly the same set of receivers. It rewrites the
        /// existing template's group when that template is its only user. Otherwise it creates and
        /// saves a new group.
        /// </summary>
        public ActionGroupEntity GetActivityGroup(EnterpriseServerContext db, string emailAddresses, int existingTemplateId)
        {
            if (string.IsNullOrEmpty(emailAddresses))
            {
                return null;
            }

            // Addresses may be separated by ';' or ','. For example "A; B,C" gives ["A","B","C"].
            // An entry made only of spaces is kept as an empty string after Trim.
            var addresses = emailAddresses.Split(new string[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Trim()).ToArray();
            var addressesCount = addresses.Length;

            // A group matches when its receiver count equals the number of addresses and each
            // receiver is in the list, regardless of order. One group can therefore be shared by
            // many templates.
            var existedActionGroup = db.ActionGroups.Include(a => a.EmailReceivers).FirstOrDefault(
                ag => ag.EmailReceivers.Count == addressesCount && ag.EmailReceivers.All(r => addresses.Contains(r.EmailAddress)));
            if (existedActionGroup != null)
            {
                return existedActionGroup;
            }
            if (existingTemplateId != 0)
            {
                var existingTemplateGroup = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers).SingleOrDefault(t => t.Id == existingTemplateId && t.ActionGroupEntity != null);
                if (existingTemplateGroup != null)
                {
                    // The group is edited in place only when exactly one template references it,
                    // so no other template's receivers change.
                    if (db.AlertTemplates.Count(t => t.ActionGroupEntity != null && t.ActionGroupEntity.Id == existingTemplateGroup.ActionGroupEntity.Id) == 1)
                    {
                        var actionGroup = existingTemplateGroup.ActionGroupEntity;
                        existingTemplateGroup.ActionGroupEntity.EmailReceivers.Clear();
                        existingTemplateGroup.ActionGroupEntity.EmailReceivers.AddRange(
                            addresses.Select(a => new EmailReceiver()
                            {
                                EmailAddress = a,
                                ActionGroupEntity = actionGroup,
                                ActionGroupEntityId = actionGroup.Id
                            }));
                        db.SaveChanges();
                        return actionGroup;
                    }
                }
            }

            // Receivers link to the new group through the navigation property; the key is filled
            // in by the database when the group is inserted.
            var newActionGroup = new ActionGroupEntity();
            newActionGroup.EmailReceivers = addresses.Select(a => new EmailReceiver()
            {
                EmailAddress = a,
                ActionGroupEntity = newActionGroup
            }).ToList();

            db.ActionGroups.Add(newActionGroup);
            db.SaveChanges();

            return newActionGroup;
        }

        /// <summary>
        /// Copies an edited activity-log template's settings to every other template with the same
        /// name, whatever its owner. The action group and resource group are not copied, so each
        /// copy keeps its own receivers and placement.
        /// </summary>
        private void UpdateCustomersActivityLogTemplates(EnterpriseServerContext db, ActivityLogAlertTemplate activityLogAlertTemplate)
        {
            var customerTemplates =
                            db.ActivityLogAlertTemplates.
                            Include(t => t.AlertTemplate.ActionGroupEntity).
                            Where(t => t.AlertTemplate.Name == activityLogAlertTemplate.AlertTemplate.Name && t.AlertTemplate.Id != activityLogAlertTemplate.AlertTemplate.Id);
            var needUpdate = false;
            foreach (var template in customerTemplates)
            {
                template.Category = activityLogAlertTemplate.Category;
                template.OperationName = activityLogAlertTemplate.OperationName;
                template.Level = activityLogAlertTemplate.Level;
                template.Status = activityLogAlertTemplate.Status;
                template.Caller = activityLogAlertTemplate.Caller;
                template.AlertTemplate.Description = activityLogAlertTemplate.AlertTemplate.Description;
                // DisablingOnCustomerLevel is copied before the test, so the check below uses the
                // edited template's flag. When it is set, each copy keeps its own Enabled value.
                template.AlertTemplate.DisablingOnCustomerLevel = activityLogAlertTemplate.AlertTemplate.DisablingOnCustomerLevel;
                if (!template.AlertTemplate.DisablingOnCustomerLevel)
                    template.AlertTemplate.Enabled = activityLogAlertTemplate.AlertTemplate.Enabled;
                template.AlertTemplate.ResourceType = activityLogAlertTemplate.AlertTemplate.ResourceType;
                needUpdate = true;
            }
            // SaveChanges is skipped when no other template shares the name.
            if (needUpdate)
                db.SaveChanges();
        }

        /// <summary>
        /// Metric version of the same propagation. It copies the schedule values and the first
        /// criterion field by field into each same-named copy.
        /// </summary>
        private void UpdateCustomersMetricTemplates(EnterpriseServerContext db, MetricAlertTemplate metricAlertTemplate)
        {
            var customerTemplates =
                            db.MetricAlertTemplates.
                            Include(t => t.AlertTemplate.ActionGroupEntity).
                            Include(t => t.Criterias).
                            Where(t => t.AlertTemplate.Name == metricAlertTemplate.AlertTemplate.Name && t.AlertTemplate.Id != metricAlertTemplate.AlertTemplate.Id);
            bool needUpdate = false;
            foreach (var template in customerTemplates)
            {
                template.Severity = metricAlertTemplate.Severity;
                template.EvaluationFrequency = metricAlertTemplate.EvaluationFrequency;
                template.WindowSize = metricAlertTemplate.WindowSize;
                template.Criterias[0].MetricName = metricAlertTemplate.Criterias[0].MetricName;
                template.Criterias[0].MetricNameSpace = metricAlertTemplate.Criterias[0].MetricNameSpace;
                template.Criterias[0].Operator = metricAlertTemplate.Criterias[0].Operator;
                template.Criterias[0].Aggregation = metricAlertTemplate.Criterias[0].Aggregation;
                template.Criterias[0].Threshold = metricAlertTemplate.Criterias[0].Threshold;
                template.AlertTemplate.Description = metricAlertTemplate.AlertTemplate.Description;
                template.AlertTemplate.DisablingOnCustomerLevel = metricAlertTemplate.AlertTemplate.DisablingOnCustomerLevel;
                if (!template.AlertTemplate.DisablingOnCustomerLevel)
                    template.AlertTemplate.Enabled = metricAlertTemplate.AlertTemplate.Enabled;
                template.AlertTemplate.ResourceType = metricAlertTemplate.AlertTemplate.ResourceType;
                needUpdate = true;
            }
            if (needUpdate)
                db.SaveChanges();
        }

        /// <summary>
        /// Log-search version of the same propagation. Copies are pointed at the edited template's
        /// saved search entity, so they share it from then on.
        /// </summary>
        private void UpdateCustomersLogAlertActionTemplates(EnterpriseServerContext db,
            LogAlertActionTemplate logAlertActionTemplate)
        {
            var customerTemplates =
                            db.LogAlertActionTemplates.
                            Include(t => t.AlertTemplate.ActionGroupEntity).
                            Include(t => t.SavedSearchEntity).
                            Where(t => t.AlertTemplate.Name == logAlertActionTemplate.AlertTemplate.Name && t.AlertTemplate.Id != logAlertActionTemplate.AlertTemplate.Id);
            bool needUpdate = false;
            foreach (var template in customerTemplates)
            {
                template.Severity = logAlertActionTemplate.Severity;
                template.Interval = logAlertActionTemplate.Interval;
                template.QueryTimeSpan = logAlertActionTemplate.QueryTimeSpan;
                template.ThresholdOperator = logAlertActionTemplate.ThresholdOperator;
                template.ThresholdValue = logAlertActionTemplate.ThresholdValue;
                template.CustomEmailSubject = logAlertActionTemplate.CustomEmailSubject;
                template.SavedSearchEntity = logAlertActionTemplate.SavedSearchEntity;

                template.AlertTemplate.Description = logAlertActionTemplate.AlertTemplate.Description;
                template.AlertTemplate.DisablingOnCustomerLevel = logAlertActionTemplate.AlertTemplate.DisablingOnCustomerLevel;
                if (!template.AlertTemplate.DisablingOnCustomerLevel)
                    template.AlertTemplate.Enabled = logAlertActionTemplate.AlertTemplate.Enabled;
                template.AlertTemplate.ResourceType = logAlertActionTemplate.AlertTemplate.ResourceType;
                needUpdate = true;
            }
            if (needUpdate)
                db.SaveChanges();
        }

        /// <summary>
        /// Returns the activity-log operations for a resource type from the first organization that
        /// has a tenant and subscription and answers without error.
        /// </summary>
        public ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType)
        {
            try
            {
                var user = MicrosoftOnlineServiceUtils.GetUser(userId);
                var packages = PackageController.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                        if (settings != null && settings.TenantId != null)
                        {
                            var subscritionId = settings.OrganizationAzureSettings?.SubscriptionId;
                            if (!string.IsNullOrEmpty(subscritionId))
                            {
                                AzureSubscriptionsController.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices msService);
                                // A failure for one organization is logged and the loop goes on to
                                // the next, so one unreachable tenant does not stop the search. If
                                // none succeeds, an empty array is returned.
                                try
                                {
                                    return msService.GetAzureActivityLogOperations(settings, resourceType);
                                }
                                catch (Exception ex)
                                {
                                    TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Resources");
                                    AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Resources");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
            }
            return new ActivityLogOperation[0];
        }

        /// <summary>
        /// Returns the saved searches of the first Log Analytics workspace found in the user's
        /// organizations that have a tenant and subscription. If there is none, or an error is
        /// logged, an empty array is returned.
        /// </summary>
        public SavedSearch[] GetAzureSavedSearches(int userId)
        {
            try
            {
                var user = MicrosoftOnlineServiceUtils.GetUser(userId);
                var packages = PackageController.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                        if (settings != null && settings.TenantId != null)
                        {
                            var subscritionId = settings.OrganizationAzureSettings?.SubscriptionId;
                            if (!string.IsNullOrEmpty(subscritionId))
                            {
                                AzureSubscriptionsController.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices msService);
                                // Only the first workspace of an organization is used.
                                // Organizations without a workspace are passed over in favour of
                                // later ones.
                                var logAnalyticsResource = msService.GetAzureResources(settings).FirstOrDefault(
                                                                r => r.Type.Equals("Microsoft.OperationalInsights/workspaces", StringComparison.OrdinalIgnoreCase));
                                if (logAnalyticsResource != null)
                                {
                                    return msService.GetAzureSavedSearches(settings, logAnalyticsResource.Id);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_SavedSearches");
                AzureSubscriptionsController.WriteErrorAndCompleteTask(ex);
            }
            return new SavedSearch[0];
        }
    }
}
