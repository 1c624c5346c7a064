namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esMicrosoftOnlineServices alert template calls of the portal's AlertTemplates control, in the form the control
    /// makes them; each goes through the served call.
    /// </summary>
    public partial class esMicrosoftOnlineServices
    {
        /// <summary>
        /// An activity log alert template: its conditions are category, operation, level, status and caller; it names no
        /// saved search.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, string category, string operationName, string eventLevel, string status, string caller)
        {
            return AddOrUpdateAzureActivityLogAlertTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, resourceType, name, description, emailAddresses, null, null, category, operationName, eventLevel, status, caller);
        }

        /// <summary>
        /// A metric alert template: its conditions are its metric criteria; it names no saved search.
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureMetricAlertTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string resourceType, string name, string description, string emailAddresses, int severity, string evaluationFrequency, string windowSize, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject[] metricCriterias)
        {
            return AddOrUpdateAzureMetricAlertTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, resourceType, name, description, emailAddresses, null, null, severity, evaluationFrequency, windowSize, metricCriterias);
        }

        /// <summary>
        /// A log alert template without the metric measurement fields: the server stores its own defaults for them (a
        /// Count aggregation, one evaluation period, one failing period).
        /// </summary>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(int userId, int templateId, bool enable, bool disablingAlertOnCustomerLevel, string name, string description, string emailAddresses, string savedSearchQuery, string savedSearchId, string thresholdOperator, decimal thresholdValue, string customEmailSubject, string severity, int scheduleInterval, int scheduleQueryTimeSpan)
        {
            return AddOrUpdateAzureLogAlertActionTemplate(userId, templateId, enable, disablingAlertOnCustomerLevel, name, description, emailAddresses, savedSearchQuery, savedSearchId, thresholdOperator, thresholdValue, customEmailSubject, severity, scheduleInterval, scheduleQueryTimeSpan, null, null, 0, 0);
        }
    }
}
