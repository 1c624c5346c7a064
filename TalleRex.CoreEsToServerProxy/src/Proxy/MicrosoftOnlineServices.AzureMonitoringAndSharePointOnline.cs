using System;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using ActionGroupEntity = TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActionGroupEntity;
using SavedSearch = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.SavedSearch;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Sends one action group together with the target resource group and a location for a
        /// newly created group, and returns the entity from the reply.
        /// </summary>
        public ActionGroupEntity CreateOrUpdateAzureEmailActionGroup(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, ActionGroupEntity actionGroup)
        {
            // The anonymous object takes its member names from the parameter names, so renaming a
            // parameter renames the member handed to SendPostRequestAsync; the same holds in every
            // wrapper below. RunSync blocks the calling thread until the post completes.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ActionGroupEntity, object>(EnviromentHelper.CreateOrUpdateAzureEmailActionGroup, new { o365Settings, resourceGroup, locationForNewResourceGroup, actionGroup }));

            // A failed call is never returned as null or default. It is raised here, and
            // result.Data is only read after this check passes.
            if (!result.IsSuccess)
            {
                // Every wrapper throws the base Exception type with only the error text, so
                // callers can only tell failures apart by their message.
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// All thirteen arguments go in one object, and the enum values category, eventLevel and
        /// status are sent as they are; the template comes back from the reply.
        /// </summary>
        public ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, AlertCategory category, string operationName, AlertEventLevel eventLevel, AlertStatus status, string caller, string actionGroupId, bool enabled)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ActivityLogAlertTemplate, object>(EnviromentHelper.CreateOrUpdateAzureActivityLogAlert, new { o365Settings, resourceGroup, locationForNewResourceGroup, name, description, resourceId, category, operationName, eventLevel, status, caller, actionGroupId, enabled }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public void DeleteAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType)
        {
            // Uses the overload without a result type, so only the success flag is checked and
            // nothing is returned.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteAzureActivityLogAlert, new { o365Settings, resourceGroup, templateName, resourceType }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// metricCriterias is passed as the array given; an empty or null array is not checked here
        /// and reaches the endpoint unchanged.
        /// </summary>
        public MetricAlertTemplate CreateOrUpdateAzureMetricAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, string actionGroupId, bool enabled, int severity, string evaluationFrequency, string windowSize, MetricCriteria[] metricCriterias)
        {
            // severity, evaluationFrequency and windowSize are forwarded as given, with no range
            // or format check in this method.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<MetricAlertTemplate, object>(EnviromentHelper.CreateOrUpdateAzureMetricAlert, new { o365Settings, resourceGroup, locationForNewResourceGroup, name, description, resourceId, actionGroupId, enabled, severity, evaluationFrequency, windowSize, metricCriterias }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// The method name and its endpoint constant share the spelling DeleteAzureMetrisAlert, so
        /// both must change together.
        /// </summary>
        public void DeleteAzureMetrisAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteAzureMetrisAlert, new { o365Settings, resourceGroup, templateName, resourceType }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        public ActivityLogAlertTemplate GetAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string name)
        {
            // Looks up a single activity log alert by resource group and name.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ActivityLogAlertTemplate, object>(EnviromentHelper.GetAzureActivityLogAlert, new { o365Settings, resourceGroup, name }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public AlertTemplate[] GetAzureAlertRules(OrganizationO365Settings o365Settings)
        {
            // The settings object itself is the request body, not wrapped in an object with an
            // o365Settings member as in the calls that take more arguments.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AlertTemplate[], object>(EnviromentHelper.GetAzureAlertRules, o365Settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public AzureResource[] GetAzureResources(OrganizationO365Settings o365Settings)
        {
            // Like GetAzureAlertRules, posts the bare settings object and returns the resource
            // array from the reply.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureResource[], object>(EnviromentHelper.GetAzureResources, o365Settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public ActivityLogOperation[] GetAzureActivityLogOperations(OrganizationO365Settings o365Settings, string resourceType)
        {
            // resourceType is the only value sent besides the settings, so the operations returned
            // depend on it and the tenant settings alone.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ActivityLogOperation[], object>(EnviromentHelper.GetAzureActivityLogOperations, new { o365Settings, resourceType }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public MetricDefinition[] GetAzureMetricDefinitions(OrganizationO365Settings o365Settings, string resourceType)
        {
            // Same shape as GetAzureActivityLogOperations, but it calls the metric definitions
            // endpoint.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<MetricDefinition[], object>(EnviromentHelper.GetAzureMetricDefinitions, new { o365Settings, resourceType }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public SavedSearch[] GetAzureSavedSearches(OrganizationO365Settings o365Settings, string workspaceResourceId)
        {
            // Saved searches are scoped by workspaceResourceId, the same value
            // CreateOrUpdateAzureLogAlertAction takes.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SavedSearch[], object>(EnviromentHelper.GetAzureSavedSearches, new { o365Settings, workspaceResourceId }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// scheduleInterval, scheduleQueryTimeSpan and thresholdValue are ints sent without unit
        /// conversion, and severity is sent as a string, unlike the int severity of the metric
        /// alert.
        /// </summary>
        public LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(OrganizationO365Settings o365Settings, string workspaceResourceId, string name, string description, string thresholdOperator, int thresholdValue, string actionGroupId, string customEmailSubject, string severity, string savedSearchName, string savedSearchQuery, int scheduleInterval, int scheduleQueryTimeSpan, bool enabled)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<LogAlertActionTemplate, object>(EnviromentHelper.CreateOrUpdateAzureLogAlertAction, new { o365Settings, workspaceResourceId, name, description, thresholdOperator, thresholdValue, actionGroupId, customEmailSubject, severity, savedSearchName, savedSearchQuery, scheduleInterval, scheduleQueryTimeSpan, enabled }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public void DeleteAzureAzureLogAlertAction(OrganizationO365Settings o365Settings, string templateName)
        {
            // Only the settings and templateName are sent; unlike the other deletes, no resource
            // group or resource type is part of the request.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteAzureAzureLogAlertAction, new { o365Settings, templateName }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        public bool VerifySharePointOnlineSiteAvailability(OrganizationO365Settings o365Settings)
        {
            // The endpoint answers with text rather than a typed bool.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.VerifySharePointOnlineSiteAvailability, o365Settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            // The conversion is left to the ToBool extension, so how empty or unexpected text maps
            // to a bool is decided there, not here.
            return result.Data.ToBool();
        }

        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(OrganizationO365Settings o365Settings, bool withDetails)
        {
            // withDetails is forwarded as a flag, and the reply is returned as the site collection
            // array.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SharePointOnlineSiteCollection[], object>(EnviromentHelper.GetAllSharePointOnlineSiteCollections, new { o365Settings, withDetails }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public int[] GetSharePointOnlineSupportedLanguages(OrganizationO365Settings o365Settings)
        {
            // Declares OrganizationO365Settings as the request type, where most calls use object;
            // the body is the bare settings either way.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], OrganizationO365Settings>(EnviromentHelper.GetSharePointOnlineSupportedLanguages, o365Settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Takes the site first and the settings second, the reverse of the Azure methods, and
        /// sends them as members named siteProps and settings.
        /// </summary>
        public void CreateSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateSharePointOnlineSiteCollection, new { siteProps, settings }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        public void DeleteSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            // Same payload shape as the create call, posted to the delete endpoint, with only the
            // success flag checked.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteSharePointOnlineSiteCollection, new { siteProps, settings }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        public void UpdateSharePointOnlineStorageQuotas(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            // Sends the whole site object; which of its quota fields the endpoint reads is not
            // decided here.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateSharePointOnlineStorageQuotas, new { siteProps, settings }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        public SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpaces(OrganizationO365Settings settings)
        {
            // Posts the bare settings and returns one disk space entry per element of the reply.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SharePointOnlineSiteDiskSpace[], OrganizationO365Settings>(EnviromentHelper.GetSharePointOnlineSitesDiskSpaces, settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public SharePointOnlineSiteCollection GetSiteCollecion(int siteId, OrganizationO365Settings settings)
        {
            // The site is identified by the numeric siteId alone, alongside the settings.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SharePointOnlineSiteCollection, object>(EnviromentHelper.GetSiteCollecion, new { siteId, settings }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        public double GetAvailableUsage(OrganizationO365Settings settings)
        {
            // Like VerifySharePointOnlineSiteAvailability, the reply is read as a string.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, OrganizationO365Settings>(EnviromentHelper.GetAvailableUsage, settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data.ToDouble();
        }
    }
}
