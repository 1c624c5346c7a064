/*
 * Turns a consumed-cost report into the model for an Azure budget letter by copying the
 * organization, company and plan names and formatting the money amounts and billing period as
 * strings. The letter name passed in decides whether a warning percent is added.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AzureBudgetLetterExtension
    {
        public static AzureBudgetLetter GetModel(this ConsumedReport report, string name)
        {
            // Period is the start date and the day before the end date, both as yyyy-MM-dd, joined
            // by an underscore. The three amounts use the current culture's currency format, so
            // the symbol and separators follow the thread culture.
            var result = new AzureBudgetLetter
            {
                Period = $"{report.BillingPeriodStartDate:yyyy-MM-dd}_{report.BillingPeriodEndDate.AddDays(-1):yyyy-MM-dd}",
                Organization = report.OrganizationName,
                OrganizationName = report.OrganizationName,
                CompanyName = report.CompanyName,
                SubscriptionName = report.AzurePlanFriendlyName,
                Budget = report.Budget.ToString("C", global::System.Globalization.CultureInfo.CurrentCulture),
                CurrentSpend = report.ConsumedCost.ToString("C", global::System.Globalization.CultureInfo.CurrentCulture),
                Forecast = report.Forecast.ToString("C", global::System.Globalization.CultureInfo.CurrentCulture)
            };
            switch(name)
            {
                case "AzureBudgetWarningLetter":
                    // Only the warning letter gets a percent; for other names Percent stays unset.
                    // The invariant culture keeps the decimal point stable.
                    result.Percent = report.WarningPercentage.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
            return result;
        }
    }
}
