using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// The Azure part of an organization's Microsoft 365 settings: its subscriptions, Azure plan,
    /// budget and notification choices.
    /// </summary>
    public class OrganizationAzureSettings
    {
        public string SubscriptionId { get; set; }

        public string[] SubscriptionsIds { get; set; }

        public string FirstSubscriptionId { get; set; }

        public string AzurePlanId { get; set; }

        public string AzurePlanSubscriptionId { get; set; }

        public string OfferId { get; set; }

        public MosSubscriptionState MosSubscriptionState { get; set; }

        public DateTime? SuspendDateTime { get; set; }

        public DateTime? CreateResumeDateTime { get; set; }

        public DateTime? MinUsageStartTime { get; set; }

        public bool TransitionToAzurePlanPending { get; set; }

        public bool DomainServiceCreatePending { get; set; }

        public bool DomainServiceRemovePending { get; set; }

        public string BillingApplicationId { get; set; }

        [Common.SecretField]
        public string BillingApplicationSecret { get; set; }

        public int? Budget { get; set; }

        // The portal's organization screen stores these as AlertSetting ((AlertSetting)int.Parse of its lists). The budget tasks
        // read SystemPolicy as "defer to the customer's Azure billing policy", NotDefined and Yes as "send", No as "don't".
        public Common.Enums.AlertSetting SendBudgetExceedAlert { get; set; }

        public Common.Enums.AlertSetting SendBudgetWarningAlert { get; set; }

        public bool DisableBudgetNotifications { get; set; }

        public string BudgetAlertEmail { get; set; }

        public bool SendConsumptionReport { get; set; }

        public bool IsSendAzureAdvisorReportToCustomer { get; set; }

        public string AdvisorReportEmail { get; set; }

        public List<string> SecurityContactEmails { get; set; }
    }

    /// <summary>The Azure settings as an older version stored them.</summary>
    public class OrganizationAzureSettingsOldVersion
    {
    }
}
