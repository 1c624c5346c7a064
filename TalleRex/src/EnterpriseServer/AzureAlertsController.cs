/*
 * Manages Azure alert templates kept in the EnterpriseServer database and turns them into Azure
 * alert rules for customer organizations. There are three kinds of template: activity log, metric,
 * and log search to mail. Each is a subtype row linked to a shared AlertTemplate row, which holds
 * the name, owner, resource type, enable flags and an action group of email receivers. Templates
 * owned by user id 1 act as shared originals. Other users see them in paged lists unless they own
 * one of the same name, and editing someone else's template saves a new copy owned by the editor.
 * Rules are created per matching Azure resource under the name "{template}-{resource}", and
 * publishing state is worked out by looking for that naming among the rules Azure returns. Action
 * groups and saved searches are reused between templates, so saves end by purging the ones no
 * template references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Extensions;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.EnterpriseServer
{
    public class AzureAlertsController : Singleton<AzureAlertsController>, IAzureAlertsController
    {
        /// <summary>
        /// Every collaborator is held as Lazy and is only created on the first read of its Value,
        /// so building the controller does not build them.
        /// </summary>
        readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        readonly Lazy<IOrganizationController> _organizationController;
        readonly Lazy<IPackageController> _packageController;
        readonly Lazy<IExchangeServerController> _exchangeServerController;
        readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        readonly Lazy<ITaskManager> _taskManager;

        /// <summary>
        /// Shared by the three AddOrUpdate methods, which throw it before starting any task when
        /// the name is null or empty.
        /// </summary>
        private const string TemplateNameIsRequiredParameterAndShouldBeNotEmpty = "'Alert Rule Name' is required parameter and should be not empty";

        public AzureAlertsController(Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils, Lazy<IOrganizationController> organizationController,
            Lazy<IPackageController> packageController, Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<ITaskManager> taskManager)
        {
            this._taskManager = taskManager;
            this._microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            this._organizationController = organizationController;
            this._packageController = packageController;
            this._exchangeServerController = exchangeServerController;
            this._microsoftOnlineServicesController = microsoftOnlineServicesController;
            this._azureSubscriptionsController = azureSubscriptionsController;
        }

        /// <summary>
        /// Returns only activity log templates, because the query starts from
        /// ActivityLogAlertTemplates. It filters by the id of the user that GetUser resolves, not
        /// by the raw parameter, and loads the action group with its receivers.
        /// </summary>
        public List<AlertTemplate> GetAzureAlertTemplates(int userId)
        {
            var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
            var result = new List<AlertTemplate>();
            try
            {
                using (var db = CreateDbContext())
                {
                    var activityLogTemplates =
                        db.ActivityLogAlertTemplates.Where(template => template.AlertTemplate.UserId == user.Id)
                        .Select(template => template.AlertTemplate)
                        .Include(template => template.ActionGroupEntity.EmailReceivers)
                        .ToList();

                    result.AddRange(activityLogTemplates);
                }
            }
            catch (Exception ex)
            {
                // The read methods start no task when they succeed. On failure a task is opened
                // here only so the exception can be handed to WriteErrorAndCompleteTask, and then
                // it is rethrown to the caller.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Looks the template up by id with no owner check and returns null when the id is unknown.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplate(int id)
        {
            try
            {
                using (var db = CreateDbContext())
                {
                    var template =
                        db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers)
                            .FirstOrDefault(t => t.Id == id);
                    return template;
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplate");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        public void DeleteAzureAlertTemplate(int userId, int id)
        {
            // The task is started before the try, so the finally block completes it on every path,
            // including the early return when the template is not found.
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_AZURE_AlertTemplate");
            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                using (var db = CreateDbContext())
                {
                    // Deletion only goes ahead if the id belongs to the resolved user; otherwise
                    // nothing is removed and the method returns quietly.
                    var singleTemplate = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers)
                        .FirstOrDefault(t => t.Id == id && t.UserId == user.Id);
                    if (singleTemplate == null)
                    {
                        return;
                    }

                    // When the raw userId is 1, every template of any owner that has the same name
                    // is also selected. For example, if user 1 deletes "CpuHigh", each customer
                    // copy named "CpuHigh" goes too. For other callers the list holds just the one
                    // template.
                    var templates = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers)
                        .Where(t => (t.Id == id && t.UserId == user.Id) || (userId == 1 && (t.Name == singleTemplate.Name))).ToList();

                    // Each template is removed and saved before its Azure rules are deleted. An
                    // Azure failure therefore leaves the database rows already gone while the
                    // exception is rethrown.
                    foreach (var template in templates)
                    {
                        if (template.AlertType == AlertType.ActivityLog)
                        {
                            // The subtype row refers to the base AlertTemplate row, so it is
                            // removed first and both removals go out in the same SaveChanges.
                            var activityLogTemplate =
                                db.ActivityLogAlertTemplates.SingleOrDefault(a => a.AlertTemplate.Id == template.Id);
                            if (activityLogTemplate != null)
                            {
                                db.ActivityLogAlertTemplates.Remove(activityLogTemplate);
                            }
                            db.AlertTemplates.Remove(template);
                            db.SaveChanges();

                            // Azure cleanup runs only for templates that were deployed, since
                            // ResourceGroup is filled in by CreateOrUpdateAzureAlertRulesForOrg.
                            // It walks the organizations of the calling userId, not of the
                            // template's owner. The removed entity's fields are still readable in
                            // memory.
                            if (!template.ResourceGroup.IsNullOrEmpty())
                            {
                                _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrganizations(userId, (itemId, orgUserId) =>
                                {
                                    OrganizationO365Settings settings;
                                    var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
                                    microsoftOnlineServices.DeleteAzureActivityLogAlert(settings, template.ResourceGroup, template.Name, template.ResourceType);
                                });
                            }
                        }
                        if (template.AlertType == AlertType.Metric)
                        {
                            // Criterias are included so that the tracked criteria collection can
                            // be cleared before its parent metric template is removed.
                            var metricAlertTemplate =
                                db.MetricAlertTemplates.Include(t => t.Criterias)
                                .SingleOrDefault(a => a.AlertTemplate.Id == template.Id);

                            if (metricAlertTemplate != null)
                            {
                                metricAlertTemplate.Criterias.Clear();
                                db.MetricAlertTemplates.Remove(metricAlertTemplate);
                            }
                            db.AlertTemplates.Remove(template);
                            db.SaveChanges();

                            if (!template.ResourceGroup.IsNullOrEmpty())
                            {
                                _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrganizations(userId, (itemId, orgUserId) =>
                                {
                                    OrganizationO365Settings settings;
                                    var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
                                    microsoftOnlineServices.DeleteAzureMetrisAlert(settings, template.ResourceGroup, template.Name, template.ResourceType);
                                });
                            }
                        }
                        if (template.AlertType == AlertType.LogAlertsToMail)
                        {
                            var logAlertActionTemplate = db.LogAlertActionTemplates.Include(t => t.SavedSearchEntity)
                                .SingleOrDefault(a => a.AlertTemplate.Id == template.Id);
                            if (logAlertActionTemplate != null)
                            {
                                db.LogAlertActionTemplates.Remove(logAlertActionTemplate);
                            }
                            db.AlertTemplates.Remove(template);
                            db.SaveChanges();

                            // After the save, the saved search this template used may have no
                            // remaining log alert template pointing at it, so unreferenced
                            // searches are purged here.
                            DeleteOrphanedSavedSearches(db);

                            if (!template.ResourceGroup.IsNullOrEmpty())
                            {
                                _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrganizations(userId, (itemId, orgUserId) =>
                                {
                                    OrganizationO365Settings settings;
                                    var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
                                    // Log alert actions are deleted in Azure by template name
                                    // alone; resource group and resource type are not passed for
                                    // this kind.
                                    microsoftOnlineServices.DeleteAzureAzureLogAlertAction(settings, template.Name);
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Matches a template of this name owned either by the resolved user or by user id 1. No
        /// ordering is applied, so when both exist, either one may come back.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplateByName(int userId, string name)
        {
            try
            {
                using (var db = CreateDbContext())
                {
                    var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                    var template =
                        db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers)
                        .FirstOrDefault(t => t.Name == name
                            && (t.UserId == 1 || t.UserId == user.Id));
                    return template;
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplateByName");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// Finds the activity log subtype through its base AlertTemplate id. It returns null when
        /// the id is unknown or belongs to another kind of template.
        /// </summary>
        public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id)
        {
            try
            {
                using (var db = CreateDbContext())
                {
                    var alertTemplate =
                        db.ActivityLogAlertTemplates.Include(a => a.AlertTemplate)
                        .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return alertTemplate;
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ActivityLogAlertTemplate");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// Same lookup for metric templates, with the criteria loaded as well; null when there is
        /// no metric row for that base id.
        /// </summary>
        public MetricAlertTemplate GetAzureMetricAlertTemplate(int id)
        {
            try
            {
                using (var db = CreateDbContext())
                {
                    var alertTemplate =
                        db.MetricAlertTemplates.Include(a => a.AlertTemplate)
                        .Include(t => t.Criterias)
                        .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return alertTemplate;
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_MetricAlertTemplate");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// Same lookup for log alert action templates, with the saved search loaded; null when
        /// there is no such row.
        /// </summary>
        public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id)
        {
            try
            {
                using (var db = CreateDbContext())
                {
                    var alertTemplate =
                        db.LogAlertActionTemplates.Include(a => a.AlertTemplate).Include(t => t.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return alertTemplate;
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_LogAlertActionTemplate");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
        }

        /// <summary>
        /// itemId is accepted but not read here. The result is a page of templates plus the total
        /// count after filtering and merging.
        /// </summary>
        public AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows)
        {
            var paged = new AzureAlertTemplatesPaged();

            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                using (var db = CreateDbContext())
                {
                    // Each of the three subtype sets is fetched with ToList and then merged with
                    // Union in memory, giving the user's own templates of every kind.
                    var all = db.ActivityLogAlertTemplates.Where(template => template.AlertTemplate.UserId == user.Id)
                            .Select(template => template.AlertTemplate)
                        .ToList()
                        .Union(db.MetricAlertTemplates.Where(template => template.AlertTemplate.UserId == user.Id)
                            .Select(template => template.AlertTemplate)
                        .ToList())
                        .Union(db.LogAlertActionTemplates.Where(template => template.AlertTemplate.UserId == user.Id)
                            .Select(template => template.AlertTemplate)
                        .ToList())
                        .ToList();

                    // Filtering runs in memory over the merged list; see FilterAlertTemplated for
                    // how the column and value are matched.
                    var filteredTemplates = FilterAlertTemplated(all, filterColumn, filterValue).ToList();

                    IQueryable<AlertTemplate> sortedAndFilteredTamplates;
                    // Users other than id 1 also get user 1's templates that pass the same filter,
                    // but only those whose name the user does not already own. For example, if the
                    // user owns "CpuHigh" and user 1 owns "CpuHigh" and "DiskFull", only
                    // "DiskFull" is added.
                    if (user.Id != 1)
                    {
                        var administratorAlertTemplates = FilterAlertTemplated(db.ActivityLogAlertTemplates
                                .Where(template => template.AlertTemplate.UserId == 1)
                                .Select(template => template.AlertTemplate)
                            .ToList()
                            .Union(db.MetricAlertTemplates
                                .Where(template => template.AlertTemplate.UserId == 1)
                                .Select(template => template.AlertTemplate)
                            .ToList())
                            .Union(db.LogAlertActionTemplates
                                .Where(template => template.AlertTemplate.UserId == 1)
                                .Select(template => template.AlertTemplate)
                            .ToList())
                            .ToList(), filterColumn, filterValue).AsQueryable();

                        var administratorAlertTemplatesFiltered = administratorAlertTemplates.Where(t => filteredTemplates.All(ft => t.Name != ft.Name)).AsQueryable();
                        filteredTemplates.AddRange(administratorAlertTemplatesFiltered);
                    }

                    // Sorting comes before paging, so Skip and Take act on the full ordered list.
                    // With startRow 20 and maximumRows 10, items 21 to 30 are returned.
                    sortedAndFilteredTamplates = SortAlertTemplated(filteredTemplates.AsQueryable(), sortColumn).Skip(startRow).Take(maximumRows);

                    paged.AlertTemplatesPage = sortedAndFilteredTamplates.ToArray();
                    // The count covers every filtered and merged template, not only the returned
                    // page, so callers can work out the number of pages.
                    paged.RecordsCount = filteredTemplates.Count;

                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }

            return paged;
        }

        /// <summary>
        /// With itemId above 0, only that organization is checked, and the template's ResourceId is
        /// looked up from its rules. Otherwise every organization of userId is checked in turn, and
        /// the publishing state builds up across them on the same template object.
        /// </summary>
        public PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers)
        {
            // Stays NotSpecified, with a null ResourceGroup, when no template has this id.
            var result = new PublishingResult { PublishingType = PublishingType.NotSpecified };
            using (var db = CreateDbContext())
            {
                var template = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers)
                           .FirstOrDefault(t => t.Id == templateId);

                if (template != null)
                {
                    if (itemId > 0)
                    {
                        CheckPublishingType(itemId, template, true, onlyActiveUsers);
                    }
                    else
                    {
                        _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrganizations(userId, (orgItemId, packageUserId) =>
                        {
                            CheckPublishingType(orgItemId, template, false, onlyActiveUsers);
                        });
                    }

                    result.PublishingType = template.PublishingType;
                    // Azure resource ids look like
                    // "/subscriptions/{sub}/resourceGroups/{group}/...", so index 4 of the split
                    // is the resource group name. It is null when ResourceId was never filled in.
                    // Nothing here calls SaveChanges, so the computed state is only returned.
                    result.ResourceGroup = template.ResourceId?.Split('/')[4];
                }
            }

            return result;
        }

        private void CheckPublishingType(int itemId, AlertTemplate alertTemplate, bool onlyOneOrg, bool onlyActiveUsers = false)
        {
            try
            {
                // With onlyActiveUsers, an organization counts only if the user who owns its
                // package has a template of the same name; otherwise the state is left unchanged.
                if (onlyActiveUsers)
                {
                    var userId = GetOwnerIdForOrganization(itemId);
                    using (var db = CreateDbContext())
                    {
                        if (db.AlertTemplates.Any(t => t.UserId == userId && t.Name == alertTemplate.Name) == false)
                        {
                            return;
                        }
                    }
                }


                var microsoftOnlineServices = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                // An organization without a Microsoft Online service is skipped and the state is
                // left as it was.
                if (microsoftOnlineServices == null)
                {
                    return;
                }

                var resources = microsoftOnlineServices.GetAzureResources(settings);
                var alertRules = microsoftOnlineServices.GetAzureAlertRules(settings);

                if (onlyOneOrg)
                {
                    // Only for a single organization: ResourceId is taken from the first rule
                    // whose name starts with "{template name}-", or set to null when there is
                    // none.
                    alertTemplate.ResourceId = alertRules.FirstOrDefault(ar => ar.Name.StartsWith(alertTemplate.Name + "-"))?.ResourceId;
                }

                var resourcesByTemplateType = resources.Where(r => r.Type.Equals(alertTemplate.ResourceType, StringComparison.OrdinalIgnoreCase)).ToList();

                // When the organization has no resource of the template's type (compared
                // case-insensitively), it has no say in the state.
                if (resourcesByTemplateType.Any() == false)
                {
                    return;
                }

                // Fully published means every such resource has a rule named exactly "{template
                // name}-{NameNormalized}", the name CreateOrUpdateAzureAlertRulesForOrg gives to
                // the rules it creates.
                if (resourcesByTemplateType.All(r => alertRules.Any(ar => ar.Name == alertTemplate.Name + "-" + r.NameNormalized)))
                {
                    // Across organizations, NotSpecified or Published becomes Published when an
                    // organization is fully covered. For example, organization A fully covered and
                    // then B missing a rule gives NotSpecified, then Published, then
                    // PartlyPublished.
                    if (alertTemplate.PublishingType == PublishingType.NotSpecified || alertTemplate.PublishingType == PublishingType.Published)
                    {
                        alertTemplate.PublishingType = PublishingType.Published;
                    }
                }
                else
                {
                    // An organization that is not fully covered turns NotSpecified into
                    // NotPublished and turns Published or PartlyPublished into PartlyPublished.
                    if (alertTemplate.PublishingType == PublishingType.NotSpecified || alertTemplate.PublishingType == PublishingType.NotPublished)
                    {
                        alertTemplate.PublishingType = PublishingType.NotPublished;
                    }
                    else
                    {
                        alertTemplate.PublishingType = PublishingType.PartlyPublished;
                    }
                }
            }
            catch(Exception ex)
            {
                // Only errors whose message contains that authorization text are swallowed, so an
                // organization without access leaves the state unchanged. Any other exception
                // propagates.
                if (!ex.Message.Contains("does not have authorization to perform action"))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Resolves the organization, then its package, and returns the package's UserId as the
        /// organization's owner.
        /// </summary>
        private int GetOwnerIdForOrganization(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId, false);
            var package = _packageController.Value.GetPackage(org.PackageId);
            return package.UserId;
        }

        /// <summary>
        /// Expects a column name, optionally followed by " DESC". Null or empty input, or an
        /// unknown column, sorts by name ascending.
        /// </summary>
        private IQueryable<AlertTemplate> SortAlertTemplated(IQueryable<AlertTemplate> templates, string sortColumnWithWay)
        {
            if (string.IsNullOrEmpty(sortColumnWithWay))
            {
                return templates.OrderBy(t => t.Name);
            }

            var sortColumn = sortColumnWithWay;
            // The "DESC" suffix check is case-sensitive, and the regex strips " DESC" only at the
            // end of the string. For example, "ResourceType DESC" becomes "resourcetype" and is
            // sorted in descending order.
            var desk = sortColumn.EndsWith("DESC");
            if(desk)
            {
                sortColumn = Regex.Replace(sortColumn, " DESC$", "");
            }

            switch (sortColumn.ToLower())
            {
                case "name":
                    return desk ? templates.OrderByDescending(t => t.Name) : templates.OrderBy(t => t.Name);
                case "resourcetype":
                    return desk ? templates.OrderByDescending(t => t.ResourceType) : templates.OrderBy(t => t.ResourceType);
                case "alerttype":
                    return desk ? templates.OrderByDescending(t => t.AlertType) : templates.OrderBy(t => t.AlertType);                
                default:
                    return templates.OrderBy(t => t.Name);
            }
        }

        /// <summary>
        /// With no column or no value, nothing is filtered. For name and resourcetype,
        /// string.Contains does an ordinal, case-sensitive substring match.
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
                    return templates.Where(t => t.Name.Contains(filterValue));
                case "resourcetype":
                    return templates.Where(t => t.ResourceType.Contains(filterValue));
                case "alerttype":
                    AlertType alertType;
                    // Enum.TryParse is case-sensitive here and also accepts numeric strings. A
                    // value that does not parse leaves the list unfiltered instead of returning
                    // nothing.
                    if (Enum.TryParse(filterValue, out alertType))
                    {
                        return templates.Where(t => t.AlertType == alertType);
                    }

                    return templates;
                default:
                    return templates;
            }
        }

        /// <summary>
        /// Gathers the distinct Azure resource types across the user's organizations, returned in
        /// sorted order.
        /// </summary>
        public string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId)
        {
            var list = new List<string>();
            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                var packages = _packageController.Value.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        // itemId 0 means all organizations; any other value limits the scan to the
                        // organization with that id.
                        if (itemId != 0 && org.Id != itemId)
                        {
                            continue;
                        }

                        var settings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                        var subscriptionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                        // Only organizations with O365 settings, a tenant id and a non-empty Azure
                        // subscription id are queried in Azure.
                        if (settings != null && settings.TenantId !=null && !string.IsNullOrEmpty(subscriptionId))
                        {
                            _azureSubscriptionsController.Value.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices microsoftOnlineServices);
                            var types = microsoftOnlineServices.GetAzureResources(settings).Select(r => r.Type);
                            foreach (var type in types)
                            {
                                // Duplicates are dropped by exact string match, so the same type
                                // in two tenants appears once.
                                if (!list.Contains(type))
                                {
                                    list.Add(type);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown. The types collected before the failure are
                // still returned, sorted.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ResourceTypes");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
            }

            return list.OrderBy(s => s).ToArray();
        }

        /// <summary>
        /// Returns the definitions from the first eligible organization that yields a non-null
        /// result. It returns an empty array when none does or when an error is logged.
        /// </summary>
        public MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType)
        {
            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                var packages = _packageController.Value.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        // itemId 0 lets every organization take part; any other value restricts
                        // the search to that organization.
                        if (itemId != 0 && org.Id != itemId)
                        {
                            continue;
                        }

                        var settings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                        var subscriptionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                        if (settings != null && settings.TenantId != null && !string.IsNullOrEmpty(subscriptionId))
                        {
                            _azureSubscriptionsController.Value.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices microsoftOnlineServices);
                            var metricDefinitions = microsoftOnlineServices.GetAzureMetricDefinitions(settings, resourceType);
                            if(metricDefinitions != null)
                            {
                                return metricDefinitions.ToArray();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_MetricDefinitions");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
            }

            return new MetricDefinition[0];
        }

        /// <summary>
        /// Builds entries of the form "{organization id}|{organization name}" for each organization
        /// with Azure settings.
        /// </summary>
        public string[] GetAzureTenants(int userId)
        {
            var list = new List<string>();
            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                var packages = _packageController.Value.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        var settings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                        var subscriptionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                        if (settings != null && settings.TenantId != null && !string.IsNullOrEmpty(subscriptionId))
                        {
                            list.Add($"{org.Id}|{org.Name}");
                        }
                    }
                }

                // Sorted by the name after the bar. For example, "7|Alpha" comes before "3|Beta".
                list = list.OrderBy(s => s.Split('|')[1]).ToList();

                // The "0|All Tenants" entry is added only when there is more than one tenant. Id 0
                // matches the itemId value that other methods read as "all organizations", giving
                // for example ["0|All Tenants", "7|Alpha", "3|Beta"].
                if (list.Count > 1)
                {
                    list.Insert(0, "0|All Tenants");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged without rethrowing, and whatever was collected before the
                // failure is returned.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Tenants");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
            }

            return list.ToArray();
        }

        public AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel,
            string resourceType, string name, string description, string emailAddresses, string category,
            string operationName, string eventLevel, string status, string caller)
        {
            // The name is checked before the task starts, so a missing name throws without
            // creating a task.
            if (name.IsNullOrEmpty())
            {
                throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);
            }

            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_ActivityLogAlertTemplate");

            try
            {
                using (var db = CreateDbContext())
                {
                    var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                    // The action group is resolved first and may already be saved. A reused group,
                    // a rewritten group, or a new one exists before the template is written.
                    var group = GetActivityGroup(db, emailAddresses, templateId);

                    ActivityLogAlertTemplate template;
                    var existTemplate = false;
                    if (templateId == 0) // Добавление нового шаблона
                    {
                        template = new ActivityLogAlertTemplate {AlertTemplate = new AlertTemplate {}};
                    }
                    else // Обновление имеющегося шаблона
                    {
                        template =
                            db.ActivityLogAlertTemplates.Include(t => t.AlertTemplate)
                                .SingleOrDefault(t => t.AlertTemplate.Id == templateId);

                        if (template == null)
                        {
                            throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");
                        }

                        // Editing a template owned by someone else, such as one of user 1's, does
                        // not change it. A new template with the caller as owner is built instead,
                        // and existTemplate stays false, so no settings are pushed to other
                        // templates.
                        if (template.AlertTemplate.UserId != user.Id)
                        {
                            template = new ActivityLogAlertTemplate { AlertTemplate = new AlertTemplate { } };
                        }
                        else
                        {
                            existTemplate = true;
                        }
                    }

                    template.Category = category;
                    template.OperationName = operationName;
                    template.Level = eventLevel;
                    template.Status = status;
                    template.Caller = caller;
                    template.AlertTemplate.Description = description;
                    template.AlertTemplate.Enabled = enable;
                    template.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                    template.AlertTemplate.UserId = user.Id;
                    template.AlertTemplate.Name = name;
                    template.AlertTemplate.ResourceType = resourceType;
                    template.AlertTemplate.ActionGroupEntity = group;
                    template.AlertTemplate.AlertType = AlertType.ActivityLog;

                    // Only new entities have Id 0. A loaded template is already tracked, so
                    // SaveChanges alone writes its edits.
                    if (template.AlertTemplate.Id == 0)
                    {
                        db.ActivityLogAlertTemplates.Add(template);
                    }
                    db.SaveChanges();

                    // Settings are pushed to same-named templates of other owners only when the
                    // caller edits a template they already own.
                    if (existTemplate)
                    {
                        UpdateCustomersActivityLogTemplates(db, template);
                    }

                    // Runs after the save so that a group the template no longer points to counts
                    // as unreferenced and is removed.
                    DeleteOrphanedActionGroups(db);

                    return template.AlertTemplate;
                }
            }
            catch (Exception ex)
            {
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel,
            string resourceType, string name, string description, string emailAddresses, 
            int severity, string evaluationFrequency, string windowSize, MetricCriteriaEntity[] metricCriterias)
        {
            if (name.IsNullOrEmpty())
            {
                throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);
            }

            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_MetricAlertTemplate");

            try
            {
                using (var db = CreateDbContext())
                {
                    var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                    // Same flow as the activity log method: resolve the group, then either load
                    // the caller's own template or build a new one, then copy in the fields and
                    // save.
                    var group = GetActivityGroup(db, emailAddresses, templateId);

                    MetricAlertTemplate template;
                    var existTemplate = false;
                    if (templateId == 0) // Добавление нового шаблона
                    {
                        template = new MetricAlertTemplate
                        {
                            AlertTemplate = new AlertTemplate { },
                            Criterias = new List<MetricCriteriaEntity>
                            {
                                new MetricCriteriaEntity()
                            },
                        };

                        // The single criterion needs its back-reference to the new template so
                        // that both rows are inserted together.
                        template.Criterias[0].MetricAlertTemplate = template;
                    }
                    else // Обновление имеющегося шаблона
                    {
                        template = db.MetricAlertTemplates.Include(t => t.AlertTemplate)
                            .Include(t => t.AlertTemplate.ActionGroupEntity).Include(t => t.Criterias)
                            .SingleOrDefault(t => t.AlertTemplate.Id == templateId);

                        if (template == null)
                        {
                            throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");
                        }

                        if (template.AlertTemplate.UserId != user.Id)
                        {
                            template = new MetricAlertTemplate
                            {
                                AlertTemplate = new AlertTemplate { },
                                Criterias = new List<MetricCriteriaEntity>
                                {
                                    new MetricCriteriaEntity()
                                },
                            };

                            template.Criterias[0].MetricAlertTemplate = template;
                        }
                        else
                        {
                            existTemplate = true;
                        }
                    }

                    template.Severity = severity;
                    template.EvaluationFrequency = evaluationFrequency;
                    template.WindowSize = windowSize;
                    template.AlertTemplate.Description = description;
                    template.AlertTemplate.Enabled = enable;
                    template.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                    template.AlertTemplate.UserId = user.Id;
                    template.AlertTemplate.Name = name;
                    template.AlertTemplate.ResourceType = resourceType;
                    template.AlertTemplate.ActionGroupEntity = group;
                    template.AlertTemplate.AlertType = AlertType.Metric;
                    template.Criterias[0].Id = 1;
                    // Only metricCriterias[0] is read, so the array must hold at least one
                    // element. An existing template has its first stored criterion overwritten.
                    template.Criterias[0].MetricName = metricCriterias[0].MetricName;
                    template.Criterias[0].MetricNameSpace = metricCriterias[0].MetricNameSpace;
                    template.Criterias[0].Operator = metricCriterias[0].Operator;
                    template.Criterias[0].Aggregation = metricCriterias[0].Aggregation;
                    template.Criterias[0].Threshold = metricCriterias[0].Threshold;

                    if (template.AlertTemplate.Id == 0)
                    {
                        db.MetricAlertTemplates.Add(template);
                    }
                    db.SaveChanges();

                    if (existTemplate)
                    {
                        UpdateCustomersMetricTemplates(db, template);
                    }

                    DeleteOrphanedActionGroups(db);

                    return template.AlertTemplate;
                }
            }
            catch (Exception ex)
            {
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel,
        string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId,
            string thresholdOperator, int thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan)
        {
            if (name.IsNullOrEmpty())
            {
                throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);
            }

            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_LogAlertActionTemplate");

            try
            {
                // Log alert templates always get this resource type, which is also the type
                // GetAzureSavedSearches looks for to find a workspace.
                const string resourceType = "Microsoft.OperationalInsights/workspaces";
                using (var db = CreateDbContext())
                {
                    var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                    var group = GetActivityGroup(db, emailAddresses, templateId);
                    // The saved search is resolved, and possibly saved or changed, before the
                    // template is loaded; see GetSavedSearchEntity for when it is shared or
                    // copied.
                    var savedSearch = GetSavedSearchEntity(db, savedSearchQuery, savedSearchId);

                    LogAlertActionTemplate template;
                    var existTemplate = false;
                    if (templateId == 0) // Добавление нового шаблона
                    {
                        template = new LogAlertActionTemplate { AlertTemplate = new AlertTemplate { } };
                    }
                    else // Обновление имеющегося шаблона
                    {
                        template = db.LogAlertActionTemplates.Include(t => t.AlertTemplate)
                            .Include(t => t.AlertTemplate.ActionGroupEntity).Include(t => t.SavedSearchEntity)
                            .SingleOrDefault(t => t.AlertTemplate.Id == templateId);

                        if (template == null)
                        {
                            throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");
                        }

                        if (template.AlertTemplate.UserId != user.Id)
                        {
                            template = new LogAlertActionTemplate { AlertTemplate = new AlertTemplate { } };
                        }
                        else
                        {
                            existTemplate = true;
                        }
                    }

                    template.Severity = severity;
                    template.Interval = scheduleInterval;
                    template.QueryTimeSpan = scheduleQueryTimeSpan;
                    template.ThresholdOperator = thresholdOperator;
                    template.ThresholdValue = thresholdValue;
                    template.Severity = severity;
                    template.CustomEmailSubject = customEmailSubject;
                    template.SavedSearchEntity = savedSearch;
                    template.AlertTemplate.Description = description;
                    template.AlertTemplate.Enabled = enable;
                    template.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                    template.AlertTemplate.UserId = user.Id;
                    template.AlertTemplate.Name = name;
                    template.AlertTemplate.ResourceType = resourceType;
                    template.AlertTemplate.ActionGroupEntity = group;
                    template.AlertTemplate.AlertType = AlertType.LogAlertsToMail;

                    if (template.AlertTemplate.Id == 0)
                    {
                        db.LogAlertActionTemplates.Add(template);
                    }
                    db.SaveChanges();

                    if (existTemplate)
                    {
                        UpdateCustomersLogAlertActionTemplates(db, template);
                    }

                    // Both purges run after the save, so a group or saved search this edit stopped
                    // using is seen as unreferenced.
                    DeleteOrphanedActionGroups(db);
                    DeleteOrphanedSavedSearches(db);

                    return template.AlertTemplate;
                }
            }
            catch (Exception ex)
            {
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #region Update and Create

        /// <summary>
        /// Removes every saved search that no log alert action template references, and saves at
        /// once.
        /// </summary>
        private void DeleteOrphanedSavedSearches(EnterpriseServerContext db)
        {
            var searchesForDelete = db.SavedSearchEntities.Where(g => db.LogAlertActionTemplates.All(t => t.SavedSearchEntity.Id != g.Id));

            db.SavedSearchEntities.RemoveRange(searchesForDelete);

            db.SaveChanges();
        }

        /// <summary>
        /// Picks the saved search a template should point to. The new entity gets a fresh lowercase
        /// GUID as its id and is only stored on the paths that add it.
        /// </summary>
        private SavedSearchEntity GetSavedSearchEntity(EnterpriseServerContext db, string query, string id)
        {
            var newSavedSearch = new SavedSearchEntity
            {
                Query = query,
                Id = Guid.NewGuid().ToString().ToLower()
            };

            if (string.IsNullOrEmpty(id))
            {
                // Without an id, any stored search whose QueryHash equals that of the new entity
                // is reused, so equal queries share one row.
                var existEntity = db.SavedSearchEntities.FirstOrDefault(s => s.QueryHash == newSavedSearch.QueryHash);
                if (existEntity != null)
                {
                    return existEntity;
                }

                db.SavedSearchEntities.Add(newSavedSearch);
                db.SaveChanges();
                return newSavedSearch;
            }

            var existSavedSearch = db.SavedSearchEntities.SingleOrDefault(s => s.Id == id);

            // A known id whose stored query equals the given one, ignoring case, is reused
            // unchanged.
            if (existSavedSearch != null && existSavedSearch.Query.Equals(query, StringComparison.OrdinalIgnoreCase))
            {
                return existSavedSearch;
            }

            var numOfUsedEntities = db.LogAlertActionTemplates.Include(a => a.SavedSearchEntity)
                .Count(a => a.SavedSearchEntity.Id == id);

            // When exactly one log alert template uses the known id, the query is edited in place.
            // Otherwise, when the search is shared by several templates or the id is unknown, a
            // new entity is added so the other templates keep the old query.
            if (existSavedSearch != null && numOfUsedEntities == 1)
            {
                existSavedSearch.Query = query;
                db.SaveChanges();
                return existSavedSearch;
            }

            db.SavedSearchEntities.Add(newSavedSearch);
            db.SaveChanges();
            return newSavedSearch;

        }

        public void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, int alertTemplateId, string locationForNewResourceGroup)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATEORUPDATE_AZURE_AlertRule");
            // The resource group is written as a task parameter before any work starts, so it is
            // recorded even if the run fails.
            _taskManager.Value.WriteParameter("resourceGroup", resourceGroup);

            try
            {
                using (var db = CreateDbContext())
                {
                    // A positive itemId deploys to that organization and passes 0, so the given
                    // template is used as it stands. Otherwise every organization reachable by
                    // user 1 is processed, with its own user id. One database context is shared
                    // across all of them.
                    if (itemId > 0)
                    {
                        CreateOrUpdateAzureAlertRulesForOrg(itemId, resourceGroup, alertTemplateId, locationForNewResourceGroup, db, 0);
                    }
                    else
                    {
                        _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrganizations(1, (orgItemId, orgUserId) =>
                        {
                            CreateOrUpdateAzureAlertRulesForOrg(orgItemId, resourceGroup, alertTemplateId, locationForNewResourceGroup, db, orgUserId);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        private void CreateOrUpdateAzureAlertRulesForOrg(int itemId, string resourceGroup, int alertTemplateId, string locationForNewResourceGroup, EnterpriseServerContext db, int userIdForEachNextOrg)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new ApplicationException("Organization not found");
            }

            var serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
            var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

            var microsoftOnlineServices = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);

            var alertTemplate = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers)
                .SingleOrDefault(t => t.Id == alertTemplateId);

            if (alertTemplate != null)
            {
                // When deploying across organizations, the template is swapped for the copy of the
                // same name owned by that organization's user. Organizations whose user has no
                // such copy are skipped.
                if (userIdForEachNextOrg > 0)
                {
                    var templateName = alertTemplate.Name;
                    alertTemplate = db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers)
                        .SingleOrDefault(t => t.Name == templateName && t.UserId == userIdForEachNextOrg);
                    if (alertTemplate == null)
                    {
                        return;
                    }
                    else
                    {
                        // The resource group is stored only the first time. Later calls with
                        // another group still deploy into the stored group.
                        if (string.IsNullOrEmpty(alertTemplate.ResourceGroup))
                        {
                            alertTemplate.ResourceGroup = resourceGroup;
                            db.SaveChanges();
                        }
                    }
                }
                else if (string.IsNullOrEmpty(alertTemplate.ResourceGroup))
                {
                    alertTemplate.ResourceGroup = resourceGroup;
                    db.SaveChanges();
                }

                // One rule is created or updated for each resource of the template's type,
                // compared case-insensitively. An organization with no such resource gets nothing.
                foreach (var resource in microsoftOnlineServices.GetAzureResources(settings).Where(r => r.Type.Equals(alertTemplate.ResourceType, StringComparison.OrdinalIgnoreCase)).ToArray())
                {
                    // The email check sits inside the loop, so it only throws for organizations
                    // that have matching resources; the exception leaves this method.
                    if (string.IsNullOrEmpty(alertTemplate.EmailAddresses))
                    {
                        throw new ApplicationException("Email addresses is empty for Organization '" + organization.Name + "'");
                    }

                    // The action group is sent to Azure for each resource, in the template's
                    // resource group, and its ResourceId is attached to the rule built below.
                    var actionGroup = microsoftOnlineServices.CreateOrUpdateAzureEmailActionGroup(settings, alertTemplate.ResourceGroup, locationForNewResourceGroup, alertTemplate.ActionGroupEntity);

                    if (alertTemplate.AlertType == AlertType.ActivityLog)
                    {
                        var activityLogAlertTemplate = db.ActivityLogAlertTemplates.Include(t => t.AlertTemplate)
                            .FirstOrDefault(t => t.AlertTemplate.Id == alertTemplate.Id);
                        if (activityLogAlertTemplate != null)
                        {
                            // The rule name joins template and resource. For example, "CpuHigh"
                            // and "vm01" give "CpuHigh-vm01", the same pattern CheckPublishingType
                            // looks for.
                            microsoftOnlineServices.CreateOrUpdateAzureActivityLogAlert(settings, alertTemplate.ResourceGroup, locationForNewResourceGroup,
                                $"{alertTemplate.Name}-{resource.NameNormalized}",
                                alertTemplate.Description,
                                resource.Id,
                                activityLogAlertTemplate.GetAlertCategory(),
                                activityLogAlertTemplate.OperationName,
                                activityLogAlertTemplate.GetAlertEventLevel(),
                                activityLogAlertTemplate.GetAlertStatus(),
                                activityLogAlertTemplate.Caller,
                                actionGroup.ResourceId,
                                alertTemplate.Enabled);
                        }
                    }
                    else if (alertTemplate.AlertType == AlertType.Metric)
                    {
                        var metricAlertTemplate =
                                db.MetricAlertTemplates
                                .Include(t => t.Criterias)
                                .Include(t => t.AlertTemplate).FirstOrDefault(t => t.AlertTemplate.Id == alertTemplate.Id);
                        if (metricAlertTemplate != null)
                        {
                            // Only the template's first criterion is sent, with no dimensions.
                            microsoftOnlineServices.CreateOrUpdateAzureMetricAlert(settings, alertTemplate.ResourceGroup, locationForNewResourceGroup,
                                $"{alertTemplate.Name}-{resource.NameNormalized}",
                                alertTemplate.Description,
                                resource.Id,
                                actionGroup.ResourceId,
                                alertTemplate.Enabled,
                                metricAlertTemplate.Severity,
                                metricAlertTemplate.EvaluationFrequency,
                                metricAlertTemplate.WindowSize,
                                new[] {
                                    new MetricCriteria {
                                        Name = metricAlertTemplate.Criterias[0].Name,
                                        MetricName = metricAlertTemplate.Criterias[0].MetricName,
                                        MetricNamespace = metricAlertTemplate.Criterias[0].MetricNameSpace,
                                        Operator = metricAlertTemplate.Criterias[0].Operator,
                                        Threshold = metricAlertTemplate.Criterias[0].Threshold,
                                        TimeAggregation = metricAlertTemplate.Criterias[0].Aggregation,
                                        Dimensions = new MetricDimension[0]
                                    }
                                    }
                                    );
                        }
                    }
                    else if (alertTemplate.AlertType == AlertType.LogAlertsToMail)
                    {
                        var logAlertsTemplate =
                                db.LogAlertActionTemplates
                                .Include(t => t.SavedSearchEntity)
                                .Include(t => t.AlertTemplate).FirstOrDefault(t => t.AlertTemplate.Id == alertTemplate.Id);
                        if (logAlertsTemplate != null)
                        {
                            // Log alerts target the resource itself and carry the saved search id
                            // and query together with the schedule and threshold.
                            microsoftOnlineServices.CreateOrUpdateAzureLogAlertAction(settings, resource.Id,
                                $"{alertTemplate.Name}-{resource.NameNormalized}",
                            alertTemplate.Description,
                            logAlertsTemplate.ThresholdOperator,
                            logAlertsTemplate.ThresholdValue,
                            actionGroup.ResourceId,
                            logAlertsTemplate.CustomEmailSubject,
                            logAlertsTemplate.Severity,
                            logAlertsTemplate.SavedSearchEntity.Id,
                            logAlertsTemplate.SavedSearchEntity.Query,
                            logAlertsTemplate.Interval,
                            logAlertsTemplate.QueryTimeSpan,
                            logAlertsTemplate.AlertTemplate.Enabled);
                        }
                    }
                }
            }
        }

        private void DeleteOrphanedActionGroups(EnterpriseServerContext db)
        {
            // Selects groups that no AlertTemplate points to. Their loaded receivers are cleared
            // before the groups are removed and saved.
            var agsForDelete = db.ActionGroups.Where(g => db.AlertTemplates.All(t => t.ActionGroupEntity.Id != g.Id))
                .Include(g => g.EmailReceivers);
            foreach (var ag in agsForDelete)
            {
                ag.EmailReceivers.Clear();
            }

            db.ActionGroups.RemoveRange(agsForDelete);

            db.SaveChanges();
        }

        /// <summary>
        /// Returns null when no addresses are given, leaving the template without an action group.
        /// </summary>
        public ActionGroupEntity GetActivityGroup(EnterpriseServerContext db, string emailAddresses, int existingTemplateId)
        {
            if (string.IsNullOrEmpty(emailAddresses))
            {
                return null;
            }

            var addresses =
               emailAddresses.Split(new[] { ";", "," }, StringSplitOptions.RemoveEmptyEntries)
                   .Select(a => a.Trim())
                   .ToArray();

            var addressesCount = addresses.Length;

            // Any existing group with the same number of receivers, each of whose addresses is in
            // the list, is reused and shared, whatever template owns it.
            var existingGroup =
                db.ActionGroups.Include(a => a.EmailReceivers)
                    .FirstOrDefault(
                        ag =>
                            ag.EmailReceivers.Count == addressesCount &&
                            ag.EmailReceivers.All(r => addresses.Contains(r.EmailAddress)));

            if (existingGroup != null)
            {
                return existingGroup;
            }

            // Failing that, when editing a template whose group is used by that template alone,
            // the group's receivers are replaced in place instead of creating a new group.
            if (existingTemplateId != 0)
            {
                var existingTemplateGroup =
                    db.AlertTemplates.Include(t => t.ActionGroupEntity.EmailReceivers).SingleOrDefault(t => t.Id == existingTemplateId && t.ActionGroupEntity != null);

                if (existingTemplateGroup != null)
                {
                    if (db.AlertTemplates.Count(t => t.ActionGroupEntity != null && t.ActionGroupEntity.Id == existingTemplateGroup.ActionGroupEntity.Id) == 1)
                    {
                        var actionGroup = existingTemplateGroup.ActionGroupEntity;
                        existingTemplateGroup.ActionGroupEntity.EmailReceivers.Clear();
                        existingTemplateGroup.ActionGroupEntity.EmailReceivers.AddRange(addresses.Select(a => new EmailReceiver { EmailAddress = a, ActionGroupEntity = actionGroup, ActionGroupEntityId = actionGroup.Id }));
                        db.SaveChanges();
                        return actionGroup;
                    }
                }
            }

            // Otherwise a new group with one receiver per address is saved, so it has an id before
            // the template refers to it.
            var newActionGroup = new ActionGroupEntity();

            newActionGroup.EmailReceivers =
                 addresses.Select(a => new EmailReceiver { EmailAddress = a, ActionGroupEntity = newActionGroup })
                     .ToList();

            db.ActionGroups.Add(newActionGroup);
            db.SaveChanges();

            return newActionGroup;
        }

        /// <summary>
        /// Pushes the edited template's settings to every other activity log template with the same
        /// name, whatever its owner. Each copy keeps its own name, owner, action group and resource
        /// group.
        /// </summary>
        private void UpdateCustomersActivityLogTemplates(EnterpriseServerContext db, ActivityLogAlertTemplate activityLogAlertTemplate)
        {
            var customerActivityLogTemplates = db.ActivityLogAlertTemplates.Where(t => t.AlertTemplate.Name == activityLogAlertTemplate.AlertTemplate.Name
                && t.AlertTemplate.Id != activityLogAlertTemplate.AlertTemplate.Id)
                .Include(t => t.AlertTemplate.ActionGroupEntity);

            var save = false;
            foreach (var template in customerActivityLogTemplates)
            {
                template.Category = activityLogAlertTemplate.Category;
                template.OperationName = activityLogAlertTemplate.OperationName;
                template.Level = activityLogAlertTemplate.Level;
                template.Status = activityLogAlertTemplate.Status;
                template.Caller = activityLogAlertTemplate.Caller;
                template.AlertTemplate.Description = activityLogAlertTemplate.AlertTemplate.Description;
                // The flag is copied first and then tested, so when the source sets
                // DisablingOnCustomerLevel, each copy keeps its own Enabled value; otherwise
                // Enabled is overwritten too.
                template.AlertTemplate.DisablingOnCustomerLevel = activityLogAlertTemplate.AlertTemplate.DisablingOnCustomerLevel;
                if (!template.AlertTemplate.DisablingOnCustomerLevel)
                {
                    template.AlertTemplate.Enabled = activityLogAlertTemplate.AlertTemplate.Enabled;
                }
                template.AlertTemplate.ResourceType = activityLogAlertTemplate.AlertTemplate.ResourceType;
                save = true;
            }

            if (save)
            {
                // The single SaveChanges runs only if at least one copy was changed.
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Same propagation for metric templates, covering schedule, severity and the first
        /// criterion only. Each matched copy must already hold at least one criterion.
        /// </summary>
        private void UpdateCustomersMetricTemplates(EnterpriseServerContext db, MetricAlertTemplate metricAlertTemplate)
        {
            var customerMetricTemplates = db.MetricAlertTemplates.Where(t => t.AlertTemplate.Name == metricAlertTemplate.AlertTemplate.Name
                && t.AlertTemplate.Id != metricAlertTemplate.AlertTemplate.Id)
                .Include(t => t.AlertTemplate.ActionGroupEntity)
                .Include(t => t.Criterias);

            var save = false;
            foreach (var template in customerMetricTemplates)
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
                {
                    template.AlertTemplate.Enabled = metricAlertTemplate.AlertTemplate.Enabled;
                }
                template.AlertTemplate.ResourceType = metricAlertTemplate.AlertTemplate.ResourceType;
                save = true;
            }

            if (save)
            {
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Same propagation for log alert templates. The copies are pointed at the very same saved
        /// search entity as the source, not at a copy of it.
        /// </summary>
        private void UpdateCustomersLogAlertActionTemplates(EnterpriseServerContext db, LogAlertActionTemplate logAlertActionTemplate)
        {
            var customerMetricTemplates = db.LogAlertActionTemplates.Where(t => t.AlertTemplate.Name == logAlertActionTemplate.AlertTemplate.Name
                && t.AlertTemplate.Id != logAlertActionTemplate.AlertTemplate.Id)
                .Include(t => t.AlertTemplate.ActionGroupEntity)
                .Include(t => t.SavedSearchEntity);

            var save = false;
            foreach (var template in customerMetricTemplates)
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
                {
                    template.AlertTemplate.Enabled = logAlertActionTemplate.AlertTemplate.Enabled;
                }
                template.AlertTemplate.ResourceType = logAlertActionTemplate.AlertTemplate.ResourceType;
                save = true;
            }

            if (save)
            {
                db.SaveChanges();
            }
        }

        #endregion

        /// <summary>
        /// Tries each eligible organization in turn. A failure in one is logged and the next is
        /// tried; the first success is returned, or an empty array if none succeeds.
        /// </summary>
        public ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType)
        {
            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                var packages = _packageController.Value.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        var settings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                        var subscriptionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                        if (settings != null && settings.TenantId != null && !string.IsNullOrEmpty(subscriptionId))
                        {
                            _azureSubscriptionsController.Value.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices microsoftOnlineServices);
                            try
                            {
                                return microsoftOnlineServices.GetAzureActivityLogOperations(settings, resourceType);
                            }
                            catch (Exception ex)
                            {
                                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Resources");
                                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Resources");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
            }

            return new ActivityLogOperation[0];
        }

        /// <summary>
        /// Returns the saved searches of the first workspace resource found among the user's
        /// eligible organizations, or an empty array if none has one or an error is logged.
        /// </summary>
        public SavedSearch[] GetAzureSavedSearches(int userId)
        {
            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                var packages = _packageController.Value.GetMyPackages(user.Id);
                foreach (var package in packages)
                {
                    var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var org in orgs)
                    {
                        var settings = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                        var subscriptionId = settings?.OrganizationAzureSettings?.SubscriptionId;
                        if (settings != null && settings.TenantId != null && !string.IsNullOrEmpty(subscriptionId))
                        {
                            _azureSubscriptionsController.Value.CreateMicrosoftOnlineService(org.Id, out MicrosoftOnlineServices microsoftOnlineServices);
                            var workspace = microsoftOnlineServices.GetAzureResources(settings).FirstOrDefault(r => r.Type.Equals("Microsoft.OperationalInsights/workspaces", StringComparison.OrdinalIgnoreCase));
                            if (workspace != null)
                            {
                                return microsoftOnlineServices.GetAzureSavedSearches(settings, workspace.Id);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_SavedSearches");
                _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
            }

            return new SavedSearch[0];
        }
    }
}
