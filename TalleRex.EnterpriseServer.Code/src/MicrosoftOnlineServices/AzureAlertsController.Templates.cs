/*
 * Builds and reads Azure alert templates from the database and queries tenant Azure data through a
 * per-organization client. Templates load per owner. Each is mapped to a provider AlertTemplate,
 * narrowed to one organization and by column filter, and merged with user 1's templates before it
 * is sorted and paged. An itemId of 0 or less means every organization, which matches the "0|All
 * Tenants" entry GetAzureTenants prepends. Failures are logged by opening a task and passing the
 * exception to WriteErrorAndCompleteTask. Readers return empty results after logging; the template
 * getters and the writer rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureAlertsController : IAzureAlertsController
    {
        public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id)
        {
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    // The lookup matches on the parent AlertTemplate's Id, not on the action
                    // template's own key, so callers pass the id of the shared template row. Both
                    // navigations are included because the mapping reads them.
                    var alert = db.AlertsLogAlertActionTemplates.Include(alertTemplate => alertTemplate.AlertTemplate).Include(t=>t.SavedSearchEntity).FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return alert.ToLogAlertActionTemplate();
                }          
            }
            catch (Exception e)
            {
                // The task is opened only after a failure, so the error has a task to be written
                // under. The exception is then rethrown unchanged.
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_LogAlertActionTemplate"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads every template owned by userId that has at least one activity log, metric or log
        /// alert action child. Distinct removes a template found by more than
        /// one of the three queries, relying on the context returning the same tracked instance for
        /// the same row.
        /// </summary>
        internal static List<TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsTemplatesEntity> LoadTemplatesWithRecipients(TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db, int userId)
        {
            // Each query is materialized with ToList before they are combined, so the database
            // runs three separate queries.
            var activityLogTemplates = db.AlertsTemplates.Where(template => template.UserId == userId && template.AlertsActivityLogAlertTemplates.Any()).ToList();
            var metricAlertTemplates = db.AlertsTemplates.Where(template => template.UserId == userId && template.AlertsMetricAlertTemplates.Any()).ToList();
            var logAlertActionTemplates = db.AlertsTemplates.Where(template => template.UserId == userId && template.AlertsLogAlertActionTemplates.Any()).ToList();

            return activityLogTemplates.Concat(metricAlertTemplates).Concat(logAlertActionTemplates).Distinct().ToList();
        }

        public AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, string filterValue, string sortColumn,
                                                                        int startRow, int maximumRows)
        {
            var result = new AzureAlertTemplatesPaged();
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                    var entityTemplates = LoadTemplatesWithRecipients(db, user.Id);
                    // The entities are copied to an array and mapped to provider templates first.
                    // The organization and column filters then run in memory, not in SQL.
                    var filteredTemplates = FilterAlertTemplated(OfOrganization(entityTemplates.ToArray().Select(EsMapper.ToAlertTemplate), itemId), filterColumn, filterValue).ToList();

                    // For any caller other than user 1, user 1's templates are appended as
                    // defaults. A default is skipped when the caller already has a template with
                    // the same Name. For example, if the caller owns "CPU" and user 1 owns "CPU"
                    // and "Disk", only "Disk" is added.
                    if (user.Id != 1)
                    {
                        var defaultTemplates = LoadTemplatesWithRecipients(db, 1);
                        var anotherTemplates = FilterAlertTemplated(OfOrganization(defaultTemplates.ToArray().Select(EsMapper.ToAlertTemplate), itemId), filterColumn, filterValue).ToList()
                            .Where(t => filteredTemplates.All(ft => t.Name != ft.Name)).AsQueryable();

                        filteredTemplates.AddRange(anotherTemplates);
                    }

                    // Sorting happens before paging so that pages are stable across calls. With
                    // startRow 10 and maximumRows 10, the eleventh to twentieth sorted templates
                    // are returned.
                    var templatesPage = SortAlertTemplated(filteredTemplates.AsQueryable(), sortColumn).Skip(startRow).Take(maximumRows).ToArray();

                    result.AlertTemplatesPage = templatesPage.ToArray();
                    // RecordsCount is the filtered total before Skip and Take, so the caller can
                    // compute the page count.
                    result.RecordsCount = filteredTemplates.Count;
                }
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates", itemId))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(e);
                    throw;
                }
            }
            return result;
        }

        private static IEnumerable<Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> OfOrganization(
            IEnumerable<Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> templates, int itemId)
        {
            // A non-positive itemId means no organization is selected, so every template passes.
            if (itemId <= 0)
                return templates;

            // A template is dropped only when it has an AzureRuleId and an ImportedFromItemId that
            // differs from itemId. For example, with itemId 5, a rule imported from item 7 is
            // excluded. A rule with no import item, or a template with no rule id, is kept.
            return templates.Where(t =>
            {
                if (!string.IsNullOrEmpty(t.AzureRuleId))
                {
                    if (t.ImportedFromItemId.HasValue)
                        return t.ImportedFromItemId.Value == itemId;
                }

                return true;
            });
        }

        public PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers)
        {
            using (var db = _dbContextFactory.Create())
            {
                var result = new PublishingResult();

                // This default is what the caller gets when templateId matches no template.
                result.PublishingType = PublishingType.ToAll;
                var template = db.AlertsTemplates.Include(t=>t.ActionGroupEntity.AlertsEmailReceivers).FirstOrDefault(t => t.Id == templateId).ToAlertTemplate();

                if (template != null)
                {
                    var accessDenied = false;

                    if (itemId > 0)
                    {
                        // With a specific organization, one check decides access. Otherwise every
                        // organization with an Azure subscription is checked, and |= makes one
                        // denial enough.
                        accessDenied = !CheckPublishingType(itemId, template, true,onlyActiveUsers);
                    }
                    else
                    {
                        _microsoftOnlineServiceUtils.Value.ProcessActionForAllOrgsWithAzureSubscription(userId, (orgItemId, packageUserId) => accessDenied |= !CheckPublishingType(orgItemId, template, false, onlyActiveUsers));
                    }

                    if (accessDenied)
                    {
                        // On denial, only ToAll is narrowed to ToUser. Any other publishing type
                        // is reported as stored.
                        if (template.PublishingType == PublishingType.ToAll)
                            template.PublishingType = PublishingType.ToUser;
                    }

                    result.PublishingType = template.PublishingType;
                    // In an Azure resource id such as /subscriptions/S/resourceGroups/G/...,
                    // splitting on '/' gives an empty first element, so index 4 is G.
                    // ElementAtOrDefault yields null for shorter ids, and ?. yields null when
                    // ResourceId is null.
                    result.ResourceGroup = template.ResourceId?.Split('/').ElementAtOrDefault(4);
                }

                return result;   
            }
        }

        public string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId)
        {
            var subscriptionsRes = new List<string>();
            try
            {
                var org = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var azurePlanId = org.OrganizationAzureSettings?.AzurePlanId;

                // A client is created only for an organization with both a tenant id and an Azure
                // plan id. Otherwise the result stays empty.
                if (org.TenantId != null && !string.IsNullOrEmpty(azurePlanId))
                {
                    _azureSubscriptionsController.Value.CreateMicrosoftOnlineService(itemId, out var azureClint);
                    var resources = azureClint.GetAzureResources(org);

                    foreach (var resource in resources)
                    {
                        // Resources of the same type collapse to one entry, so the result is a
                        // distinct list of types.
                        if (!subscriptionsRes.Contains(resource.Type))
                        {
                            subscriptionsRes.Add(resource.Type);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged but not rethrown. Types gathered before the failure are
                // still returned, sorted.
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ResourceTypes", itemId))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(e);
                }
            }

            return subscriptionsRes.OrderBy(s => s).ToArray();
        }

        public MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType)
        {
            try
            {
                var org = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var azurePlanId = org.OrganizationAzureSettings?.AzurePlanId;

                if (org.TenantId != null && !string.IsNullOrEmpty(azurePlanId))
                {
                    _azureSubscriptionsController.Value.CreateMicrosoftOnlineService(itemId, out var azureClint);
                    var res = azureClint.GetAzureMetricDefinitions(org, resourceType);

                    // A null result from the client falls through to the empty array, as do
                    // missing settings and errors.
                    if (res != null)
                        return res.ToArray();
                }
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_MetricDefinitions", itemId))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(e);
                }
            }

            // An empty array rather than null is returned for missing settings, a null client
            // result, and logged errors.
            return new MetricDefinition[0];
        }

        public string[] GetAzureTenants(int userId)
        {
            var result = new List<string>();
            try
            {
                var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                var userPackages = _packageController.Value.GetMyPackages(user.Id);

                foreach (var package in userPackages)
                {
                    // Every Exchange organization in every package of the user is inspected. Only
                    // those with a tenant id and an Azure plan id are listed.
                    var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);

                    foreach (var org in orgs)
                    {
                        var org_ = _organizationController.Value.GetOrganizationO365Settings(org.Id);
                        var azurePlanId = org_.OrganizationAzureSettings?.AzurePlanId;

                        if (org_.TenantId != null && !string.IsNullOrEmpty(azurePlanId))
                        {
                            // Entries are "id|name". The caller splits them on '|' to get the
                            // organization item id and the display name.
                            result.Add($"{org.Id}|{org.Name}");
                        }
                    }
                }

                // Sorting uses the name part after '|'. The "All Tenants" entry is inserted
                // afterwards so it stays first.
                result = result.OrderBy(s => s.Split('|')[1]).ToList();

                // The aggregate entry is offered only when there are at least two tenants. Its id
                // 0 selects all organizations in the methods that treat itemId <= 0 as "all".
                if (result.Count > 1)
                {
                    result.Insert(0, "0|All Tenants");
                }
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_Tenants"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(e);
                }
            }

            return result.ToArray();
        }

        public AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel,
                                                                      string resourceType, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string category, string operationName,
                                                                      string eventLevel, string status, string caller)
        {
            // The name check runs before any task is started or database context opened, so a
            // missing name produces no task log.
            if (name.IsNullOrEmpty())
            {
                throw new ApplicationException(TemplateNameIsRequiredParameterAndShouldBeNotEmpty);
            }

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADDORUPDATE_AZURE_ActivityLogAlertTemplate"))
            {
                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                        var activityGroup = GetActivityGroup(db, emailAddresses, templateId);
                        var savedSearchEntity = GetSavedSearchEntity(db, savedSearchQuery, savedSearchId);

                        Data.Entity.Entities.AlertsActivityLogAlertTemplatesEntity alertTemplateEntity;

                        var updateForCustomers = false;
                        
                        if (templateId == 0)
                        {
                            alertTemplateEntity = new Data.Entity.Entities.AlertsActivityLogAlertTemplatesEntity { AlertTemplate = new Data.Entity.Entities.AlertsTemplatesEntity() };
                        }
                        else
                        {
                            // The existing row is found by the parent template id, with the saved
                            // search included. SingleOrDefault throws if more than one activity
                            // log template points at the same parent.
                            alertTemplateEntity = db.AlertsActivityLogAlertTemplates.Include(t => t.AlertTemplate).Include(t=>t.SavedSearchEntity).SingleOrDefault(t => t.AlertTemplate.Id == templateId);

                            if (alertTemplateEntity == null)
                                throw new ApplicationException($"There is no AlertTemplate with id {templateId} in Database");

                            if (alertTemplateEntity.AlertTemplate.UserId != user.Id)
                            {
                                // When the caller does not own the template, the stored row is
                                // left untouched. A new template owned by the caller is created
                                // from the submitted values instead, so editing a shared template
                                // makes a copy.
                                alertTemplateEntity = new Data.Entity.Entities.AlertsActivityLogAlertTemplatesEntity { AlertTemplate = new Data.Entity.Entities.AlertsTemplatesEntity() };
                            }
                            else
                            {
                                // Customer copies are refreshed only when the owner edits their
                                // own existing template, not on create or copy.
                                updateForCustomers = true;
                            }
                        }

                        alertTemplateEntity.Category = category;
                        alertTemplateEntity.OperationName = operationName;
                        alertTemplateEntity.Level = eventLevel;
                        alertTemplateEntity.Status = status;
                        alertTemplateEntity.Caller = caller;
                        // The saved search is assigned as the row read through db by the id that
                        // GetSavedSearchEntity returned.
                        alertTemplateEntity.SavedSearchEntity = db.AlertsSavedSearches.FirstOrDefault(x => x.Id == savedSearchEntity.Id);
                        alertTemplateEntity.AlertTemplate.Description = description;
                        alertTemplateEntity.AlertTemplate.Enabled = enable;
                        alertTemplateEntity.AlertTemplate.DisablingOnCustomerLevel = disablingAlertOnCustomerLevel;
                        alertTemplateEntity.AlertTemplate.UserId = user.Id;
                        alertTemplateEntity.AlertTemplate.Name = name;
                        alertTemplateEntity.AlertTemplate.ResourceType = resourceType;
                        // The action group is reloaded with its email receivers. A null group
                        // clears the template's action group.
                        alertTemplateEntity.AlertTemplate.ActionGroupEntity = activityGroup == null ? null : db.AlertsActionGroups.Include(g => g.AlertsEmailReceivers).FirstOrDefault(g => g.Id == activityGroup.Id);
                        alertTemplateEntity.AlertTemplate.AlertType = (int)AlertType.AzureActivityLogAlert;

                        // An Id of 0 marks a template not yet saved, either new or copied.
                        // Existing tracked rows are persisted by change tracking alone.
                        if (alertTemplateEntity.AlertTemplate.Id == 0)
                        {
                            db.AlertsActivityLogAlertTemplates.Add(alertTemplateEntity);
                        }

                        // Saving first gives a new template its id and stores the owner's changes
                        // before customer templates are updated from it.
                        db.SaveChanges();

                        if (updateForCustomers)
                        {
                            UpdateCustomersActivityLogTemplates(db, alertTemplateEntity);
                        }

                        // These cleanups run after the save, so a group or saved search that this
                        // template just stopped using is already unreferenced.
                        DeleteOrphanedActionGroups(db);
                        DeleteOrphanedSavedSearches(db);

                        return EsMapper.ToAlertTemplate(alertTemplateEntity.AlertTemplate);
                    }
                }
                catch (Exception e)
                {
                    // The exception is written to the task opened above and the task is completed
                    // before the rethrow. Disposing the task then ends its scope.
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(e);

                    throw;
                }
            }
        }
    }
}
