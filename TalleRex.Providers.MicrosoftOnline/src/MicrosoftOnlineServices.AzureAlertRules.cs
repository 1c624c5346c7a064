/*
 * Maps Azure Monitor alert rules and action groups between the REST client's resource types and
 * the provider's template entities, and exposes read, create-or-update and delete operations over
 * them. Each public method builds a monitor client from the organization settings through
 * GetClientMonitor, calls the client, and passes the returned resources through the private
 * Convert and ConvertToAlertTemplate overloads. Both ConvertToAlertTemplate overloads look up an
 * alert's first action group in the shared _actionGroups field, which is filled from the client
 * the first time it is needed and reused while it holds a value. Errors are logged and rethrown
 * unchanged, and the create-or-update and delete methods also bracket their work with start and
 * end log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts;
using TalleRex.Providers.o365.Api.Extensions;
using Log = TalleRex.Core.Log;
using ActionGroup = TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ActionGroup;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.ExchangeOnline,
        TalleRex.Providers.MicrosoftOnlineServices.IMicrosoftOnlineServices,
        TalleRex.Providers.Base.SharePointOnlineServices.ISharePointOnlineService,
        TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer,
        TalleRex.Providers.MicrosoftOnlineServices.AzureAD.IAzureService,
        TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.ISkypeOnlineService,
        TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.IAzureInformationProtectionService
    {
        #region ActionGroup

        /// <summary>
        /// Turns a REST action group into the provider entity, copying Id and ResourceId and
        /// keeping only each email receiver's address; receiver names and statuses are dropped.
        /// </summary>
        private TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActionGroupEntity Convert(
            TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ActionGroup activityGroup)
        {
            return new ActionGroupEntity
            {
                Id = activityGroup.Id,
                EmailReceivers = activityGroup.Properties.EmailReceivers.Select(r => new EmailReceiver
                {
                    EmailAddress = r.EmailAddress
                }).ToList(),
                ResourceId = activityGroup.ResourceId
            };
        }

        /// <summary>
        /// Rebuilds a REST action group from the entity with the group and every receiver enabled;
        /// each receiver is named after its address with "_-EmailAction-" appended, so a receiver
        /// for address X gets the name X_-EmailAction-. Only Id is copied back, not ResourceId.
        /// </summary>
        private TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ActionGroup Convert(
            TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActionGroupEntity activityGroupEntity)
        {
            return new TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ActionGroup
            {
                Id = activityGroupEntity.Id,
                Properties = new TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ActionGroupProperties
                {
                    EmailReceivers = activityGroupEntity.EmailReceivers.Select(r =>
                        new TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.EmailReceiver
                        {
                            Name = r.EmailAddress + "_-EmailAction-",
                            Status = TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.ReceiverStatus.Enabled,
                            EmailAddress = r.EmailAddress
                        }).ToArray(),
                    Enabled = true
                }
            };
        }

        #endregion

        #region ActivityLogAlert

        /// <summary>
        /// Reads one activity log alert by resource group and name and maps it to a template that
        /// carries its condition values as well as the common alert fields.
        /// </summary>
        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate
            GetAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string name)
        {
            try
            {
                TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client = GetClientMonitor(o365Settings);
                TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.ActivityLogAlertResource
                    activityLogAlert = client.GetActivityLogAlert(resourceGroup, name);
                return Convert(client, activityLogAlert);
            }
            catch (Exception ex)
            {
                Log.WriteError("GetActivityLogAlert", ex);
                // A bare throw rethrows the original exception with its stack trace after it has
                // been logged.
                throw;
            }
        }

        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[] GetAzureAlertRules(
             OrganizationO365Settings o365Settings)
        {
            try
            {
                // One client serves all three list calls and is also handed to the converters,
                // which may use it to load the action groups.
                TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client = GetClientMonitor(o365Settings);
                TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.ActivityLogAlertResource[]
                    activityLogAlertResources = client.GetActivityLogAlerts();
                TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.MetricAlertResource[]
                    metricAlertResources = client.GetMetricAlerts();
                TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.LogAlertAction[] logAlertResources
                    = client.GetLogAlertActions();

                // All three lists are fetched before mapping, then merged with Union in the order
                // activity log, metric, log; Union also drops any template equal, by the template
                // type's default equality, to one already yielded. The null Schedule is cast so
                // the call binds to the log-alert overload that takes a Schedule.
                return activityLogAlertResources.Select(a => ConvertToAlertTemplate(client, a)).Union(
                    metricAlertResources.Select(a => ConvertToAlertTemplate(client, a))).Union(
                        logAlertResources.Select(a => ConvertToAlertTemplate(client, a, (Schedule)null))).ToArray();
            }
            catch (Exception ex)
            {
                Log.WriteError("GetAlertRules", ex);
                throw;
            }
        }

        /// <summary>
        /// The three alert lists of GetAzureAlertRules, each rule with its conditions; a log alert's query is its
        /// saved search's, in the workspace its id names.
        /// </summary>
        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AzureAlertRuleDetails[] GetAzureAlertRulesWithDetails(
            OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client = GetClientMonitor(o365Settings);
                // Select is lazy: the conversions and the per-alert saved-search lookups run only
                // when ToArray enumerates at the end, still inside the try, so their failures are
                // logged here too.
                var activityLogAlerts = client.GetActivityLogAlerts().Select(a => new TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AzureAlertRuleDetails
                    { AlertType = AlertType.ActivityLogAlert, ActivityLogAlert = Convert(client, a) });
                var metricAlerts = client.GetMetricAlerts().Select(a => new TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AzureAlertRuleDetails
                    { AlertType = AlertType.MetricsAlert, MetricAlert = Convert(client, a) });
                var logAlerts = client.GetLogAlertActions().Select(a =>
                {
                    // The resource group and the workspace name are both parsed from the log
                    // alert's own id, the workspace being the value read for the "workspaces"
                    // segment of that id.
                    string resourceGroup = a.Id.ResourceGroupInId(), workspaceName = a.Id.GetValueFromId("workspaces");
                    // The null-conditional chain leaves the query null when the saved search or
                    // its properties are missing, instead of throwing.
                    var query = client.GetSavedSearch(resourceGroup, workspaceName, a.SavedSearchName)?.Properties?.Query;
                    return new TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AzureAlertRuleDetails
                        { AlertType = AlertType.LogAlert, LogAlert = Convert(client, a, resourceGroup, workspaceName, query) };
                });
                // Concat keeps every element, so each alert appears once per rule returned by the
                // client, in the order activity log, metric, log.
                return activityLogAlerts.Concat(metricAlerts).Concat(logAlerts).ToArray();
            }
            catch (Exception ex)
            {
                Log.WriteError("GetAzureAlertRulesWithDetails", ex);
                throw;
            }
        }

        /// <summary>
        /// Each condition value is the EqualsTo of the first AllOf condition whose Field matches
        /// exactly, or null when none does; for example, conditions holding only a "category" entry
        /// give a Category and leave Caller, Status, Level and OperationName null.
        /// </summary>
        private TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate Convert(
            TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client,
            TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.ActivityLogAlertResource
                activityLogAlertResource)
        {
            return new ActivityLogAlertTemplate
            {
                AlertTemplate = ConvertToAlertTemplate(client, activityLogAlertResource),
                Caller
                    = activityLogAlertResource.Properties.Conditions.AllOf.FirstOrDefault(a => a.Field == "caller")
                        ?.EqualsTo,
                Category =
                    activityLogAlertResource.Properties.Conditions.AllOf.FirstOrDefault(a => a.Field == "category")
                        ?.EqualsTo,
                Status = activityLogAlertResource.Properties.Conditions.AllOf.FirstOrDefault(a => a.Field == "status")
                    ?.EqualsTo,
                Level = activityLogAlertResource.Properties.Conditions.AllOf.FirstOrDefault(a => a.Field == "level")
                    ?.EqualsTo,
                OperationName =
                    activityLogAlertResource.Properties.Conditions.AllOf.FirstOrDefault(a => a.Field == "operationName")
                        ?.EqualsTo
            };
        }

        private TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate ConvertToAlertTemplate(
            TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client,
            TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.ActivityLogAlertResource
                activityLogAlertResource)
        {
            // Only the first action group attached to the alert is used; any others are ignored,
            // and the id is null when there are none.
            string actionGroupId
                = activityLogAlertResource.Properties.Actions.ActionGroups.FirstOrDefault()?.ActionGroupId;

            // The action group list is fetched once and kept in the field, so later conversions in
            // this call and in later calls reuse it without another request.
            _actionGroups = _actionGroups ?? client.GetActionGroups("");

            // The match ignores case; string.Equals with a null actionGroupId returns false, so an
            // alert with no action group finds none and ends up with an ActionGroupEntity whose
            // EmailReceivers is null.
            var actionGroup = _actionGroups.FirstOrDefault(group => group.ResourceId.Equals(actionGroupId, StringComparison.OrdinalIgnoreCase));

            // ResourceGroup is derived from the alert's resource id rather than read from a
            // separate property.
            return new TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate
            {
                Name = activityLogAlertResource.Name,
                AlertType = AlertType.ActivityLogAlert,
                Description = activityLogAlertResource.Properties.Description,
                Enabled = activityLogAlertResource.Properties.Enabled,
                ResourceId = activityLogAlertResource.ResourceId,
                ResourceGroup = activityLogAlertResource.ResourceId.ResourceGroupInId(),
                ActionGroupEntity = new ActionGroupEntity
                {
                    EmailReceivers = actionGroup?.Properties.EmailReceivers.Select(r => new EmailReceiver
                    {
                        EmailAddress = r.EmailAddress
                    }).ToList()
                }
            };
        }

        /// <summary>
        /// Works like the activity-log overload, except that a metric alert's Actions is itself the
        /// list of action groups and the type is set to MetricsAlert.
        /// </summary>
        private TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate ConvertToAlertTemplate(
            TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client,
            TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.MetricAlertResource
                metricAlertResource)
        {
            string actionGroupId
                = metricAlertResource.Properties.Actions.FirstOrDefault()?.ActionGroupId;
            _actionGroups = _actionGroups ?? client.GetActionGroups("");

            var actionGroup = _actionGroups.FirstOrDefault(group => group.ResourceId.Equals(actionGroupId, StringComparison.OrdinalIgnoreCase));

            return new TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate
            {
                Name = metricAlertResource.Name,
                AlertType = AlertType.MetricsAlert,
                Description = metricAlertResource.Properties.Description,
                Enabled = metricAlertResource.Properties.Enabled,
                ResourceId = metricAlertResource.ResourceId,
                ResourceGroup = metricAlertResource.ResourceId.ResourceGroupInId(),
                ActionGroupEntity = new ActionGroupEntity
                {
                    EmailReceivers = actionGroup?.Properties.EmailReceivers.Select(r => new EmailReceiver
                    {
                        EmailAddress = r.EmailAddress
                    }).ToList()
                }
            };
        }

        /// <summary>
        /// Creates the activity log alert or updates it in place, then returns it mapped to a
        /// template through the same conversion the read methods use.
        /// </summary>
        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate
            CreateOrUpdateAzureActivityLogAlert(OrganizationO365Settings o365Settings,
                string resourceGroup, string locationForNewResourceGroup, string name, string description,
                string resourceId,
                TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertCategory category, string operationName,
                AlertEventLevel eventLevel, AlertStatus status,
                string caller,
                string actionGroupId,
                bool enabled)
        {
            Log.WriteStart("CreateOrUpdateEmailActionGroup");
            try
            {
                TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client = GetClientMonitor(o365Settings);
                // When an activity log alert with the same name already exists, its resource group
                // replaces the one passed in, so an update targets the existing alert rather than
                // creating a second one elsewhere; EqualsCI makes the name match case-insensitive.
                resourceGroup
                    = client.GetActivityLogAlerts().FirstOrDefault(a => a.Name.EqualsCI(name))?.ResourceGroup
                      ?? resourceGroup;

                // The resource group is created only when missing, and locationForNewResourceGroup
                // is used only in that case.
                if (!client.CheckResourceGroupExistence(resourceGroup))
                {
                    client.CreateResourceGroup(resourceGroup, locationForNewResourceGroup);
                }
                var alert = client.CreateOrUpdateActivityLogAlert(resourceGroup, name, description, resourceId,
                    category,
                    operationName, eventLevel, status, caller,
                    actionGroupId, enabled);
                return Convert(client, alert);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("CreateOrUpdateAzureActivityLogAlert");
            }
        }

        /// <summary>
        /// Deletes one alert per resource of the given type, each named from the template and the
        /// resource; for template "CpuHigh" and resources "vm1" and "vm2" it deletes "CpuHigh-vm1"
        /// and "CpuHigh-vm2" from the given resource group.
        /// </summary>
        public void DeleteAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup,
            string templateName, string resourceType)
        {
            Log.WriteStart("DeleteAzureActivityLogAlert");
            try
            {
                TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client = GetClientMonitor(o365Settings);
                // The resource type is inserted into a filter expression of the form resourceType
                // eq '...', so the client only returns resources of that type.
                foreach (var target in client.GetResources($"resourceType eq '{resourceType}'"))
                {
                    client.DeleteActivityLogAlert(resourceGroup, templateName + "-" + target.Name);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("DeleteAzureActivityLogAlert");
            }
        }

        #endregion

        #region MetricAlert

        /// <summary>
        /// Creates or updates a metric alert with its severity, evaluation frequency, window size
        /// and criteria, returning the stored alert as a template.
        /// </summary>
        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate
            CreateOrUpdateAzureMetricAlert(OrganizationO365Settings o365Settings, string resourceGroup,
                string locationForNewResourceGroup, string name, string description, string resourceId,
                string actionGroupId, bool enabled, int severity, string evaluationFrequency, string windowSize,
                TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteria[] metricCriterias)
        {
            Log.WriteStart("CreateOrUpdateAzureMetricAlert");
            try
            {
                TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client = GetClientMonitor(o365Settings);
                // As with activity log alerts, an existing metric alert with the same name keeps
                // its resource group, so the call updates it where it lives.
                resourceGroup
                    = client.GetMetricAlerts().FirstOrDefault(a => a.Name.EqualsCI(name))?.ResourceGroup
                      ?? resourceGroup;

                // The group is created with the given location only if it does not exist yet.
                if (!client.CheckResourceGroupExistence(resourceGroup))
                {
                    client.CreateResourceGroup(resourceGroup, locationForNewResourceGroup);
                }

                var metric = client.CreateOrUpdateMetricAlert(resourceGroup, name, description, resourceId,
                    actionGroupId, enabled,
                    severity, evaluationFrequency, windowSize, metricCriterias);

                return Convert(client, metric);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("CreateOrUpdateAzureMetricAlert");
            }
        }

        /// <summary>
        /// Mirrors DeleteAzureActivityLogAlert for metric alerts: one deletion per resource of the
        /// type, each alert named template, dash, resource name, all in the given resource group.
        /// </summary>
        public void DeleteAzureMetrisAlert(OrganizationO365Settings o365Settings, string resourceGroup,
            string templateName, string resourceType)
        {
            Log.WriteStart("DeleteAzureMetrisAlert");
            try
            {
                TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client = GetClientMonitor(o365Settings);
                foreach (var target in client.GetResources($"resourceType eq '{resourceType}'"))
                {
                    client.DeleteMetricAlert(resourceGroup, templateName + "-" + target.Name);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("DeleteAzureMetrisAlert");
            }
        }

        /// <summary>
        /// Combines the common alert fields with the metric-specific settings, copied as stored on
        /// the resource, and the criteria from the AllOff list.
        /// </summary>
        private TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate Convert(
            TalleRex.Providers.o365.Api.AzureRestApiClientMonitor client,
            TalleRex.Providers.o365.Api.Entities.AzureRestApi.Monitor.AzureAlerts.MetricAlertResource
                metricAlertResource)
        {
            return new TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate
            {
                AlertTemplate = ConvertToAlertTemplate(client, metricAlertResource),
                EvaluationFrequency = metricAlertResource.Properties.EvaluationFrequency,
                WindowSize = metricAlertResource.Properties.WindowSize,
                Severity = metricAlertResource.Properties.Severity,
                Criterias = Convert(metricAlertResource.Properties.Criteria.AllOff)
            };
        }

        /// <summary>
        /// Copies each criterion field by field, keeping the input order; an empty array gives an
        /// empty list.
        /// </summary>
        private List<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaEntity> Convert(
            TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteria[] metricCriteria)
        {
            var result = new List<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaEntity>();
            foreach (var criteria in metricCriteria)
            {
                var metric = new TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaEntity
                {
                    Aggregation = criteria.TimeAggregation,
                    MetricName = criteria.MetricName,
                    MetricNameSpace = criteria.MetricNamespace,
                    Operator = criteria.Operator,
                    Threshold = criteria.Threshold
                };

                result.Add(metric);
            }
            return result;
        }
        #endregion

        #region Operations

        /// <summary>
        /// Lists the activity log operations the client reports for a resource type and maps them
        /// through the Convert overload for operation lists.
        /// </summary>
        public TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[]
            GetAzureActivityLogOperations(OrganizationO365Settings o365Settings, string resourceType)
        {
            try
            {
                var client = GetClientMonitor(o365Settings);
                var operations = client.GetOperationsForResourceType(resourceType);
                return Convert(operations);
            }
            catch (Exception ex)
            {
                Log.WriteError("GetAzureActivityLogOperations", ex);
                throw;
            }
        }
        #endregion
    }
}
