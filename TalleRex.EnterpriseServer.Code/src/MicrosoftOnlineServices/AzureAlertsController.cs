/*
 * Reads and deletes stored Azure Monitor alert templates through EF Core contexts from the
 * factory, and maps the entities to provider-side template objects with EsMapper extensions. Every
 * read loads its related rows with Include and maps them before the context is disposed. The read
 * methods start a task only after something fails, so the error can be written and the task
 * completed, and then they rethrow. Deletion runs entirely inside a task. It removes the
 * type-specific detail row and then the base row, saving once per template. For templates with a
 * resource group and no AzureRuleId, it then asks the provider to delete the rule in each
 * organization that has an Azure subscription.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AlertTemplate = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate;
using MetricAlertTemplate = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate;
using ActivityLogAlertTemplate = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureAlertsController : IAzureAlertsController
    {
        private const string TemplateNameIsRequiredParameterAndShouldBeNotEmpty = "'Alert Rule Name' is required parameter and should be not empty";
        /// <summary>
        /// Each Defer collaborator is read through Value only where it is used, never in the
        /// constructor.
        /// </summary>
        private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly IDbContextFactory _dbContextFactory;
        private const int ThresholdScale = 8;
        private const int MaxActivityLogConditionLength = 50;

        /// <summary>
        /// Only stores the injected dependencies; no collaborator is called here.
        /// </summary>
        public AzureAlertsController(
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IAzureSubscriptionsController> azureSubscriptionsController,
            ITaskManager taskManager,
            IDbContextFactory dbContextFactory)
        {
            _taskManager = taskManager;
            _dbContextFactory = dbContextFactory;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _organizationController = organizationController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _azureSubscriptionsController = azureSubscriptionsController;
        }

        /// <summary>
        /// Returns the templates whose UserId equals the resolved user's Id, each with its action
        /// group and email receivers, or an empty list when there are none.
        /// </summary>
        public List<AlertTemplate> GetAzureAlertTemplates(int userId)
        {
            // GetUser runs before the try, so a failure here propagates without the task-based
            // error logging below.
            var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

            var result = new List<AlertTemplate>();
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    // The nested Include loads the action group and its email receivers in the
                    // same query, so the mapper finds them populated.
                    var items = db.AlertsTemplates
                        .Include(template => template.ActionGroupEntity.AlertsEmailReceivers)
                        .Where(template => template.UserId == user.Id)
                        .ToList();

                    // ToArray with a selector maps every entity through EsMapper.ToAlertTemplate
                    // before the range is added.
                    result.AddRange(items.ToArray(EsMapper.ToAlertTemplate));
                }
            }
            catch (Exception ex)
            {
                // The task exists only in the failure path, giving WriteErrorAndCompleteTask a
                // task to record against; the bare throw keeps the original stack.
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplates"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up by primary key alone, with no owner filter, and maps whatever FirstOrDefault
        /// returns.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplate(int id)
        {
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    var item = db.AlertsTemplates
                        .Include(alertTemplate => alertTemplate.ActionGroupEntity.AlertsEmailReceivers)
                        .FirstOrDefault(t => t.Id == id);

                    return item.ToAlertTemplate();
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplate"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                    throw;
                }
            }
        }

        public void DeleteAzureAlertTemplate(int userId, int id)
        {
            // The whole delete, including failures, is recorded under this one task.
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_AZURE_AlertTemplate"))
            {
                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        // Unlike GetAzureAlertTemplates, a GetUser failure here is caught and
                        // written to the task.
                        var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);

                        var existingItem = db.AlertsTemplates
                            .Include(alertTemplate => alertTemplate.ActionGroupEntity.AlertsEmailReceivers)
                            .FirstOrDefault(t => t.Id == id && t.UserId == user.Id);
                        // A template that is missing or owned by someone else ends the call
                        // quietly, with nothing deleted.
                        if (existingItem == null)
                        {
                            return;
                        }

                        // If this is super user, and it's an unsynced orphan (no AzureRuleId),
                        // cascade by item name so duplicates (multiple rows, same name) all die
                        // in one shot. Normal users keep strict Id+UserId deletion.
                        var cascadeByName = userId == 1 &&
                                            string.IsNullOrEmpty(existingItem.AzureRuleId);
                        // The name is copied to a local so that the query below can compare
                        // against it.
                        var templateName = existingItem.Name;

                        // Example: the super user deletes row 7, named "CPU", with no AzureRuleId;
                        // rows 7, 9 and 12, all named "CPU" with no rule id, are selected whatever
                        // their owner, while a "CPU" row with a rule id is kept; otherwise only
                        // row 7 matches.
                        var templatesToDelete = db.AlertsTemplates
                            .Include(alertTemplate => alertTemplate.ActionGroupEntity.AlertsEmailReceivers)
                            .Where(t => (t.Id == id && t.UserId == user.Id) ||
                                        (cascadeByName &&
                                         t.Name == templateName &&
                                         (t.AzureRuleId == null || t.AzureRuleId == "")))
                            .ToList();

                        // Each template is saved separately, so templates processed before a
                        // failure stay deleted when a later step throws.
                        foreach (var template in templatesToDelete)
                        {
                            // For each alert type, the detail row goes before the base row, and
                            // the Azure call is made only after SaveChanges.
                            if (template.AlertType == AlertTemplatesType.ActivityLogAlert)
                            {
                                var alertTemplate = db.AlertsActivityLogAlertTemplates
                                    .Include(t => t.SavedSearchEntity)
                                    .SingleOrDefault(a => a.AlertTemplate.Id == template.Id);

                                // A missing detail row does not stop the base template from being
                                // removed.
                                if (alertTemplate != null)
                                {
                                    db.AlertsActivityLogAlertTemplates.Remove(alertTemplate);
                                }

                                db.AlertsTemplates.Remove(template);
                                db.SaveChanges();

                                // The Azure-side delete follows the local save, so if it throws,
                                // the database rows are already gone when the error is rethrown.
                                if (DeletesInAzure(template))
                                {
                                    // The callback runs once per organization item that has an
                                    // Azure subscription, looked up from the caller's userId
                                    // rather than user.Id.
                                    _microsoftOnlineServiceUtils.Value
                                        .ProcessActionForAllOrgsWithAzureSubscription(userId, (itemId, orgUserId) =>
                                        {
                                            // Settings come out of GetMicrosoftOnlineService for
                                            // that item, and the rule is identified by resource
                                            // group, name and resource type.
                                            _microsoftOnlineServiceUtils.Value
                                                .GetMicrosoftOnlineService(out var settings, itemId)
                                                .DeleteAzureActivityLogAlert(settings, template.ResourceGroup,
                                                    template.Name, template.ResourceType);
                                        }
                                        );
                                }
                            }
                            else if (template.AlertType == AlertTemplatesType.MetricAlert)
                            {
                                var alertTemplate = db.AlertsMetricAlertTemplates
                                    .Include(t => t.AlertsMetricCriterias)
                                    .Include(t => t.SavedSearchEntity)
                                    .SingleOrDefault(a => a.AlertTemplate.Id == template.Id);

                                if (alertTemplate != null)
                                {
                                    // The criteria are cleared from the loaded collection before
                                    // their parent metric template is removed.
                                    alertTemplate.AlertsMetricCriterias.Clear();
                                    db.AlertsMetricAlertTemplates.Remove(alertTemplate);
                                }

                                db.AlertsTemplates.Remove(template);
                                db.SaveChanges();

                                if (DeletesInAzure(template))
                                {
                                    _microsoftOnlineServiceUtils.Value
                                        .ProcessActionForAllOrgsWithAzureSubscription(userId, (itemId, orgUserId) =>
                                        {
                                            // Metric alerts are deleted with the same resource
                                            // group, name and resource type triple.
                                            _microsoftOnlineServiceUtils.Value
                                                .GetMicrosoftOnlineService(out var settings, itemId)
                                                .DeleteAzureMetrisAlert(settings, template.ResourceGroup, template.Name,
                                                    template.ResourceType);
                                        }
                                        );
                                }
                            }
                            else if (template.AlertType == AlertTemplatesType.LogAlert)
                            {
                                var alertTemplate = db.AlertsLogAlertActionTemplates
                                    .Include(t => t.SavedSearchEntity)
                                    .SingleOrDefault(a => a.AlertTemplate.Id == template.Id);

                                if (alertTemplate != null)
                                {
                                    db.AlertsLogAlertActionTemplates.Remove(alertTemplate);
                                }

                                db.AlertsTemplates.Remove(template);
                                db.SaveChanges();
                                // Only the log-alert branch follows its save with
                                // DeleteOrphanedSavedSearches on the same context.
                                DeleteOrphanedSavedSearches(db);

                                if (DeletesInAzure(template))
                                {
                                    _microsoftOnlineServiceUtils.Value
                                        .ProcessActionForAllOrgsWithAzureSubscription(userId, (itemId, orgUserId) =>
                                        {
                                            // Log alert actions are deleted by template name
                                            // alone, without a resource group or resource type.
                                            _microsoftOnlineServiceUtils.Value
                                                .GetMicrosoftOnlineService(out var settings, itemId)
                                                .DeleteAzureAzureLogAlertAction(settings, template.Name);
                                        }
                                        );
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error goes to the task opened above, and the exception is rethrown;
                    // changes already saved are not rolled back.
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// True only when ResourceGroup is set and AzureRuleId is empty. For example, group "rg1"
        /// with a null rule id gives true, a rule id of "x" gives false, and an empty group gives
        /// false.
        /// </summary>
        private static bool DeletesInAzure(AlertsTemplatesEntity template)
        {
            return !template.ResourceGroup.IsNullOrEmpty() && string.IsNullOrEmpty(template.AzureRuleId);
        }

        /// <summary>
        /// Matches the name among rows owned by user Id 1 or by the caller; when both have that
        /// name, the query sets no order to choose between them.
        /// </summary>
        public AlertTemplate GetAzureAlertTemplateByName(int userId, string name)
        {
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    // Unlike GetAzureAlertTemplates, GetUser runs inside the try here, so its
                    // failure is logged before the rethrow.
                    UserInfoInternal user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
                    var item = db.AlertsTemplates
                        .Include(alertTemplate => alertTemplate.ActionGroupEntity.AlertsEmailReceivers)
                        .FirstOrDefault(t => t.Name == name && (t.UserId == 1 || t.UserId == user.Id));
                    return item.ToAlertTemplate();
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_AlertTemplateByName"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Finds the activity-log detail by its base template's Id, loading the base template and
        /// the saved search for the mapper.
        /// </summary>
        public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id)
        {
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    var item = db.AlertsActivityLogAlertTemplates
                        .Include(alertTemplate => alertTemplate.AlertTemplate)
                        .Include(t => t.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return item.ToActivityLogAlertTemplate();
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_ActivityLogAlertTemplate"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Finds the metric detail by its base template's Id, loading the base template, its
        /// criteria and the saved search before mapping.
        /// </summary>
        public MetricAlertTemplate GetAzureMetricAlertTemplate(int id)
        {
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    var item = db.AlertsMetricAlertTemplates
                        .Include(alertTemplate => alertTemplate.AlertTemplate)
                        .Include(t => t.AlertsMetricCriterias)
                        .Include(t => t.SavedSearchEntity)
                        .FirstOrDefault(t => t.AlertTemplate.Id == id);
                    return item.ToMetricAlertTemplate();
                }
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_MetricAlertTemplate"))
                {
                    _azureSubscriptionsController.Value.WriteErrorAndCompleteTask(ex);
                    throw;
                }
            }
        }
    }
}
