/*
 * Maps a consumption report to the Azure budget mail model, with name selecting the letter kind.
 * Period joins the start date and the day before BillingPeriodEndDate as yyyy-MM-dd with an
 * underscore. The warning letter takes WarningPercentage, the suspend letter SuspendPercentage
 * plus a notice when automatic suspension is on, both in invariant culture; other names leave
 * Percent unset.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public class AzureBudgetLetterExtension
    {
        public static AzureBudgetLetter GetModel(ConsumedReport report, string name)
        {
            var model = new AzureBudgetLetter
            {
                Period = $"{report.BillingPeriodStartDate:yyyy-MM-dd}_{report.BillingPeriodEndDate.AddDays(-1):yyyy-MM-dd}",
                Organization = report.OrganizationName,
                OrganizationName = report.OrganizationName,
                CompanyName = report.CompanyName,
                SubscriptionName = report.SubscriptionFriendlyName
            };

            if (name == "AzureBudgetWarningLetter")
            {
                model.Percent = report.WarningPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (name == "AzureBudgetSuspendLetter")
            {
                model.Percent = report.SuspendPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture);
                model.SubscriptionSuspended = report.AutomaticallySuspendSubscription ? "Subscription will be Automatically Suspended." : "";
            }

            return model;
        }
    }
}
