/*
 * Fills an Azure budget letter model from one consumed-cost report, with the template name
 * deciding which percentage, if any, goes into the letter.
 */
using System.Globalization;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Base.Azure;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
    public class AzureBudgetLetterExtension
    {
        public static AzureBudgetLetter GetModel(ConsumedReport report, string name)
        {
            // The end date is shown one day earlier, so an exclusive end at the start of the next
            // day prints as the period's last day. OrganizationName is copied into both
            // Organization and OrganizationName.
            var model = new AzureBudgetLetter
            {
                Period = $"{report.BillingPeriodStartDate:yyyy-MM-dd}_{report.BillingPeriodEndDate.AddDays(-1):yyyy-MM-dd}",
                Organization = report.OrganizationName,
                OrganizationName = report.OrganizationName,
                CompanyName = report.CompanyName,
                SubscriptionName = report.SubscriptionFriendlyName,
            };

            // Any name other than the two letters checked here leaves Percent unset.
            if (name == "AzureBudgetWarningLetter")
            {
                model.Percent = report.WarningPercentage.ToString(CultureInfo.InvariantCulture);
            }

            if (name == "AzureBudgetSuspendLetter")
            {
                model.Percent = report.SuspendPercentage.ToString(CultureInfo.InvariantCulture);
                // An empty string, not null, when automatic suspension is off, so the template
                // prints nothing.
                model.SubscriptionSuspended = report.AutomaticallySuspendSubscription ? "Subscription will be Automatically Suspended." : "";
            }

            return model;
        }
    }
}
