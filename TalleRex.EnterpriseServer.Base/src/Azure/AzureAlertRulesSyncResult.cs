using System.Collections.Generic;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// Outcome of syncing one organization's Azure alert rules into the alert templates: the rule
    /// changes found, the organizations skipped (as changes too) and the errors.
    /// </summary>
    public class AzureAlertRulesSyncResult : ResultObject
    {
        public List<AzureAlertRuleChange> Changes { get; set; } = new List<AzureAlertRuleChange>();

        public void AddChange(AzureAlertRuleChange change)
        {
            Changes.Add(change);
        }

        public void AddSkippedOrganization(AzureAlertRuleChange change)
        {
            Changes.Add(change);
        }

        public void SetError(string error)
        {
            AddError(error);
        }
    }

    /// <summary>
    /// One row of the alert rule sync report: a rule added, updated, skipped or gone from Azure,
    /// or an organization that could not be synced.
    /// </summary>
    public class AzureAlertRuleChange
    {
        public string OrganizationName { get; set; }

        public string RuleName { get; set; }

        public AlertType? AlertType { get; set; }

        public AzureAlertRuleChangeType ChangeType { get; set; }

        /// <summary>Why the rule or organization was skipped; null otherwise.</summary>
        public string Reason { get; set; }

        public string AlertTypeName => AlertType?.ToString() ?? string.Empty;

        /// <summary>
        /// The change as the report shows it; Added and RemovedInAzure share their values with Imported and
        /// NoLongerInAzure, so the name is chosen here rather than by the enum's ToString.
        /// </summary>
        public string ChangeName
        {
            get
            {
                if (ChangeType == AzureAlertRuleChangeType.Added) return "Added";
                if (ChangeType == AzureAlertRuleChangeType.RemovedInAzure) return "Removed in Azure";
                if (ChangeType == AzureAlertRuleChangeType.Skipped)
                    return string.IsNullOrEmpty(Reason) ? "Skipped" : "Skipped: " + Reason;
                return ChangeType.ToString();
            }
        }

        /// <summary>Skipped rules and organizations and rules gone from Azure need a user to act.</summary>
        public bool IsAttention => ChangeType == AzureAlertRuleChangeType.Skipped || ChangeType == AzureAlertRuleChangeType.RemovedInAzure;

        public static AzureAlertRuleChange ForSkippedOrganization(string organizationName, string reason)
        {
            return new AzureAlertRuleChange { OrganizationName = organizationName, ChangeType = AzureAlertRuleChangeType.Skipped, Reason = reason };
        }

        public static AzureAlertRuleChange ForSkippedRule(string organizationName, string ruleName, AlertType alertType, string reason)
        {
            return new AzureAlertRuleChange { OrganizationName = organizationName, RuleName = ruleName, AlertType = alertType, ChangeType = AzureAlertRuleChangeType.Skipped, Reason = reason };
        }

        public static AzureAlertRuleChange ForRule(string organizationName, string ruleName, AlertType alertType, AzureAlertRuleChangeType changeType)
        {
            return new AzureAlertRuleChange { OrganizationName = organizationName, RuleName = ruleName, AlertType = alertType, ChangeType = changeType };
        }

        public static AzureAlertRuleChange ForRuleWithoutType(string organizationName, string ruleName, AzureAlertRuleChangeType changeType)
        {
            return new AzureAlertRuleChange { OrganizationName = organizationName, RuleName = ruleName, ChangeType = changeType };
        }

        /// <summary>One line for the report's messages, e.g. "Contoso: alert rule 'CPU high' (MetricsAlert) Updated".</summary>
        public string Describe()
        {
            string subject = string.IsNullOrEmpty(RuleName)
                ? "organization skipped"
                : $"alert rule '{RuleName}'" + (AlertType.HasValue ? $" ({AlertType})" : string.Empty);
            return $"{OrganizationName}: {subject} {ChangeName}";
        }
    }
}
