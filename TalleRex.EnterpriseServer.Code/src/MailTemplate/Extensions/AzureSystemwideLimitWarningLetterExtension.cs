/*
 * Turns per-organization consumption reports into a warning-letter model with rounded per-row
 * costs, a total, a billing period, and the warning percentage and limit as display text.
 */
using System;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AzureSystemwideLimitWarningLetterExtension
    {
        public static AzureSystemwideLimitWarningLetter GetModel(int userId, ConsumedReport[] orgDatas, double warningPercentage, double consumptionLimit, Defer<IUserController> userController)
        {
            // The total rounds the sum of unrounded costs, so it can differ from adding the rows:
            // 0.004 and 0.004 show 0.00 each but total 0.01.
            var model = new AzureSystemwideLimitWarningLetter
            {
                OrgDatas = orgDatas
                    .Select(r => new AzureSystemwideLimitWarningLetter.AzureSystemwideLimitWarningRecord
                    {
                        CompanyName = r.CompanyName,
                        OrganizationName = r.OrganizationName,
                        SubscriptionFriendlyName = r.AzurePlanFriendlyName,
                        Currency = r.Currency,
                        Summa = Math.Round(r.ConsumedCostForProvider, 2)
                    })
                    .ToList(),
                TotalSumma = Math.Round(orgDatas.Sum(r => r.ConsumedCostForProvider), 2)
            };
            // The period comes from the first report only, with a day taken off the end date. An
            // empty array makes First throw InvalidOperationException.
            model.Period =
                $"{orgDatas.First().BillingPeriodStartDate:yyyy-MM-dd}...{orgDatas.First().BillingPeriodEndDate.AddDays(-1):yyyy-MM-dd}";
            model.Percent = warningPercentage.ToString(CultureInfo.InvariantCulture);
            // A limit of 1000 at 80 percent gives "1000 = 800"; the N0 part uses the current
            // culture's digit grouping.
            model.Limit = $"{consumptionLimit} = {consumptionLimit*(warningPercentage/100):N0}";

            var user = userController.Value.GetUser(userId);
            model.User = user;

            return model;
        }
    }
}
