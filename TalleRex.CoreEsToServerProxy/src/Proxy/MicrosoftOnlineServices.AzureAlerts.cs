using System;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.CoreEsToServerProxy.Proxy.Base;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The Azure alert calls in the form TalleRex.EnterpriseServer.Code's AzureAlertsController makes them (IMicrosoftOnlineServices' form), over
    /// the server agent's routes, which take the older form: what a route cannot carry is refused, not dropped.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public ActionGroupObject CreateOrUpdateAzureEmailActionGroup(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, ActionGroupObject actionGroup) =>
            Post<ActionGroupObject>(EnviromentHelper.CreateOrUpdateAzureEmailActionGroup, new { o365Settings, resourceGroup, locationForNewResourceGroup, actionGroup });

        /// <summary>
        /// The agent sets one level and one status per rule (none listed: All); an activity log alert holds no query, so
        /// the saved search is not sent.
        /// </summary>
        public ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId,
            AlertCategory category, string operationName, string savedSearchName, string savedSearchQuery,
            AlertEventLevel[] eventLevels, AlertStatus[] statuses, string caller, string actionGroupId, bool enabled)
        {
            return CreateOrUpdateAzureActivityLogAlert(o365Settings, resourceGroup, locationForNewResourceGroup, name, description, resourceId, category, operationName,
                OneCondition(name, eventLevels, AlertEventLevel.All), OneCondition(name, statuses, AlertStatus.All), caller, actionGroupId, enabled);
        }

        private static T OneCondition<T>(string alertName, T[] values, T all)
        {
            if (values == null || values.Length == 0)
            {
                return all;
            }

            if (values.Length > 1)
            {
                throw new Exception($"The server agent sets one {typeof(T).Name} per activity log alert; '{alertName}' lists {values.Length}.");
            }

            return values[0];
        }

        /// <summary>
        /// A metric alert holds no query, so the saved search is not sent.
        /// </summary>
        public MetricAlertTemplate CreateOrUpdateAzureMetricAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId,
            string actionGroupId, bool enabled, int severity, string savedSearchName, string savedSearchQuery,
            string evaluationFrequency, string windowSize, MetricCriteria[] metricCriterias)
        {
            return CreateOrUpdateAzureMetricAlert(o365Settings, resourceGroup, locationForNewResourceGroup, name, description, resourceId, actionGroupId, enabled, severity, evaluationFrequency, windowSize, metricCriterias);
        }

        /// <summary>
        /// The agent's log alert counts the query's results over one period against a whole number (the workspace's
        /// resource group comes from its id); a metric measurement or a fractional threshold is refused.
        /// </summary>
        public LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(OrganizationO365Settings o365Settings, LogAlertRuleRequest request)
        {
            if (request.ThresholdValue != decimal.Truncate(request.ThresholdValue) || !string.IsNullOrEmpty(request.MetricMeasureColumn)
                || request.NumberOfEvaluationPeriods > 1 || request.MinFailingPeriodsToAlert > 1
                || (!string.IsNullOrEmpty(request.TimeAggregation) && request.TimeAggregation != "Count"))
            {
                throw new Exception($"The server agent creates log alerts on the number of results with a whole-number threshold only; '{request.Name}' asks for more.");
            }

            return CreateOrUpdateAzureLogAlertAction(o365Settings, request.WorkspaceResourceId, request.Name, request.Description, request.ThresholdOperator, (int)request.ThresholdValue,
                request.ActionGroupId, request.CustomEmailSubject, request.Severity, request.SavedSearchName, request.SavedSearchQuery, request.ScheduleInterval, request.ScheduleQueryTimeSpan, request.Enabled);
        }

        /// <summary>
        /// The alert rules with their conditions (IMicrosoftOnlineServices declares it).
        /// </summary>
        public AzureAlertRuleDetails[] GetAzureAlertRulesWithDetails(OrganizationO365Settings o365Settings) =>
            Post<AzureAlertRuleDetails[]>(EnviromentHelper.MicrosoftOnlineServicesRoute("GetAzureAlertRulesWithDetails"), o365Settings);
    }
}
